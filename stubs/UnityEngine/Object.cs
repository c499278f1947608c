// Stand-in for UnityEngine.Object: identity, names, "destroyed equals null", Instantiate (deep copy of a GameObject
// hierarchy with its components' serialisable fields, references inside the copy remapped), Destroy at end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        int m_Id = ++nextId;
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return m_Id; }
        public override bool Equals(object o) { return o == null ? IsNull(this) : o is Object && (Object)o == this; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, null, null, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, position, rotation, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, null, null, parent); }

        static Object Clone(Object original, Vector3? pos, Quaternion? rot, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject src = comp != null ? comp.gameObject : original as GameObject;
            if (src == null)
            {   // an asset (ScriptableObject, texture...): plain copy of its fields
                // This is a shallow copy, so arrays, lists and other reference fields stay shared
                // with the original. Unity instead copies an asset's serialised data into new
                // objects.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_Id = ++nextId; copy.m_Destroyed = false; copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root;
            Engine.suspend++;
            try
            {
                root = CloneTree(src, map, pairs);
                root.name = src.name + "(Clone)";
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
                Transform t = root.transform;
                if (parent != null) t.SetParent(parent, false);
                if (pos.HasValue) t.position = pos.Value;
                if (rot.HasValue) t.rotation = rot.Value;
            }
            finally { Engine.suspend--; }
            Engine.RefreshTree(root);
            return comp != null ? (Object)map[comp] : root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag; go.layer = src.layer; go.m_Active = src.m_Active;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform) continue;
                Component nc = go.AddComponentRaw(c.GetType());
                map[c] = nc;
                pairs.Add(new KeyValuePair<Component, Component>(c, nc));
            }
            foreach (Transform ch in st.m_Children.ToArray())
                CloneTree(ch.gameObject, map, pairs).transform.SetParent(t, false);
            return go;
        }

        static readonly Type[] engineTypes = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            Behaviour b = from as Behaviour;
            if (b != null) ((Behaviour)to).m_Enabled = b.m_Enabled;
            for (Type t = from.GetType(); t != null && Array.IndexOf(engineTypes, t) < 0 && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields are copied too, unlike Unity, which copies only public fields
                    // and those marked with SerializeField. Any struct type counts as serialisable
                    // here, and dictionaries do not.
                    if (f.IsNotSerialized || f.IsInitOnly || !Serialisable(f.FieldType)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
                }
        }

        static bool Serialisable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return Serialisable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialisable(t.GetGenericArguments()[0]);
            return t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract;
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType) return v;
            object m;
            if (v is Object) return map.TryGetValue(v, out m) ? m : v;
            if (depth > 7) return null;
            Array a = v as Array;
            if (a != null)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            IList l = v as IList;
            if (l != null)
            {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            object n;
            try { n = Activator.CreateInstance(v.GetType(), true); } catch { return v; }
            for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && Serialisable(f.FieldType)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
            return n;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) Engine.delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
            else if (!Engine.toDestroy.Contains(obj)) Engine.toDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            Component c = obj as Component;
            GameObject go = c != null ? c.gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (Component c in go.m_Components)
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed) list.Add(c);
            }
            return list.ToArray();
        }
    }
}
