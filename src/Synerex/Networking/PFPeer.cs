/*
 * Holds what the network knows about one remote peer: its identifier and display name, a bitmask
 * of routes it can be reached on, the route it is connected through and its connection state.
 * Peers are created through PeerWithId, and only code in the same assembly can change state,
 * routes, latency and time offset.
 */
using System;
using System.Collections.Generic;


namespace Synerex
{
	public class PFPeer
	{
        public string DisplayName {
            get { return displayName; }
            set { 
                // Null is stored as an empty string, so readers never see null here or in
                // Identifier.
                if(value == null) value = string.Empty;
                this.displayName = value;
            }
        }
        
        public string Identifier {
            get { return identifier; }
            set {  
                if(value == null) value = string.Empty;
                this.identifier = value;
            }
        }
        
        public float TimeOffset {
            get { return timeOffset; }
            internal set { this.timeOffset = value; }
        }
        
        public float Latency {
            get { return latency; }
            internal set { this.latency = value; }
        }
        
        public Dictionary<string, object> UserData {
            get { return userData; }
            set { this.userData = value; }
        }
        
        public int AvailableRoutes {
            get { return availableRoutes; }
            internal set { this.availableRoutes = value; }
        }
        
        public PFPeerState State {
            get { return state; }
            internal set { this.state = value; }
        }
        
        public PFNetworkRoute AssociatedRoute {
            get { return associatedRoute; }
            internal set { this.associatedRoute = value; }
        }
        
		
		private string displayName, identifier;
		private int availableRoutes;
		private PFNetworkRoute associatedRoute;
		private float timeOffset, latency;
		
		private Dictionary<string, object> userData;
		private PFPeerState state;
		
		/// <summary>
		/// A new peer starts disconnected, on the any-route value, with no available routes and
		/// with empty strings.
		/// </summary>
		private PFPeer(){
            timeOffset = latency = 0.0f;
            state = PFPeerState.kPFPeerStateDisconnected;
            associatedRoute = PFNetworkRoute.kPFNetworkRouteAny;
            availableRoutes = 0;
            identifier = string.Empty;
            displayName = string.Empty;
        }

        public string Description()
        {
            return String.Format("{0}; '{1}'; Route: {2}; State: {3}", this.displayName, this.identifier, this.associatedRoute, this.state);
        }
        
        public static PFPeer Peer()
        {
            return new PFPeer();
        }
        
        public static PFPeer PeerWithId(string peerId)
        {
            PFPeer retVal = PFPeer.Peer();
            retVal.InitWithId(peerId);
            return retVal;
        }
        
        public void InitWithId(string peerId)
        {
            this.Identifier = peerId;
        }

        /// <summary>
        /// Two peers are equal when their identifiers match, whatever their state or routes.
        /// GetHashCode uses the same field, so the two agree for dictionary and set keys.
        /// </summary>
        public override bool Equals (object obj)
        {
            if(obj is PFPeer)
                return this.identifier.Equals(((PFPeer)obj).identifier);
                
            return false;
        }

        public override int GetHashCode ()
        {
            return this.identifier.GetHashCode ();
        }

        /// <summary>
        /// Example: with a mask of 0b0101, route 0b0100 gives 4 &gt; 0 and returns true, while
        /// route 0b0010 gives 0 and returns false.
        /// </summary>
        public bool CheckAvailableRoute(int route)
        {
            return (this.availableRoutes & route) > 0;
        }
        
        private void SetAssociateRoute(PFNetworkRoute netRoute)
        {
            this.associatedRoute = netRoute;
        }
        
        internal void SetAvailableRoutes(int netRoutes)
        {
            this.availableRoutes = netRoutes;
        }
        
        internal void SetAvailableRoute(int route)
        {
            // ORs the bit in, so setting it twice changes nothing.
            this.availableRoutes |= route;
        }
        
        internal void ClearAvailableRoute(int route)
        {
            // Example: a mask of 0b0011 with route 0b0001 becomes 0b0010, and the other routes'
            // bits stay.
            this.availableRoutes &= ~route;
        }

	}
}
