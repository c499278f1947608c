/*
 * Gives a GameObject a uint id in a static table and routes remote calls to the [PFTNet.RFC]
 * methods of its components. Send runs the call here when the target includes this peer, and hands
 * it to PFTNManager.transport while connected. Callers look the object up with Find and call
 * Execute, which finds the methods by reflection over the components. Objects without an id get
 * one from a local counter in Start, or just before their first send.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// PFTNet network identity of a GameObject: sends remote function calls ([PFTNet.RFC] methods of the object's
/// components) to the peers; with no transport connected the calls that include this peer run at once.
/// </summary>
public class PFTNObject : MonoBehaviour
{
    private static Dictionary<uint, PFTNObject> objects = new Dictionary<uint, PFTNObject>();
    /// <summary>
    /// The counter is incremented before use, so the first automatic id is 0x80000001.
    /// </summary>
    private static uint lastSceneID = 0x80000000;

    public uint uid;
    public int ownerID;

    /// <summary>
    /// True whenever not connected, so a peer playing alone owns every object.
    /// </summary>
    public bool isMine { get { return !PFTNManager.isConnected || ownerID == PFTNManager.playerID; } }

    public static PFTNObject Find(uint id)
    {
        PFTNObject tno;
        objects.TryGetValue(id, out tno);
        return tno;
    }

    public void Register()
    {
        if (uid == 0) Register(++lastSceneID);
    }

    public void Register(uint id)
    {
        // Re-keying drops the old entry first; any object already under the new id is replaced in
        // the table.
        if (uid != 0) objects.Remove(uid);
        uid = id;
        objects[uid] = this;
    }

    void Start()
    {
        Register();
    }

    void OnDestroy()
    {
        PFTNObject tno;
        // Removes the entry only while it still points at this object, so an object that has since
        // taken the id keeps it.
        if (uid != 0 && objects.TryGetValue(uid, out tno) && tno == this) objects.Remove(uid);
    }

    public void Send(byte rfcId, PFTNet.Target target, params object[] objs)
    {
        Send(rfcId, null, target, objs);
    }

    public void Send(string rfcName, PFTNet.Target target, params object[] objs)
    {
        Send(0, rfcName, target, objs);
    }

    private void Send(int rfcId, string rfcName, PFTNet.Target target, object[] objs)
    {
        // Host while hosting, or while not connected (where isHosting is true), runs here and is
        // not sent; Others and OthersSaved are only sent.
        bool local = target == PFTNet.Target.All || target == PFTNet.Target.AllSaved
            || (target == PFTNet.Target.Host && PFTNManager.isHosting);
        if (local) Execute(rfcId, rfcName, objs);
        if (PFTNManager.isConnected && !(target == PFTNet.Target.Host && PFTNManager.isHosting))
        {
            // Ensures a nonzero uid before the peers are told which object to call.
            Register();
            PFTNManager.transport.SendRFC(uid, rfcId, rfcName, target, objs);
        }
    }

    /// <summary>Invokes the matching [PFTNet.RFC] methods on this object's components (by id, or by name when given).</summary>
    public void Execute(int rfcId, string rfcName, object[] objs)
    {
        foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
        {
            foreach (MethodInfo mi in mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // With a name the id is ignored; with no name and id 0 nothing matches, since
                // HasRFCId rejects 0.
                if (rfcName != null ? mi.Name != rfcName : !HasRFCId(mi, rfcId)) continue;
                if (!mi.IsDefined(typeof(PFTNet.RFC), true) || mi.GetParameters().Length != objs.Length) continue;
                // Every matching method of every component is invoked, not only the first.
                mi.Invoke(mb, objs);
            }
        }
    }

    private static bool HasRFCId(MethodInfo mi, int id)
    {
        foreach (PFTNet.RFC rfc in mi.GetCustomAttributes(typeof(PFTNet.RFC), true))
            if (rfc.id == id && id != 0) return true;
        return false;
    }
}
