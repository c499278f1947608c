using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// PFTNet: the game's own TNet-style layer (remote function calls, remote creation calls) over the PF/Synerex peers.
// With no transport plugged in (single player, or before a connection) every call runs locally at once.

namespace PFTNet
{
    /// <summary>Who receives a remote function call.</summary>
    public enum Target { All, AllSaved, Others, OthersSaved, Host }

    /// <summary>Marks a remote function call, found by id or by method name.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RFC : Attribute
    {
        public int id;
        public RFC() { }
        public RFC(int rid) { id = rid; }
    }

    /// <summary>Marks a static remote creation call: GameObject Method(GameObject prefab, args...).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class RCC : Attribute
    {
        public int id;
        public RCC(int rid) { id = rid; }
    }

    /// <summary>A network link that carries PFTNet calls to the other peers (plugged into PFTNManager.transport).</summary>
    public interface IPFTNTransport
    {
        bool isConnected { get; }
        bool isHosting { get; }
        int playerID { get; }
        void Connect();
        void Disconnect();
        void SendCreate(int rccId, GameObject prefab, uint objectID, bool persistent, object[] args);
        void SendRFC(uint objectID, int rfcId, string rfcName, Target target, object[] args);
        void SendDestroy(uint objectID);
    }

    /// <summary>Buffer limits for every TCP connection (global configs 47-49); the transport sets them on the socket it
    /// opens: the receive buffer (bytes), room for sendBufferCount such buffers to send, and how long a send may wait (s).</summary>
    public static class TcpProtocol
    {
        public static int maxBufferSize = 200;
        public static int sendBufferCount = 200;
        public static float sendBufferDelay = 200f;

        public static void SetMaxBufferSizeForAll(int size) { maxBufferSize = size; }
        public static void SetSendBufferCountForAll(int count) { sendBufferCount = count; }
        public static void SetSendBufferDelayForAll(float delay) { sendBufferDelay = delay; }
    }

    public static class UnityTools
    {
        /// <summary>Calls the named method, with these arguments, on every live MonoBehaviour that has it.</summary>
        public static void Broadcast(string methodName, params object[] parameters)
        {
            foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                MethodInfo mi = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (mi != null && mi.GetParameters().Length == parameters.Length)
                    mi.Invoke(mb, parameters);
            }
        }
    }
}

/// <summary>The PFTNet manager: creation, destruction and the RCC registry. Local while no transport is connected.</summary>
public static class PFTNManager
{
    public static PFTNet.IPFTNTransport transport = new PFTNet.TcpTransport();
    public static string serverAddress = "127.0.0.1"; // where the host's game server listens and its players connect
    public static int serverPort = 15834;             // FFClientPeer's port; both set at start from ApplicationSettings

    private static Dictionary<int, MethodInfo> rccs = new Dictionary<int, MethodInfo>();
    private static uint lastObjectID = 0;

    public static bool isConnected { get { return transport != null && transport.isConnected; } }
    public static bool isHosting { get { return !isConnected || transport.isHosting; } }
    public static int playerID { get { return isConnected ? transport.playerID : 0; } }

    public static void ConnectToGameServer()
    {
        if (transport != null) transport.Connect();
        else Debug.Log("PFTNManager: no transport, staying local");
    }

    public static void Disconnect()
    {
        if (transport != null) transport.Disconnect();
    }

    public static void AddRCCs<T>()
    {
        foreach (MethodInfo mi in RCCMethods(typeof(T)))
            foreach (PFTNet.RCC rcc in mi.GetCustomAttributes(typeof(PFTNet.RCC), false))
                rccs[rcc.id] = mi;
    }

    public static void RemoveRCCs<T>()
    {
        foreach (MethodInfo mi in RCCMethods(typeof(T)))
            foreach (PFTNet.RCC rcc in mi.GetCustomAttributes(typeof(PFTNet.RCC), false))
                rccs.Remove(rcc.id);
    }

    private static IEnumerable<MethodInfo> RCCMethods(Type type)
    {
        foreach (MethodInfo mi in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (mi.IsDefined(typeof(PFTNet.RCC), false)) yield return mi;
    }

    /// <summary>Creates an object through the RCC with that id on every peer (here at once).</summary>
    public static void CreateEx(int rccId, bool persistent, GameObject prefab, params object[] args)
    {
        uint id = ((uint)playerID << 24) | ++lastObjectID;
        OnCreate(rccId, prefab, id, playerID, args);
        if (isConnected) transport.SendCreate(rccId, prefab, id, persistent, args);
    }

    /// <summary>Runs an RCC for an object created locally or by a peer.</summary>
    public static GameObject OnCreate(int rccId, GameObject prefab, uint objectID, int ownerID, object[] args)
    {
        MethodInfo mi;
        if (!rccs.TryGetValue(rccId, out mi))
        {
            Debug.LogError("PFTNManager: no RCC registered with id " + rccId);
            return null;
        }
        object[] callArgs = new object[args.Length + 1];
        callArgs[0] = prefab;
        Array.Copy(args, 0, callArgs, 1, args.Length);
        GameObject go = mi.Invoke(null, callArgs) as GameObject;
        if (go != null)
        {
            PFTNObject tno = go.GetComponent<PFTNObject>();
            if (tno != null)
            {
                tno.ownerID = ownerID;
                tno.Register(objectID);
            }
        }
        return go;
    }

    /// <summary>A prefab a peer names: a Resources prefab, else one a live component links by that name.</summary>
    public static GameObject FindPrefab(string name)
    {
        GameObject prefab = name.Length > 0 ? Resources.Load<GameObject>(name) : null;
        if (prefab != null) return prefab;
        foreach (MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            foreach (FieldInfo fi in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                GameObject go = fi.FieldType == typeof(GameObject) ? fi.GetValue(mb) as GameObject : null;
                if (go != null && go.name == name) return go;
            }
        return null;
    }

    public static void Destroy(GameObject go)
    {
        PFTNObject tno = go.GetComponent<PFTNObject>();
        if (isConnected && tno != null) transport.SendDestroy(tno.uid);
        UnityEngine.Object.Destroy(go);
    }
}

/// <summary>The PFTNet game server a host peer runs (PFTNet.TcpServer on PFTNManager.serverAddress:serverPort).
/// Start's port is FFClientPeer's fixed 15834, the default of PFTNManager.serverPort: the server listens on that
/// setting, where the players connect; openPort (a router port mapping) has no part on one machine.</summary>
public static class PFTNServerInstance
{
    public static PFTNet.TcpServer server;

    public static bool isActive { get { return server != null; } }

    public static bool Start(int port, bool openPort)
    {
        Stop();
        try { server = new PFTNet.TcpServer(PFTNManager.serverAddress, PFTNManager.serverPort); }
        catch (System.Net.Sockets.SocketException ex)
        {
            Debug.LogWarning("PFTNServerInstance: cannot listen on port " + PFTNManager.serverPort + ": " + ex.Message);
            return false;
        }
        PFTNet.TcpPump.Ensure();
        return true;
    }

    public static void Stop()
    {
        if (server == null) return;
        server.Stop();
        server = null;
    }
}
