/*
 * Declares the multiplayer vocabulary the peer code shares: player modes, peer states, message
 * types, and the callback interfaces for peer status, the peer, quick-play, reconnection and the
 * message queue. BGMatchmakingHelper builds one quick-play settings map from the active profile
 * and the stored game-play variables. It then sends a separate copy of that map to each connected
 * peer that is not this device.
 */
using System.Collections.Generic;
using Synerex;

// Names are stored with ToString() and read back with Enum.Parse; the int is sent to peers as MP_GAME_MODE.
public enum FFMPlayerType
{
	kFFNoGameMode = 0,
	kFFQuickPlayer = 1,
	kFFHostPlayer = 2,
	kFFJoinPlayer = 3,
	kFFTournamentPlayer = 4
}

public enum PeerType
{
	kClient
}

public enum PeerStatus
{
	kDeactivate = 0,
	kActivate
}

// NORMAL is FFMessage's default; LOSTMESSAGE_REQUEST is the literal 1 of createLostMessageRequestForPeer.
public enum FFMessageType
{
	NORMAL = 0,
	LOSTMESSAGE_REQUEST = 1
}

public interface PeerStatusDelegator
{
	void peerAppeared(string peerID);
	void peerDisappeared(string peerID);
	bool peerShouldAcceptConnection(string peerID);
	void connectionWithPeerFailed(string peerID);
	void peerConnected(string peerID);
	void peerConnectionPending(string peerID);
	void peerDisconnected(string peerID);
}

public interface FFPeerDelegator
{
	void activeProfile(UserProfileData profileData);
	void peerCompletedTask();
	void peerIdleTimeOut();
}

public interface FFQuickPlayClientDelegator
{
	void peerChangedType(FFQuickPlayClient inSender);
	void startGame(FFQuickPlayClient inSender);
	void updateQuickPlayerView(UserProfileData profileData);
}

public interface FFReConnectionMgrDelegator
{
	void reconnectionWithPeerFailed(string peerID);
	void reconnectionWithPeerSucceeded(string peerID);
	void displayAlertForPeerDisconnedted();
	void againStartTheSameGame();
}

public interface FFMessageQueueDelegator
{
	void MessageQueueDidExecuteMessage(FFMessage message);
}

// Sends the quick-play match settings ("matchSettingMsg") to the connected opponent.
public class BGMatchmakingHelper
{
	public static readonly BGMatchmakingHelper instance = new BGMatchmakingHelper();

	// string.GetHashCode differs per process on .NET; peers must agree on the hash for the host election.
	public static int PeerHash(string s)
	{
		// An empty string hashes to 0, and a null string throws NullReferenceException in the
		// foreach.
		int h = 0;
		// Multiplies by 31 and adds each char, with unchecked wraparound so long identifiers
		// overflow silently and never throw; for example, "ab" gives 97*31+98 = 3105.
		foreach (char c in s) h = unchecked(h * 31 + c);
		return h;
	}

	public void SendGameConfiguration()
	{
		UserProfileData me = FFPFController.Instance.GetActiveProfile();
		Dictionary<string, object> settings = new Dictionary<string, object>();
		// The mode goes out as the enum's int, which the receiver reads as a plain number.
		settings[FFConstants.MP_GAME_MODE] = (int)FFMPlayerType.kFFQuickPlayer;
		settings[FFConstants.PLAYS_PER_PERIOD] = FFUtility.GetGamePlayVar(FFConstants.PLAYS_PER_PERIOD, FFConstants.PLAYS_PER_QUARTER_DEFAULT_LITE);
		settings[FFConstants.PLAY_CALL] = FFUtility.GetGamePlayVar(FFConstants.PLAY_CALL, FFConstants.OFFENSE);
		// A null name or logo is sent as an empty string, so both keys are always present. The
		// league key is left out when empty, so receivers must treat it as optional.
		settings[FFConstants.PEER_NAME] = me.pUserName ?? string.Empty;
		settings[FFConstants.PEER_LOGO] = me.pTeamLogo ?? string.Empty;
		if (!string.IsNullOrEmpty(me.pTeamLeague)) settings[FFConstants.PEER_LEAGUE] = me.pTeamLeague;
		// The local system identifier is hashed with PeerHash, so both sides compute the same
		// number for the same identifier.
		settings[FFConstants.PEER_HASH_KEY] = PeerHash(PFNetworkScript.SystemIdentifier());

		// Each peer gets its own PFPortableData and FFMessage, built from the same settings
		// dictionary.
		foreach (string peerId in PFNetworkScript.Instance.ConnectedPeers())
		{
			if (FFPFController.IsPeerMyself(peerId)) continue;
			PFPortableData data = PFPortableData.PortableData();
			data.AddItem(settings);
			FFMessage message = new FFMessage();
			message.messageData = data;
			message.peerID = peerId;
			message.selector = "matchSettingMsg";
			FFPFController.Instance.sendMessage(message);
		}
	}
}
