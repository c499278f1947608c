/*
 * Keeps one process-wide network object that sits between the application's delegates and the
 * internet route. Callers start it, tick it, and connect, disconnect and send through it, and the
 * route reports back through the route... callbacks. Peers are kept by id in a dictionary and are
 * created the first time a route callback mentions them; each peer carries a bitmask of reachable
 * routes, a state and the route it is connected through. When a route reports a peer as
 * reconnecting, the peer enters a timed reconnect table that Tick walks on every call, retrying
 * until the entry times out. Startup must run before Tick, Timestamp and the reconnect paths,
 * since it creates the timer and both dictionaries; Shutdown drops them again.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Synerex
{
    public class PFNetwork: IDisposable, NetworkRouteDelegator {
        /// <summary>
        /// Setting the property also pushes the flag to the shared internet route. The public field
        /// below holds the same value, and EnableRoute pushes it again when the route is turned on.
        /// </summary>
        public bool Available {
            get { return available; }
            set { 
                available = value;
                InternetRoute.SharedRoute().Available = available;
            }
        }
        
        
        public string DisplayName { get; set; }
        public string SessionID { get; set; }
        public float ConnectTimeout { get; set; }
        public float DisconnectTimeout { get; set; }
        
        public PFNetworkMode Mode { get; set; }
        public bool Initialized { 
            get { return initialized; }
        }
        
        /// <summary>
        /// Created on first use by SharedNetwork; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        private static PFNetwork instance = null;
        
        private Dictionary<string, PFPeer> peers = new Dictionary<string, PFPeer>();
        /// <summary>
        /// Maps a peer id to that peer plus a timer started when its link was lost. It is null
        /// until Startup and again after Shutdown.
        /// </summary>
        private Dictionary<string, TimedObjectHolder> reconnectPeers; // pid -> obj
    
        private HashSet<PFNetworkDelegator> delegates = new HashSet<PFNetworkDelegator>();
        /// <summary>
        /// Started in Startup; Timestamp and Tick read elapsed seconds from it, so neither can run
        /// before Startup.
        /// </summary>
        private PFTimer machTimer;
        private float startTime;
        private float lastTick;
        /// <summary>
        /// Seconds between the last two Tick calls, zero right after Startup.
        /// </summary>
        private float tickDelta;
        
        private bool initialized;
        public bool available;
        /// <summary>
        /// Optional callback; when set, SystemIdentifier calls it on every call and its result
        /// replaces any stored identifier.
        /// </summary>
        private static PeerIdentifierGenerator peerIdentifierGenerator;
        private static string _uid;
        private static string systemIdentifier;
    
        public static PeerIdentifierGenerator PeerIdentifierGenerator {
            set { peerIdentifierGenerator = value; }
        }
        
        /// <summary>
        /// Only the internet route id maps to a route; any other id, including the any-route value,
        /// gives null.
        /// </summary>
        public static NetworkRoute RouteForRouteID(PFNetworkRoute rid)
        {
            switch(rid)
            {
                case PFNetworkRoute.kPFNetworkRouteInternet:
                    return InternetRoute.SharedRoute();
            }
            
            return null;        
        }
        
        public static PFNetwork SharedNetwork()
        {
            if(instance == null)
                instance = new PFNetwork();
            
            return instance;
        }
    
    
        /// <summary>
        /// An identifier stored by SetSystemIdentifier survives only while no generator is set,
        /// because a set generator overwrites it here. Example: a generator returning "" stores "",
        /// which fails the empty check, so the device identifier is used instead.
        /// </summary>
        public static string SystemIdentifier()
        {
            if (Extensions.IsNotNull<PeerIdentifierGenerator>(peerIdentifierGenerator)) {
                systemIdentifier = peerIdentifierGenerator ();
            }
            if (String.IsNullOrEmpty(systemIdentifier)) {
                systemIdentifier = UniqueDeviceId;
            }
            return systemIdentifier;
        }
        
        public static void SetSystemIdentifier(string ident) {
            if (systemIdentifier != ident) {
                systemIdentifier = ident;
            }
        }
    
        /// <summary>
        /// Reads the Unity device identifier once and caches it in _uid; an empty result is read
        /// again on the next access.
        /// </summary>
        internal static string UniqueDeviceId
        {
            get {
                if(string.IsNullOrEmpty(_uid))
                    _uid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                
                return _uid;
            }
        }
        /// <summary>
        /// Uses ordinal string equality against the current identifier, so each call may run the
        /// generator.
        /// </summary>
        public static bool MatchesIdentifier(string identifier) {
            return identifier == SystemIdentifier();
        }
    
        // ------------
        // Init/Dealloc
        // --------------
        
        private PFNetwork() {
            initialized = false;
            ConnectTimeout = 5.0f;
            DisconnectTimeout = 5.0f;
        }
    
        /// <summary>
        /// Only logs; it does not shut anything down, so Shutdown must be called to release the
        /// route and peers.
        /// </summary>
        public void Dispose()
        {
            if(initialized)
                Log.w("PFNetwork dealloc'ed without being shutdown.");
        }
    
    
        public PFNetwork Startup(PFNetworkConfig config)
        {
            // Timeouts are copied before calling the other overload because that overload hands
            // ConnectTimeout and DisconnectTimeout to the route.
            ConnectTimeout = config.connectTimeout;
            DisconnectTimeout = config.disconnectTimeout;
            return Startup(config.sessionId, config.displayName, config.networkMode);
        }
    
        public PFNetwork Startup(string sessionId, string displayName, PFNetworkMode mode)
        {
            // When already initialized, this only returns the shared instance, so a second call
            // with other arguments keeps the first session. The timer starts before the route so
            // lastTick has a baseline. The peer and reconnect dictionaries are replaced with empty
            // ones, dropping any peers seen earlier.
            if(!initialized)
            {
                SessionID = sessionId;
                DisplayName = displayName;
                Mode = mode;
                
                Log.i(String.Format("Synerex 2.0 Starting up. Mode: {0} (r{1})", mode, 0));
                
                machTimer = new PFTimer();
                machTimer.Start();
                
                lastTick = machTimer.ElapsedSec();
                tickDelta = 0;
                
                InternetRoute.SharedRoute().StartupWithSessionId(SessionID, DisplayName, ConnectTimeout, DisconnectTimeout, Mode, this);
                
                peers = new Dictionary<string, PFPeer>();
                reconnectPeers = new Dictionary<string, TimedObjectHolder>();
                                
                initialized = true;
            }
            
            return PFNetwork.SharedNetwork();
        }
    
        public void Shutdown()
        {
            // Delegates are told first, then the route is shut down and the tables dropped.
            // Display name and session id are cleared even when the network was never started.
            if(initialized)
            {
                Log.i("Shutting down.");
                                
                // The set is copied because RemoveDelegator changes it inside the loop, and
                // changing a HashSet while enumerating it throws.
                List<PFNetworkDelegator> cpDelegates = new List<PFNetworkDelegator>(this.delegates);
                foreach(PFNetworkDelegator del in cpDelegates)
                {
                    del.networkWillShutdown(this);
                    RemoveDelegator(del);
                }
                                
                InternetRoute.SharedRoute().Shutdown();
            
                peers.Clear();
                peers = null;
                
                reconnectPeers.Clear();
                reconnectPeers = null;
                
                delegates.Clear();
                machTimer = null;
            }
            
            DisplayName = null;
            SessionID = null;
                        
            initialized = false;
        }
    
        /// <summary>
        /// Overwrites the stored name only with a non-empty answer from the route, so a route that
        /// doesn't know the name leaves the old value. For an unknown peer it only logs a warning.
        /// </summary>
        private void UpdateDisplayName(string pid, NetworkRoute onRoute)
        {
            PFPeer p = PeerForID(pid);
            if(Extensions.IsNull<PFPeer>(p)) {
                Log.w("Couldn't find peer id for {0}", new object[]{pid});
                return;
            }
            
            string dn = onRoute.DisplayNameForPeer(pid);
            if(!string.IsNullOrEmpty(dn))
            {
                Log.i("Updating peer ({0}) with a new display name of {1} to {2}", new object[]{pid, p.DisplayName, dn});
                p.DisplayName = dn;
            }
        }
        
        // -------------
        // General Network Stuff 
        // ---------------------
        public void Tick()
        {
            // Does nothing before Startup. An expired reconnect entry marks the peer disconnected
            // and reports the failure to every delegate. A live entry in Reconnecting state with
            // the internet bit set moves to ReconnectPending and connects again. A failed retry is
            // set back to Reconnecting by routeConnectionAttemptFailed, so the peer is retried on
            // each call until its entry expires.
            if(initialized)
            {
                // Do all logic/routing updates here
                float curTime = machTimer.ElapsedSec();
                // Example: lastTick 1.50 and curTime 1.52 give a tickDelta of 0.02 seconds.
                tickDelta = curTime - lastTick;
                lastTick = curTime;
            
                InternetRoute.SharedRoute().Tick();
                
                // Expired ids are collected and removed after the loop because removing from a
                // dictionary while enumerating it throws.
                List<string> timedOutPeers = new List<string>();
                foreach(KeyValuePair<string, TimedObjectHolder> kv in this.reconnectPeers)
                {
                    string pid = kv.Key;
                    TimedObjectHolder obj = kv.Value;
                    
                    if(obj.TimedOut(Timestamp()))
                    {
                        timedOutPeers.Add(pid);
                        
                        this.routePeerChangeState(InternetRoute.SharedRoute(), pid, PFPeerState.kPFPeerStateDisconnected);

                        foreach(PFNetworkDelegator del in delegates)
                            del.networkReconnectionFailed(this, pid);
                        
                        continue;
                    }
                    
                    PFPeer p = (PFPeer)(obj.Obj);
                    // A peer with no reachable route stays in the table without a retry, though
                    // its entry still times out.
                    if(p.AvailableRoutes == 0)
                        continue;

                    if(p.State == PFPeerState.kPFPeerStateReconnecting)
                    {
                        NetworkRoute selectedRoute = null;
        
                        if(p.CheckAvailableRoute((int)PFNetworkRoute.kPFNetworkRouteInternet))
                            selectedRoute = InternetRoute.SharedRoute();
            
                        if(selectedRoute != null)
                        {
                            Log.d(String.Format("(PFNetwork) Attempting reconnection for {0} on {1}", pid, selectedRoute.RouteID()));
                            // The pending state stops the next Tick from starting a second attempt
                            // while this one is in flight.
                            p.State = PFPeerState.kPFPeerStateReconnectPending;
                            selectedRoute.Connect(pid);
                        }
                    }
                }
                
                foreach(string pid in timedOutPeers)
                    this.reconnectPeers.Remove(pid);
            }
        }
    
        public float TickDelta()
        {
            return tickDelta;
        }
    
        // ------------
        // Time
        // -------------
        public float Timestamp()
        {
            // machTimer is null before Startup and after Shutdown, so callers must stay between
            // those two calls.
            return machTimer.ElapsedSec();
        }
        
        // -------------
        // Peer State
        // ---------------
        public PFPeer PeerForID(string peerID)
        {
            // Returns null for an unknown id, and also after Shutdown when the dictionary is null.
            PFPeer p = null;
            
            if(Extensions.IsNotNull<Dictionary<string, PFPeer>>(peers))
                peers.TryGetValue(peerID, out p);
            
            return p;
        }
    
        /// <summary>
        /// Lists peers whose route bitmask has any bit set, whatever their connection state.
        /// </summary>
        public HashSet<string> AvailablePeers()
        {
            HashSet<string> res = new HashSet<string>();
            
            foreach(KeyValuePair<string, PFPeer> kv in peers)
            {
                PFPeer p = kv.Value;
                if(p.AvailableRoutes != 0)
                    res.Add( kv.Key );
            }
            
            return res;
        }
    
        public HashSet<string> ConnectedPeers()
        {
            HashSet<string> res = new HashSet<string>();
            
            foreach(KeyValuePair<string, PFPeer> kv in peers)
            {
                PFPeer p = kv.Value;
                if(p.State == PFPeerState.kPFPeerStateConnected)
                    res.Add(kv.Key);
            }
            
            return res;
        }
        
        /// <summary>
        /// Only ConnectPending counts; ReconnectPending peers are not included.
        /// </summary>
        public HashSet<string> ConnectionsPendingPeers()
        {
            HashSet<string> res = new HashSet<string>();
            
            foreach(KeyValuePair<string, PFPeer> kv in peers)
            {
                PFPeer p = kv.Value;
                if(p.State == PFPeerState.kPFPeerStateConnectPending)
                    res.Add(kv.Key);
            }
            
            return res;
        }
    
        // ---------------------
        // Delegation
        // ---------------------
        public void AddDelegator(PFNetworkDelegator delegator)
        {
            Log.d(String.Format("(PFNetwork) Added delegate: [{0}]", delegator));
            // The set ignores duplicates, so adding the same delegate twice still gives one
            // callback per event.
            delegates.Add(delegator);
        }
    
        public void RemoveDelegator(PFNetworkDelegator delegator)
        {
            // Unknown delegates are ignored without logging.
            if(delegates!=null && delegates.Contains(delegator))
            {
                Log.d(String.Format("(PFNetwork) Removed delegate: [{0}]", delegator));
                delegates.Remove(delegator);
            }
        }
    
        // ------------
        // Connections
        // -------------
        public void Connect(string peerId, PFNetworkRoute route)
        {
            // The peer must already be known from a route callback; an unknown id is reported to
            // delegates as a failed attempt.
            PFPeer p = PeerForID(peerId);
            if(p == null)
            {
                Log.w(String.Format("(PFNetwork) Tried to connect to an unknown peer: {0}", peerId));
                // for safety
                foreach(PFNetworkDelegator del in delegates)
                    del.networkConnectionAttemptFailed(this, peerId, "Unknown peer ID.");
                    
                return;
            }
        
            // Pending and connected peers only get a warning, so repeated calls don't start
            // duplicate attempts; peers in Reconnecting or ReconnectPending go on to connect.
            if(p.State == PFPeerState.kPFPeerStateConnectPending)
            {
                Log.w(String.Format("(PFNetwork) There is already a connection pending for peer {0}", peerId));
                return;
            }
            
            if(p.State == PFPeerState.kPFPeerStateConnected)
            {
                Log.w(String.Format("(PFNetwork) Already connected to {0} on {1}", peerId, p.AssociatedRoute));
                return;
            }
            
            NetworkRoute selectedRoute = null;
            if(p.CheckAvailableRoute((int)PFNetworkRoute.kPFNetworkRouteInternet))
                selectedRoute = InternetRoute.SharedRoute();
            
            if(selectedRoute != null)
            {
                // The state is set to ConnectPending before connecting, so delegates see the
                // change and a failure callback from the route can turn it back into Disconnected.
                this.routePeerChangeState(selectedRoute, peerId, PFPeerState.kPFPeerStateConnectPending);
                selectedRoute.Connect(peerId);
            }
            else
            {
                // for safety
                foreach(PFNetworkDelegator del in delegates)
                    del.networkConnectionAttemptFailed(this, peerId, "No available routes for peer.");
                
                return;
            }
        }
    
        public void Disconnect(string peerId)
        {
            // Removing the reconnect entry first stops Tick from retrying a peer the caller chose
            // to drop. Only a peer whose associated route is the internet route gets a disconnect
            // call; a peer on the any-route value gets none.
            this.reconnectPeers.Remove(peerId);
            
            PFPeer p = PeerForID(peerId);
            if(p != null)
            {
                switch(p.AssociatedRoute)
                {
                    case PFNetworkRoute.kPFNetworkRouteInternet:
                        InternetRoute.SharedRoute().Disconnect(peerId);
                        break;
                }
            }
        }
    
        public void DisconnectAll()
        {
            // Clears every reconnect entry so no retries follow, then disconnects through the
            // route only when the route is enabled.
            reconnectPeers.Clear();
            
            if(InternetRoute.SharedRoute().Enabled)
                InternetRoute.SharedRoute().DisconnectAll();
        }
    
    
        // ------------
        // Sending
        // -------------
        public void Send(byte[] data, string peerId, PFNetworkSendMode sendMode)
        {
        
            // Only a peer whose AssociatedRoute is the internet route can be sent to.
            // routePeerChangeState sets that route on Connected and resets it on Disconnected or
            // Reconnecting, so sends to those peers only log a warning.
            PFPeer p = PeerForID(peerId);
            
            if(p == null)
            {
                Log.w(string.Format("(PFNetwork) Tried to send to an unknown peer: {0}", peerId));
                return;
            }
            
            switch(p.AssociatedRoute)
            {            
                case PFNetworkRoute.kPFNetworkRouteInternet:
                    InternetRoute.SharedRoute().Send(data, peerId, sendMode);
                    break;           
                default:
                    Log.w(String.Format("(PFNetwork) {0} does not have a connected route to send through.", peerId));
                    break;
             }
        }
    
        public void SendToAll(byte[] data, PFNetworkSendMode sendMode)
        {
            // With the route disabled, the data is dropped without a log.
            if(InternetRoute.SharedRoute().Enabled)
                InternetRoute.SharedRoute().SendToAll(data, sendMode);
        }
    
    
        // ------------
        // Routing
        // -------------
    
        public void EnableRoute(PFNetworkRoute route)
        {
            // Session id and display name are copied to the route before it is enabled, and the
            // Available flag is pushed again so the route has current routing info.
            switch(route)
            {            
                case PFNetworkRoute.kPFNetworkRouteInternet:
                    InternetRoute.SharedRoute().SessionID = this.SessionID;
                    InternetRoute.SharedRoute().DisplayName = this.DisplayName;
                    InternetRoute.SharedRoute().Enabled = true;
                    InternetRoute.SharedRoute().Available = available; // update routing info
                    break;
                default:
                    Log.w(String.Format("(PFNetwork) Tried to enable unknown route: {0}", route));
                    break;
            }            
        }
    
        public void DisableRoute(PFNetworkRoute route)
        {
            switch(route)
            {
                case PFNetworkRoute.kPFNetworkRouteInternet:
                    InternetRoute.SharedRoute().Enabled = false;
                    break;
                default:
                    Log.w(String.Format("(PFNetwork) Tried to disable unknown route: {0}", route));
                    break;
                
            }
        }
    
        public bool routeShouldAcceptConnection(NetworkRoute route, string peerID)
        {
            // A peer record is created even when the connection is then refused. The first
            // delegate that returns true accepts, and later delegates are not asked; with no
            // delegates the connection is refused.
            PFPeer p = PeerForID(peerID);
            if(p == null) {
                p = PFPeer.PeerWithId(peerID);
                peers[peerID] = p;
            }
            
            this.UpdateDisplayName(peerID, route);
        
            foreach(PFNetworkDelegator del in delegates)
            {
                if(del.networkShouldAcceptConnection(this, peerID))
                    return true;
            }
            return false;
        }
    
        public void routePeerChangeState(NetworkRoute route, string peerID, PFPeerState state)
        {
            // Connected records the route and ends any reconnect period; Disconnected and
            // Reconnecting clear the associated route. That bookkeeping runs before the same-state
            // check, so a repeated Connected report still refreshes the route, while delegates
            // hear only real changes.
            PFPeer p = PeerForID(peerID);
            if(p == null) {
                p = PFPeer.PeerWithId(peerID);
                peers[peerID] = p;                
            }
            
            this.UpdateDisplayName(peerID, route);
            
            if(state == PFPeerState.kPFPeerStateConnected)
            {
                p.AssociatedRoute = route.RouteID();
                reconnectPeers.Remove(peerID);
            }
            else if(state == PFPeerState.kPFPeerStateDisconnected || state == PFPeerState.kPFPeerStateReconnecting)
                p.AssociatedRoute = PFNetworkRoute.kPFNetworkRouteAny;
                
            if(state == p.State)
                return;
                
                
            Log.i(string.Format("(PFNetwork) State changed for {0}: {1} -> {2}", peerID, p.State, state));
            p.State = state;
            
            if(state == PFPeerState.kPFPeerStateReconnecting)
            {
                // Peer has been lost, start a reconnect period
                if(!reconnectPeers.ContainsKey(peerID)) // if we're not already trying to reconnect
                {
                    // An existing entry is kept, so the reconnect window is not restarted. The
                    // holder gets the peer, 10.0 and the current timestamp, and Tick later asks it
                    // whether it has timed out.
                    reconnectPeers[peerID] = new TimedObjectHolder(p, 10.0f, Timestamp());
                    Log.i(string.Format("(PFNetwork) Initiating reconnection attempt for {0}", peerID));
                }
            }
            
            foreach(PFNetworkDelegator del in delegates)
                del.networkPeerChangedState(this, peerID, state);
        
        }
    
        public void routePeerChangedAvailabilty(NetworkRoute route, string peerID, bool _available)
        {
            // Sets or clears this route's bit in the peer's mask, using the route id as an int.
            // Delegates are told on every report, even when the bit was already in that state.
            Log.i("Peer ({0}) has changed availability to {1} on route {2}", new object[]{peerID, _available, route});
            PFPeer p = PeerForID(peerID);
            if(p == null) {
                p = PFPeer.PeerWithId(peerID);
                peers[peerID] = p;                
            }
            
            this.UpdateDisplayName(peerID, route);
        
            if(_available)
                p.SetAvailableRoute((int)route.RouteID());
            else
                p.ClearAvailableRoute((int)route.RouteID());
            
            Log.i(string.Format("(PFNetwork) Availability changed for {0}: route={1} available={2} routes={3}", peerID, route.RouteID(), _available, p.AvailableRoutes));
            
            foreach(PFNetworkDelegator del in delegates)
                del.networkPeerRouteChangedAvailability(this, peerID, route.RouteID(), _available);
    
        }
    
        public void routeConnectionAttemptFailed(NetworkRoute route, string peerID, string error)
        {
            // Example: a ConnectPending peer is first moved to Disconnected, which notifies
            // delegates of the change; since it is then not ReconnectPending, the failure is also
            // reported. A ReconnectPending peer goes back to Reconnecting without any delegate
            // call, so Tick retries it until its window expires.
            PFPeer p = PeerForID(peerID);
            if(Extensions.IsNull<PFPeer>(p))
            {
                Log.w("Couldn't find peer with peerID {0}", new object[]{peerID});
                // for safety
                foreach(PFNetworkDelegator del in delegates)
                    del.networkConnectionAttemptFailed(this, peerID, error);
                
                return;
            }
            
            if(p.State == PFPeerState.kPFPeerStateConnectPending)
                this.routePeerChangeState(route, peerID, PFPeerState.kPFPeerStateDisconnected);
            
            if(p.State == PFPeerState.kPFPeerStateReconnectPending)
                p.State = PFPeerState.kPFPeerStateReconnecting;
            else
            {
                foreach(PFNetworkDelegator del in delegates)
                    del.networkConnectionAttemptFailed(this, peerID, error);
            }       
        }
    
        public void routeReceivedData(NetworkRoute route, string peerID, byte[] data)
        {
            // Every delegate gets the data, with no check that the peer is known or connected.
            foreach(PFNetworkDelegator del in delegates)
                del.networkReceivedData(this, data, peerID);
        }
        
    }
}
