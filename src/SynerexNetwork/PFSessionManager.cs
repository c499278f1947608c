using System.Collections.Generic;
using System.Timers;
using Common;

namespace Synerex
{
	//----------------------------------------------------------------------------
	//
	// PFSessionManager
	// PFSessionManager controls the network processes on the local high level
	// PFSession objects handle session and player management throughout a session
	//
	//----------------------------------------------------------------------------
	public class PFSessionManager
	{
		#region Instance and Singletony functions

		/// <summary>
		/// Created lazily on the first Shared() call, with no locking.
		/// </summary>
		private static PFSessionManager instance;

		public static PFSessionManager Shared()
		{
			if (instance == null)
			{
				instance = new PFSessionManager();
			}
			return instance;
		}
		#endregion

		#region Properties
		private PFNetwork network;
		
		private PFMessenger messenger;
		
		public int Role { get; set; }

		private NetworkState nextState { get; set; }

		private bool networkRunning = false;
		
		public PFSession Session { get; set; }
		
		public PFSession LastActiveSession { get; set; }

		/// <summary>
		/// The top of the state stack is the last element.
		/// </summary>
		private List<NetworkState> stateStack = new List<NetworkState>();

		public Dictionary<string, PFSession> discoveredSessions { get; private set; }
		
		// Default Issued Game ID
		public string AppId { get; set; }
		
		public string ActiveUserHandle { get; set; }
		
		private System.Timers.Timer LoopTimer { get; set; }
		
		/// <summary>
		///  The number of concurrent connections to use for the network regardless of how many routes are available on the device.
		/// </summary>
		public int RoutesToUse { get; set; }
		
		private bool popAllStates = false;
		private bool popState = false;
		private bool pushstate = false;


		#endregion

		// Replaces the current state: Exit() the top of the stack, then Enter() the new one.
		public void SwitchState(NetworkState state)
		{
			// With an empty stack nothing is exited and the new state is just pushed. Exit runs
			// before removal, and Enter runs once the new state is on top.
			if (stateStack.Count > 0)
			{
				stateStack[stateStack.Count - 1].Exit();
				stateStack.RemoveAt(stateStack.Count - 1);
			}
			stateStack.Add(state);
			state.Enter();
		}
	}

}
