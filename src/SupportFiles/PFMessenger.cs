/*
 * Routes named messages over the shared network. Each outgoing message is packed as a portable
 * data list: the message name first, then the serialized payload when one is given. The list is
 * sent to one peer or to all connected peers, reliably or unreliably. Incoming data is unpacked
 * the same way and passed to the handler registered for that name, or to the delegator when no
 * handler matches. Enabling the single shared instance adds it as a network delegator and
 * disabling removes it. The send methods do nothing while disabled, and a network shutdown
 * disables it.
 */
using System;
using System.Collections.Generic;

namespace Synerex {
    public class PFMessenger : PFNetworkDelegator {
        private PFMessenger() {
            enabled = false;
            // debug, set true here, gates registration and receive logging. DebugMode is a
            // separate auto-property that only gates send logging.
            debug = true;
            messageHandlers = new Dictionary<string, PFMessageHandler>();
        }
        
        private bool enabled;
        private bool debug;

        public bool Enabled {
            get { return enabled; }
            set {
                // Returning early on no change means one setter call never adds the messenger to
                // the network's delegators twice.
                if (enabled == value) {
                    return;
                }
                if (value) {
                    if (debug) {
                        Log.d("(PFMessenger) Enabled");
                    }
                    PFNetwork.SharedNetwork().AddDelegator(this);
                } else {
                    // The disable message is logged whether or not debug is set.
                    Log.d("(PFMessenger) Disabled");
                    PFNetwork.SharedNetwork().RemoveDelegator(this);
                }
                enabled = value;
            }
        }

        public bool DebugMode {
            get; set;
        }

        private PFMessengerDelegator delegator;
        public PFMessengerDelegator Delegator {
            get { return delegator; }
            set { delegator = value; }
        }
        
        private static PFMessenger instance;
        /// <summary>
        /// Created on the first call; the same instance is returned afterwards.
        /// </summary>
        internal static PFMessenger SharedMessenger()
        {
            if(instance == null) {
                instance = new PFMessenger();
            }
            return instance;
        }

        private Dictionary<string, PFMessageHandler> messageHandlers = new Dictionary<string, PFMessageHandler>();

        public void RegisterMessage(string message, PFMessageHandler handler) {
            // Each name maps to one handler, so registering a name again replaces its previous
            // handler. One handler may serve several names.
            messageHandlers[message] = handler;
            if (debug) {
                Log.d(string.Format("(PFMessenger) Registered {0} to handle [{1}]", message, handler));
            }
        }

        public void UnregisterMessageHandler(PFMessageHandler handler) {
            // Keys are collected first and removed afterwards, because removing Dictionary entries
            // while enumerating it throws.
            var toRemove = new List<string>();
            foreach (var entry in messageHandlers) {
                // Delegate == compares target and method, so every name bound to an equal delegate
                // is removed.
                if (entry.Value == handler) {
                    toRemove.Add(entry.Key);
                }
            }
            foreach (var message in toRemove) {
                messageHandlers.Remove(message);
            }
            if (debug) {
                Log.d(string.Format("(PFMessenger) Unregistered handler: {0}", handler));
            }
        }

        public void sendMessage(string messageStr, PFPortableData data, string peerID) {
            if (Enabled) {
                try {
                    var pdata = PFPortableData.PortableData();
                    // Packs [name, payload bytes]. With null data the list has only the name, and
                    // the receiver hands its handler a null payload.
                    pdata.AddItem(messageStr);
                    if (data != null) {
                        pdata.AddItem(data.GetBytes());
                    }

                    PFNetwork.SharedNetwork().Send(pdata.GetBytes(), peerID, PFNetworkSendMode.kPFNetworkSendUnreliable);
                    if (DebugMode) {
                        Log.d("(Messenger) Sending [" + messageStr + "] unreliably to " + peerID);
                    }
                } catch (Exception ex) {
                    Log.e("(Messenger) Error sending message [" + messageStr + "].", ex);
                }
            }
        }

        public void broadcastMessage(string messageStr, PFPortableData data) {
            if (Enabled) {
                try {
                    var pdata = PFPortableData.PortableData();
                    pdata.AddItem(messageStr);
                    if (data != null) {
                        pdata.AddItem(data.GetBytes());
                    }

                    // Same packing as sendMessage; only the target (every connected peer) differs.
                    PFNetwork.SharedNetwork().SendToAll(pdata.GetBytes(), PFNetworkSendMode.kPFNetworkSendUnreliable);
                    if (DebugMode) {
                        Log.d("(Messenger) Sending [" + messageStr + "] unreliably to all.");
                    }
                } catch (Exception ex) {
                    Log.e("(Messenger) Error sending message [" + messageStr + "].", ex);
                }
            }
        }

        public void sendReliableMessage(string messageStr, PFPortableData data, string peerID) {
            if (Enabled) {
                try {
                    PFPortableData pdata = PFPortableData.PortableData();
                    pdata.AddItem(messageStr);
                    if (data != null) {
                        pdata.AddItem(data.GetBytes());
                    }

                    // Same as sendMessage except for reliable send mode.
                    PFNetwork.SharedNetwork().Send(pdata.GetBytes(), peerID, PFNetworkSendMode.kPFNetworkSendReliable);
                    if (DebugMode) {
                        Log.d("(Messenger) Sending [" + messageStr + "] reliably to " + peerID);
                    }
                } catch (Exception ex) {
                    Log.e("(Messenger) Error sending message [" + messageStr + "].", ex);
                }
            }
        }

        public void broadcastReliableMessage(string messageStr, PFPortableData data) {
            if (Enabled) {
                try {
                    PFPortableData pdata = PFPortableData.PortableData();
                    pdata.AddItem(messageStr);
                    if (data != null) {
                        pdata.AddItem(data.GetBytes());
                    }

                    // Same as broadcastMessage except for reliable send mode.
                    PFNetwork.SharedNetwork().SendToAll(pdata.GetBytes(), PFNetworkSendMode.kPFNetworkSendReliable);
                    if (DebugMode) {
                        Log.d("(Messenger) Sending [" + messageStr + "] reliably to all.");
                    }
                } catch (Exception ex) {
                    Log.e("(Messenger) Error sending message [" + messageStr + "].", ex);
                }
            }
        }
        
        public bool networkShouldAcceptConnection(PFNetwork network, string peerId) {
            // Declines every connection request it is asked about.
            return false;
        }

        public void networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available) {
            
        }

        public void networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state) {
            
        }

        public void networkConnectionAttemptFailed(PFNetwork network, string peerID, string error) {
            
        }

        public void networkReconnectionFailed(PFNetwork network, string peerID) {
            
        }

        public void networkReceivedData(PFNetwork network, byte[] data, string peerID) {
            var pdata = PFPortableData.PortableDataWithData(data);
            
            // get the split message string
            var messageStr = (string)pdata.ItemAtIndex(0);
            PFMessageHandler handler = null;
            // handler stays null when the name is not registered.
            messageHandlers.TryGetValue(messageStr, out handler);
            
            // get the payload if given
            PFPortableData payload = null;
            if (pdata.Items.Count > 1) {
                payload = PFPortableData.PortableDataWithData((byte[])pdata.ItemAtIndex(1));
            }

            if (debug) {
                Log.d(string.Format("(PFMessenger) Message [{0}] from {1}", messageStr, peerID));
            }

            if (handler != null) {
                // A message sent without data reaches its handler with a null payload.
                handler(payload, peerID);
            } else {
                if (debug) {
                    Log.d(string.Format("No handler registered for message [{0}].", messageStr));
                }
                
                // pass it off to the delegator for custom handling.
                if (Delegator != null) {
                    // Without a delegator an unhandled message is dropped after the optional log
                    // line.
                    Delegator.PFUnhandledMessage(messageStr, payload, peerID);
                }
            }
        }

        public void networkWillShutdown(PFNetwork network) {
            // Disabling first removes the messenger from the network's delegators. Handlers still
            // registered are kept and only cause a warning.
            Enabled = false;
            if (messageHandlers.Count > 0) {
                Log.w("(PFMessenger) All message handlers should be unregistered before shutting network down.");
            }
        }
    }
}
