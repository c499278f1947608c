/*
 * Provides the shared base for network routes: session settings, the socket, per-peer info and the
 * available-peer set used by subclasses. The Enabled and Available properties forward to the
 * abstract SetEnable and SetAvailable. Available is ignored while the route is disabled, so a
 * route has to be enabled before it can become available.
 */
using System.Net.Sockets;
using System.Collections.Generic;
using P31RestKit;

namespace Synerex {
	public abstract class NetworkRoute {
		private bool initialized = false;

		protected bool enabled = false;
		protected bool available = false;

		private string sessionID = string.Empty;
		private string displayName = string.Empty;
		private float connectTimeout;
		private float disconnectTimeout;
		private PFNetworkMode mode;

		protected Socket socket;
		/// <summary>
		/// Maps each peer id to a bag of values; routes store the peer's "displayName" under that
		/// key.
		/// </summary>
		protected Dictionary<string, Dictionary<string, object>> peerInfo = new Dictionary<string, Dictionary<string, object>>();
		protected HashSet<string> availablePeers = new HashSet<string>();

		protected NetworkRoute() {}
		protected abstract void SetEnable(bool enableVal);
		protected abstract void SetAvailable(bool availVal);

		// / Public Properties ------------
		public bool Initialized { get { return initialized; } protected set { initialized = value; } }
		public bool Enabled { get { return enabled; } set { this.SetEnable(value); } }
		public bool Available {get { return available; } set { if(this.enabled) SetAvailable(value); } }
		public string SessionID { get { return sessionID; } 
			set {
				// Null is stored as an empty string, so readers never see null.
				if(value == null)
					value = string.Empty;
				sessionID = value;
			}
		}
		public string DisplayName { get { return displayName; }
			set {
				if(value == null)
					value = string.Empty;
				displayName = value;
			}
		}
		public PFNetworkMode Mode {get { return mode; } protected set { mode = value; } }
		public float ConnectTimeout { get { return connectTimeout; } protected set { connectTimeout = value; } }
		public float DisconnectTimeout { get { return disconnectTimeout; } protected set { disconnectTimeout = value; } }

		/// <summary>
		/// An id that was never recorded throws KeyNotFoundException from the dictionary indexer.
		/// </summary>
		public virtual string DisplayNameForPeer(string peerId) {
			Dictionary<string, object> peer = peerInfo[peerId];
			return (string)peer["displayName"];
		}

		public abstract void StartupWithSessionId(string sessionID, string displayName, float connectTimeout, float disconnectTimeout, PFNetworkMode mode, NetworkRouteDelegator delegator);
		public abstract void Shutdown();
		
		public abstract void Send(byte[] data, string peerId, PFNetworkSendMode mode);
		public abstract void SendToAll(byte[] data, PFNetworkSendMode mode);
		
		public abstract void Connect(string peerId);
		public abstract void Disconnect(string peerId);
		public abstract void DisconnectAll();
		
		public abstract string[] PeersWithState(PFPeerState state);
		
		public abstract PFNetworkRoute RouteID();
		
		public abstract void Tick();
	};
}
