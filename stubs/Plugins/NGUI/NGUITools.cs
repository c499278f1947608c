// Stand-in for NGUI's helpers: NGUITools, EventDelegate (a callback to a method by name, run by reflection)
// and BetterList<T> (NGUI's list with a public size).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class NGUITools
{
    // Destroys the object; a GameObject leaves its parent at once (so a "while childCount > 0" loop ends).
    public static void Destroy(UnityEngine.Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        UnityEngine.Object.Destroy(obj);
    }
}

public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

    // Calls target.methodName() (public or not, no parameters).
    public void Execute()
    {
        if (target == null || string.IsNullOrEmpty(methodName)) return;
        MethodInfo m = target.GetType().GetMethod(methodName,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        if (m == null) { Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName + "()"); return; }
        try { m.Invoke(target, null); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray()) if (d != null) d.Execute();
    }
}

public class BetterList<T> : IEnumerable<T>
{
    public T[] buffer = new T[0];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    public void Add(T item)
    {
        if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, size * 2));
        buffer[size++] = item;
    }

    public int IndexOf(T item) { return size == 0 ? -1 : Array.IndexOf(buffer, item, 0, size); }

    public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
    IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}
