/*
 * Sets up a quick-play network client. init installs a peer-id generator on PFNetworkScript,
 * creates and starts the peer object, subscribes it to FFPFController messages, and resets
 * FFPFController's static session flags and player limits. Subclasses change the peer object, peer
 * type or id tag through the virtual Generate and Modify methods. closeNetwork undoes the setup,
 * and the task and profile callbacks reach the optional delegator only when one is set.
 */
using Synerex;

public class FFQuickPlayClient : FFPeerDelegator
{ 
	public const string PF_STATUS		= "Synerex Status";
	public const string PF_STATUS_TYPE	= "status";

	// PF_STATUS Parameters
	public const string PF_STATUS_PEER_ID	= "peerId";
	public const string PF_STATUS_PEER_NAME = "peerName";
	
	public FFPeer peer {get; private set;}
	public PeerType peerType {get; private set;}
	
	public FFQuickPlayClientDelegator delegator {get; set;}

	public FFQuickPlayClient() {}

	public FFQuickPlayClient init()
	{  
		createClient();
		return this;
	}
	
	public void closeNetwork()
	{
		// Only client peers have discovery to stop; other peer types go straight to teardown.
		FFClientPeer client = peer as FFClientPeer;
		if (client != null)
		{
			client.StopLookingForPeers();
			client.StopLookingForServer();
		}
		
		// The delegator is cleared before deactivation, so peer events FFPFController receives
		// during shutdown are no longer forwarded to this peer.
		SingletonScript<FFPFController>.Instance.delegator = null;
		SingletonScript<FFPFController>.Instance.deactivateNetwork();
		SingletonScript<FFPFController>.Instance.removeMessageListener(peer);
	}

	protected void createClient()
	{
        // Installed before the peer is created and started, so ids generated from then on carry
        // the player-type tag.
        SingletonScript<PFNetworkScript>.Instance.PeerIdentifierGenerator = GeneratePeerID;
        
        peerType = GeneratePeerType();
        peer = GeneratePeer();
        peer.delegator = this;
        // init makes the peer FFPFController's delegator and activates it.
        peer.init();
		SingletonScript<FFPFController>.Instance.addMessageListener(peer);

        FFPFController.connectedToSelf = false;
        FFPFController.inGame = false;
        // Minimum is set before maximum because the maximum setter clamps against the current
        // minimum.
        FFPFController.minPlayersAllowed = 2;
        FFPFController.maxPlayersAllowed = 2;
    }

    protected string GeneratePeerID()
    {
        string peerId = string.Empty;
        peerId += PFNetworkScript.UniqueDeviceId;
        // For example, device id "D" becomes "D_kFFQuickPlayer";
        // FFReConnectionMgr.getGameStatusFromPeerId parses the text after the underscore back into
        // FFMPlayerType.
        return ModifyPeerID(peerId);
    }

    protected virtual string ModifyPeerID(string peerId)
    {
        peerId += "_" + FFMPlayerType.kFFQuickPlayer;
        return peerId;
    }

    protected virtual FFPeer GeneratePeer()
    {
        return new FFClientPeer();
    }

    protected virtual PeerType GeneratePeerType()
    {
        return PeerType.kClient;
    }

    public void peerIdleTimeOut()
	{
		peerIdleTimeOutAction();
	}
	
	protected virtual void peerIdleTimeOutAction() {}

	public void peerCompletedTask()
	{
		// With no delegator, the whole action is skipped, including removing the peer's message
		// listener.
		if (delegator.IsNotNull())
		{
			peerCompletedTaskAction();
		}
	}
	
	protected virtual void peerCompletedTaskAction()
	{
		// The peer stops receiving queue messages before the delegator starts the game.
		SingletonScript<FFPFController>.Instance.removeMessageListener(peer);
		delegator.startGame(this);
	}

	public void activeProfile(UserProfileData profileData)
	{
		if (delegator.IsNotNull())
		{
			activeProfileAction(profileData);
		}
	}
	
	protected virtual void activeProfileAction(UserProfileData profileData)
	{
		delegator.updateQuickPlayerView(profileData);
	}
}
