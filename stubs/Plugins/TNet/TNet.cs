// Stand-in for Tasharen Network (TNet 2.x API as the game calls it: global TNManager/TNObject/TNServerInstance,
// namespace TNet for Target, RFC, RCC, Serialization). Single-player local dispatch: nothing connects;
// TNObject.Send calls the matching [RFC] methods on its own GameObject at once, TNManager.CreateEx calls the
// registered [RCC] (which instantiates the prefab) locally, TNServerInstance.Stop has no server to stop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace TNet
{
    public enum Target { All, AllSaved, Others, OthersSaved, Host }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RFC : Attribute
    {
        public int id;
        public RFC() { }
        public RFC(int id) { this.id = id; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RCC : Attribute
    {
        public int id;
        public RCC(int id) { this.id = id; }
    }

    // Binary form of the values an RFC carries: a type byte then the value.
    public static class Serialization
    {
        public static void WriteInt(BinaryWriter bw, int value) { bw.Write(value); }
        public static int ReadInt(BinaryReader reader) { return reader.ReadInt32(); }

        public static void WriteObject(BinaryWriter bw, object obj)
        {
            if (obj == null) { bw.Write((byte)0); return; }
            if (obj is bool) { bw.Write((byte)1); bw.Write((bool)obj); }
            else if (obj is byte) { bw.Write((byte)2); bw.Write((byte)obj); }
            else if (obj is short) { bw.Write((byte)3); bw.Write((short)obj); }
            else if (obj is int) { bw.Write((byte)4); bw.Write((int)obj); }
            else if (obj is long) { bw.Write((byte)5); bw.Write((long)obj); }
            else if (obj is float) { bw.Write((byte)6); bw.Write((float)obj); }
            else if (obj is double) { bw.Write((byte)7); bw.Write((double)obj); }
            else if (obj is string) { bw.Write((byte)8); bw.Write((string)obj); }
            else if (obj is Vector2) { Vector2 v = (Vector2)obj; bw.Write((byte)9); bw.Write(v.x); bw.Write(v.y); }
            else if (obj is Vector3) { Vector3 v = (Vector3)obj; bw.Write((byte)10); bw.Write(v.x); bw.Write(v.y); bw.Write(v.z); }
            else if (obj is Quaternion) { Quaternion q = (Quaternion)obj; bw.Write((byte)11); bw.Write(q.x); bw.Write(q.y); bw.Write(q.z); bw.Write(q.w); }
            else if (obj is Color) { Color c = (Color)obj; bw.Write((byte)12); bw.Write(c.r); bw.Write(c.g); bw.Write(c.b); bw.Write(c.a); }
            else if (obj is byte[]) { byte[] b = (byte[])obj; bw.Write((byte)13); bw.Write(b.Length); bw.Write(b); }
            else if (obj is object[]) { object[] a = (object[])obj; bw.Write((byte)14); bw.Write(a.Length); foreach (object o in a) WriteObject(bw, o); }
            else if (obj is Enum) { bw.Write((byte)15); bw.Write(obj.GetType().AssemblyQualifiedName); bw.Write(Convert.ToInt64(obj)); }
            else
            {
                bw.Write((byte)16);
                bw.Write(obj.GetType().AssemblyQualifiedName);
                bw.Write(Newtonsoft.Json.JsonConvert.SerializeObject(obj));
            }
        }

        public static object ReadObject(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0: return null;
                case 1: return reader.ReadBoolean();
                case 2: return reader.ReadByte();
                case 3: return reader.ReadInt16();
                case 4: return reader.ReadInt32();
                case 5: return reader.ReadInt64();
                case 6: return reader.ReadSingle();
                case 7: return reader.ReadDouble();
                case 8: return reader.ReadString();
                case 9: return new Vector2(reader.ReadSingle(), reader.ReadSingle());
                case 10: return new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case 11: return new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case 12: return new Color(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                case 13:
                {
                    int n = reader.ReadInt32();
                    if (n < 0 || n > reader.BaseStream.Length - reader.BaseStream.Position) throw new InvalidDataException("Invalid byte[] length: " + n);
                    return reader.ReadBytes(n);
                }
                case 14:
                {
                    int n = reader.ReadInt32();
                    if (n < 0 || n > reader.BaseStream.Length - reader.BaseStream.Position) throw new InvalidDataException("Invalid array length: " + n);
                    object[] a = new object[n];
                    for (int i = 0; i < n; i++) a[i] = ReadObject(reader);
                    return a;
                }
                case 15: return Enum.ToObject(FindType(reader.ReadString()), reader.ReadInt64());
                case 16:
                {
                    Type t = FindType(reader.ReadString());
                    return Newtonsoft.Json.JsonConvert.DeserializeObject(reader.ReadString(), t);
                }
                default: throw new InvalidDataException("Unknown serialized type " + type);
            }
        }

        static Type FindType(string name)
        {
            Type t = Type.GetType(name);
            if (t == null) throw new InvalidDataException("Unknown type " + name);
            return t;
        }
    }
}

public static class TNManager
{
    static readonly Dictionary<int, MethodInfo> rccs = new Dictionary<int, MethodInfo>();

    /// <summary>
    /// Nothing in this stub sets isConnected to true, so it stays false and isHosting stays true;
    /// in TNet it is true while the client holds a connection to a server.
    /// </summary>
    public static bool isConnected { get; private set; }
    public static bool isHosting { get { return !isConnected; } }     // offline, this player is the host

    public static void Disconnect() { isConnected = false; }

    // Registers the static [RCC] methods of T.
    public static void AddRCCs<T>()
    {
        foreach (MethodInfo m in typeof(T).GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        {
            TNet.RCC a = (TNet.RCC)Attribute.GetCustomAttribute(m, typeof(TNet.RCC));
            if (a != null) rccs[a.id] = m;
        }
    }

    public static void RemoveRCCs<T>()
    {
        foreach (KeyValuePair<int, MethodInfo> p in new List<KeyValuePair<int, MethodInfo>>(rccs))
            if (p.Value.DeclaringType == typeof(T)) rccs.Remove(p.Key);
    }

    // Creates an object locally through RCC rccId: the RCC gets (prefab, args...) and returns the new object.
    public static GameObject CreateEx(int rccId, bool persistent, GameObject prefab, params object[] args)
    {
        MethodInfo m;
        if (!rccs.TryGetValue(rccId, out m))
        {
            Debug.LogWarning("TNManager: no RCC " + rccId + " registered; instantiating the prefab as is");
            return prefab != null ? UnityEngine.Object.Instantiate(prefab) : null;
        }
        object[] all = new object[(args == null ? 0 : args.Length) + 1];
        all[0] = prefab;
        if (args != null) Array.Copy(args, 0, all, 1, args.Length);
        try { return m.Invoke(null, all) as GameObject; }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    public static void Destroy(GameObject go) { if (go != null) UnityEngine.Object.Destroy(go); }
}

public class TNObject : MonoBehaviour
{
    public bool isMine { get { return true; } }    // offline every object belongs to this player
    public void Register() { }   // offline: nothing to announce to a server

    public void Send(byte rfcId, TNet.Target target, params object[] args) { Dispatch(null, rfcId, target, args); }
    public void Send(string rfcName, TNet.Target target, params object[] args) { Dispatch(rfcName, 0, target, args); }

    // Calls the [RFC] methods with that name (or id) on this object's behaviours; "Others" reaches nobody offline.
    void Dispatch(string name, int id, TNet.Target target, object[] args)
    {
        if (target == TNet.Target.Others || target == TNet.Target.OthersSaved) return;
        bool found = false;
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            if (mb == null) continue;
            foreach (MethodInfo m in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                TNet.RFC a = (TNet.RFC)Attribute.GetCustomAttribute(m, typeof(TNet.RFC));
                if (a == null || (name != null ? m.Name != name : a.id != id)) continue;
                found = true;
                try { m.Invoke(mb, args); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }
        }
        if (!found) Debug.LogError("TNObject: no RFC " + (name ?? id.ToString()) + " on " + gameObject.name);
    }
}

public static class TNServerInstance
{
    public static void Stop() { }   // offline: no server runs
}
