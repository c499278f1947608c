using System;
using Synerex;

/// <summary>
/// Base peer. init makes it the controller's single delegator, replacing any earlier one; Dispose
/// clears the delegator.
/// </summary>
public class FFPeer : IDisposable, PeerStatusDelegator
{
	public FFPeer() {}
	public FFPeerDelegator delegator {get; set;}
	
	public void Dispose()
	{
		if (SingletonScript<FFPFController>.InstanceExists())
		{
			SingletonScript<FFPFController>.Instance.delegator = null;
		}
	}

	public virtual void init()
	{
		// Registered before initAction and activatePeer, so callbacks raised while the subclass
		// starts reach this peer.
		SingletonScript<FFPFController>.Instance.delegator = this;
		
		initAction();
		activatePeer();
	}
	
	protected virtual void initAction() {}

	private PeerStatus peerStatus;
	public PeerStatus GetPeerStatus()
	{
		return peerStatus;
	}
	
	public void activatePeer()
	{  
		Log.t("FFPeer", String.Format("Testing {0} : activated", GetType().Name));
		peerStatus = PeerStatus.kActivate;
		activatePeerAction();
	}
	
	protected virtual void activatePeerAction() {}

	public void deactivatePeer()
	{  
		Log.t("FFPeer", String.Format("Testing {0} : deactivated", GetType().Name));
		peerStatus = PeerStatus.kDeactivate;
		deactivatePeerAction();
	}
	
	protected virtual void deactivatePeerAction() {}

	// PeerStatusDelegator 
	
	// Network has become available and is ready to send and
	// receive messages on the specified peer.
	public virtual void peerAppeared(string peerID) {}
	
	// Network has become unavailable to send and receive on the specified peer.
	public virtual void peerDisappeared(string peerID) {}
	
	// should we accept this connection from a peer
	public virtual bool peerShouldAcceptConnection(string peerID)
	{ 
		// Accepts every connection unless a subclass overrides this.
		return true;
	}
	
	public virtual void connectionWithPeerFailed(string peerID) {}
	public virtual void peerConnected(string peerID) {}
	public virtual void peerConnectionPending(string peerID) {}
	public virtual void peerDisconnected(string peerID) {}
}
