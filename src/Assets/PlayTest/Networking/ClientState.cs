/*
 * Runs the client side of a session as a network state. Init caches the shared session manager,
 * network and messenger, and Enter depends on those. Enter marks the local role as client, drops
 * every connected peer except the session host and registers this object for network callbacks.
 * When the host peer reports disconnected, the host is removed from the session and control moves
 * to a newly built host transition state. The two manifest handlers exchange the session as a
 * dictionary: one answers a request with the local session, the other applies a received manifest.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Synerex {
    public class ClientState : NetworkState, PFNetworkDelegator {
        private PFSessionManager sm;
        private PFNetwork network;
        private PFMessenger messenger;
        
        public ClientState() {
            
        }
        
        private PFSession session;

        public override void Init() {
            sm = PFSessionManager.Shared();
            network = PFNetwork.SharedNetwork();
            messenger = PFMessenger.SharedMessenger();           
        }
        
        public override void Enter() {
            sm.Role = PFSessionRole.RoleClient;
            // The session is captured here and read by the callbacks and handlers below, so they
            // rely on Enter having run first.
            session = sm.Session;
            // remove all connected peers besides the host
            var peers = network.ConnectedPeers();
            foreach(string peerId in peers) {
                if(peerId != session.HostID) {
                    network.Disconnect(peerId);
                }
            }
            network.AddDelegator(this);
        }
        
        /// <summary>
        /// Accepts every incoming connection request without looking at the peer.
        /// </summary>
        public bool networkShouldAcceptConnection(PFNetwork network, string peerId) {
            return true;
        }

        public void networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route,
            bool available) {
        }

        public void networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state) {
            if (PFPeerState.kPFPeerStateDisconnected == state) {
                // Only the host's disconnect causes the state switch; other peers leaving produce
                // no action here.
                if (peerID == session.HostID) {
                    session.RemovePlayer(session.HostID);
                    sm.SwitchState(NetworkState.State<HostTransitionState>());
                }
            }
        }

        public void networkConnectionAttemptFailed(PFNetwork network, string peerID, string error) {
        }

        public void networkReconnectionFailed(PFNetwork network, string peerID) {
        }
        
        public void networkReceivedData(PFNetwork network, byte[] data, string peer) {
            
        }

        public void networkWillShutdown(PFNetwork network) {
        }

        // Event Handlers
        private void pf__getManifest(PFPortableData args, string sender) {
            // Replies to the sender with one item, the session as a dictionary, sent reliably.
            PFPortableData pdata = PFPortableData.PortableData();
            pdata.AddItem(session.Dictionary());
            messenger.sendReliableMessage("pf__sessionManifest", pdata, sender);
        }

        private void pf__sessionManifest(PFPortableData args, string sender) {
            Dictionary<string, object> dict = (Dictionary<string,object>)args.NextItem();
            // A manifest for a different session id is ignored.
            if(session.ID == (string)dict["id"]) {
                sm.Session.SetFromDictionary(dict);
            }
        }
    }
}
