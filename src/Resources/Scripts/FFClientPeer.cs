/*
 * Client-side matchmaking peer. After it connects to itself, it polls once a second and connects
 * to a random peer that is neither rejected nor itself. Once the connected count reaches
 * maxPlayersAllowed, it stops looking and sends its settings to each other peer; the host then
 * starts the game server, and every other peer waits three seconds before connecting to it.
 * Incoming settings go through matchSettingMsg. A mismatch disconnects the peer, and blacklists it
 * if a connection was already established. A match compares peer hashes to pick the host, writes
 * both profiles into the L_ and R_ keys, and starts the reconnection manager. Status messages post
 * code 0 on reset, 1 on a connection attempt and 4 when a game starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Synerex;

public class FFClientPeer : FFPeer
{
	/// <summary>
	/// Set to Disconnected on init, activation and failed attempts, ConnectPending when an attempt
	/// starts, and Connected in peerConnected.
	/// </summary>
	protected	PFPeerState		peerState;
	
	/// <summary>
	/// Peers we asked to connect with; cleared on activation and pruned only by
	/// connectionAttemptFailedWithPeer.
	/// </summary>
	protected List<string> connectedPeers					= new List<string>();
	/// <summary>
	/// Rejected peers are skipped by polling and connectWithPeer and refused in
	/// peerShouldAcceptConnection, until activatePeerAction clears the list.
	/// </summary>
	protected List<string> rejectedPeers					= new List<string>();

	protected override void initAction()
	{
		peerState = PFPeerState.kPFPeerStateDisconnected;
		FFUtility.SaveMultiplayerTypeToStorage( FFMPlayerType.kFFQuickPlayer );
	}

	private void PostPFSTatusMessage( int code, string peerId, string peerName )
	{
		MessageParams msgParams = new MessageParams( "Synerex Status" );

		msgParams["status"] = code;
		msgParams["peerId"] = peerId;
		msgParams["peerName"] = peerName;

		MessengerService.Instance.PostMessage( msgParams, MessageMode.Update );
	}
	
	protected override void activatePeerAction()
	{
		FFPFController.Instance.activateClient();

		// Reset variables
		connectedPeers.Clear();
		peerState = PFPeerState.kPFPeerStateDisconnected;
		rejectedPeers.Clear();
		
		PostPFSTatusMessage( 0, null, null );
	}
	
	protected override void deactivatePeerAction()
	{
		FFPFController.Instance.deactivateNetwork();
	}

	protected virtual void matchSettingMsg( PFPortableData data, string peerId )
	{
		// If Items[0] is not a dictionary, the `as` cast yields null and matchSettings returns
		// false, so the peer is disconnected.
		Dictionary<string, object> gameSettings = data.Items[0] as Dictionary<string,object>;

		bool matched = matchSettings( gameSettings );
		
		// Check if game information is matching or not	
		if( !matched )
		{
			Debug.LogWarning("Disconnecting peer - Settings do not match with peer: " + peerId);
			FFPFController.Instance.disconnectWithPeer( peerId);
			// Marks this device available again so the search can continue after dropping the
			// mismatched peer.
			PFNetworkScript.Instance.Available = true;
			
			// A peer is blacklisted only when already connected; a mismatch in another state
			// disconnects without blacklisting, so polling may pick that peer again.
			if( peerState == PFPeerState.kPFPeerStateConnected )
			{
				rejectedPeers.Add( peerId );
			}
			return; 
		}
		
		// Runs only while the reconnection manager has no peer, so settings arriving after a match
		// has been made are ignored.
		if(SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId == null)
		{
			string peerName   = (string)gameSettings[FFConstants.PEER_NAME];
			string peerTeamLogo = (string)gameSettings[FFConstants.PEER_LOGO];
			string peerTeamLeague;
			if (gameSettings.ContainsKey(FFConstants.PEER_LEAGUE))
			{
				peerTeamLeague = (string)gameSettings[FFConstants.PEER_LEAGUE];
			}
			else
			{
				//This device isn't connected to the server
				//random league for AB testing
				peerTeamLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
				
			}
			// The side with the larger hash becomes host. For example, selfKey 900 against hashKey
			// 400 makes this side host, with its own profile in the L_ keys; the other device sees
			// 400 against 900 and takes the client branch, so both store the same layout. Equal
			// hashes send both sides to the client branch.
			int hashKey = System.Convert.ToInt32( gameSettings[ FFConstants.PEER_HASH_KEY ] );

			int selfKey = BGMatchmakingHelper.PeerHash(PFNetworkScript.SystemIdentifier());

			UserProfileData partnerProfile = new UserProfileData( peerName, peerTeamLeague, peerTeamLogo );
			UserProfileData myActiveProfile = FFPFController.Instance.GetActiveProfile();

			if ( selfKey > hashKey )
			{
				Log.t("FFClientPeer", "FFClientPeer :: Starting as host");

				FFUtility.SetGamePlayHost( true );
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_NAME, myActiveProfile.pUserName );
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_LEAGUE, myActiveProfile.pTeamLeague);
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_LOGO, myActiveProfile.pTeamLogo );
				
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_NAME, peerName);
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_LEAGUE, peerTeamLeague);
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_LOGO, peerTeamLogo );
			}
			else
			{
				Log.t("FFClientPeer", "FFClientPeer :: Starting as client");

				FFUtility.SetGamePlayHost( false );
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_NAME, myActiveProfile.pUserName );
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_LEAGUE, myActiveProfile.pTeamLeague);
				FFUtility.SetGamePlayStringVar(FFConstants.R_USER_LOGO, myActiveProfile.pTeamLogo );
				
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_NAME, peerName);
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_LEAGUE, peerTeamLeague);
				FFUtility.SetGamePlayStringVar(FFConstants.L_USER_LOGO, peerTeamLogo );
			}

			if (delegator.IsNotNull())
			{
				delegator.activeProfile( partnerProfile );
			}
			else
			{
				Log.t("FFClientPeer", "No delegator set");
			}
			
			FFReConnectionMgr refConnectMgr = FFReConnectionMgr.Instance;
			refConnectMgr.startReconnectionMgrWithPeer(peerId);
			
			// Posts status 4 at once and notifies the delegator two seconds later.
			SingletonScript<FFReConnectionMgr>.Instance.StartCoroutine( peerStartedGame( peerId) );
		}
	}

	protected IEnumerator peerStartedGame( string peerId )
	{
		PostPFSTatusMessage( 4, peerId, null );
		yield return new WaitForSeconds( 2.0f );

		if (delegator.IsNotNull())
		{
			delegator.peerCompletedTask();
		}
	}

	void connectWithPeer( string peerId )
	{
		// A rejected peer is refused before peerState or connectedPeers change.
		if( rejectedPeers.Contains( peerId ) )
		{
			Log.t("FFClientPeer", string.Format("Testing :: {0} :: connectWithPeer :: {1} :: cancel connection rejected peer", this.GetType().Name, FFPFController.Instance.getPeerName(peerId)));
			return;
		}
		
		peerState = PFPeerState.kPFPeerStateConnectPending;
		FFPFController.Instance.connectWithPeer( peerId );
		connectedPeers.Add( peerId );
		Log.t("FFClientPeer", string.Format("Testing :: FFclientPeer :: connectWithPeer :: {0} :: connected Peers :: {1}", FFPFController.Instance.getPeerName(peerId), connectedPeers));
	}

	Coroutine peerLookingCoroutine;
	Coroutine serverLookingCoroutine;
	bool isLookingForPeers = false;
	/// <summary>
	/// Repeats every second until peerConnected clears isLookingForPeers when the match is full;
	/// StopLookingForPeers ends it at once.
	/// </summary>
	IEnumerator LookForPeers()
	{
		isLookingForPeers = true;
		while ( isLookingForPeers )
		{
			yield return new WaitForSeconds( 1.0f );
			connectWithOtherPeers();
		}
	}

	public void StopLookingForPeers()
	{
		if (peerLookingCoroutine != null)
		{
			FFPFController.Instance.StopCoroutine( peerLookingCoroutine );
		}

		// Cleared whether or not a coroutine was running, so a second call does nothing.
		peerLookingCoroutine = null;
	}

	public void StopLookingForServer()
	{
		if (serverLookingCoroutine != null )
		{
			FFPFController.Instance.StopCoroutine( serverLookingCoroutine );
		}

		serverLookingCoroutine = null;
	}
	IEnumerator LookForServer()
	{
		Log.t("FFClientPeer", "Waiting a few seconds for server to start up");
		// The non-host side waits so the host has time to start its server before the connection
		// attempt.
		yield return new WaitForSeconds( 3.0f );

		PFTNManager.ConnectToGameServer();
	}
	
	void connectWithOtherPeers()
	{		
		Log.t("FFClientPeer", "Testing :: FFClientPeer :: connectWithOtherPeers");
		List<string> availablePeers = new List<string>();
		
		foreach( string peer in PFNetworkScript.Instance.AvailablePeers() )
		{
			if( rejectedPeers.Contains( peer ) || FFPFController.IsPeerMyself( peer )) 
				continue;
			
			availablePeers.Add( peer );
		}
		
		Log.t("FFClientPeer", string.Format("Testing :: {0} :: Available Peers To Connect With :: {1}", this.GetType().Name, availablePeers));
		
		if( availablePeers.Count > 0 )
		{
			// Unity's int Random.Range excludes the upper bound, so with 3 candidates r is 0, 1 or
			// 2.
			int r = Random.Range( 0, availablePeers.Count );
			connectWithPeer( availablePeers[r] );	
			PostPFSTatusMessage( 1, availablePeers[r], null );	
		}
	}
	
	void connectionAttemptFailedWithPeer( string peerId )
	{
		peerState = PFPeerState.kPFPeerStateDisconnected;
		connectedPeers.Remove( peerId );
	}
	
	protected virtual void sendSettingsToHost( string peerId )
	{
		BGMatchmakingHelper.instance.SendGameConfiguration();
	}
	
	protected virtual void ValidateHost()
	{
		// Picks the connected peer with the highest hash, and falls back to this device's own
		// identifier when no peer is connected. The strict > keeps the first of equal hashes; for
		// example, hashes 10, 30 and 20 select the peer hashed 30.
		int highValue = int.MinValue;
		string highKey = PFNetworkScript.SystemIdentifier();
		
		foreach( string key in PFNetworkScript.Instance.ConnectedPeers())
		{
			int hashKey = BGMatchmakingHelper.PeerHash(key);
			
			if( hashKey > highValue)
			{
				highValue = System.Math.Max( hashKey, highValue );
				highKey = key;
			}
		}
		
		FFPFController.hostId = highKey;
	}// validate host
	
	/// <summary>
	/// Compares the local setting with the one published by the host
	/// </summary>
	/// <param name='gameSettings'>
	/// Game Setting.
	/// </param>
	protected virtual bool matchSettings( Dictionary<string,object> gameSettings )
	{
		if( gameSettings.IsNull() )
		{
			return false;
		}
		
		// The mode arrives as a number; a peer in join mode is never matched.
		FFMPlayerType selfType = (FFMPlayerType)System.Convert.ToInt32( gameSettings[FFConstants.MP_GAME_MODE] );
		
		// can not play with a join player
		if ( selfType == FFMPlayerType.kFFJoinPlayer )
		{
			Log.t("FFClientPeer", string.Format("Devtest: FFClientPeer: Not matched with Joinee"));
			return false;
		}
		
		int plays = System.Convert.ToInt32( gameSettings[FFConstants.PLAYS_PER_PERIOD] );
		// Both play count and play call must equal the local values, with 5 plays and Offense
		// assumed when they were never stored.
		int myPlays = FFUtility.GetGamePlayVar(FFConstants.PLAYS_PER_PERIOD, FFConstants.PLAYS_PER_QUARTER_DEFAULT_LITE );
		if( myPlays != plays ) 
		{
			return false;
		}

		string playCall = (string)gameSettings[FFConstants.PLAY_CALL];
		string ourPlayCall = FFUtility.GetGamePlayVar(FFConstants.PLAY_CALL, FFConstants.OFFENSE);
		if( ourPlayCall != playCall ) 
		{
			return false;
		}
		
		return true;
	}
	
	#region Peer related messages
	public override void peerAppeared( string peerID )
	{
		bool isSelf = FFPFController.IsPeerMyself(peerID);
		// A newly seen peer is contacted only after the self-connection exists, while not in a
		// game and while there is room.
		if( FFPFController.connectedToSelf && !isSelf && ! FFPFController.inGame && FFPFController.Instance.RoomForNewGamePlayer() )
		{
			connectWithPeer( peerID );
		}
		
		// The first sighting of this device triggers the self-connection, which in turn starts the
		// peer polling in peerConnected.
		if( !FFPFController.connectedToSelf && isSelf )
		{
			FFPFController.ConnectToSelf();
		}
	}
	
	public override bool peerShouldAcceptConnection( string peerID )
	{
		return ( !rejectedPeers.Contains( peerID ) && !FFPFController.inGame && FFPFController.Instance.RoomForNewGamePlayer() );
	}
	
	public override void peerConnected( string peerID )
	{
		Log.i("Connected users: {0}", PFNetworkScript.Instance.ConnectedPeersCount);

		if (FFPFController.IsPeerMyself(peerID))
		{
			peerLookingCoroutine = FFPFController.Instance.StartCoroutine( LookForPeers() );
		}
		peerState = PFPeerState.kPFPeerStateConnected;

		// The host is recomputed on every connection, so the last call before the match fills
		// decides isHost.
		ValidateHost();
		
		// Runs only when the count equals the limit exactly: it stops polling, hides this device,
		// records names and sends settings before the host starts the server.
		if( PFNetworkScript.Instance.ConnectedPeersCount == FFPFController.maxPlayersAllowed )
		{
			isLookingForPeers = false;
			PFNetworkScript.Instance.Available = false;
			SetPlayerInformation();
			foreach (string other in PFNetworkScript.Instance.ConnectedPeers())
			{
				if (!FFPFController.IsPeerMyself(other))
				{
					sendSettingsToHost(other);
				}
			}
			if (FFPFController.isHost)
			{
				PFTNServerInstance.Start( 15834, true );
				PFTNManager.ConnectToGameServer();
			}
			else
			{
				serverLookingCoroutine = FFPFController.Instance.StartCoroutine( LookForServer() ); 
			}
			
		}
	}
	#endregion
	
	public override void peerDisconnected( string peerID )
	{

	}

	public void ResetState()
	{

	}

	/// <summary>
	/// Each connected peer's name goes to L_USER_NAME if it is host, else to R_USER_NAME; with
	/// several non-host peers, the last one written wins.
	/// </summary>
	void SetPlayerInformation()
	{
		string playerName = null;
		string key = null;
		foreach( string playerID in PFNetworkScript.Instance.ConnectedPeers() )
		{
			playerName = FFPFController.Instance.getPeerName( playerID );

			if( FFPFController.IsPeerHost(playerID) )
			{
				key = FFConstants.L_USER_NAME;
			}
			else
			{
				key = FFConstants.R_USER_NAME;
			}

			FFUtility.SetGamePlayVar( key, playerName );
		}
	}


}
