/*
 * Singleton facade over the shared PFMessenger. Registration, unregistration and sending pass
 * straight through to PFMessenger.SharedMessenger(). InternalInit installs this script as the
 * messenger's delegator, so messages with no registered handler end up in the warning callback.
 * Enabled and DebugMode read and write the messenger's own flags.
 */
using SimpleJSON;
using P31RestKit;
using Synerex;
using UnityEngine;

public class PFMessengerScript : SingletonScript<PFMessengerScript>, PFMessengerDelegator
{
    /// <summary>
    /// Called for messages that reach the messenger with no registered handler; it only logs a
    /// warning, and the data and sender are ignored.
    /// </summary>
    void PFMessengerDelegator.PFUnhandledMessage(string message, PFPortableData data, string sender)
    {
    	Debug.LogWarning(string.Format("Message: {0} was unhandled...",message));
    }

	private PFMessenger messenger;

	public void RegisterMessage(string message, PFMessageHandler handler)
	{
		PFMessenger.SharedMessenger().RegisterMessage(message,handler);
	}

	public void UnregisterMessage(PFMessageHandler handler)
	{
		PFMessenger.SharedMessenger().UnregisterMessageHandler(handler);
	}

	public void SendPFMessage(string messageStr, PFPortableData data, string peerID)
	{
		PFMessenger.SharedMessenger().sendMessage(messageStr,data,peerID);
	}

	public void SendReliableMessage(string messageStr, PFPortableData data, string peerID)
	{
		// Makes the same sendMessage call as SendPFMessage, so both methods send the same way.
		PFMessenger.SharedMessenger().sendMessage(messageStr,data,peerID);
	}

	protected override void InternalInit ()
	{
		// Without this assignment, unhandled messages would not reach PFUnhandledMessage above.
		PFMessenger.SharedMessenger().Delegator = this;
	}

	public bool Enabled
	{
		get 
		{
			return PFMessenger.SharedMessenger().Enabled;
		}
		set 
		{
			PFMessenger.SharedMessenger().Enabled = value;
		}
	}

  	public bool DebugMode
  	{
  		get 
  		{
  			return PFMessenger.SharedMessenger().DebugMode;
  		}
  		set 
  		{
  			PFMessenger.SharedMessenger().DebugMode = value;
  		}
  	}
}
