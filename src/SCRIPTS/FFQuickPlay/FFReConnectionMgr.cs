/*
 * Keeps the link with one remembered peer alive across drops. startReconnectionMgrWithPeer
 * remembers the peer and joins FFPFController's message listeners. startReconnection, also reached
 * through the BEGIN_RECONNECTION message or a matching peer reappearing, makes one attempt, arms a
 * TOTAL_WAIT_TIME failure timer and installs this object as FFPFController's delegator so peer
 * callbacks arrive here. Those callbacks retry failed attempts until their summed time fills the
 * window, or finish on a connection with a resync. A matching peer's disconnect shows a modal
 * dialog whose OK returns to the main menu.
 */
using Synerex;
using System;
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public class FFReConnectionMgr : SingletonScript<FFReConnectionMgr>, PeerStatusDelegator
{
    public const int TOTAL_WAIT_TIME = 10;

	public const string ALERT_TITLE = "Your peer has been disconnected";
    public const string ALERT_MSG = "Do you want to search again for same peer?";
	
	public const string ReconnectionFailedStr = "reconnectionFailed";
	public const string BEGIN_RECONNECTION = "Begin Reconnection";
	
	MessageListener listener;
	/// <summary>
	/// NaN marks that no attempt is being timed; retryConnection sets it to Time.time.
	/// </summary>
	double reconnectionStartTime = double.NaN;
	/// <summary>
	/// Summed duration of failed attempts in the current window; reset to 0 on success or final
	/// failure.
	/// </summary>
	double timeSinceLastAttempt;
	
	int deviceId;
    string timestamp;
	
	bool isPeerTerminated;

    public GameObject lostConnectionPrefab;

	#region Properties
	public FFReConnectionMgrDelegator delegator {get; set;}
	public string connectedPeerId {get; private set;}
	public bool isClosedReconnectivityMgr {private get; set;}
	public bool isStartGameAgain {private get; set;}
	public bool isPeerDisconnected {get; private set;}
	#endregion
	
    public event Action onLostConnection;

	#region Override methods
	protected override void InternalInit() 
	{
		ReleaseConnectedPeer();
		
		isClosedReconnectivityMgr = false;
		isStartGameAgain = false;
		isPeerDisconnected = false;
		isPeerTerminated = false;
		
		listener = GetComponent<MessageListener>();
		// Lets other code start a reconnection by posting BEGIN_RECONNECTION.
		listener.AddMessageAction(BEGIN_RECONNECTION, BeginReconnection);
	}
	#endregion
	
	#region Connection Logic
	private void reconnectionFailed()
	{
		timeSinceLastAttempt = 0;
		// Cancels the scheduled timer, so a failure reported early by connectionWithPeerFailed is
		// not reported again when the timer fires; the string names this method for Invoke.
		CancelInvoke(ReconnectionFailedStr);

		if (delegator != null)
		{
			delegator.reconnectionWithPeerFailed(connectedPeerId);
		}
	}

	private void reconnectionSucceeded()
	{		
		Log.t("FFReConnectionMgr", "Reconnection Succeeded");
		isPeerDisconnected = false;

		timeSinceLastAttempt = 0;
		CancelInvoke(ReconnectionFailedStr);
		// Resyncs at once rather than waiting for the periodic resync.
		SingletonScript<FFPFController>.Instance.resyncWithPeer(connectedPeerId);
		
		if (delegator != null)
		{
			delegator.reconnectionWithPeerSucceeded(connectedPeerId);
		}
	}
	
	private bool retryConnection()
	{
		bool ret = false;
		
		// Start of this attempt, measured later by connectionWithPeerFailed.
		reconnectionStartTime = Time.time;

		PFPeerState state = SingletonScript<FFPFController>.Instance.getPeerStateForPeer(connectedPeerId);
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionManager :: retryConnection :: " + state);
		// Already connected counts as success and is the only case returning true. A pending
		// attempt is dropped after making the network available, and any other state starts a
		// fresh connect.
		switch (state)
		{
		case PFPeerState.kPFPeerStateConnected:
			reconnectionSucceeded();		
			ret = true;
			break;

		case PFPeerState.kPFPeerStateConnectPending:
			if(!SingletonScript<PFNetworkScript>.Instance.Available)
			{
				SingletonScript<PFNetworkScript>.Instance.Available = true;
			}
			SingletonScript<FFPFController>.Instance.disconnectWithPeer(connectedPeerId);
			break;
		
		default: // kPFPeerStateDisconnected
			SingletonScript<FFPFController>.Instance.connectWithPeer(connectedPeerId);
			break;
		}
		
		return ret;
	}
	
	private bool checkPeerStatus(string peerID)
	{
		// The remembered peer always passes; any other peer passes only by game mode.
		if (peerID == connectedPeerId)
		{
			return true;
		}
		return checkGameStatus(peerID);
	}
	
	private bool checkGameStatus(string peerID)
	{
		bool ret = true;
		
		FFMPlayerType selfStatus = FFUtility.GetMultiplayerTypeFromStorage();
		FFMPlayerType peerStatus = getGameStatusFromPeerId(peerID);
		
		// Allowed pairings are quick with quick, host with join and join with host; every other
		// own mode rejects.
		switch (selfStatus) 
		{
		case FFMPlayerType.kFFQuickPlayer:
			if (peerStatus != FFMPlayerType.kFFQuickPlayer)
			{
				ret = false;    
			}
			break;
		case FFMPlayerType.kFFHostPlayer:
			if (peerStatus != FFMPlayerType.kFFJoinPlayer)
			{
				ret = false; 
			}
			break;
		case FFMPlayerType.kFFJoinPlayer:
			if (peerStatus != FFMPlayerType.kFFHostPlayer)
			{
				ret = false;    
			}
			break;
		default:
			ret = false;
			break;
		}
		
		Log.t("FFReConnectionMgr", "FFReConnectionMgr :: checkGameStatus : returnValue : " + ret);
		
		return ret;
	}
	
	private void peerOutOfGameMsg(PFPortableData data, string peerID)
	{
		// Stops further reconnection handling being treated as open and lets the delegator alert
		// the player.
		isClosedReconnectivityMgr = true;
        
        if (delegator.IsNotNull())
    	{
    	    delegator.displayAlertForPeerDisconnedted();
    	}
	}
	
	private void startGameAgain(PFPortableData data, string peerID)
	{
		isStartGameAgain = true;
	}
	
	private void acceptedYesMessage(PFPortableData data, string peerID)
	{
		if (delegator.IsNotNull())
		{
			delegator.againStartTheSameGame();
		}
	}
	
	public bool GetIsPeerTerminated()
	{
		return isPeerTerminated;	
	}
	#endregion
	
	#region Public functions
	// Release connected peer
	public void ReleaseConnectedPeer()
	{
		if (connectedPeerId.IsNotNull())
		{
			connectedPeerId = null;
		}
	}	
			
	// FFPFControllerDelegator
	public void ffpfControllerDelegator()
	{
		SingletonScript<FFPFController>.Instance.delegator = this;
	}
		
	public void ffpfControllerRemoveDelegator()
	{
		SingletonScript<FFPFController>.Instance.delegator = null; 
	}

	// Close the reconnectivity Manager
	public void closeReConnectionManager()
	{
		Log.t("FFReConnectionMgr", "Closing Reconnection Manager");
		SingletonScript<FFPFController>.Instance.removeMessageListener(this);
		ffpfControllerRemoveDelegator();
		ReleaseConnectedPeer();
	}	

	// Start the reconnectivity Manager
	public void startReconnection()
	{
		Log.t("FFReConnectionMgr", String.Format("Testing :: {0} :: startReconnection :: delegator :: {1}",
                                  GetType().Name, delegator.IsNotNull() ? delegator.GetType().Name : "null"));

        // Set before the attempt so reconnectionSucceeded can clear it in the same call when the
        // peer is already connected.
        isPeerDisconnected = true;
		
		bool ret = retryConnection();
		if (!ret)
		{
            // If the first attempt did not connect, reconnectionFailed runs after TOTAL_WAIT_TIME
            // seconds unless a success or an earlier failure cancels it.
            Invoke(ReconnectionFailedStr, TOTAL_WAIT_TIME);
		}
		
		// From here on, network callbacks reach this object through FFPFController.
		ffpfControllerDelegator();
	}
	
	// Start the reconnectivity Manager
	public void startReconnectionMgrWithPeer(string peerID)
	{
		// Remove the last connection, if it's exists
		ReleaseConnectedPeer();
		
		// String.Copy throws on null, so callers must pass an id.
		connectedPeerId = String.Copy(peerID);
		SingletonScript<FFPFController>.Instance.addMessageListener(this);
	}
	
	// return the MultiplayerType from the peerID.
	static char[] peerSeparator = new char[]{'_'};
	public FFMPlayerType getGameStatusFromPeerId(string peerID)
	{
		// The second '_' field is parsed case-insensitively as an FFMPlayerType name, e.g.
		// "x_kFFHostPlayer" gives kFFHostPlayer. Fewer than two fields gives kFFNoGameMode, and a
		// name that is no member makes Enum.Parse throw.
		string[] parts = peerID.Split(peerSeparator);
		FFMPlayerType type = FFMPlayerType.kFFNoGameMode;
		int len = parts.Length;
		if(len >= 2)
		{
			type = (FFMPlayerType)Enum.Parse(typeof(FFMPlayerType), parts[1], true);
		}
		return type;
	}

	// Close the Communication
	public void closeConnection()
	{
		SingletonScript<FFPFController>.Instance.deactivateNetwork();
	}
	#endregion
	
	#region PeerStatusDelegator methods
	// PeerStatusDelegator 
	
	// Network has become available and is ready to send and
	// receive messages on the specified peer.
	public void peerAppeared(string peerID)
	{
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerAppeared");
		// A matching peer reappearing restarts the reconnection.
		bool ret = checkPeerStatus(peerID);
		if (ret)
		{
			startReconnection();
		}
	}
	
	// Network has become unavailable to send and receive on the specified peer.
	public void peerDisappeared(string peerID)
	{
	}
	
	// should we accept this connection from a peer
	public bool peerShouldAcceptConnection(string peerID)
	{
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerShouldAcceptConnection");
		return checkPeerStatus(peerID);
	}

	// Connection Attempt Failed
	public void connectionWithPeerFailed(string peerID)
	{
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: connectionWithPeerFailed");
		if (Time.time == reconnectionStartTime) // failed at once: retried when the peer appears, or fails at the window's end
		{
			return;
		}
		// E.g. an attempt at 3.0 s failing at 5.5 s adds 2.5; while the sum stays under 10 it
		// retries. A failure with no timed attempt (start NaN) makes the sum NaN, the comparison
		// false, and reconnectionFailed resets the sum to 0.
		timeSinceLastAttempt += Time.time - reconnectionStartTime;
		if (!double.IsNaN(reconnectionStartTime))
		{
			reconnectionStartTime = double.NaN;
		}
		if (timeSinceLastAttempt < TOTAL_WAIT_TIME)
		{
			retryConnection();
		}
		else
		{
			reconnectionFailed();
		}
	}
	
	public void peerConnected(string peerID)
	{
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerConnected");
		// Ignored until a peer has been remembered.
		if (connectedPeerId.IsNull())
		{
			return;
		}

		// Check for the connection of the connected peer
		bool ret = checkPeerStatus(peerID);
		if (ret)
		{
			// A different peer that passes the mode check replaces the remembered id.
			connectedPeerId = peerID;
			// FFPFController.makeAvailable checks this flag when its timer fires.
			SingletonScript<PFNetworkScript>.Instance.Available = false;
			reconnectionSucceeded();
		}
	}
	
	public void peerConnectionPending(string peerID)
	{
	}

	// Peer disconnect detected
	public void peerDisconnected(string peerID)
	{
		Log.t("FFReConnectionMgr", "Testing :: FFReConnectionMgr :: peerDisconnected");
		Log.t("FFReConnectionMgr", String.Format("Testing :: {0} :: connected peer disconnected : {1}",
                                  GetType().Name, SingletonScript<FFPFController>.Instance.getPeerName(peerID)));
		
		bool ret = checkPeerStatus(peerID);
		if (ret)
		{
            // Only peers passing checkPeerStatus trigger the dialog; Available then goes back to
            // true.
            NotifyLostConnection();
            SingletonScript<PFNetworkScript>.Instance.Available = true;
        }
    }

    public void NotifyLostConnection()
    {
        var message = new MessageParams("CreateModalDialog");

        message["Prefab"] = lostConnectionPrefab;
        message["Message"] = "You have been disconnected from the other player";
        message["ConfirmLabel"] = "OK";
        message["ConfirmAction"] = new Action(HandleLostConnection);

        MessengerService.Instance.PostMessage(message);
        // Raised after the dialog request is posted.
        onLostConnection.SafeFire();
    }

    private void BeginReconnection(MessageParams message)
    {
        startReconnection();
    }

    public void HandleLostConnection()
    {
        // Restores normal time in case a paused screen had set it to 0 before the menu change.
        Time.timeScale = 1;
        SendAnalyticForLostConnection();
        // Clearing the back stack first leaves the main menu with no history to return to.
        MenuManager.Navigation.ClearBackStack();
        MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu, false, new MenuIdentifier[0]);
    }

    #endregion
    private void SendAnalyticForLostConnection()
    {            
        Valtelor.ValtelorAPI.SendAnalytic("MULTIPLAYER_LOST_CONNECTION");
    }
}
