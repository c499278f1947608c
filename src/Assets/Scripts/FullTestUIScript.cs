/*
 * A test screen built on Unity's immediate-mode GUI. It starts and stops the peer network, toggles
 * the messenger, the internet route and availability, and lists available and connected peers.
 * OnGUI draws the buttons; most act directly on the singleton scripts, but Start and Stop Network
 * only set the startup and shutdown flags, which Update consumes on its next call. Clicking an
 * available peer connects over the internet route, clicking a connected peer selects it, and
 * clicking the selected peer again sends it a "Hello" message. Incoming "Hello" messages reach
 * World, which appends a line that DisplayMessages then shows.
 */
using UnityEngine;
using System.Collections.Generic;
using Synerex;

public class FullTestUIScript : MonoBehaviour, PFNetworkDelegator {
	Vector2 aPeersScroller;
	Vector2 cPeersScroller;
	Vector2 messageScroller;
	List <string> messages = new List<string>();

	/// <summary>
	/// One-shot requests set by the GUI buttons; Update clears each flag before acting on it, so
	/// every click runs startup or shutdown once.
	/// </summary>
	bool startup = false;
	bool shutdown = false;
	
	/// <summary>
	/// The selected connected peer; empty means no selection, which hides the "Disconnect Peer"
	/// button.
	/// </summary>
	string currentPeer = string.Empty;
	
	public float buttonH = 100.0f;
	
	#region PFNetworkDelegator
	/// <summary>
	/// Every incoming connection is accepted, whatever the peer ID.
	/// </summary>
	bool PFNetworkDelegator.networkShouldAcceptConnection(PFNetwork network, string peerId)
	{
		return true;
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
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Application.Quit();
		}
		
		// Registering the "Hello" handler before starting the network means World is already
		// hooked up when messages can arrive.
		if (this.startup)
		{
			this.startup = false;

			// Set up messaging
			SingletonScript<PFMessengerScript>.Instance.RegisterMessage("Hello", this.World);
			SingletonScript<SynerexManager>.Instance.GetComponent<PFNetworkScript>().StartNetwork();
	
			SingletonScript<PFNetworkScript>.Instance.AddDelegator(this);
		}	
		
		// Shutdown mirrors startup: the "Hello" handler is unregistered first, then the network is
		// shut down.
		if (this.shutdown)
		{
			this.shutdown = false;
			
			SingletonScript<PFMessengerScript>.Instance.UnregisterMessage(this.World);
			SingletonScript<SynerexManager>.Instance.GetComponent<PFNetworkScript>().ShutdownNetwork();			
		}		
	}
	
	void OnGUI()
	{
		GUILayout.BeginHorizontal();
		DisplayButtons();
		GUILayout.EndHorizontal();
		
		GUILayout.BeginHorizontal();
		// The available list is drawn only while this device is available, and the connected list
		// only once the network is initialized; both sit in one horizontal row.
		if (SingletonScript<PFNetworkScript>.Instance.Available)
		{
			DisplayAvailablePeers();			
		}
		
		if (SingletonScript<PFNetworkScript>.Instance.Initialized)
		{
			DisplayConnectedPeers();
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		DisplayMessages();
		GUILayout.EndHorizontal();
	}
	
	private void DisplayButtons()
	{
		if (SingletonScript<PFNetworkScript>.Instance.Initialized == false)
		{
			if (GUILayout.Button("Start Network", GUILayout.Height(this.buttonH)))
			{
				this.startup = true;
			}
		}
		else
		{
			if (GUILayout.Button("Stop Network",GUILayout.Height(this.buttonH)))
			{
				this.shutdown = true;
			}
			
			// Because && short-circuits, GUILayout.Button is only drawn when the left condition
			// holds, so each pair shows exactly one of its Enable/Disable buttons.
			if (SingletonScript<PFMessengerScript>.Instance.Enabled == false &&
			   GUILayout.Button("Enable Messenger",GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFMessengerScript>.Instance.Enabled = true;
			}
			
			if (SingletonScript<PFMessengerScript>.Instance.Enabled == true &&
			   GUILayout.Button("Disable Messenger",GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFMessengerScript>.Instance.Enabled = false;
			}
			
			if (SingletonScript<InternetRouteScript>.Instance.Enabled == false &&
			   GUILayout.Button("Enable Internet Route", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<InternetRouteScript>.Instance.Enabled = true;
			}
			
			if (SingletonScript<InternetRouteScript>.Instance.Enabled == true &&
			   GUILayout.Button("Disable Internet Route", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<InternetRouteScript>.Instance.Enabled = false;
			}
			
			if (SingletonScript<PFNetworkScript>.Instance.Available == false &&
			   GUILayout.Button("Become Available", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFNetworkScript>.Instance.Available = true;
			}
			
			if (SingletonScript<PFNetworkScript>.Instance.Available == true &&
			   GUILayout.Button("Become Unavailable", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFNetworkScript>.Instance.Available = false;
			}
			
			if (SingletonScript<PFNetworkScript>.Instance.ConnectedPeers().Count > 0 &&
			   GUILayout.Button("Disconnect All", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFNetworkScript>.Instance.DisconnectAll();
			}
			
			// Disconnect leaves currentPeer as it is; DisplayConnectedPeers clears it on a later
			// frame once the peer is no longer in the connected list.
			if (!string.IsNullOrEmpty(currentPeer) && 
			   GUILayout.Button("Disconnect Peer", GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFNetworkScript>.Instance.Disconnect(this.currentPeer);
			}
		}
	}
	
	private void DisplayAvailablePeers()
	{
		// Works on a copy of the peer list, so the loop never enumerates the network script's own
		// collection.
		List<string> peers = new List<string>(SingletonScript<PFNetworkScript>.Instance.AvailablePeers());
		this.aPeersScroller = GUILayout.BeginScrollView(this.aPeersScroller, 
            												false, 
            												false, 
            												GUILayout.ExpandWidth(true),
            												GUILayout.Height(250));
        foreach (string p in peers)
		{
			if (GUILayout.Button(p, GUILayout.Height(this.buttonH)))
			{
				SingletonScript<PFNetworkScript>.Instance.Connect(p, PFNetworkRoute.kPFNetworkRouteInternet);
			}
		}	
		GUILayout.EndScrollView();
	}
	
	private void DisplayConnectedPeers()
	{
		List<string> peers = new List<string>(SingletonScript<PFNetworkScript>.Instance.ConnectedPeers());
		
		// Drops a selection that is no longer connected; for example, after "Disconnect All" the
		// next draw empties currentPeer.
		if (peers.Contains(this.currentPeer) == false)
		{
			this.currentPeer = string.Empty;
		}

		this.cPeersScroller = GUILayout.BeginScrollView(this.cPeersScroller, 
            												false, 
            												false, 
            												GUILayout.ExpandWidth(true),
            												GUILayout.Height(250));
        foreach (string p in peers)
		{
			if (GUILayout.Button(p, GUILayout.Height(this.buttonH)))
			{
				// The first click on a peer only selects it; a click on the peer that is already
				// selected sends a "Hello" message carrying "Hello,World!".
				if (p == this.currentPeer)
				{
					PFPortableData pdata = PFPortableData.PortableData();
					pdata.AddItem("Hello,World!");
					SingletonScript<PFMessengerScript>.Instance.SendPFMessage("Hello",pdata,this.currentPeer);
				}
				else
				{
					this.currentPeer = p;
				}
			}
		}	
		GUILayout.EndScrollView();
	}
	
	private void DisplayMessages()
	{
		// Iterates a snapshot, so a World call that adds to this.messages during drawing cannot
		// disturb the enumeration.
		List<string> messages = new List<string>(this.messages);
		this.messageScroller = GUILayout.BeginScrollView(this.messageScroller,
															false,
															false,
															GUILayout.ExpandWidth(true),
															GUILayout.ExpandHeight(true));
		foreach (string msg in messages)
		{
			GUILayout.Label(msg);
		}
		GUILayout.EndScrollView();
	}
	
	private void World(PFPortableData pdata, string peerId)
	{
		// Reads the first item of the payload as a string; the sender puts "Hello,World!" there,
		// which shows up as "<peerId> says: Hello,World!".
		this.messages.Add(string.Format("{0} says: {1}",peerId,(string)pdata.NextItem()));
	}
}
