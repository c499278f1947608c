// Stand-in for Unity's Resources, ScriptableObject and TextAsset: assets the host registered (prefabs), else files
// under EngineHost.ResourcesPath: <path>.json into a ScriptableObject of the asked type, text files into a TextAsset,
// and a blank placeholder for art types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.CallMessage(so, "Awake", null);
            Engine.CallMessage(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public byte[] bytes { get { return m_Bytes; } }
        public string text { get { using (var r = new StreamReader(new MemoryStream(m_Bytes))) return r.ReadToEnd(); } }
        public override string ToString() { return text; }
    }

    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExts = { ".txt", ".json", ".xml", ".csv", ".bytes", ".html", ".htm", ".yaml" };
        static readonly string[] imageExts = { ".png", ".jpg", ".jpeg", ".psd", ".tga", ".gif" };
        static readonly string[] audioExts = { ".wav", ".mp3", ".ogg", ".aif", ".aiff" };
        static readonly string[] artTypes = { "Texture", "Texture2D", "RenderTexture", "AudioClip", "GUISkin", "Material", "Sprite", "Shader", "PhysicMaterial", "Mesh" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type type)
        {
            Object r;
            if (registered.TryGetValue(path, out r)) return Fit(r, type);
            string key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out r) && r != null) return r;
            r = LoadFile(path, type);
            if (r != null) cache[key] = r;
            return r;
        }
        public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// Unlike Unity, the load runs synchronously and the request is already done when it is
        /// returned.
        /// </summary>
        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { asset = Load(path, type), isDone = true, progress = 1f }; }
        public static void UnloadAsset(Object asset)
        {
            foreach (var kv in cache.Where(kv => ReferenceEquals(kv.Value, asset)).ToList()) cache.Remove(kv.Key);
        }
        /// <summary>
        /// This stub unloads nothing and leaves the cache intact, unlike Unity, which frees
        /// unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        static Object Fit(Object a, Type type)
        {
            if (a == null) return null;
            if (type.IsInstanceOfType(a)) return a;
            GameObject g = a as GameObject;
            return g != null && typeof(Component).IsAssignableFrom(type) ? g.GetComponent(type) : null;
        }

        static Object LoadFile(string path, Type type)
        {
            string dir = Path.Combine(EngineHost.ResourcesPath, Path.GetDirectoryName(path) ?? ""), file = Path.GetFileName(path);
            string found = Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*").FirstOrDefault(f => !f.EndsWith(".meta") && Path.GetFileNameWithoutExtension(f) == file) : null;
            string ext = found == null ? "" : Path.GetExtension(found).ToLowerInvariant();
            if (found != null && typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
            {
                ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
                JsonConvert.PopulateObject(File.ReadAllText(found), so);
                so.name = file;
                Engine.CallMessage(so, "Awake", null);
                Engine.CallMessage(so, "OnEnable", null);
                return so;
            }
            if (found != null && type.IsAssignableFrom(typeof(TextAsset)) && textExts.Contains(ext))
                return new TextAsset(File.ReadAllBytes(found)) { name = file };
            Type art = type;
            if (type == typeof(Object))
                art = found == null ? null : imageExts.Contains(ext) ? Engine.FindType("UnityEngine.Texture2D") : audioExts.Contains(ext) ? Engine.FindType("UnityEngine.AudioClip") : null;
            // Images and audio are not decoded here: art types come back as empty objects built
            // with default constructor arguments and named after the file.
            return art != null && artTypes.Contains(art.Name) ? Blank(art, file) : null;
        }

        // a placeholder of an art type (a type without a parameterless constructor gets default arguments)
        static Object Blank(Type t, string name)
        {
            Object o;
            if (t.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(t);
            else
            {
                var ctor = t.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                o = (Object)ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray());
            }
            o.name = name;
            return o;
        }
    }
}
