/*
 * Connects one shared route object over TCP to a relay server, identifies the local session to it,
 * and then exchanges framed relay messages: peer availability lists, data addressed to peer ids,
 * and disconnect notices. Enabling the route opens the socket and sends the identification record.
 * Tick polls the socket, and ReceivedData parses the bytes, keeping any cut-off message as
 * leftover bytes until the next read. Data messages carry a portable-data payload whose first int
 * selects connect, connect-response, disconnect or data handling. The connected and pending peer
 * sets are shared by the outbound calls and the inbound handlers, and each change is reported to
 * the delegator passed to StartupWithSessionId.
 */
using UnityEngine;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Synerex {
	public class WiFiRoute : NetworkRoute {
		/// <summary>
		/// The constructor is private and starts the route neither available nor enabled, so the
		/// instance comes from SharedRoute.
		/// </summary>
		private WiFiRoute() {
		    available = false;
		    enabled = false;
		}

		/// <summary>
		/// Created on the first SharedRoute call and returned by every later call.
		/// </summary>
		private static WiFiRoute instance = null;

	    /// <summary>
	    /// Receives peer availability, peer state and connection-failure callbacks; it is set in
	    /// StartupWithSessionId and cleared in Shutdown, so the handlers that call it need startup
	    /// first.
	    /// </summary>
	    private NetworkRouteDelegator delegator;
		private bool socketIsConnected;
		/// <summary>
		/// Bytes of a message that was cut off by the end of a read; ReceivedData puts them in
		/// front of the next chunk.
		/// </summary>
		private byte[] leftoverData;
		/// <summary>
		/// Peers with an established connection on this route; Send only delivers to these.
		/// </summary>
		private HashSet<string> connectedPeers = new HashSet<string>();
        /// <summary>
        /// Peers sent a connect request that has not yet been answered or timed out.
        /// </summary>
        private HashSet<string> pendingConnections = new HashSet<string>();

	    public byte[] LeftoverData {
            get { return leftoverData; }
            // Null becomes an empty array so that later Length checks read 0; ReceivedData clears
            // the buffer by assigning null here.
            set { 
                if(value == null) {
                    value = new byte[0];
                }
                leftoverData = value;
            }
        }
	    public bool SocketIsConnected {
            get { return socketIsConnected; }
            set { socketIsConnected = value; }
        }

        /// <summary>
        /// Acts only when the value changes. The early returns on a failed create or connect skip
        /// the assignment at the end, so a failed enable leaves enabled false.
        /// </summary>
        protected override void SetEnable(bool enableVal) {
            if(enableVal != enabled) {
                if(enableVal) {
                    Log.d("(PFNetworkRouteWiFi) Enabling route.");
                    socket = CreateSocket();
                    if (socket != null) {
                        ConnectSocket(socket);
                        if (!socketIsConnected) {
                            Log.w("(WiFiRoute) Unable to connect socket, disabling route.");
                            socket.Close();
                            socket = null;
                            return;
                        }
                    } else {
                        Log.w("(WiFiRoute) Unable to create socket, disabling route.");
                        return;
					}
                } else {
                    Log.d("(PFNetworkRouteWiFi) Disabling route.");
                    // Peers are told of the disconnect before the socket is closed, because
                    // DisconnectAll sends through that socket.
                    DisconnectAll();
                    available = false;
                    socket.Close();
                    socket = null;
                }
                
                enabled = enableVal;
            }
        }

        /// <summary>
        /// Going unavailable reports every listed peer as unavailable to the delegator before the
        /// list is emptied. In both directions the new flag is sent to the relay when the socket is
        /// connected.
        /// </summary>
        protected override void SetAvailable(bool availVal) {
            if(availVal != available) {
                available = availVal;
                
                if(available) {
                    Log.d("(PFNetworkRouteWiFi) Set to available.");
                } else {
                    Log.d("(PFNetworkRouteWiFi) Set to unavailable.");
                    
                    foreach(string peerId in availablePeers) {
                        delegator.routePeerChangedAvailabilty(this, peerId, false);
                    }
                    availablePeers.Clear();
                }
                if(socketIsConnected) {
                    sendRelayMessage(MsgType.kMsgTypeChangeAvailability, null, null);
                }
            }
        }

	    public static WiFiRoute SharedRoute() {
            if (instance == null) {
                instance = new WiFiRoute();
            }
            return instance;
        }

		/// <summary>
		/// Builds the record sent right after connecting: three UTF-8 strings, each with a one-byte
		/// length prefix (system id, session id, display name), then a mode byte and a 1/0
		/// availability byte. For example, the name "Ann" is written as 0x03 followed by its 3
		/// bytes.
		/// </summary>
		private void sendIdentification() {
			List<byte> bytes = new List<byte>();

			byte[] systemID = System.Text.UTF8Encoding.UTF8.GetBytes(PFNetwork.SystemIdentifier());
			byte[] sessID = System.Text.UTF8Encoding.UTF8.GetBytes(SessionID);
			byte[] dispName = System.Text.UTF8Encoding.UTF8.GetBytes(DisplayName);

			bytes.Add((byte)systemID.Length);
			bytes.AddRange(systemID);
			bytes.Add((byte)sessID.Length);
			bytes.AddRange(sessID);
			bytes.Add((byte)dispName.Length);
			bytes.AddRange(dispName);
			bytes.Add((byte)Mode);
			bytes.Add((byte)(Available ? 1 : 0));

			sendAllSocketData(bytes.ToArray());
		}
		
		/// <summary>
		/// Parses one message from the front of the buffer, then recurses on what follows, so one
		/// read that holds several messages is fully handled. Bytes left over from the previous
		/// read are joined in front first: 3 stored bytes plus a 10-byte read give a 13-byte buffer
		/// that is parsed from its start.
		/// </summary>
		private void ReceivedData(byte[] data) {
			if(leftoverData != null && leftoverData.Length > 0) {
				List<byte> bytes = new List<byte>(leftoverData.Length + data.Length);
				bytes.AddRange(leftoverData);
				bytes.AddRange(data);
				data = bytes.ToArray();
				LeftoverData = null;
			}

            // The reader throws UnderflowException when asked for more bytes than remain; the
            // catch below handles it.
            DataReader reader = DataReader.ReaderWithData(data);
            try {
    			MsgType type = (MsgType)reader.ReadUInt8();
                switch(type) {
                    // Layout: a byte that is read and ignored, a 16-bit count, then for each peer
                    // an id string, a name string and a byte where only 1 means available. All
                    // entries are parsed before any is applied, so a list cut off midway throws
                    // before any state changes and is parsed again in full later.
                    case MsgType.kMsgTypeAvailability : {
                        byte b = reader.ReadUInt8();
                        UInt16 count = reader.ReadUInt16();
                        List<Dictionary<string,object>> ary = new List<Dictionary<string, object>>((int)count);
                        for(int i = 0; i < count; ++i) {
                            string peerId = reader.ReadString();
                            string dispName = reader.ReadString();
                            bool availVal = reader.ReadUInt8() == 1;
                            Dictionary<string,object> dict = new Dictionary<string, object>();
                            dict["pid"] = peerId;
                            dict["name"] = dispName;
                            dict["available"] = availVal;
                            ary.Add(dict);
                        }
                        
                        foreach(var info in ary) {
                            var peerId = (string)info["pid"];
                            var dispName = (string)info["name"];
                            bool availVal = (bool)info["available"];
                            
                            // Only transitions reach the delegator; a peer already listed, or one
                            // marked unavailable that was not listed, triggers no callback. The
                            // display name is stored only when a peer becomes available.
                            if(availVal) {
                                if(!availablePeers.Contains(peerId)) {
                                    availablePeers.Add(peerId);
                                    if(!peerInfo.ContainsKey(peerId)) {
                                        peerInfo[peerId] = new Dictionary<string, object>();
                                    }
                                    peerInfo[peerId]["displayName"] = dispName;
                                    delegator.routePeerChangedAvailabilty(this, peerId, true);
                                }
                            } else {
                                if(availablePeers.Contains(peerId)) {
                                    availablePeers.Remove(peerId);
                                    delegator.routePeerChangedAvailabilty(this, peerId, false);
                                }
                            }
                        }
                    } break;
                    // A data message carries the sender's id, the sender's display name and a
                    // length-prefixed payload.
                    case MsgType.kMsgTypeData: {
                        var pid = reader.ReadString();
                        var dispName = reader.ReadString();
                        var payload = reader.ReadData();
                        
                        // This makes sure that we always know the display name of the remote peer, even if we didn't receive availability chnage
                        if(!peerInfo.ContainsKey(pid)) {
                            peerInfo[pid] = new Dictionary<string, object>();
                        }
                        peerInfo[pid]["displayName"] = dispName;
                        
                        receivedPayload(PFPortableData.PortableDataWithData(payload), pid);
                    } break;
                    // The relay reports a peer gone: it is removed from each set it was in, with
                    // one callback per set.
                    case MsgType.kMsgTypeDisconnected : {
                        var pid = reader.ReadString();
                        if(connectedPeers.Contains(pid)) {
                            connectedPeers.Remove(pid);                    
                            delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateDisconnected);
                        }
                        if(availablePeers.Contains(pid)) {
                            availablePeers.Remove(pid);
                            delegator.routePeerChangedAvailabilty(this, pid, false);
                        }
                    } break;
                    default: {
                        Log.w(string.Format("Unknown message type: %d", type));
                    } break;
                }
            }
            catch (UnderflowException ) {
                // At this point data starts at this message's type byte, because earlier messages
                // were passed on as remaining data. Saving it lets the next read retry the whole
                // message.
                LeftoverData = data;
                Log.i(string.Format("Leftover data: {0}", data.Length));
            }
            // Recursion runs only after a full parse; after an underflow the rest of the buffer is
            // already saved as leftover.
            if(leftoverData == null || LeftoverData.Length == 0) {
				byte[] remain = reader.RemainingData();
				if(remain != null && remain.Length > 0) {
					ReceivedData(remain);
				}
			}
		}
		
		/// <summary>
		/// The payload's first int selects the kind of payload; an unlisted kind is ignored without
		/// a log.
		/// </summary>
		private void receivedPayload(PFPortableData pdata, string pid) {
		    PayloadType payloadType = (PayloadType)(pdata.NextInt());
			switch(payloadType) {
			    // A request from a peer that is already connected is accepted again without asking
			    // the delegator or raising another state change; otherwise the delegator decides.
			    // In both cases a response of 1 or 0 is sent back.
			    case PayloadType.kPTConnect: {
			        // we received a connection request
			        bool connectionAccepted = false;
			        if(connectedPeers.Contains(pid)) {
			            connectionAccepted = true; // we're already connected to it
			        } else {
					    connectionAccepted = delegator.routeShouldAcceptConnection(this, pid);
    					if(connectionAccepted) {
    						connectedPeers.Add(pid);
	    					delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateConnected);
		    			}
		    		}
		    		PFPortableData resp = PFPortableData.PortableData();
		    		resp.AddInt((int)PayloadType.kPTConnectResponse);
		    		resp.AddInt(connectionAccepted ? 1 : 0);
		    		Log.d(string.Format("(WiFiRoute) Received connection request from {0}, responding with {1}", pid, connectionAccepted));
				    sendRelayMessage(MsgType.kMsgTypeData, new string[] {pid}, resp.GetBytes());
			    } break;
			    
			    case PayloadType.kPTConnectResponse: {
			        // A response counts only while the peer is pending, so one that arrives after
			        // CheckPendingConnection has timed the peer out is ignored. Any positive value
			        // means accepted.
			        if(pendingConnections.Contains(pid)) { // we might get a late response
			            pendingConnections.Remove(pid);
					    int success = pdata.NextInt();
					    if(success > 0) {
						    Log.d(string.Format("(WiFiRoute) Received connection response (YES) from {0}", pid));
						    if(!connectedPeers.Contains(pid)) {
							    connectedPeers.Add(pid);
							    delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateConnected);
						    }
					    } else {
						    Log.d(string.Format("(WiFiRoute) Received connection response (NO) from {0}", pid));
    						delegator.routeConnectionAttemptFailed(this, pid, "connectionAttemptRejected");
					    }
    				}
				} break;
				case PayloadType.kPTDisconnect : {
				    Log.d(string.Format("(WiFiRoute) Received disconnect notification from {0}", pid));
				    if(connectedPeers.Contains(pid)) {
				        connectedPeers.Remove(pid);
				        delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateDisconnected);
				    }
				} break;
				case PayloadType.kPTData : {
				    // The next item is the byte array that the sender's Send or SendToAll added
				    // after the kPTData marker.
				    byte[] data = (byte[])pdata.NextItem();
					delegator.routeReceivedData(this, pid, data);
				} break;
			}
		}
		
		/// <summary>
		/// Frames outgoing relay messages. An availability change is the type byte plus a 1/0 flag.
		/// A data message is the type byte, a recipient-count byte, each recipient as a length byte
		/// plus UTF-8 bytes, then a big-endian 16-bit payload length and the payload. For example,
		/// one recipient "ab" with a 4-byte payload gives: type, 0x01, 0x02, 'a', 'b', 0x00, 0x04,
		/// then the 4 bytes.
		/// </summary>
		private void sendRelayMessage(MsgType msgType, string[] to, byte[] data) {
			List<byte> bytes = new List<byte>();
			switch(msgType) {
				case MsgType.kMsgTypeChangeAvailability: {
				    writeByte((byte)msgType, bytes);
				    writeByte((byte)(available ? 1 : 0), bytes);
				} break;
				case MsgType.kMsgTypeData: {
				    writeByte((byte)msgType, bytes);
				    
				    // ids
				    writeByte((byte)to.Length, bytes);
				    foreach(var peerId in to) {
				        byte[] idStr = System.Text.UTF8Encoding.UTF8.GetBytes(peerId);
				        writeByte((byte)idStr.Length, bytes);
				        bytes.AddRange(idStr);
				    }
					
					// data
				    writeShort((short)data.Length, bytes);
				    bytes.AddRange(data);
				} break;
				default: {
				    Log.w(string.Format("(WiFiRoute) Unhandled relay msg type - {0}", msgType));
				} break;
			}
			sendAllSocketData(bytes.ToArray());
		}
		
		/// <summary>
		/// Send failures are logged and swallowed, so callers carry on without knowing; Tick
		/// rebuilds the socket when a receive fails.
		/// </summary>
		private void sendAllSocketData(byte [] data) {
		    try {
    			socket.Send(data);
			} catch(Exception ex) {
				Log.w("(WiFiRoute) Problem sending data over socket.");
				Debug.Log(ex.Message);
			}
		}
        
		/// <summary>
		/// Only the first call after construction or Shutdown stores the settings and clears peer
		/// state. Later calls change nothing until Shutdown resets Initialized.
		/// </summary>
		public override void StartupWithSessionId(string sessionID, string displayName, float connectTimeout, float disconnectTimeout, PFNetworkMode mode, NetworkRouteDelegator delegator) {
		    if(!Initialized) {
    			this.SessionID = sessionID;
    			this.DisplayName = displayName;
    			this.Mode = mode;
    			this.ConnectTimeout = connectTimeout;
    			this.DisconnectTimeout = disconnectTimeout;
    			peerInfo.Clear();
    			availablePeers.Clear();
    			connectedPeers.Clear();
    			pendingConnections.Clear();
    			this.delegator = delegator;
		    }
		    Initialized = true;
		}

		/// <summary>
		/// Resets the flags directly through the fields instead of through SetEnable. The socket is
		/// not closed here, and no relay messages or callbacks are sent.
		/// </summary>
		public override void Shutdown() {
		    if(Initialized) {
		        available = false;
		        enabled = false;
		        delegator = null;
		        LeftoverData = null;
		        peerInfo.Clear();
    			availablePeers.Clear();
    			connectedPeers.Clear();
    			pendingConnections.Clear();
		    }
		    Initialized = false;
		}

		public override void Send(byte[] data, string peerId, PFNetworkSendMode mode) {
		    // Data for a peer not in connectedPeers is logged and dropped.
		    if(!connectedPeers.Contains(peerId)) {
		        Log.w(string.Format("(WiFiRoute) Tried sending data to unconnected peer: {0}", peerId));
		        return;
		    }
		    PFPortableData pdata = PFPortableData.PortableData();
		    // The kPTData marker lets the receiver's receivedPayload tell user data apart from
		    // connect and disconnect payloads.
		    pdata.AddInt((int)PayloadType.kPTData);
		    pdata.AddItem(data);
		    sendRelayMessage(MsgType.kMsgTypeData, new string[] {peerId}, pdata.GetBytes());
		}

		public override void SendToAll(byte[] data, PFNetworkSendMode mode) {
		    // Builds one relay message addressed to every connected peer at once; when no peer is
		    // connected, nothing is sent.
		    if(connectedPeers.Count > 0) {
		        var targets = new List<string>();
		        foreach(var id in connectedPeers) {
		            targets.Add(id);
		        }
		        Log.d(string.Format("(WiFiRoute) Sending to {0}", string.Join(",", targets.ToArray())));
		        PFPortableData pdata = PFPortableData.PortableData();
		        pdata.AddInt((int)PayloadType.kPTData);
		        pdata.AddItem(data);
		        sendRelayMessage(MsgType.kMsgTypeData, targets.ToArray(), pdata.GetBytes());
		    }
		}

		public override void Connect(string peerId) {
		    // A second call for a peer that is already pending is refused. The peer is marked
		    // pending and the timeout coroutine is started on the manager object before the
		    // request goes out. The outcome arrives later as a kPTConnectResponse or as the
		    // timeout.
		    if(pendingConnections.Contains(peerId)) {
		        Log.w(string.Format("Already attempting connection to {0}", peerId));
		        return;
		    }
		    pendingConnections.Add(peerId);
		    SingletonScript<SynerexManager>.Instance.StartCoroutine(CheckPendingConnection(peerId, ConnectTimeout));
		    Log.d(string.Format("(PFNetworkRouteWiFi) Connecting to {0}.", peerId));
		    PFPortableData pdata = PFPortableData.PortableData();
		    pdata.AddInt((int)PayloadType.kPTConnect);
		    sendRelayMessage(MsgType.kMsgTypeData, new string[] { peerId }, pdata.GetBytes());
		}

		public override void Disconnect(string peerId) {
		    // The peer is notified, then removed and reported as disconnected at once, without
		    // waiting for any reply.
		    if(connectedPeers.Contains(peerId)) {
			    Log.d(string.Format("(PFNetworkRouteWiFi) Disconnecting from %@.", peerId));
			    PFPortableData pdata = PFPortableData.PortableData();
			    pdata.AddInt((int)PayloadType.kPTDisconnect);
			    sendRelayMessage(MsgType.kMsgTypeData, new string[] { peerId }, pdata.GetBytes());
			    connectedPeers.Remove(peerId);
			    delegator.routePeerChangeState(this, peerId, PFPeerState.kPFPeerStateDisconnected);
			}
		}

		public override void DisconnectAll() {
	        Log.d("(PFNetworkRouteWiFi) Disconnecting from [all connected].");
	        PFPortableData pdata = PFPortableData.PortableData();
	        pdata.AddInt((int)PayloadType.kPTDisconnect);
	        // The set is copied to an array for addressing before it is cleared below. One relay
	        // message reaches all connected peers.
	        List<string> targets = new List<string>(connectedPeers);
	        sendRelayMessage(MsgType.kMsgTypeData, targets.ToArray(), pdata.GetBytes());
	        foreach(var id in connectedPeers) {
	            delegator.routePeerChangeState(this, id, PFPeerState.kPFPeerStateDisconnected);
	        }
	        connectedPeers.Clear();
		}

		/// <summary>
		/// Reads only the bytes already buffered (socket.Available), so it does not wait when
		/// nothing has arrived. A zero-byte read means the relay closed the connection. That case,
		/// or any exception, closes the socket and builds and connects a new one, which sends the
		/// identification again.
		/// </summary>
		public override void Tick() {
		    if(enabled) {
		        try {
    		        int available = socket.Available;
    		        if(available > 0) {
    		            byte[] readBytes = new byte[available];
    					int bytesRead = socket.Receive(readBytes);
    					if (bytesRead == 0) {
    					    SocketIsConnected = false;
    					    socket.Shutdown(SocketShutdown.Both);
    					    socket.Close();
    					    socket = CreateSocket();
    					    ConnectSocket(socket);
    					} else {
    					    ReceivedData(readBytes);
    					}
    				}
		        } catch (Exception e) {
		            SocketIsConnected = false;
		            socket.Shutdown(SocketShutdown.Both);
		            socket.Close();
		            socket = CreateSocket();
		            ConnectSocket(socket);
		        }
		    }
		}

		/// <summary>
		/// Returns copies of the connected or pending sets; any other state logs a warning and
		/// returns an empty array.
		/// </summary>
		public override string[] PeersWithState(PFPeerState state) {
		    string[] peers = new string[0];
		    switch(state) {
		        case PFPeerState.kPFPeerStateConnected: {
		            List<string> conPeers = new List<string>(connectedPeers);
		            peers = conPeers.ToArray();
		        } break;
		        case PFPeerState.kPFPeerStateConnectPending: {
		            List<string> penPeers = new List<string>(pendingConnections);
		            peers = penPeers.ToArray();
		        } break;
		        default: {
		            Log.w(string.Format("(WiFiRoute) Requested unknown peerState ({0}).", state));
		        } break;
		    }
		    return peers;
		}

		public override PFNetworkRoute RouteID() {
		    return PFNetworkRoute.kPFNetworkRouteWiFi;
		}
		
		
		/// <summary>
		/// IPv4 TCP socket with NoDelay set, so small relay messages are sent at once instead of
		/// being batched.
		/// </summary>
		private Socket CreateSocket() {
		    Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
			return socket;
		}
		
		/// <summary>
		/// Connects to a fixed relay host and port. On success it marks the socket connected and
		/// sends the identification before any other message. A SocketException is logged and
		/// leaves SocketIsConnected unchanged; SetEnable checks that flag.
		/// </summary>
		private void ConnectSocket(Socket socket) {
			try {
				socket.Connect("203.0.113.10", 9001);
		        SocketIsConnected = true;
		        sendIdentification();
		    } catch(SocketException ex) {
				Log.w(string.Format("(WiFiRoute) Unable to connect socket. {0}", ex.ErrorCode));
			}
		}
		
		/// <summary>
		/// Waits ConnectTimeout seconds. If no response has removed the peer from the pending set
		/// by then, the peer is dropped and the delegator gets a timed-out failure.
		/// </summary>
		private IEnumerator CheckPendingConnection(string peerId, float delay) {
			yield return new WaitForSeconds(delay);
			Log.d(string.Format("(WiFiRoute) Checking pending connection: {0}", peerId));
			if(pendingConnections.Contains(peerId)) {
			    Log.d(string.Format("(WiFiRoute) Pending connection ({0}) was present, canceling.", peerId));
				pendingConnections.Remove(peerId);
				delegator.routeConnectionAttemptFailed(this, peerId, "connectionAttemptTimedOut");
			}
		}
		
		private static void writeByte(byte value, List<byte> data) {
			data.Add(value);
		}
	    /// <summary>
	    /// Converts to network (big-endian) byte order before taking the bytes, so 4 becomes 0x00
	    /// 0x04 on any host.
	    /// </summary>
	    private static void writeShort(short value, List<byte> data) {
	        Int16 val2 = IPAddress.HostToNetworkOrder(value);
	        write(BitConverter.GetBytes(val2),data);
	    }
	    
	    private static void writeInt(int value, List<byte> data) {
	        Int32 val2 = IPAddress.HostToNetworkOrder(value);
	        write(BitConverter.GetBytes(val2),data);
	    }
	    
	    /// <summary>
	    /// Reinterprets the float's IEEE bits as an int so they can be put into big-endian order
	    /// like an integer.
	    /// </summary>
	    private static void writeFloat(float value, List<byte> data) {
	        Int32 val1 = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
	        var val2 = IPAddress.HostToNetworkOrder(val1);
	        write(BitConverter.GetBytes(val2),data);
	    }

	    private static void writeDouble(double value, List<byte> data) {
	        Int64 val1 = BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
	        var val2 = IPAddress.HostToNetworkOrder(val1);
	        write(BitConverter.GetBytes(val2),data);
	    }

	    private static void write(byte[] value, List<byte> data) {
	        data.AddRange(value);
	    }
	}
}
