// Stand-in helper shared by the plug-in stand-ins (no plug-in of its own): native plug-ins answer through
// UnitySendMessage on a later frame; here their answers are queued and run on the next frame by a hidden object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginRunner : MonoBehaviour
{
    static PluginRunner instance;
    static readonly Queue<Action> queue = new Queue<Action>();

    // Runs the action during the next frame's Update.
    public static void Later(Action action)
    {
        if (instance == null)
        {
            GameObject go = new GameObject("PluginRunner");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PluginRunner>();
        }
        lock (queue) queue.Enqueue(action);
    }

    void Update()
    {
        int n;
        lock (queue) n = queue.Count;
        for (int i = 0; i < n; i++)
        {
            Action a;
            lock (queue) a = queue.Dequeue();
            try { a(); } catch (Exception e) { Debug.LogError("PluginRunner: " + e); }
        }
    }

    void OnDestroy() { if (instance == this) instance = null; }
}
