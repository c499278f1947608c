using SimpleJSON;
using P31RestKit;
using System.Collections;
using System.Collections.Generic;
using Synerex;

/// <summary>
/// Singleton facade over the shared PFNetwork. It also drives Tick once per frame while the network
/// runs.
/// </summary>
public class PFNetworkScript : SingletonScript<PFNetworkScript>, PFNetworkDelegator
{
	/// <summary>
	/// These three defaults match SynerexSettings. SynerexManagerFactoryScript overwrites them when
	/// settings are assigned, and only the parameterless StartNetwork reads them.
	/// </summary>
	public string sessionId = "com.synerex.test";
	public string displayName = "GUEST";
	public PFNetworkMode mode = PFNetworkMode.kPFNetworkModePeer;

	#region Network callbacks

	/// <summary>
	/// Always returns false, so every incoming connection request is answered with a refusal.
	/// </summary>
	bool PFNetworkDelegator.networkShouldAcceptConnection(PFNetwork network, string peerId)
	{
		bool accept = false;

		return accept;
	}
	void PFNetworkDelegator.networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available)
	{

	}
	void PFNetworkDelegator.networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state)
	{

	}
	void PFNetworkDelegator.networkConnectionAttemptFailed(PFNetwork network, string peerID, string error)
	{

	}
	void PFNetworkDelegator.networkReconnectionFailed(PFNetwork network, string peerID)
	{

	}
	void PFNetworkDelegator.networkReceivedData(PFNetwork network, byte[] data, string peer)
	{

	}
	void PFNetworkDelegator.networkWillShutdown(PFNetwork network)
	{

	}

	#endregion


	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="PFNetworkScript"/> is available.
	/// </summary>
	/// <value><c>true</c> if available; otherwise, <c>false</c>.</value>
	public bool Available
	{
		get 
		{
			// Reads false while the shared network is null; writing while it is null only logs an
			// error.
			bool available = false;
			if(PFNetwork.SharedNetwork().IsNotNull())
			{
				available = PFNetwork.SharedNetwork().Available;
			}
			return available;
		}
		set 
		{
			if(PFNetwork.SharedNetwork().IsNotNull())
			{
				PFNetwork.SharedNetwork().Available = value;
			}
			else
			{
				Log.e("PFNetwork has not been initialized...");
			}
		}
	}

	/// <summary>
	/// Gets a value indicating whether this <see cref="PFNetworkScript"/> is initialized.
	/// </summary>
	/// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
	public bool Initialized
	{
		get 
		{
			return PFNetwork.SharedNetwork().Initialized;
		}
	}

	/// <summary>
	/// Sets the peer identifier generator.
	/// </summary>
	/// <value>The peer identifier generator.</value>
	public PeerIdentifierGenerator PeerIdentifierGenerator{set{PFNetwork.PeerIdentifierGenerator = value;}}

	/// <summary>
	/// Gets the unique device identifier.
	/// </summary>
	/// <value>The unique device identifier.</value>
	public static string UniqueDeviceId
	{
		get 
		{
			return PFNetwork.UniqueDeviceId;
		}
	}

	/// <summary>
	/// Gets the system identifier.
	/// </summary>
	/// <returns>The system identifier.</returns>
	public static string SystemIdentifier()
	{
		return PFNetwork.SystemIdentifier();
	}

	/// <summary>
	/// Starts the network.
	/// </summary>
	/// <param name="config">Config.</param>
	public void StartNetwork(PFNetworkConfig config)
	{
		// Startup comes before AddDelegator and the tick loop, so Tick never runs on a network
		// that has not started. The messenger and route are enabled last.
		PFNetwork.SharedNetwork().Startup(config);
		PFNetwork.SharedNetwork().AddDelegator(this);
		// Started by name so ShutdownNetwork can stop it with StopCoroutine("TickCoroutine").
		// Calling StartNetwork twice starts a second loop, and Tick then runs twice per frame.
		StartCoroutine("TickCoroutine");

		PFMessengerScript.Instance.Enabled = true;
		InternetRouteScript.Instance.Enabled = true;
	}

	/// <summary>
	/// Starts the network.
	/// </summary>
	public void StartNetwork()
	{
		// Same sequence as StartNetwork(config), but uses the sessionId, displayName and mode
		// fields as they stand when called.
		PFNetwork.SharedNetwork().Startup(sessionId,displayName,mode);
		PFNetwork.SharedNetwork().AddDelegator(this);
		StartCoroutine("TickCoroutine");

		PFMessengerScript.Instance.Enabled = true;
		InternetRouteScript.Instance.Enabled = true;
	}

	/// <summary>
	/// Shutdowns the network.
	/// </summary>
	public void ShutdownNetwork()
	{
		// The tick loop is stopped first so Tick is never called during or after Shutdown.
		// Available is cleared before the shutdown.
		StopCoroutine("TickCoroutine");
		PFNetwork.SharedNetwork().Available = false;
		PFNetwork.SharedNetwork().Shutdown();
	}

	private IEnumerator TickCoroutine()
	{
		// Runs until stopped by name or until this MonoBehaviour is disabled or destroyed; yield
		// return null waits one frame.
		while(true)
		{
			PFNetwork.SharedNetwork().Tick();
			yield return null;
		}
	}

    protected override void InternalInit ()
    {
    	
    }

	/// <summary>
	/// Shutdown this instance.
	/// </summary>
	public void Shutdown()
	{
		PFNetwork.SharedNetwork().Shutdown();
	}

	/// <summary>
	/// Gets the peer for an identifier.
	/// </summary>
	/// <returns>The peer.</returns>
	/// <param name="peerID">Peer identifier.</param>
	public PFPeer PeerForID(string peerID)
	{
		return PFNetwork.SharedNetwork().PeerForID(peerID);
	}

	/// <summary>
	/// Callback delegate for classes that want network delegate methods
	/// </summary>
	/// <param name="delegator">Delegator.</param>
	public void AddDelegator(PFNetworkDelegator delegator)
	{
		PFNetwork.SharedNetwork().AddDelegator(delegator);
	}

	/// <summary>
	/// Removes your delegate from the set of classes that receive delegate methods
	/// </summary>
	/// <param name="delegator">Delegator.</param>
	public void RemoveDelegator(PFNetworkDelegator delegator)
	{
		PFNetwork.SharedNetwork().RemoveDelegator(delegator);
	}

	/// <summary>
	/// Enables the route for connections.  Routes are asynchronous, so you will
	/// not be able to connect right away.  Use the peerRouteAvailabilityChanged method
	/// to determine whether a route is ready to be connected to
	/// </summary>
	/// <param name="route">Route.</param>
	public void EnableRoute(PFNetworkRoute route)
	{
		PFNetwork.SharedNetwork().EnableRoute(route);
	}

	/// <summary>
	/// Tries to connect to the peer over the specified route if the route is available.  Otherwise nothing happens.
	/// Use peerRouteAvailabilityChanged to see when a route becomes available.
	/// </summary>
	/// <param name="peerId">Peer identifier.</param>
	/// <param name="route">Route.</param>
	public void Connect(string peerId, PFNetworkRoute route)
	{
		PFNetwork.SharedNetwork().Connect(peerId,route);
	}

	/// <summary>
	/// Disconnects the peer
	/// </summary>
	/// <param name="peerId">Peer identifier.</param>
	public void Disconnect(string peerId)
	{
		PFNetwork.SharedNetwork().Disconnect(peerId);
	}

	/// <summary>
	/// Returns the set of peerIDs of all connected peers
	/// </summary>
	/// <returns>The peers.</returns>
	public HashSet<string> ConnectedPeers()
	{
		return PFNetwork.SharedNetwork().ConnectedPeers();
	}

	/// <summary>
	/// Gets the connected peers count.
	/// </summary>
	/// <value>The connected peers count.</value>
	public int ConnectedPeersCount
	{
		// Fetches the whole peer set on each read only to count it.
		get {return ConnectedPeers().Count;}
	}

	/// <summary>
	/// Gets the connections pending count.
	/// </summary>
	/// <value>The connections pending count.</value>
	public int ConnectionsPendingCount
	{
		get {return PFNetwork.SharedNetwork().ConnectionsPendingPeers().Count;}
	}

	/// <summary>
	/// Disconnects all.
	/// </summary>
	public void DisconnectAll()
	{
		PFNetwork.SharedNetwork().DisconnectAll();
	}

	/// <summary>
	/// Returns the set of peerIDs of all peers that are available to connect
	/// you can use this in conjunction with connect to start connections
	/// </summary>
	/// <returns>The peers.</returns>
	public HashSet<string> AvailablePeers()
	{
		return PFNetwork.SharedNetwork().AvailablePeers();
	}
}
