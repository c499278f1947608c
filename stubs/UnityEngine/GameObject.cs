// Stand-in for UnityEngine.GameObject: the hierarchy node holding components, active state, tag and layer,
// component lookup, [RequireComponent], SendMessage/BroadcastMessage by reflection, Find by name/path/tag.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true, m_DontDestroy, m_Asset;
        Transform m_Transform;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = (Transform)AddComponentRaw(typeof(Transform));
            Engine.objects.Add(this);
            if (components != null) foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return m_Active; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_Active || m_Destroyed) return false;
                Transform p = m_Transform.parent;
                return p == null ? !m_Asset : p.gameObject.activeInHierarchy;
            }
        }
        internal bool IsAsset { get { return m_Transform.root.gameObject.m_Asset; } }

        public void SetActive(bool value)
        {
            if (m_Active == value) return;
            m_Active = value;
            Engine.RefreshTree(this);
        }
        public void SetActiveRecursively(bool value)
        {
            m_Active = value;
            foreach (Transform c in m_Transform.m_Children.ToArray()) c.gameObject.SetActiveRecursively(value);
            Engine.RefreshTree(this);
        }
        /// <summary>
        /// Any string is compared as it stands, so an undefined tag gives false, unlike Unity,
        /// which reports an error for a tag that is not defined.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----
        internal Component AddComponentRaw(Type t)
        {
            Component c = (Component)Activator.CreateInstance(t, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (c is MonoBehaviour) Engine.behaviours.Add((MonoBehaviour)c);
            return c;
        }
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (FieldInfo f in rc.GetType().GetFields())
                {
                    object v = f.GetValue(rc);
                    foreach (Type req in v as Type[] ?? new[] { v as Type })
                        if (req != null && GetComponent(req) == null) AddComponent(req);
                }
            Component c = AddComponentRaw(t);
            if (c is MonoBehaviour) Engine.Refresh((MonoBehaviour)c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string className) { Type t = Engine.FindType(className); return t != null ? AddComponent(t) : null; }

        public Component GetComponent(Type t)
        {
            foreach (Component c in m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components) if (c.GetType().Name == type && !c.m_Destroyed) return c;
            return null;
        }
        public Component[] GetComponents(Type t) { var l = new List<Component>(); Collect(t, false, true, l); return l.ToArray(); }
        public T[] GetComponents<T>() { return Engine.Cast<T>(GetComponents(typeof(T))); }
        public Component GetComponentInChildren(Type t)
        {
            var l = new List<Component>(); Collect(t, true, false, l);
            return l.Count > 0 ? l[0] : null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type t) { return GetComponentsInChildren(t, false); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { var l = new List<Component>(); Collect(t, true, includeInactive, l); return l.ToArray(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Engine.Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
        public Component GetComponentInParent(Type t)
        {
            for (Transform p = m_Transform; p != null; p = p.parent)
                if (p.gameObject.activeInHierarchy) { Component c = p.gameObject.GetComponent(t); if (c != null) return c; }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

        void Collect(Type t, bool children, bool includeInactive, List<Component> l)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_Components) if (t.IsInstanceOfType(c) && !c.m_Destroyed) l.Add(c);
            if (children) foreach (Transform ch in m_Transform.m_Children) ch.gameObject.Collect(t, true, includeInactive, l);
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
        public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
        {
            bool any = false;
            for (Transform p = m_Transform; p != null; p = p.parent) any |= p.gameObject.Deliver(methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Broadcast(string methodName, object value)
        {
            bool any = Deliver(methodName, value);
            foreach (Transform ch in m_Transform.m_Children.ToArray()) any |= ch.gameObject.Broadcast(methodName, value);
            return any;
        }
        // calls methodName on every MonoBehaviour of this (active) object; false when none has it
        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b == null || b.m_Destroyed) continue;
                if (Engine.CallMessage(b, methodName, value)) any = true;
            }
            return any;
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject go in EngineHost.SceneObjects)
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--) { t = t.parent; if (t == null || t.name != parts[i]) break; }
                if (i < 0 && (!rooted || t.parent == null)) return go;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined just finds nothing and yields an empty array in this stub,
        /// unlike Unity, which throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (GameObject go in EngineHost.SceneObjects) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
            return l.ToArray();
        }
    }
}
