/*
 * Serializable record of a peer id with last-received and last-sent packet times as
 * auto-properties; its two peer methods do nothing.
 */
using UnityEngine;

[System.Serializable]
public class PFConnection {
    public PFConnection() {
        
    }

    public string PeerId {
        get; set;
    }
    
    public float LastPacketRecv {
        get; set;
    }
    
    public float LastPacketSent {
        get; set;
    }
    
    public static void connectionWithPeer(string peerId) {
        
    }
    
    public void initWithPeer(string peerId) {
        
    }
}
