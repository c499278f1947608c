using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Synerex
{
    using Common;

    /// <summary>
    /// Session description that round-trips through Dictionary() and SetFromDictionary().
    /// </summary>
    public class PFSession
    {
		#region Properties

		// The SHA1 of the session name and its creation time.
		public string ID { get; set; }
		
		// The human readable name of the session.
		public string Name { get; set; }
				
		// Dictionary keyed by local peer ID.
		private Dictionary<string, Dictionary<string, string>> playerList = new Dictionary<string, Dictionary<string, string>>();

		public Dictionary<string, Dictionary<string, string>> PlayerList 
		{ 
			get { return this.playerList; } 
			private set { this.playerList = value; } 
		} 
		
		// The local ID of the preferred host.
		public string HostID { get; set; }
		
		// The current session state.
		public SessionState State { get; set; }
		
		// Not filled in by default.
		private Dictionary<string, object> data = new Dictionary<string, object>();

		public Dictionary<string, object> Data
		{
			get { return this.data; }
			private set { this.data = value; }
		}
		
		#endregion
		
		#region Functions
		
		public PFSession(string name)
        {
            this.Name = name;
            this.State = SessionState.kPFSessionStateLobby;
            this.HostID = string.Empty;
            
            // The ID hashes the name concatenated with the time value, so two sessions with the
            // same name and the same time value get the same ID.
            string time = string.Format("{0}{1}", name, _Time.currentTimeSeconds());
            this.ID = PFSession.SHA1(time);
        }
		
		/// <summary>
		/// Every key written by Dictionary() must be present. A missing key throws
		/// KeyNotFoundException, and a wrong value type throws InvalidCastException.
		/// </summary>
		public PFSession(Dictionary<string,object> d)
		{
			this.SetFromDictionary(d);
		}
		
		/// <summary>
		/// Returns the ToString of the SHA1 Hash of the String
		/// </summary>
		private static String SHA1(String input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            SHA1 crypt = new SHA1CryptoServiceProvider();
            byte[] hash = crypt.ComputeHash(bytes);

            StringBuilder result = new StringBuilder(hash.Length * 2);

            foreach (byte b in hash)
            {
                // Lowercase hex, two characters per byte, so SHA-1's 20 bytes give a 40-character
                // ID.
                result.AppendFormat("{0:x2}", b);
            }

            return result.ToString();
        }
        
		/// <summary>
		/// Sets from dictionary.
		/// </summary>
		/// <param name="d">The dictionary representation of a session.</param>
		public void SetFromDictionary(Dictionary<string, object> d)
		{
			this.Name = (string)d["name"];
			this.ID = (string)d["id"];
			// Only the outer map is copied. The per-player inner dictionaries are shared with the
			// source.
			this.PlayerList = new Dictionary<string, Dictionary<string, string>>((Dictionary<string, Dictionary<string, string>>)d["playerList"]);
			this.HostID = (string)d["hostID"];
			// The value is unboxed as int, so it must be a boxed int or an int-based enum.
			this.State = (SessionState)((int)d["state"]);
			this.Data = new Dictionary<string, object>((Dictionary<string, object>)d["data"]);
		}
		
		/// <summary>
		/// Dictionary representation of the session object.
		/// </summary>
		/// <returns>The dictionary.</returns>
		public Dictionary<string,object> Dictionary() 
		{
			Dictionary<string,object> d = new Dictionary<string, object>();
			d["name"] = this.Name;
			d["id"] = this.ID;
			// This is a shallow copy, so the inner player dictionaries are shared with this
			// session.
			d["playerList"] = new Dictionary<string, Dictionary<string, string>>(this.PlayerList);
			d["hostID"] = this.HostID;
			d["state"] = this.State;
			d["data"] = new Dictionary<string, object>(this.Data);
			return d;
		}

		/// <summary>
		/// Add the player to the player dictionary.
		/// </summary>
		/// <param name="player">Player.</param>
		public void AddPlayer(PFPeer player)
		{
			Dictionary<string, string> playerInfo = new Dictionary<string, string>();
			playerInfo["pid"] = player.Identifier;
			playerInfo["name"] = player.DisplayName;
			// Entries are keyed by peer identifier, so adding the same peer again replaces its
			// entry.
			this.playerList[player.Identifier] = playerInfo;
		}
		
		/// <summary>
		/// Removes the player from the dictionary.
		/// </summary>
		/// <param name="peerID">Peer ID.</param>
		public void RemovePlayer(string peerID)
		{
			this.playerList.Remove(peerID);
		}
		
		/// <summary>
		/// Returns if the player is part of the session.
		/// </summary>
		/// <returns><c>true</c>, if the player is in the session, <c>false</c> otherwise.</returns>
		/// <param name="peerID">Peer ID.</param>
		public bool HasPlayer(string peerID)
		{
			return this.playerList.ContainsKey(peerID);	
		}
		
		/// <summary>
		/// Returns the peer ID of the preferred host.
		/// </summary>
		/// <returns>The host.</returns>
		public string PreferredHost()
		{
			// The lowest ID under the default string sort wins, so peers holding the same player
			// list agree on it. An empty list yields string.Empty.
			List<string> ids = new List<string>(this.playerList.Keys);
			ids.Sort();
			string id = string.Empty;
			if (ids.Count > 0)
			{
				id = ids[0];
			}
			return id;
		}
		#endregion
	}
}
