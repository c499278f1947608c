/*
 * Runs a network route whose peers are all reached through one TCP connection to a relay server,
 * exposed as a single lazily created instance. Enabling opens and connects the socket and sends an
 * identification record. Each Tick then polls the socket and passes the bytes it reads to
 * ReceivedData. ReceivedData parses relay messages, holds incomplete ones in LeftoverData, and
 * hands data messages to receivedPayload to handle connect, response, disconnect and application
 * payloads. connectedPeers, pendingConnections and the inherited availablePeers and peerInfo hold
 * the shared state, and each change to a peer is reported to the delegator stored by
 * StartupWithSessionId.
 */
using System;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Collections;
using System.Collections.Generic;

namespace Synerex {
	public class InternetRoute : NetworkRoute {

		/// <summary>
		/// The setter turns null into an empty array, so clearing through the property leaves a
		/// zero-length buffer rather than null; ReceivedData therefore tests for both.
		/// </summary>
		public byte[] LeftoverData {
			get { return leftoverData; }
			set { 
				if(value == null)
					value = new byte[0];
				leftoverData = value; 
			}
		}

		private NetworkRouteDelegator delegator = null;
		private bool socketIsConnected = false;
		/// <summary>
		/// Holds the bytes of a message that was not complete when it was read; they are put in
		/// front of the next chunk received.
		/// </summary>
		private byte[] leftoverData = null;
		/// <summary>
		/// Holds peers whose connection was accepted in either direction; Send only delivers to ids
		/// in this set.
		/// </summary>
		private HashSet<string> connectedPeers = new HashSet<string>();
		/// <summary>
		/// Holds peers we sent a connect request to and that have neither answered nor timed out.
		/// </summary>
		private HashSet<string> pendingConnections = new HashSet<string>();

		private static InternetRoute instance = null;
		
		public bool SocketIsConnected { get { return socketIsConnected; } set { socketIsConnected = value; } }

		/// <summary>
		/// The route starts disabled and unavailable; callers obtain it through SharedRoute.
		/// </summary>
		private InternetRoute() {
			available = false;
			enabled = false;
		}

		// / PFNetworkRoute Impl ------------

		protected override void SetEnable(bool enableVal) {
			// A failed enable returns before the flag is assigned, so enabled stays false. On
			// disable, Available is set while enabled is still true, because the Available setter
			// ignores calls on a disabled route; this also lets the availability change reach the
			// relay before the socket is closed.
			if(enableVal != enabled) {
				if(enableVal) {
					Log.d("(PFNetworkRouteInternet) Enabling route.");
					this.socket = CreateSocket();
					if(socket != null) {
						ConnectSocket(socket);
						// ConnectSocket swallows SocketException and leaves this flag false, so
						// the flag is the only sign that the connect failed.
						if(!socketIsConnected) {
							Log.w("(InternetRoute) Unable to connect socket, disabling route.");
							socket.Close();
							socket = null;
							return;
						}
					}
					else {
						Log.w("(InternetRoute) Unable to create socket, disabling route.");
						return;
					}
				}
				else {
					Log.d("(PFNetworkRouteInternet) Disabling route.");
					DisconnectAll();
					this.Available = false;
					
					socket.Close();
					socket = null;
					this.SocketIsConnected = false;
				}
				this.enabled = enableVal;	
			}
		}

		/// <summary>
		/// Going unavailable reports every known peer as unavailable and then forgets them. Either
		/// change is then sent to the relay as a one-byte flag, but only while the socket is
		/// connected.
		/// </summary>
		protected override void SetAvailable(bool availVal) {
			if(availVal != available) {
				this.available = availVal;
				if(available == true) {
					Log.d("(PFNetworkRouteInternet) Set to available."); 
				} else {
					Log.d("(PFNetworkRouteInternet) Set to unavailable.");
					//Tell each available peer that we've become unavailable
					foreach(string pid in availablePeers) {
						this.delegator.routePeerChangedAvailabilty(this, pid, false);
					}
					availablePeers.Clear ();
				}

				if(socketIsConnected) {
					sendRelayMessage(MsgType.kMsgTypeChangeAvailability, null, null);
				}
			}
		}

		/// Singleton object management
		public static InternetRoute SharedRoute() {
			if(instance == null) {
				instance = new InternetRoute();
			}
			return instance;
		}

		private void sendIdentification() {
			string sysID = PFNetwork.SystemIdentifier();
	
			Log.i("InternetRoute :: Sending Identification");
			Log.d("Identification values: SessionID {0} Identifier {1} Display Name {2}", SessionID, sysID, this.DisplayName);
	
			//[<sysID size(1 bytes)>][<sysID>][<sessionID size(1 byte)>][<sessionID>][<displayName size(1 byte)>][<displayName>][<PFNetworkMode>][<availability>]
			List<byte> data = new List<byte>();
			// Each string gets a one-byte length prefix, so a system id "ab" is written as 0x02
			// 'a' 'b'. The mode and the availability flag (1 or 0) follow as single bytes.
			byte[] sysIDData = Encoding.UTF8.GetBytes(sysID);
			byte[] sessionIDData = Encoding.UTF8.GetBytes(SessionID);
			byte[] displayNameData = Encoding.UTF8.GetBytes(this.DisplayName);
			data.Add((byte)sysIDData.Length);
			data.AddRange(sysIDData);
			data.Add((byte)sessionIDData.Length);
			data.AddRange(sessionIDData);
			data.Add((byte)displayNameData.Length);
			data.AddRange(displayNameData);
			data.Add((byte)this.Mode);
			data.Add((byte)(this.Available ? 1 : 0));
			this.sendAllSocketData(data.ToArray());
		}

		/// <summary>
		/// Parses one relay message from the front of the buffer. If the buffer runs out
		/// mid-message, the whole combined buffer is saved for the next call. After a full parse,
		/// any bytes left over are parsed recursively, so one chunk can yield several messages.
		/// Example: a chunk holding a 10-byte message plus 4 bytes of the next one handles the
		/// first, then the recursive call underflows and keeps the 4 bytes as leftover.
		/// </summary>
		private void ReceivedData(byte[] data) {
			Log.i("Received data for parsing");
			Log.d("Received data length: {0}", data.Length);
			// If there was leftover data check and see if we can append the last
			// message and then make sure to clear the leftover data
			if(leftoverData != null && leftoverData.Length != 0) {
				Log.i("There was data leftover from last message... adding it to the current message.");
				Log.d("Leftover data length: {0}", leftoverData.Length);
				List<byte> result = new List<byte>(leftoverData.Length+data.Length);
				result.AddRange(leftoverData);
				result.AddRange(data);
				data = result.ToArray();
				Log.i("Combined leftover data with newest message");
				Log.d("Combined data length: {0}", data.Length);

				// The leftover is cleared before parsing so that a full parse leaves it empty; an
				// underflow sets it again to the combined data.
				LeftoverData = null;
			}

			DataReader reader = DataReader.ReaderWithData(data);
			try {
				MsgType type = (MsgType)reader.ReadUInt8();
				Log.d("MessageType: {0}", type);
				
				switch(type) {
				case MsgType.kMsgTypeAvailability:
				{
					//[1 byte:type][1 byte:number][var string:pid][var string:disp][1byte:availability]
					byte msgID = reader.ReadUInt8();
					// A one-byte field comes before this 16-bit peer count.
					ushort num = reader.ReadUInt16();
					Log.i("Received availability message for {0} peers", num);

					// All records are parsed before any of them is acted on. A short buffer
					// therefore throws before any peer state changes, and the full message is
					// retried later.
					List<Dictionary<string, object>> msgPeers = new List<Dictionary<string, object>>(num);
					for(int i=0; i<num; i++) {
						string pid		= reader.ReadString();
						string displayName	= reader.ReadString();
						bool available	= (reader.ReadUInt8() == 1);
						
						Dictionary<string, object> peer = new Dictionary<string, object>();
						peer["pid"] = pid;
						peer["name"] = displayName;
						peer["available"] = available;
						msgPeers.Add(peer);
						
						Log.i("Peer information :: PeerId: {0} Name: {1} Available: {2}", pid, displayName, available);
					}

					//Automatically add own availability as well so we don't duplicate code in SynerexManager
					Dictionary<string, object> me = new Dictionary<string, object>();
					// Our own entry is added so that local availability goes through the same
					// delegator path as remote peers.
					me["pid"] 		= PFNetwork.SystemIdentifier();
					me["name"]		= DisplayName;
					me["available"] = Available;
					msgPeers.Add(me);

					// Run through the message and take appropriate actions
					foreach(Dictionary<string, object> peer in msgPeers) {
						string peerId 		= (string)peer["pid"];
						string displayName 	= (string)peer["name"];
						bool available 		= (bool)peer["available"];

						//The availablePeers set is used to determine which of the peers we've
						//already see and/or have participated with
						if(available) {
							if(!availablePeers.Contains(peerId)) {
								availablePeers.Add(peerId);
								if(!this.peerInfo.ContainsKey(peerId))
									peerInfo[peerId] = new Dictionary<string, object>();
								this.peerInfo[peerId]["displayName"] = displayName;
								delegator.routePeerChangedAvailabilty(this, peerId, true);
							}
						}
						else {
							if(availablePeers.Contains(peerId)) {
								availablePeers.Remove(peerId);
								delegator.routePeerChangedAvailabilty(this, peerId, false);
							}
						}
					}
				}
					break;
				case MsgType.kMsgTypeData:
				{
					//[1 byte:type][string:pid_from][string:disp_from][rest:payload]
					string from = reader.ReadString();
					string displayNameFrom = reader.ReadString();
					Log.i("Received data message from {0}", displayNameFrom);


					byte[] payload = reader.ReadData();
					if(!this.peerInfo.ContainsKey(from))
						this.peerInfo[from] = new Dictionary<string, object>();
					this.peerInfo[from]["displayName"] = displayNameFrom;
					receivedPayload(PFPortableData.PortableDataWithData(payload), from);
				}
					break;
				case MsgType.kMsgTypeDisconnected:
				{
					// The peer is removed from the connected and the available sets separately,
					// with a callback for each set it was in.
					string who = reader.ReadString();
					Log.d("Peer ({0}) disconnected", who);
					
					if(connectedPeers.Contains(who)) {
						connectedPeers.Remove(who);
						this.delegator.routePeerChangeState(this, who, PFPeerState.kPFPeerStateDisconnected);
					}
					if(availablePeers.Contains(who)) {
						availablePeers.Remove(who);
						this.delegator.routePeerChangedAvailabilty(this, who, false);
					}
				}
					break;
				default:
					Log.w(string.Format("Unknown message type: {0}", type));
					break;
				}
			} catch(UnderflowException) {
				// The whole buffer, including the already-read type byte, is kept so the message
				// can be parsed from its start once more bytes arrive.
				LeftoverData = data;
				Log.i(string.Format("Leftover data: {0}", data.Length));
			}

			//If there is leftover data process it
			if( (leftoverData == null) || (LeftoverData.Length == 0) ) {
				byte[] remaining = reader.RemainingData();
				if(remaining != null && remaining.Length != 0) {
					ReceivedData(remaining);
				}
			}
		}

		private void receivedPayload(PFPortableData pdata, string pid) {
			// The first int of every payload selects its kind; the fields after it depend on that
			// kind.
			PayloadType pType = (PayloadType)pdata.NextInt();
			Log.d("Received paylod with type: {0}", pType);
			switch(pType) {
			case PayloadType.kPTConnect:
			{
				bool shouldAccept = false;
				Log.i("Received connect message");

				// I'm already connected to the peer so immediately send back an accept message
				if(connectedPeers.Contains(pid)) {
					Log.i("Already connected to peer id {0}...", pid);
					shouldAccept = true;
				}
				else {
					shouldAccept = delegator.routeShouldAcceptConnection(this, pid);
					if(shouldAccept) {
						connectedPeers.Add(pid);
						this.delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateConnected);
					}
				}

				PFPortableData connResp = PFPortableData.PortableData();
				connResp.AddInt((int)PayloadType.kPTConnectResponse);
				connResp.AddInt(shouldAccept ? 1 : 0);

				Log.d("(InternetRoute) Received connection request from {0}, responding with {1}", pid, shouldAccept);
				sendRelayMessage(MsgType.kMsgTypeData, new string[]{pid}, connResp.GetBytes());
			}
				break;
			case PayloadType.kPTConnectResponse:
				// Responses from peers that are not pending, such as those arriving after the
				// timeout removed them, are ignored.
				if(pendingConnections.Contains(pid)) {
					pendingConnections.Remove(pid);

					// They accepted our connection request...
					if(pdata.NextInt() > 0) {
						Log.d("(InternetRoute) Received connection response (YES) from {0}", pid);
						if(!connectedPeers.Contains(pid)) {
							connectedPeers.Add(pid);
							this.delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateConnected);
						}
					}
					// Otherwise they rejected our attempt to connect
					else {
						Log.d("(InternetRoute) Received connection response (NO) from {0}", pid);
						this.delegator.routeConnectionAttemptFailed(this, pid, "connectionAttemptRejected");
					}
				}

				break;
			case PayloadType.kPTDisconnect:
				Log.d("(InternetRoute) Received disconnect notification from {0}", pid);
				if(connectedPeers.Contains(pid)) {
					connectedPeers.Remove(pid);
					this.delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateDisconnected);
				}
				break;
			case PayloadType.kPTData:
				// The item read here is the byte array that Send and SendToAll added with AddItem.
				this.delegator.routeReceivedData(this, pid, (byte[])pdata.NextItem());
				break;
			default:
				break;
			}
		}
				
		/// <summary>
		/// Builds [type][flag] for an availability change. For data it builds [type][recipient
		/// count byte][per recipient: length byte, UTF-8 id][16-bit big-endian length][payload].
		/// Example: one recipient "p1" and a 5-byte payload give 01h, 02h 'p' '1', 00h 05h, then
		/// the 5 bytes, after the type byte.
		/// </summary>
		private void sendRelayMessage(MsgType msgType, string[] to, byte[] data) {
			//Construct and send the message payload
			List<byte> message = new List<byte>();
			switch(msgType) {
			case MsgType.kMsgTypeChangeAvailability:
				writeByte((byte)msgType, message);
				writeByte((byte)(this.available ? 1 : 0), message);
				break;
			case MsgType.kMsgTypeData:
			{
				writeByte((byte)msgType, message);
				
				// Write recipients
				writeByte((byte)to.Length, message);
				foreach(string pid in to) {
					byte[] pidData = Encoding.UTF8.GetBytes(pid);
					writeByte((byte)pidData.Length, message);
					message.AddRange(pidData);
				}

				writeShort((short)data.Length, message);
				message.AddRange(data);
			}
				break;
			default:
				Log.w(string.Format("(InternetRoute) Unhandled relay msg type - {0}", msgType));
				break;
			};

			sendAllSocketData(message.ToArray());
		}

		private void sendAllSocketData(byte[] data) {
			try {
				// Only SocketException is caught; a send error is logged and the message is
				// dropped.
				this.socket.Send(data);
			} catch(SocketException ex) {
				Log.e("(InternetRoute) Problem sending data over socket:{0}", ex);
			}
		}

		/// <summary>
		/// State is reset only while uninitialized, so a repeated call keeps the existing session,
		/// name, mode and delegator.
		/// </summary>
		public override void StartupWithSessionId(string sessionID, string displayName, float connectTimeout, float disconnectTimeout, PFNetworkMode mode, NetworkRouteDelegator delegator) {
			if(this.Initialized == false) {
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

			this.Initialized = true;
		}

		public override void Shutdown() {
			if(this.Initialized) {
				// Availability must drop before the route is disabled, because the Available
				// setter does nothing once enabled is false.
				this.Available = false;
				this.Enabled = false;

				this.delegator = null;
				this.LeftoverData = null;

				peerInfo.Clear();
				availablePeers.Clear();
				connectedPeers.Clear();
				pendingConnections.Clear();
			}

			this.Initialized = false;
		}

		/// <summary>
		/// The send mode is not used. The payload is [kPTData][data item], addressed to one peer.
		/// </summary>
		public override void Send(byte[] data, string peerId, PFNetworkSendMode mode) {
			if(!connectedPeers.Contains(peerId)) {
				Log.w("(InternetRoute) Tried sending data to unconnected peer: {0}", peerId);
				return;
			}
			
			PFPortableData fullPayload = PFPortableData.PortableData();
			fullPayload.AddInt((int)PayloadType.kPTData);
			fullPayload.AddItem(data);
			sendRelayMessage(MsgType.kMsgTypeData, new string[]{peerId}, fullPayload.GetBytes());
		}

		/// <summary>
		/// A single relay message is addressed to every connected peer; nothing is sent if no peer
		/// is connected.
		/// </summary>
		public override void SendToAll(byte[] data, PFNetworkSendMode mode) {
			if(connectedPeers.Count > 0) {
				List<string> pids = new List<string>();
				foreach(string pid in connectedPeers) {
					pids.Add(pid);
				}
				Log.d("(InternetRoute) Sending to {0}", string.Join(",", pids.ToArray()));
				
				PFPortableData fullPayload = PFPortableData.PortableData();
				fullPayload.AddInt((int)PayloadType.kPTData);
				fullPayload.AddItem(data);
				sendRelayMessage(MsgType.kMsgTypeData, pids.ToArray(), fullPayload.GetBytes());
			}
		}

		/// <summary>
		/// A duplicate call while a request is pending is ignored. Otherwise the peer is marked
		/// pending and a timeout coroutine starts on the manager before the connect payload is
		/// sent.
		/// </summary>
		public override void Connect(string peerId) {
			if(pendingConnections.Contains(peerId)) {
				Log.w("Already attempting connection to {0}", peerId);
				return;
			}



			pendingConnections.Add(peerId);
			SingletonScript<SynerexManager>.Instance.StartCoroutine(CheckPendingConnection(peerId, ConnectTimeout));
			Log.d("(PFNetworkRouteInternet) Connecting to {0}.", peerId);

			PFPortableData connData = PFPortableData.PortableData();
			connData.AddInt((int)PayloadType.kPTConnect);
			sendRelayMessage(MsgType.kMsgTypeData, new string[]{peerId}, connData.GetBytes());
		}

		/// <summary>
		/// The peer is notified first and then removed locally; ids that are not connected are
		/// ignored.
		/// </summary>
		public override void Disconnect(string peerId) {
			if(connectedPeers.Contains(peerId)) {
				Log.d("(PFNetworkRouteInternet) Disconnecting from {0}.", peerId);
				
				PFPortableData data = PFPortableData.PortableData();
				data.AddInt((int)PayloadType.kPTDisconnect);
				sendRelayMessage(MsgType.kMsgTypeData, new string[]{peerId}, data.GetBytes());
				connectedPeers.Remove(peerId);
				this.delegator.routePeerChangeState(this, peerId, PFPeerState.kPFPeerStateDisconnected);
			}
		}

		public override void DisconnectAll() {
			Log.d("(PFNetworkRouteInternet) Disconnecting from [all connected].");
			PFPortableData data = PFPortableData.PortableData();
			data.AddInt((int)PayloadType.kPTDisconnect);
			List<string> pids = new List<string>(connectedPeers);
			// This message goes out even with no connected peers, in which case the recipient
			// count is 0.
			sendRelayMessage(MsgType.kMsgTypeData, pids.ToArray(), data.GetBytes());
			
			foreach(string pid in connectedPeers) {
				this.delegator.routePeerChangeState(this, pid, PFPeerState.kPFPeerStateDisconnected);
			}
			connectedPeers.Clear();
		}

		/// <summary>
		/// Reads only the number of bytes the socket reports as available. When the socket is
		/// readable with nothing available, the buffer is empty and Receive returns 0, which is
		/// treated as the relay closing the link. The route then drops all connections and
		/// reconnects with a new socket, which sends the identification again. enabled stays true
		/// even if the reconnect fails.
		/// </summary>
		public override void Tick() {
			if(this.enabled) {
				try {
					bool readable = socket.Connected && socket.Poll(0, SelectMode.SelectRead); // data, or the relay closed the link
					int avail = socket.Available;
					if(avail > 0 || readable) {
					    byte[] buf = new byte[avail];
						int amt = socket.Receive(buf);
						if(amt == 0) {
							this.SocketIsConnected = false;
							DisconnectAll();
							socket.Shutdown(SocketShutdown.Both);
							socket.Close();
							socket = CreateSocket();
							this.ConnectSocket(socket);
						}
						else {
							ReceivedData(buf);
						}
					}
				} catch(Exception ex) {
					Log.e("(InternetRoute) Error in Tick, Exception follows.", ex);
					this.SocketIsConnected = false;
					DisconnectAll();
					// Shutdown is skipped on a socket that is not connected, and the same reset
					// and reconnect follows as for a closed link.
					if(socket.Connected)
						socket.Shutdown(SocketShutdown.Both);
					socket.Close();
					socket = CreateSocket();
					this.ConnectSocket(socket);
				}
			}
		}

		/// <summary>
		/// Only the connected and pending states are supported; any other state logs and returns an
		/// empty array. The copies keep callers from changing the internal sets.
		/// </summary>
		public override string[] PeersWithState(PFPeerState state) {
			string[] peers = new string[0];
			switch(state) {
			case PFPeerState.kPFPeerStateConnected:
				List<string> conn = new List<string>(connectedPeers);
				peers = conn.ToArray();
				break;
			case PFPeerState.kPFPeerStateConnectPending:
				List<string> pend = new List<string>(pendingConnections);
				peers = pend.ToArray();
				break;
			default:
				Log.w(string.Format("(InternetRoute) Requested unknown peerState ({0}).", state));
				break;
			};
			return peers;
		}

		public override PFNetworkRoute RouteID() {
			return PFNetworkRoute.kPFNetworkRouteInternet;
		}

		/// End PFNetworkRoute Impl ---------

		/// Socket and connection management
		private Socket CreateSocket() {
			Socket output = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// Disables Nagle buffering so that small relay messages go out at once.
			output.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
			return output;
		}

		private void ConnectSocket(Socket socket) {
			try {
				socket.Connect(PFConstants.SYNEREX_HOST, PFConstants.SYNEREX_PORT);
				// Identification is sent only after a successful connect, on the socket just
				// stored by the caller.
				this.SocketIsConnected = true;
				sendIdentification();
			} catch (SocketException ex) {
				Log.w(string.Format("(InternetRoute) Unable to connect socket. {0}", ex.ErrorCode));
			}
		}

		public Socket GetSocket() {
			return socket;
		}

		/// <summary>
		/// Counts down delay in seconds using frame deltaTime and stops early once the peer
		/// connects. At 60 fps a delay of 2 lasts about 120 frames. A peer that rejected the
		/// request is no longer pending, so the timeout then does nothing.
		/// </summary>
		private IEnumerator CheckPendingConnection(string peerId, float delay) {
			while(delay > 0) {
				if(connectedPeers.Contains(peerId)) {
					yield break;
				}
				
				yield return new UnityEngine.WaitForEndOfFrame();
				
				delay -= UnityEngine.Time.deltaTime;
			}
			
			Log.d("(InternetRoute) Checking pending connection: {0}", peerId);
			if(pendingConnections.Contains(peerId)) {
				Log.d("(InternetRoute) Pending connection ({0}) was present, canceling.", peerId);
				pendingConnections.Remove(peerId);
				this.delegator.routeConnectionAttemptFailed(this, peerId, "connectionAttemptTimedOut");
			}
		}

		/// Writing helper functions
		private static void writeByte(byte value, List<byte> data) {
			data.Add(value);
		}
		
		private static void writeShort(short value, List<byte> data) {
			// Multi-byte values are written big-endian; HostToNetworkOrder swaps the bytes on
			// little-endian hosts.
			short net = System.Net.IPAddress.HostToNetworkOrder(value);
			write(BitConverter.GetBytes(net), data);
		}
		
		private static void writeInt(int value, List<byte> data) {
			int net = System.Net.IPAddress.HostToNetworkOrder(value);
			write(BitConverter.GetBytes(net), data);
		}
		
		private static void writeFloat(float value, List<byte> data) {
			// The float's bits are reinterpreted as an int so they can be put into network byte
			// order like an integer.
			int temp = BitConverter.ToInt32(BitConverter.GetBytes(value), 0);
			int net = System.Net.IPAddress.HostToNetworkOrder(temp);
			write(BitConverter.GetBytes(net), data);
		}
		
		private static void writeDouble(double value, List<byte> data) {
			long temp = BitConverter.ToInt64(BitConverter.GetBytes(value), 0);
			long net = System.Net.IPAddress.HostToNetworkOrder(temp);
			write(BitConverter.GetBytes(net), data);
		}
		
		private static void write(byte[] value, List<byte> data) {
			data.AddRange(value);
		}
	};

}
