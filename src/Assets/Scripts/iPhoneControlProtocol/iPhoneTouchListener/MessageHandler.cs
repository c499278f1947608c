/*
 * Connects game objects to the native FFMessageHandler singleton. Each Parent in messageListners
 * is numbered by array position, and messages in both directions are slash-separated strings led
 * by that number. Every tenth frame it first waits for the native handler to activate, then
 * delivers one queued message to the matching listener; after a synchronize send it polls instead
 * until synchronization reports done. Every native call is skipped when the singleton is absent,
 * returning false, zero or null.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MessageListener))]
public class MessageHandler : MonoBehaviour
{
	public const string		PAUSE_QUEUE				= "PauseMessageQueue";
	public const string		UNPAUSE_QUEUE				= "UnPauseMessageQueue";
	
	/// <summary>
	/// Work happens only on frames divisible by 10, so at most one message is delivered per ten
	/// frames.
	/// </summary>
	const int 				SKIP_FRAME 				= 10;

	MessageListener 		mListener;
	bool 					messagingPaused 		= false;
	
	bool					isMessageHandlerStarted 	= false;
	bool					isSynchronizing		= false;
	
	public Parent[] 		messageListners;


	// Use this for initialization
	void Awake() 
	{
		Synerex.Log.t("MessageHandler", "Unity :: MessageHandler :: Awake");
		// IDs are array indices: the first listener gets 0, the next 1, and so on. disposeMessage
		// relies on this to route each message by index.
		int ctr = 0;
		startMessageHandler();
		foreach (Parent listner in messageListners)
		{
			listner.messageListnerID = ctr;
			ctr++;
		}
		
		mListener = GetComponent<MessageListener>();
		mListener.AddMessageAction( PAUSE_QUEUE, PauseQueue);
		mListener.AddMessageAction( UNPAUSE_QUEUE, UnPauseQueue);
	}
	
	// Update is called once per frame
	void Update() 
	{
		if(Time.frameCount % SKIP_FRAME == 0)
		{
			if (isMessageHandlerStarted)
			{
				if (!isSynchronizing && !messagingPaused)
				{
					if (getMessageCount() > 0)
					{
						Synerex.Log.t("UPDATE", "Unity :: MessageHandler :: Update :: disposeMessage");
						disposeMessage();
					}
				}	
				else
				{	
					Synerex.Log.t("UPDATE", "Unity :: MessageHandler :: Synchonizing");
					if (synchronizationDone()) 
					{
						isSynchronizing = false;
					}
				}
			}
			else
			{
				Synerex.Log.t("UPDATE", "Unity :: MessageHandler :: Update :: isMessageHandlerStarted");
				isMessageHandlerStarted = activateMessageHandler();
			}
		}
	}
	
	#region Action Listners

	private void PauseQueue(MessageParams msg)
	{
	}
	
	private void UnPauseQueue(MessageParams msg)
	{
	}
	
	#endregion
	
	
	/// <summary>
	/// A message "1/2" splits into ["1","2"], and the whole list goes to messageListners[1]; a
	/// non-numeric or out-of-range ID drops the message.
	/// </summary>
	void disposeMessage()
	{
		string message = getMessage();	// get the message from the queue from FFMessageHandler
		Synerex.Log.t("MessageHandler", "Unity :: Message Received :: " + message);
		string[] parameters = message.Split('/');
		ArrayList	list = new ArrayList(parameters);
		int senderID;
		if (!int.TryParse(string.Empty + list[0], out senderID) || senderID < 0 || senderID >= messageListners.Length)
		{
			return;
		}
		messageListners[senderID].ReceivedMessage(list);
		
	}
	
	/// <summary>
	/// Joins the ID and each parameter with '/', so ID 0 with ["3"] gives "0/3". The foreach casts
	/// each element to string, and a '/' inside a parameter would be split apart on receipt.
	/// </summary>
	string createMessage(int messageSenderID, ArrayList parameters)
	{
		string message = string.Empty + messageSenderID;
		foreach (string parameter in parameters)
		{
			message += "/" + parameter;
		}
		return message;
	}
	
	public void sendMessage(int messageSenderID, ArrayList parameters)
	{
		string message = createMessage(messageSenderID, parameters);
		sendMessage(message);
		
	}
	
#region FFMessageHandler Interface
		
	void sendMessage(string message)
	{
		Synerex.Log.t("MessageHandler", "Unity :: Sending Message :: " + message);
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			FFMessageHandler.Instance.sendMessage(message);
		}
	}
	
	/// <summary>
	/// isSynchronizing is set before sending, which pauses delivery in Update until
	/// synchronizationDone returns true.
	/// </summary>
	public void sendSynchronizeMessage(int messageSenderID, ArrayList parameters)
	{
		isSynchronizing = true;
		string message = createMessage(messageSenderID, parameters);
		sendSynchronizeMessage(message);
	}
	
	void sendSynchronizeMessage(string message)
	{
		Synerex.Log.t("MessageHandler", "Unity :: Sending Synchronize Message :: " + message);
		
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			FFMessageHandler.Instance.sendSynchronizeMessage(message);
		}
	}
	
	bool synchronizationDone()
	{
		bool isDone = false;
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			isDone = FFMessageHandler.Instance.synchronizationDone();
		}
		return isDone;
	}
	
	string getMessage()
	{
		string message = null;
		
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			message = FFMessageHandler.Instance.getMessage();
		}
		return message;
	}
	
	int getMessageCount()
	{
		int count = 0;
		
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			count = FFMessageHandler.Instance.getMessageCount();
		}
		return count;
	}

	/// <summary>
	/// Polled from Update until it returns true; startMessageHandler is called once, in Awake.
	/// </summary>
	bool activateMessageHandler()
	{
		bool isActivated = false;
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			isActivated =FFMessageHandler.Instance.activateMessageHandler();
		}
		return isActivated;
	}

	void startMessageHandler()
	{
		if (SingletonScript<FFMessageHandler>.InstanceExists())
		{
			FFMessageHandler.Instance.startMessageHandler();
		}
	}

#endregion

}
