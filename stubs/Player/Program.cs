// Stand-in for the Unity player: loads the first scene, runs frames, and takes one command a line from stdin:
// send <object> <method> [arg|@object] | set <object> <component>.<field> <value> | key <KeyCode> | tap <x> <z> |
// drag <dx> <dz> | pinch <d> | pause [off] | wait <seconds> | show (menus, dialogs, label texts, pictures) | quit.
// End of input = quit.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;

public static class Program
{
    static int Main(string[] args)
    {
        Scenes.Register();
        EngineHost.LoadScene(args.Length > 0 ? args[0] : Scenes.First);   // a named scene (a test scene), else the first
        Frames(2);
        var lines = new BlockingCollection<string>();
        new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
        while (!EngineHost.QuitRequested)
        {
            string line;
            // interactive: the game runs in real time while waiting; piped input: commands run back to back
            if (!lines.TryTake(out line, Console.IsInputRedirected ? -1 : (int)(EngineHost.FrameStep * 1000)))
            {
                if (lines.IsCompleted) break;
                EngineHost.Frame();
                continue;
            }
            try { Run(line.Trim()); } catch (Exception e) { Console.WriteLine("error: " + e.Message); }
            Frames(2);
        }
        Application.Quit();
        EngineHost.Frame();
        return 0;
    }

    static void Frames(int n) { for (int i = 0; i < n && !EngineHost.QuitRequested; i++) EngineHost.Frame(); }

    static void Run(string line)
    {
        string[] w = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = w.Length > 3 ? string.Join(" ", w.Skip(3)) : null;
        switch (w[0])
        {
            case "send":
                {
                    GameObject go = Find(w[1]);
                    if (go == null) break;
                    UIButton button = go.GetComponent<UIButton>();   // a disabled NGUI button doesn't fire
                    if (button != null && !button.isEnabled) { Console.WriteLine(w[1] + " is disabled"); break; }
                    if (go.activeInHierarchy) { go.SendMessage(w[2], Parse(rest), SendMessageOptions.DontRequireReceiver); break; }
                    // a button wired to a script on an inactive object calls it directly, as NGUI's EventDelegate does
                    object arg = Parse(rest);
                    foreach (Component c in go.GetComponents<Component>())
                    {
                        MethodInfo m = c.GetType().GetMethod(w[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                        if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg });
                    }
                    break;
                }
            case "set":
                {
                    GameObject go = Find(w[1]);
                    if (go == null) break;
                    string[] cf = w[2].Split('.');
                    Component c = go.GetComponent(cf[0]);
                    if (c == null) { Console.WriteLine("no component " + cf[0]); break; }
                    Set(c, cf[1], rest ?? "");
                    break;
                }
            case "pause": EngineHost.Pause(w.Length < 2 || w[1] != "off"); break;   // the app to the background and back (home button)
            case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); break;
            case "tap": EngineHost.Tap(new Vector2(Float(w[1]), Float(w[2]))); break;
            case "drag": EngineHost.Drag(new Vector2(Float(w[1]), Float(w[2]))); View(); break;
            case "pinch": EngineHost.Pinch(Float(w[1])); View(); break;
            case "wait":
                {   // paced in real time so network replies can arrive
                    float end = Time.realtimeSinceStartup + Float(w[1]) - 0.0001f;
                    while (Time.realtimeSinceStartup < end && !EngineHost.QuitRequested) { EngineHost.Frame(); Thread.Sleep((int)(EngineHost.FrameStep * 1000)); }
                    break;
                }
            case "show": Show(); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    static GameObject Find(string name)
    {
        int n, at = name.LastIndexOf('#');   // name#n: the n-th object of that name (rows of a list), shown ones first
        if (at > 0 && int.TryParse(name.Substring(at + 1), out n)) name = name.Substring(0, at); else n = 1;
        GameObject go = (n == 1 ? GameObject.Find(name) : null) ?? EngineHost.SceneObjects.Where(g => g.name == name || Path(g) == name
            || Path(g).EndsWith("/" + name)).OrderBy(g => !g.activeInHierarchy).Skip(n - 1).FirstOrDefault();
        if (go == null) Console.WriteLine("no object " + name + (n > 1 ? "#" + n : ""));
        return go;
    }

    // a gesture takes three frames (fingers down, moved, lifted); then where the camera looks
    static void View()
    {
        Frames(3);
        Camera c = Camera.main;
        if (c != null) Console.WriteLine("camera: " + c.transform.position + " field of view " + c.fieldOfView.ToString("0.#"));
    }

    static float Float(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

    static object Parse(string s)
    {
        int i; float f; bool b;
        if (s == null) return null;
        if (s.StartsWith("@")) return Find(s.Substring(1));   // a button press that passes the button object (NGUI sends itself)
        if (int.TryParse(s, out i)) return i;
        if (float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f)) return f;
        if (bool.TryParse(s, out b)) return b;
        return s;
    }

    static void Set(object target, string member, string value)
    {
        const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(member, all | BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(target, Convert(value, f.FieldType)); return; }
            PropertyInfo p = t.GetProperty(member, all | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite) { p.SetValue(target, Convert(value, p.PropertyType), null); return; }
        }
        Console.WriteLine("no member " + member);
    }

    static object Convert(string s, Type t)
    {
        if (t.IsEnum) return Enum.Parse(t, s, true);
        return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        Console.WriteLine("scene: " + Application.loadedLevelName + "  time: " + Time.time.ToString("0.00"));
        foreach (GameObject go in EngineHost.SceneObjects.Where(g => g.activeInHierarchy))
        {
            if (go.CompareTag("Menu")) Console.WriteLine("menu: " + Path(go));
            // an on-screen (IMGUI) dialog only while it is shown
            if (go.CompareTag("Dialog") && go.GetComponents<Component>().OfType<IDialogRenderer>().All(d => d.isActive())) Console.WriteLine("dialog: " + Path(go));
        }
        foreach (GameObject go in EngineHost.SceneObjects.Where(g => g.activeInHierarchy))
            foreach (Component c in go.GetComponents<Component>())
            {
                Type t = c.GetType();
                FieldInfo f = t.GetField("text");
                PropertyInfo p = f == null ? t.GetProperties().FirstOrDefault(x => x.Name == "text" && x.GetIndexParameters().Length == 0) : null;
                object v = f != null && f.FieldType == typeof(string) ? f.GetValue(c)
                    : p != null && p.PropertyType == typeof(string) && p.CanRead ? p.GetValue(c, null) : null;
                if (v != null && (string)v != "") Console.WriteLine(Path(go) + ": " + v);
                // the pictures a widget shows (the profile editor's league logos and mascots)
                if (c is UISprite && !string.IsNullOrEmpty(((UISprite)c).spriteName)) Console.WriteLine(Path(go) + ": [sprite " + ((UISprite)c).spriteName + "]");
                if (c is UITexture && ((UITexture)c).mainTexture != null) Console.WriteLine(Path(go) + ": [texture " + ((UITexture)c).mainTexture.name + "]");
                if (c is UIButton && !((UIButton)c).isEnabled) Console.WriteLine(Path(go) + ": [disabled]");
            }
        foreach (string row in EngineHost.GuiRows) Console.WriteLine("gui: " + row);   // what OnGUI laid out (GUILayout)
    }

    static string Path(GameObject go)
    {
        string s = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) s = t.name + "/" + s;
        return s;
    }
}
