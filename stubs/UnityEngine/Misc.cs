// Stand-in for Unity's Debug, PlayerPrefs, WWW/WWWForm, the inspector attributes, Screen, SystemInfo and
// LocationService. Debug writes lines to the console, PlayerPrefs persist to prefs.json in EngineHost.DataPath,
// WWW makes real HTTP requests, the device has no location service.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string prefix, object message) { Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString())); }
        public static void Log(object message) { Write("", message); }
        public static void Log(object message, Object context) { Write("", message); }
        public static void LogWarning(object message) { Write("[warn] ", message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogError(object message, Object context) { Write("[error] ", message); }
        public static void LogException(Exception exception) { Write("[error] ", exception); }
        /// <summary>
        /// Draws nothing here; Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static readonly object sync = new object();
        static string FilePath { get { return Path.Combine(EngineHost.DataPath, "prefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                        prefs = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? prefs;
                }
                return prefs;
            }
        }
        internal static void Reload() { lock (sync) prefs = null; }
        /// <summary>
        /// Every set or delete rewrites the file at once here, whereas Unity writes its preferences
        /// on Save or when the application quits.
        /// </summary>
        static void Set(string key, object value) { lock (sync) { Prefs[key] = value; Save(); } }
        static object Get(string key) { lock (sync) { object v; return Prefs.TryGetValue(key, out v) ? v : null; } }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue)
        { object v = Get(key); return v is long || v is int ? Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue)
        { object v = Get(key); return v is double || v is float ? Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string v = Get(key) as string; return v ?? defaultValue; }
        public static bool HasKey(string key) { lock (sync) return Prefs.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (sync) { Prefs.Remove(key); Save(); } }
        public static void Save()
        {
            lock (sync)
            {
                Directory.CreateDirectory(EngineHost.DataPath);
                string tmp = FilePath + ".tmp";
                File.WriteAllText(tmp, JsonConvert.SerializeObject(Prefs, Formatting.Indented));
                File.Move(tmp, FilePath, true);
            }
        }
    }

    public sealed class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();
        readonly string boundary = "----UnityForm" + Guid.NewGuid().ToString("N");
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        { files.Add(Tuple.Create(fieldName, contents ?? new byte[0], fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream")); }

        public Hashtable headers
        {
            get
            {
                Hashtable h = new Hashtable();
                h["Content-Type"] = files.Count == 0 ? "application/x-www-form-urlencoded" : "multipart/form-data; boundary=\"" + boundary + "\"";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                if (files.Count == 0)
                {
                    List<string> parts = new List<string>();
                    foreach (KeyValuePair<string, string> f in fields) parts.Add(WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value));
                    return Encoding.UTF8.GetBytes(string.Join("&", parts.ToArray()));
                }
                MemoryStream ms = new MemoryStream();
                Action<string> w = s => { byte[] b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); };
                foreach (KeyValuePair<string, string> f in fields)
                    w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Key + "\"\r\nContent-Type: text/plain; charset=\"utf-8\"\r\n\r\n" + f.Value + "\r\n");
                foreach (Tuple<string, byte[], string, string> f in files)
                {
                    w("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.Item1 + "\"; filename=\"" + f.Item3 + "\"\r\nContent-Type: " + f.Item4 + "\r\n\r\n");
                    ms.Write(f.Item2, 0, f.Item2.Length);
                    w("\r\n");
                }
                w("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    // A real HTTP request (HttpClient) started by the constructor; yield it in a coroutine to wait for the answer.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] body = new byte[0];
        string err;
        public readonly string url;

        public WWW(string url) : this(url, null, (Dictionary<string, string>)null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (!req.RequestUri.IsAbsoluteUri) throw new UriFormatException("Malformed URL: " + url); // Unity: an error, not a throw
                if (req.RequestUri.IsFile)   // file:///<path>: the local file (Valtelor's disc cache reads through WWW)
                { body = System.IO.File.ReadAllBytes("/" + url.Substring(7).TrimStart('/')); done = true; return; }
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                        else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
            }
            catch (Exception e) { err = e.Message; done = true; return; }
            client.SendAsync(req, cancel.Token).ContinueWith(t =>
            {
                try
                {
                    HttpResponseMessage r = t.Result;
                    body = r.Content.ReadAsByteArrayAsync().Result;
                    if ((int)r.StatusCode >= 400) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                catch (Exception e) { Exception b = e.GetBaseException(); err = b is TaskCanceledException ? "Aborted" : b.Message; }
                done = true;
            });
        }

        public override bool keepWaiting { get { return !done; } }
        public bool isDone { get { return done; } }
        public string error { get { return done ? err : null; } }
        public byte[] bytes { get { return done ? body : new byte[0]; } }
        public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); LoadImageIntoTexture(t); return t; } }
        public void LoadImageIntoTexture(Texture2D tex) { if (done && tex != null) tex.LoadImage(body); }
        /// <summary>
        /// Returns an empty clip named after the url and ignores both the downloaded bytes and the
        /// arguments, where Unity decodes the audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) { return new AudioClip { name = url }; }
        public void Dispose() { if (!done) cancel.Cancel(); }
        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3)
        { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }
    public sealed class HideInInspector : Attribute { }
    public sealed class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720 here and is never resized, and currentResolution's
        /// refresh rate is fixed too. Unity reports the real window or display.
        /// </summary>
        internal static int w = 1280, h = 720;
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static int sleepTimeout = -2;
        public static Resolution currentResolution { get { return new Resolution { width = w, height = h, refreshRate = 60 }; } }
    }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public static class SystemInfo
    {
        static string uid;
        // a hash of the machine id (or host and user name) and the data folder: the same on every run of one install;
        // two Players with their own UNITY_DATA_PATH are two devices
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (uid == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName + "/" + Environment.UserName;
                    seed += "/" + EngineHost.DataPath;
                    byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(seed));
                    uid = BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
                return uid;
            }
        }
        /// <summary>
        /// These are fixed values here, where Unity reports the device's own model and type.
        /// </summary>
        public static string deviceModel { get { return "PC"; } }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
        /// <summary>
        /// Taken from the garbage collector's figure for available memory, which can be a process
        /// or container limit rather than the installed RAM that Unity reports in megabytes.
        /// </summary>
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
    }

    public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

    public struct LocationInfo
    {
        public float latitude, longitude;
    }

    // a device without a location service: never enabled, Start fails
    public class LocationService
    {
        LocationServiceStatus st = LocationServiceStatus.Stopped;
        public bool isEnabledByUser { get { return false; } }
        public LocationServiceStatus status { get { return st; } }
        public LocationInfo lastData { get { return new LocationInfo(); } }
        public void Start() { st = LocationServiceStatus.Failed; }
        public void Stop() { st = LocationServiceStatus.Stopped; }
    }
}

namespace UnityEngine.UI
{
    // the game only opens the namespace: a placeholder so `using UnityEngine.UI;` resolves
    internal static class Placeholder { }
}
