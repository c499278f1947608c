/*
 * Wraps the PF network singleton for the game. Each activate method builds one config from the
 * active profile, and they differ only in network mode (and, for tournaments, the session id);
 * starting then registers this controller as the network's delegator. Network callbacks are
 * forwarded to one PeerStatusDelegator, which FFReConnectionMgr installs, and peer disconnects are
 * also posted as a PLAYER_DISCONNECTED message. Outgoing messages, listeners and resyncs go
 * through an FFMessageQueue created in InternalInit, so those calls need the singleton initialized
 * first. Static fields hold session-wide state shared by all callers: player limits, host id,
 * self-connection and the in-game flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Synerex;

public class FFPFController : SingletonScript<FFPFController>, PFNetworkDelegator
{
	public const string PLAYER_DISCONNECTED = "Player Disconnected";
	public const string PEER_ID = "PeerID";

	/// <summary>
	/// Seconds MakeAvailable waits before checking the network's Available flag.
	/// </summary>
	const float SILENCE_TIME = 180f;
	/// <summary>
	/// Seconds between passes of the resyncWithPeer coroutine.
	/// </summary>
	const float RESYNC_TIME = 15.0f;
	const int MIN_PLAYERS_FLOOR = 2;
	
	FFMessageQueue messageQueue;
	
	public FFPeerDelegator client;
	
    public float connectionTimeout = 5f;
    public float disconnectTimeout = 300f;
    public string sessionId = "com.synerex.fingerfootball";

    private static int mMinPlayersAllowed = MIN_PLAYERS_FLOOR;
    private static int mMaxPlayersAllowed = MIN_PLAYERS_FLOOR;
    private static bool mConnectedToSelf = false;
    private static bool mInGame = false;
    private static string mHostId = string.Empty;

    public static int minPlayersAllowed
    {
        get { return mMinPlayersAllowed; }
        // The minimum never goes below two.
        set { mMinPlayersAllowed = Mathf.Max(value, MIN_PLAYERS_FLOOR); }
    }
    public static int maxPlayersAllowed
    {
        get { return mMaxPlayersAllowed; }
        // Clamped against the minimum at the moment of setting, e.g. min 4 then max 3 stores 4.
        // Raising the minimum afterwards leaves the maximum unchanged, so set the minimum first.
        set { mMaxPlayersAllowed = Mathf.Max(value, mMinPlayersAllowed); }
    }
    public static bool connectedToSelf
    {
        get { return mConnectedToSelf; }
        set { mConnectedToSelf = value; }
    }
    public static bool inGame
    {
        get { return mInGame; }
        set { mInGame = value; }
    }
    public static bool isHost
    {
        // True only when this device's identifier equals hostId, which starts empty.
        get { return PFNetworkScript.SystemIdentifier() == hostId; }
    }
    public static string hostId
    {
        get { return mHostId; }
        set { mHostId = value; }
    }

	public PeerStatusDelegator delegator {get;set;}
	
	void OnDestroy()
	{
		// Guarded by InstanceExists, so teardown touches the network only if it was made.
		if( SingletonScript<PFNetworkScript>.InstanceExists() )
		{
			SingletonScript<PFNetworkScript>.Instance.Shutdown();
		}
	}

    void OnApplicationQuit()
    {
        Log.w("Disabling Synerex because application quit.");
        DisableSynerex();
    }

	// Peers
	public PFPeer getPeerWithIdentifier(string peerID) 
	{
		return SingletonScript<PFNetworkScript>.Instance.PeerForID(peerID);
	}

	public PFPeerState getPeerStateForPeer(string peerID)
	{
		PFPeer peer = getPeerWithIdentifier(peerID);
		
		// An unknown peer reads as disconnected, and FFReConnectionMgr.retryConnection answers
		// that state with a fresh connect.
		if (peer.IsNull())
		{
			return PFPeerState.kPFPeerStateDisconnected;
		}
		return peer.State;
	}

	private PFNetworkConfig createConfig()
	{
		PFNetworkConfig cfg = new PFNetworkConfig();
		UserProfileData data = GetActiveProfile();
		
        // The display name comes from the profile; session id and timeouts come from this
        // component's fields.
        cfg.displayName = data.pUserName;
        cfg.sessionId = sessionId;
        cfg.connectTimeout = connectionTimeout;
        cfg.disconnectTimeout = disconnectTimeout;

        return cfg;
	}

    public UserProfileData GetActiveProfile()
    {
        UserProfileData profile = UserData.sharedUser().GetActiveProfile();

        // Quick Play playerName is always set to profiles [0].
        if (profile == null)
        {
            // Falls back to the first stored profile and overwrites its name, league and logo in
            // place, so that profile keeps these values afterwards.
            profile = UserData.sharedUser().profiles[0];
            profile.profileUserName("Fake User Profile");
            profile.pTeamLeague = "0";
            profile.pTeamLogo = "My Team";
        }

        return profile;
    }

	private void startNetworkWithConfig(PFNetworkConfig config)
	{
		Log.t("FFPFController", "Starting Network");
		SingletonScript<PFNetworkScript>.Instance.StartNetwork( config );
		// Registered after starting so the network's peer callbacks reach this controller;
		// Available starts true.
		SingletonScript<PFNetworkScript>.Instance.AddDelegator( this );
		SingletonScript<PFNetworkScript>.Instance.Available = true;
	}
	
	void setNetworkRoute()
	{
		SingletonScript<PFNetworkScript>.Instance.EnableRoute(PFNetworkRoute.kPFNetworkRouteInternet);
	}
	
	// Activate
	public void activateClient() 
   	{
		Log.t("Activate Network", "FFPFController::activateClient -> starting network as client" );
		
		PFNetworkConfig cfg = createConfig();
		cfg.networkMode = PFNetworkMode.kPFNetworkModePeer;

		startNetworkWithConfig(cfg);
	}
	
   	public void activateHost() 
   	{
		Log.t("Activate Network", "FFPFController::activateHost -> starting network as host" );
		
		PFNetworkConfig cfg = createConfig();
		cfg.networkMode = PFNetworkMode.kPFNetworkModeServer;
		
		startNetworkWithConfig(cfg);
	}
	
	public void activateJoinee()
	{
		Log.t("Activate Network", "FFPFController::activateJoinee -> starting network as client" );
		
		PFNetworkConfig cfg = createConfig();
		cfg.networkMode = PFNetworkMode.kPFNetworkModeClient;
		
		startNetworkWithConfig(cfg);
    }

    public void activateTournament(BaseTournamentSettings data)
    {
        Log.t("Activate Network", "FFPFController::activateTournament -> starting network as client");

        PFNetworkConfig cfg = createConfig();
        cfg.networkMode = PFNetworkMode.kPFNetworkModePeer;
        // Appends the ids with dots, e.g. session id S, tournament 12 and match 3 give S.12.3.
        cfg.sessionId = string.Format("{0}.{1}.{2}", cfg.sessionId, data.TournamentId, data.MatchId);
        
        startNetworkWithConfig(cfg);
    }

   	public void deactivateNetwork() 
   	{
        // Does nothing when the network singleton is absent; otherwise it unregisters, shuts down
        // and stops the resync loop.
        if (SingletonScript<PFNetworkScript>.Instance.IsNull())
            return;

		SingletonScript<PFNetworkScript>.Instance.RemoveDelegator( this );
		SingletonScript<PFNetworkScript>.Instance.Shutdown();
		CancelResyncWithOpponent();
	}
	
	// Begin join
	public void connectWithPeer(string peerID) 
	{
		SingletonScript<PFNetworkScript>.Instance.Connect(peerID, PFNetworkRoute.kPFNetworkRouteInternet);
	}
	
	// Disconnect
	public void disconnectWithPeer(string peerID) 
    {
		// Null or empty ids are ignored, which covers makeAvailable's call after the connected
		// peer was released.
		if (!string.IsNullOrEmpty(peerID))
		{
			SingletonScript<PFNetworkScript>.Instance.Disconnect(peerID);
		}
	}
	
	// Assign name
	public string getPeerName(string peerID) 
	{
		PFPeer peer = getPeerWithIdentifier(peerID);
		return peer.DisplayName;
	}
	
	public void sendMessage(FFMessage message)
	{
		messageQueue.addMessage(message);
	}
	
	public void removeAllMessages()
	{
		messageQueue.removeAllMessages();
	}
	
	public void removeMessagesForPeer(string peerID)
	{
		messageQueue.flushMessagesForPeer(peerID);
	}
	
	public void CancelResyncWithOpponent()
	{
		// Started and stopped by name, because StopCoroutine with a string only stops coroutines
		// begun with that string.
		StopCoroutine("resyncWithPeer");
	}
	
	public void ResyncWithOpponent()
	{
		StartCoroutine("resyncWithPeer");
	}
	
	IEnumerator resyncWithPeer()
	{
		Log.d( "Resync'ing with opponent" );
		while(true)
		{
			// The wait comes first, so the first resync happens 15 s after starting. Each pass
			// resyncs only while FFReConnectionMgr holds a peer id, and the loop runs until
			// stopped.
			yield return new WaitForSeconds(RESYNC_TIME);
			if (FFReConnectionMgr.Instance.connectedPeerId.IsNotNull())
			{
				resyncWithPeer(FFReConnectionMgr.Instance.connectedPeerId);
			}
		}
	}
	
	public void resyncWithPeer(string peerID)
	{
		Log.t("FFPFController", "FFPFController::resyncWithPeer -> Testing resync with a peer: " + peerID );
		messageQueue.resyncWithPeer(peerID);
	}
	
	public void addMessageListener(System.Object listener)
	{
		messageQueue.addListener(listener);
	}
	
	public void removeMessageListener(System.Object listener)
	{
		messageQueue.removeListener(listener);
	}

	// PFNetworkDelegator interface
	public bool networkShouldAcceptConnection(PFNetwork network, string peerID)
	{
		Log.t("FFPFController", "Testing FFPFController::networkShouldAcceptConnection on peer: " + peerID );
		
		// accept all connections depending on delegate
		bool accept = true;
		// With no delegator every connection is accepted.
		if (delegator.IsNotNull())
		{
			accept = delegator.peerShouldAcceptConnection(peerID);
		}
		return accept;
	}
	
	public void networkPeerRouteChangedAvailability(PFNetwork network, string peerID, PFNetworkRoute route, bool available)
	{
		Log.t("FFPFController", "Testing FFPFController::networkPeerRouteChangedAvailability on peer: " + peerID );
		
		if (available == true)
		{
			PFPeer peer = getPeerWithIdentifier(peerID);
			// A newly available peer gets an empty UserData dictionary if it has none, before the
			// delegator hears of it.
			if (peer.UserData.IsNull())
			{
				peer.UserData = new Dictionary<string, object>();
			}
			
			if (delegator.IsNotNull())
			{
				delegator.peerAppeared(peerID);
			}
		}
        else
        {
            if (delegator.IsNotNull())
            {
                delegator.peerDisappeared(peerID);
            }
        }
	}
	
	public void networkPeerChangedState(PFNetwork network, string peerID, PFPeerState state)
	{
		Log.t("FFPFController", "Testing FFPFController::networkPeerChangedState on peer: " + peerID );
		
		switch (state) 
		{
		case PFPeerState.kPFPeerStateDisconnected:
			
			if (delegator.IsNotNull())
			{
				delegator.peerDisconnected(peerID);
			}
			
			// Posted whether or not a delegator is set, so other listeners learn of the disconnect
			// through MessengerService.
			var parms = new MessageParams(PLAYER_DISCONNECTED);
			parms[PEER_ID] = peerID;
			MessengerService.Instance.PostMessage(parms);
			break;
			
		case PFPeerState.kPFPeerStateConnectPending:
			
			if (delegator.IsNotNull())
			{
				delegator.peerConnectionPending(peerID);
			}
			break;
			
		case PFPeerState.kPFPeerStateConnected:

            // A connection to this device's own identifier, made by ConnectToSelf, sets
            // connectedToSelf and reports success through OnConnectToSelf.
            if (peerID == PFNetworkScript.SystemIdentifier())
            {
                connectedToSelf = true;
                SingletonScript<FFPFController>.Instance.OnConnectToSelf(true, null);
            }

            if (delegator.IsNotNull())
            {
                delegator.peerConnected(peerID);
            }
            break;
        }
    }

    public void networkConnectionAttemptFailed(PFNetwork network, string peerID, string error)
    {
        if (delegator.IsNotNull())
		{
			delegator.connectionWithPeerFailed(peerID);
		}
	}
	
	/// <summary>
	/// Required by PFNetworkDelegator; these three callbacks do nothing here.
	/// </summary>
	public void networkReconnectionFailed (PFNetwork network, string peerID) {}
	public void networkReceivedData (PFNetwork network, byte[] data, string peer) {}
	public void networkWillShutdown (PFNetwork network) {}
		
	//Init
	protected override void InternalInit()
	{
		// The queue that every message, listener and resync method here relies on.
		messageQueue = new FFMessageQueue();
	}

    public void MakeAvailable()
    {
        // A single check after SILENCE_TIME (180 s); CancelMakeAvailable drops a pending one.
        Invoke("makeAvailable", SILENCE_TIME);
    }

    public void CancelMakeAvailable()
    {
        CancelInvoke("makeAvailable");
    }

	private void makeAvailable()
	{
		// FFReConnectionMgr sets Available false when it reconnects and true on a disconnect. If
		// the flag is still false when this runs, the remembered peer is disconnected and the
		// timeout logged.
		if (SingletonScript<PFNetworkScript>.Instance.Available == false)
		{
			SingletonScript<FFPFController>.Instance.disconnectWithPeer(FFReConnectionMgr.Instance.connectedPeerId);
            Log.e("Message Timeout of {0} seconds has occurred... disconnecting from peer {1}", SILENCE_TIME, FFReConnectionMgr.Instance.connectedPeerId);
		}
	}
	
	public void DisableSynerex()
	{
		// With a client set, that client closes the network and is released; otherwise the network
		// singleton is shut down directly.
		if (SingletonScript<FFPFController>.Instance.client.IsNotNull())
		{
			(SingletonScript<FFPFController>.Instance.client as FFQuickPlayClient).closeNetwork();
			SingletonScript<FFPFController>.Instance.client = null;
		}
		else
		{
			SingletonScript<PFNetworkScript>.Instance.ShutdownNetwork();
		}
		
		if (messageQueue.IsNotNull())
		{
			messageQueue.ResetPeerList();	
		}
		
		if (SingletonScript<FFReConnectionMgr>.InstanceExists())
		{
			SingletonScript<FFReConnectionMgr>.Instance.ReleaseConnectedPeer();
		}
		
		// Required if a network or server instance still exists.
		TNManager.Disconnect();
		PFTNManager.Disconnect();
		TNServerInstance.Stop();
		PFTNServerInstance.Stop();
	}

    public bool RoomForNewGamePlayer()
    {
        int inDialog = SingletonScript<PFNetworkScript>.Instance.ConnectionsPendingCount;
        int connected = SingletonScript<PFNetworkScript>.Instance.ConnectedPeersCount;
        // Not being connected to self lowers the count by one. E.g. max 2, one pending, one
        // connected: without self-connection 1+1-1=1 < 2 leaves room; with it the total is 2 and
        // there is none.
        int me = (connectedToSelf == false) ? -1 : 0;

        return (maxPlayersAllowed > (inDialog + connected + me));
    }

    public static void ConnectToSelf()
    {
        // The Connected callback for this device's own id then sets connectedToSelf.
        SingletonScript<FFPFController>.Instance.connectWithPeer(PFNetworkScript.SystemIdentifier());
    }

    public static bool IsPeerMyself(string peerId)
    {
        return (peerId == PFNetworkScript.SystemIdentifier());
    }

    public static bool IsPeerHost(string peerId)
    {
        return (peerId == FFPFController.hostId);
    }

    private void OnConnectToSelf(bool success, string message)
    {
        // Relays the outcome as OnConnectToPF through PFTNet's UnityTools.Broadcast.
        PFTNet.UnityTools.Broadcast("OnConnectToPF", success, message);
    }
}
