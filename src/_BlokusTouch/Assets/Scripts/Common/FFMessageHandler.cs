using Synerex;
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buffers incoming game messages for polling and runs two handshakes, handler activation and
/// synchronize, that hold a wait alert until every player has answered.
/// </summary>
public class FFMessageHandler : SingletonScript<FFMessageHandler>, FFMessageQueueDelegator, FFReConnectionMgrDelegator
{
	public const string MESSAGE_ID = "Unity_Message";
	public const string WAIT_FOR_OTHER_PLAYERS = "Please Wait For other Player...";
	public const string LOST_CONNECTION_WITH_PLAYER = "Lost Connection with a Player, reconnecting ...";
	public const string RECONNECTION_FAILED = "Reconnection failed with Player";

	public const string RECEIVED_SYCHRONIZE_MESSAGE = "RECEIVED_SYNCHRONIZE_MESSAGE";
	public const string SENT_SYNCHRONIZE_MESSAGE = "SENT_SYNCHRONIZE_MESSAGE";

	private Queue<string> messageQueue;

	private Queue<string> synchronizeMessageQueue;

	private Dictionary<string, object> synchronizeMessageCounts;

	public int totalMessageHandlersActivated;

	protected override void InternalInit()
	{
		totalMessageHandlersActivated = 0;

		messageQueue = new Queue<string>();

		synchronizeMessageQueue = new Queue<string>();
		synchronizeMessageCounts = new Dictionary<string, object>();
		// Must follow creating the dictionary, because the send, receive and check paths read both
		// keys with the indexer and would throw KeyNotFoundException if they were missing.
		ResetSynchronizationCounts();

		SingletonScript<FFReConnectionMgr>.Instance.delegator = this;

		SingletonScript<FFPFController>.Instance.addMessageListener(this);
	}

	void OnDestroy()
	{
		// The delegator is cleared only while it still points here, so a handler registered later
		// keeps its own registration.
		if (SingletonScript<FFReConnectionMgr>.InstanceExists() && SingletonScript<FFReConnectionMgr>.Instance.delegator == this)
		{
			SingletonScript<FFReConnectionMgr>.Instance.delegator = null;
		}

		if (messageQueue.IsNotNull())
		{
			messageQueue.Clear();
			messageQueue = null;
		}

		if (synchronizeMessageQueue.IsNotNull())
		{
			synchronizeMessageQueue.Clear();
			synchronizeMessageQueue = null;
		}

		removeLostConnectionAlert();
		removeRetryConnectionAlert();
		removeWaitAlert();
	}

	//FFMessageManager accessible methods
	public int getMessageCount()
	{
		// Callers check this before getMessage, since Dequeue on an empty queue throws
		// InvalidOperationException.
		return messageQueue.Count;
	}
	

	public string getMessage()
	{
		string message = messageQueue.Dequeue();
		
		return message;
	}

	//GamePlayMessageHandler accessible methods
	public void sendMessage(string message)
	{
		Log.i("Sending Message :: {0}", message);

		//create message as API dixtates this time coupling will come to code. 
		//this is for abstraction only.
		var messageDictionary = new Dictionary<string,object>();
		messageDictionary[MESSAGE_ID] = message;			

		var messageData = PFPortableData.PortableData();//don't use + operator it will break in new version
		messageData.AddItem(messageDictionary);
			
		FFMessage ffMessage = new FFMessage();
		ffMessage.messageData = messageData;
		ffMessage.peerID = SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		// The receiver calls a method by this name with (PFPortableData, string), like the private
		// overload below, so renaming that method breaks delivery.
		ffMessage.selector = "messageReceived";
		SingletonScript<FFPFController>.Instance.sendMessage(ffMessage);
	}
	
	public void sendSynchronizeMessage(string message)
	{
		Log.d("FFMessageHandler :: sendSynchronizeMessage");
		
		// Counts are stored as boxed objects, so they are converted on every read and written back
		// after the increment.
		int sendLock = Convert.ToInt32(synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]);
		sendLock++;
		synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE] = sendLock;
		
		var messageDictionary = new Dictionary<string,object>();
		messageDictionary[MESSAGE_ID] = message;			
		
		var messageData = PFPortableData.PortableData();//don't use + operator it will break in new version
		messageData.AddItem(messageDictionary);
		
		FFMessage ffMessage = new FFMessage();
		ffMessage.messageData = messageData;
		ffMessage.peerID = SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		ffMessage.selector = "receivedSynchronizeMessage";
		SingletonScript<FFPFController>.Instance.sendMessage(ffMessage);
		
		int totalPlayers = getTotalPlayers();
		
		// Fewer queued sync replies than opponents means someone has not answered yet; with 4
		// players and 1 reply, 3 > 1 shows the alert.
		if (totalPlayers - 1 > synchronizeMessageQueue.Count)
		{
			showWaitAlert();
		}
		else
		{
		}
	}
	
	public bool synchronizationDone()
	{
		bool successFlag = false;
		
		int totalPlayers = getTotalPlayers();

		Log.t("FFMessageHandler", "FFMessageHandler :: synchronizationDone :: {0}-{1}", synchronizeMessageQueue, totalPlayers);

		int sendLock = Convert.ToInt32(synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE]);
		int receivedlock = Convert.ToInt32(synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]);
		Log.d("Testing :: FFMessageHandler :: synchronizationDone :: sent {0} : received {1}", sendLock, receivedlock);
		// Each sync sent needs a reply from every other player. Counts are not reset here, so they
		// add up across rounds: with 4 players and 2 sends, this passes once 6 replies have
		// arrived.
		if( receivedlock >= sendLock * (totalPlayers - 1) )
		{
			successFlag = true;
			removeWaitAlert();
			// Only the queue is cleared; the counters stay until resetMessageHandler.
			synchronizeMessageQueue.Clear();
		}
		
		return successFlag;
	}

	public void resetMessageHandler()
	{
		Log.d("Testing :: FFMessageHandler :: resetMessageHandler");
		// Only the instance registered as reconnection delegate resets, so a stale handler cannot
		// clear a live one's state.
		if (SingletonScript<FFReConnectionMgr>.Instance.delegator == this)
		{
			messageQueue.Clear();
			synchronizeMessageQueue.Clear();
			ResetSynchronizationCounts();
			totalMessageHandlersActivated = 0;
			removeLostConnectionAlert();
			removeRetryConnectionAlert();
			removeWaitAlert();
		}
	}

	//FFReConnectionMgr accessible methods
	//received messages start
	private void messageReceived(PFPortableData in_messageData, string in_peer )
	{
		// Expects item 0 to be the dictionary built by sendMessage; any other payload fails the
		// cast or the key lookup.
		var messageDictionary = (Dictionary<string, object>)in_messageData.ItemAtIndex(0);
		string message = (string)messageDictionary[MESSAGE_ID];
		
		messageReceived(message);
	}

	public void messageReceived(string messageData)
	{
		Log.d("FFMessageHandler :: Message Received :: {0}", messageData);
		messageQueue.Enqueue(messageData);	
	}

	//Bug :
	//throughout the game Messages are sent via FFmessagequeue and executed from queue when ever phone has available network data
	//lets say message A and message B are added to the queue and A is already sent(but not executed by the other player) and B is in queue. 
	//now A is fail or unable to receive by the other side  due to heavy network traffic
	//and gameoMode has been passed the gameFlow
	//now message B will be sent to a player who is not in game as the game mode has been passed the gameFlow of this player so data B will miss match
	//since data A is never correctly received by players

	//FIX: to fix this we make sure each player wait for other player to send and receive a specific message using handshake message:
	//we have a synchronize message box in FFMessageHandler script
	//sendSynchronizeMessage() will be called to send a sync regards, this method post hand shake message
	//as soon as all players send and return a hand shake message successfully we return synchronizationDone() as true


	
	private void messageHandlerActivated(PFPortableData in_messageData, string in_peer)
	{
		// Counts activations from peers; startMessageHandler adds the local one, so the total
		// reaches totalPlayers only when every player, including this one, has started.
		totalMessageHandlersActivated++;
		Log.d("FFMessageHandler :: messageHandlerActivated :: {0}", totalMessageHandlersActivated);
	}
	
	private void receivedSynchronizeMessage(PFPortableData in_messageData, string in_peer)
	{
		Log.d("Testing :: FFMessageHandler :: receivedSynchronizeMessage");
		var messageDictionary = (Dictionary<string, object>)in_messageData.ItemAtIndex(0);
		string message = (string)messageDictionary[MESSAGE_ID];
		
		receivedSynchronizeMessage(message);
	}
	
	public void receivedSynchronizeMessage(string messageData)
	{
		// Each reply adds to the count before it is queued; synchronizationDone compares this
		// total against sends times opponents.
		int receivedLock = Convert.ToInt32(synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE]);
		receivedLock++;
		synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE] = receivedLock;
		Log.d("Testing :: FFMessageHandler :: receivedSynchronizeMessage :: received {0}", receivedLock);
		
		synchronizeMessageQueue.Enqueue(messageData);
	}
	
	private void ResetSynchronizationCounts()
	{
		synchronizeMessageCounts[SENT_SYNCHRONIZE_MESSAGE] = 0;
		synchronizeMessageCounts[RECEIVED_SYCHRONIZE_MESSAGE] = 0;
	}
	
	//received messages end
	//end of fix for The players wait for the players to sync their respective game play

	public int getTotalPlayers()
	{
		//Get No. of Players to determine how many canEnterGame Messages to wait for.
		int playerCount = FFUtility.GetGamePlayVar("NO_OF_PLAYERS", 0);
		int totalPlayers = 0;
		// A NO_OF_PLAYERS of 0 gives 2 players and any other value gives 4; no other count is
		// possible.
		if (playerCount == 0)
		{
				totalPlayers = 2;
		}
		else
		{
				totalPlayers = 4;
		}
		Log.t("FFMessageHandler", "total players : {0}", totalPlayers);
		
		return totalPlayers;
	}
	
	//FFMultiplayGameFlow accessible methods
	public void startMessageHandler()
	{
		Log.d("Testing :: start message handler");
		
		//get number of messageHandlersactivated
		totalMessageHandlersActivated++;

		//create wait alert and pass onto ffutility as per the player count
		
		int totalPlayers = getTotalPlayers();
		Log.d("Testing :: startMessageHandler :: {0} - {1}", totalMessageHandlersActivated, totalPlayers);
		// Until every handler is counted the wait alert stays up; the activation message is sent
		// either way.
		if (totalPlayers == totalMessageHandlersActivated)
		{
		}
		else
		{
			showWaitAlert();
		}
		//if all players sent then show wait alert or just send message for others
		
		//send active messages
		FFMessage ffMessage = new FFMessage();
		ffMessage.messageData = PFPortableData.PortableData();
		ffMessage.peerID = SingletonScript<FFReConnectionMgr>.Instance.connectedPeerId;
		ffMessage.selector = "messageHandlerActivated";
		SingletonScript<FFPFController>.Instance.sendMessage(ffMessage);
	}
	
	public bool activateMessageHandler()
	{
		//handshake of piece orientation messages happen here to predict turn and game flow 
		//create wait alert if all opponent messages are not received yet
		
		Log.d("Testing :: activate message handler");
		
		bool flag = false;
		
		int totalPlayers = getTotalPlayers();
		
		Log.d("Testing :: activateMessageHandler :: {0} - {1}", totalMessageHandlersActivated, totalPlayers);
		if (totalPlayers == totalMessageHandlersActivated)
		{
			Log.i("Testing :: Message handlers are activated for all players");
			flag = true;
			// Reset so the next activation round counts from zero.
			totalMessageHandlersActivated = 0;
			
			removeWaitAlert();
		}
		
		return flag;
	}
	
	void removeAlert(GameObject alert)
	{
		MessengerService.Instance.PostMessage("DestroyDialog");
	}

	void showWaitAlert()
	{
		Log.i("show wait alert");
		//Open Wait Dialog
		Extensions.PostMessage("ShowWaiting");
	}
	
	void removeWaitAlert()
	{
		Log.i("remove wait alert");
		Extensions.PostMessage("HideWaiting");
	}

	void showLostConnectionAlert()
	{
		Log.i("show lost connection alert");
		Extensions.PostMessage("ShowLostConn");
	}
	
	void removeLostConnectionAlert()
	{
		Log.i("remove lost connection alert");
		Extensions.PostMessage("HideLostConn");
	}
	
	void showRetryConnectionAlert()
	{
		Log.i("show retry connection alert");
		Extensions.PostMessage("ShowRetryConn");
	}
	
	void removeRetryConnectionAlert()
	{
		Log.i("remove retry connection alert");
		Extensions.PostMessage("HideRetryConn");
	}
	
	//ffReConnection delegate methods
	public void reconnectionWithPeerFailed(string peerID)
	{
		Log.d("Testing :: FFMessageHandler :: reconnectionWithPeerFailed");
		showRetryConnectionAlert();
	}

	public void reconnectionWithPeerSucceeded(string peerID)
	{
		Log.d("Testing :: FFMessageHandler :: reconnectionWithPeerSucceeded");
		removeRetryConnectionAlert();
	}

	public void displayAlertForPeerDisconnedted()
	{
	}

	public void againStartTheSameGame()
	{
	}

	public bool tryReconnectionWithDisconnectedPeer(string peerID)
	{
		return false;
	}

	public void peerDisconnected(string peerID)
	{
	}

	//FFMessageQueueDelegator
	public void MessageQueueDidExecuteMessage(FFMessage messageDictionary)
	{
	}
}

/* END OF FILE */
