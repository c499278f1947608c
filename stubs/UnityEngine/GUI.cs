// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIContent, Event). Nothing is drawn;
// GUI.Button returns true once when the host's tap of this frame lands inside its rect (groups, windows and areas
// offset the rect as in Unity). GUILayout has no layout pass: a plain one stacks its controls as rows (see below).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ScaleMode { ScaleToFit = 2 }

    public class GUIContent { } // the game only names it (a using alias)

    [Serializable]
    public class GUIStyleState
    {
        public Texture2D background;
    }

    [Serializable]
    public class GUIStyle
    {
        public string name = "";
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
        public static GUIStyle none { get { return new GUIStyle(); } }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { if (other != null) { name = other.name; fontSize = other.fontSize; normal = other.normal; } }
        public override string ToString() { return "GUIStyle '" + name + "'"; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle box = new GUIStyle { name = "box" }, label = new GUIStyle { name = "label" }, button = new GUIStyle { name = "button" },
            window = new GUIStyle { name = "window" };
        public GUIStyle[] customStyles = new GUIStyle[0];
        // the style of that name; a blank skin (placeholder art) gains a plain one the first time a name is asked
        public GUIStyle FindStyle(string styleName)
        {
            List<GUIStyle> all = new List<GUIStyle>(customStyles) { box, label, button, window };
            foreach (GUIStyle s in all)
                if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            GUIStyle made = new GUIStyle { name = styleName };
            List<GUIStyle> l = new List<GUIStyle>(customStyles) { made };
            customStyles = l.ToArray();
            return made;
        }
    }

    public sealed class GUILayoutOption
    {
        public readonly string kind;
        public readonly object value;
        internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        // set by the host for this frame's OnGUI pass: the tap's screen point (Unity screen coordinates, y up)
        internal static Vector2? TapThisFrame;
        static readonly Stack<Vector2> offsets = new Stack<Vector2>();
        static GUISkin currentSkin;
        public static GUISkin skin { get { if (currentSkin == null) currentSkin = ScriptableObject.CreateInstance<GUISkin>(); return currentSkin; } set { currentSkin = value; } }
        public static Color color = Color.white;
        public static int depth;
        public static bool enabled = true;
        public static Matrix4x4 matrix = Matrix4x4.identity;

        internal static Vector2 Offset { get { return offsets.Count > 0 ? offsets.Peek() : Vector2.zero; } }
        internal static void Push(Rect r) { offsets.Push(Offset + r.position); }
        internal static void Pop() { if (offsets.Count > 0) offsets.Pop(); }
        // the tap in GUI space (y down, through GUI.matrix's scale/offset) inside r: used up by this control
        internal static bool Hit(Rect r)
        {
            if (!enabled || TapThisFrame == null) return false;
            Vector2 p = new Vector2(TapThisFrame.Value.x, Screen.height - TapThisFrame.Value.y);
            if (matrix.m00 != 0f && matrix.m11 != 0f) p = new Vector2((p.x - matrix.m03) / matrix.m00, (p.y - matrix.m13) / matrix.m11);
            r.position += Offset;
            if (!r.Contains(p)) return false;
            TapThisFrame = null;
            return true;
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
        public static bool Button(Rect position, string text) { return Hit(position); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Hit(position); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Hit(position); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
        {
            Push(clientRect);
            try { func(id); } finally { Pop(); }
            return clientRect;
        }
        public static void BeginGroup(Rect position) { Push(position); }
        public static void BeginGroup(Rect position, string text, GUIStyle style) { Push(position); }
        public static void EndGroup() { Pop(); }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float w) { return new GUILayoutOption("Width", w); }
        public static GUILayoutOption Height(float h) { return new GUILayoutOption("Height", h); }
        public static GUILayoutOption MaxWidth(float w) { return new GUILayoutOption("MaxWidth", w); }
        public static GUILayoutOption ExpandWidth(bool e) { return new GUILayoutOption("ExpandWidth", e); }
        public static GUILayoutOption ExpandHeight(bool e) { return new GUILayoutOption("ExpandHeight", e); }

        // a plain layout, no layout pass: controls stack as full-width rows of their Height (20 by default) down from
        // the area's origin; each OnGUI call starts again at the top (horizontal groups and scroll views don't move it)
        internal static float row;
        static readonly Stack<float> rows = new Stack<float>();
        static Rect Next(GUILayoutOption[] options)
        {
            float h = 20f;
            foreach (GUILayoutOption o in options) if (o.kind == "Height") h = (float)o.value;
            row += h;
            return new Rect(0f, row - h, Screen.width, h);
        }

        public static void Label(string text, params GUILayoutOption[] options) { Next(options); EngineHost.GuiRows.Add(text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Next(options); EngineHost.GuiRows.Add(text); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Next(options); }
        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Rect r = Next(options);
            Vector2 c = r.center + GUI.Offset;
            EngineHost.GuiRows.Add("[" + text + "] tap " + (int)c.x + " " + (int)(Screen.height - c.y));
            return GUI.Hit(r);
        }
        public static void Space(float pixels) { row += pixels; }
        public static void FlexibleSpace() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static void BeginArea(Rect screenRect) { GUI.Push(screenRect); rows.Push(row); row = 0f; }
        public static void EndArea() { GUI.Pop(); if (rows.Count > 0) row = rows.Pop(); }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
    }
}
