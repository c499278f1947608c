/*
 * Sends messages to peers in order and rebuilds the order of incoming ones. Outgoing FFMessages
 * wait in messageQueue, and a coroutine sends the head every quarter second. Normal messages are
 * numbered per peer and copies of the last 200 are kept. Incoming data arrives through
 * receivedMessage: a normal message is dispatched by reflection to the listeners only when its id
 * is the next one expected from that peer. Later ones wait in sideQueue, and a gap queues a
 * lost-message request; the peer that gets it rewinds its sent count and requeues the saved
 * messages the requester lacks.
 */
using Synerex;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class FFMessageQueue : IDisposable
{
	private List<FFMessage> messageQueue = new List<FFMessage>();
	private List<object> messageListeners = new List<object>();
	/// <summary>
	/// Per peer id, a dictionary with RECEIVED_MESSAGE and SENT_MESSAGE counts;
	/// getSendReceiveCountForPeer creates an entry at zero on first lookup.
	/// </summary>
	private Dictionary<string, Dictionary<string, object>> peerList = new Dictionary<string, Dictionary<string, object>>();
	/// <summary>
	/// Copies of sent normal messages, oldest first, kept for resending; saveMessage caps the list
	/// at MAX_SAVED_MESSAGE_COUNT.
	/// </summary>
	private List<FFMessage> sentMessages = new List<FFMessage>(MAX_SAVED_MESSAGE_COUNT);
	/// <summary>
	/// Received normal messages that came ahead of the expected id, keyed by their id and held
	/// until the gap is filled.
	/// </summary>
	private Dictionary<int, ArrayList> sideQueue = new Dictionary<int, ArrayList>();
	private const string RECEIVED_MESSAGE = "RECEIVED_MESSAGE";
	private const string SENT_MESSAGE = "SENT_MESSAGE";
	private const int MAX_SAVED_MESSAGE_COUNT = 200;
	private const int LAST_MESSAGE_MAX_CHECK_COUNT = 0; //no more duplicates messages
	double date = double.NaN;
	private bool hasRequestForLostMessage = false;
	/// <summary>
	/// While true, the send coroutine skips its turn; it is set around inserts at the queue head.
	/// </summary>
	bool isMessageQueuePaused = false;
	public int count = 0;
	/// <summary>
	/// The message id most recently found missing, with lastMessageCheckCount counting how often
	/// that same id was found missing; -1 means none.
	/// </summary>
	int lastMessageNotReceived = -1;
	int lastMessageCheckCount = 0;

	public FFMessageQueue()
	{
		init();
	}

	public FFMessageQueueDelegator delegator { get; set; }

	/// <summary>
	/// Removes the RECEIVED_MESSAGE handler that init registered, so incoming data no longer
	/// reaches this queue.
	/// </summary>
	public void Dispose()
	{
		PFMessengerScript.Instance.UnregisterMessage(receivedMessage);
		date = double.NaN;
	}

	/// <summary>
	/// Registers the receive handler, starts the send coroutine on FFPFController, and clears
	/// counts, saved copies and the queue, so every peer's ids start again at 1.
	/// </summary>
	FFMessageQueue init()
	{
		PFMessengerScript.Instance.RegisterMessage(RECEIVED_MESSAGE, receivedMessage);
		date = double.NaN;
		SingletonScript<FFPFController>.Instance.StartCoroutine(messageQueueExecute());
		count = 0;
		ResetPeerList();
		return this;
	}

	/// <summary>
	/// Appends to the tail; the message goes out after all earlier ones, one per coroutine tick.
	/// </summary>
	public void addMessage(FFMessage message)
	{
		messageQueue.Add(message);
	}

	/// <summary>
	/// Sends the message when the peer's state is anything but NotConnected and returns true; on
	/// false the coroutine leaves it at the head and retries it on the next tick, so later messages
	/// for any peer wait behind it.
	/// </summary>
	public bool executeMessage(FFMessage message)
	{
		bool value = false;
		PFPeerState inPeerState = SingletonScript<FFPFController>.Instance.getPeerStateForPeer(message.peerID);

		Log.d(string.Format("Testing :: executeMessage :: {0} :: {1}",message.selector , inPeerState));

		if (inPeerState != PFPeerState.NotConnected)
		{
			value = true;
			PFPortableData sendMessage = null;
			Log.d("MessageType :: " + message.messageType);
			//message type : 1 for message, 2 for count sync
			switch (message.messageType)
			{
			case FFMessageType.NORMAL:
				//update peer send count
				incrementSentMessageCountForPeer(message.peerID);
				
				// The saved entry is this same object, and its messageID is set just below;
				// getMessagesForPeer later selects it by that id.
				saveMessage(message);
				//prepare message for the peer
				var countsForPeer = getSendReceiveCountForPeer(message.peerID);
				message.messageID = Convert.ToInt32(countsForPeer[SENT_MESSAGE]);
				sendMessage = createNormalMessageDataForMessage(message);
				break;
			case FFMessageType.LOSTMESSAGE_REQUEST:
				// A lost-message request is sent as built, without raising the sent count or being
				// saved, so it takes no id in the numbered sequence.
				sendMessage = message.messageData;
				break;
			}

			Log.d("Sending Data: " + sendMessage.Items);
			// Both message types go under the RECEIVED_MESSAGE key, and the peer's receivedMessage
			// tells them apart by item 0.
			PFMessengerScript.Instance.SendReliableMessage(RECEIVED_MESSAGE, sendMessage, message.peerID);
			SingletonScript<FFPFController>.Instance.CancelMakeAvailable();
			SingletonScript<FFPFController>.Instance.MakeAvailable();
		}
		return value;
	}

	public void removeAllMessages()
	{
		messageQueue.Clear();
	}

	/// <summary>
	/// Rebuilds the queue without this peer's pending messages and keeps the others in order; saved
	/// copies and counts stay as they are.
	/// </summary>
	public void flushMessagesForPeer(string peerID)
	{
		List<FFMessage> newQueue = new List<FFMessage>(messageQueue.Count);
		foreach (FFMessage message in messageQueue)
		{
			//messages should be of same peer
			if (message.peerID != peerID)
			{
				newQueue.Add(message);
			}
		}
		messageQueue = newQueue;
	}
	
	/// <summary>
	/// Puts a lost-message request at the head, carrying this side's current counts for the peer,
	/// so it is sent before the pending messages.
	/// </summary>
	public void resyncWithPeer(string peerID)
	{
		Log.d("Testing :: FFMessageQueue :: resyncWithPeer");
		
		isMessageQueuePaused = true;
		
		FFMessage message = new FFMessage();
		message.messageType = FFMessageType.LOSTMESSAGE_REQUEST;
		message.peerID = peerID;
		message.messageData = createLostMessageRequestForPeer(peerID);
		
		Log.d("Testing :: FFMessageQueue :: resyncWithPeer : Created lost message data");
		messageQueue.Insert(0, message);
		Log.d("Testing :: FFMessageQueue :: resyncWithPeer : Added lost message data to messageQueue");
		
		if (messageQueue.Count == 1)
			messageQueueExecute();
		isMessageQueuePaused = false;
	}

	/// <summary>
	/// A listener can be any object, and adding one twice has no effect; dispatchMessage calls the
	/// selector method on each listener by reflection.
	/// </summary>
	public void addListener(object listener)
	{
		Log.d("Testing :: FFMessageQueue :: addListener");
		if (!messageListeners.Contains(listener))
		{
			messageListeners.Add(listener);
		}
	}

	public void removeListener(object listener)
	{
		Log.d("Testing :: FFMessageQueue :: removeListener :: " + listener.GetType().Name);
		messageListeners.Remove(listener);
	}

	#region private methods
	/// <summary>
	/// Entry point for all data from peers; item 0 is the FFMessageType as an int, and unknown
	/// values are ignored. Each received message then runs both cancel-then-start pairs on the
	/// controller.
	/// </summary>
	void receivedMessage(PFPortableData messageData, string inPeer)
	{
		int receivedMessageType = Convert.ToInt32(messageData.ItemAtIndex(0));
		FFMessageType type = (FFMessageType)receivedMessageType;

		switch (type)
		{
		case FFMessageType.NORMAL:
			HandleNormalMessage(messageData, inPeer);
			break;
		case FFMessageType.LOSTMESSAGE_REQUEST:
			{
				HandleLostMessage(messageData, inPeer);
			}
			break;
		default:
			break;
		}

		SingletonScript<FFPFController>.Instance.CancelMakeAvailable();
		SingletonScript<FFPFController>.Instance.MakeAvailable();
		SingletonScript<FFPFController>.Instance.CancelResyncWithOpponent();
		SingletonScript<FFPFController>.Instance.ResyncWithOpponent();
	}

	void HandleNormalMessage(PFPortableData messageData, string inPeer)
	{
		Log.i("Received Normal Message");
		var items = messageData.Items;
		HandleNormalMessageParameters(items, inPeer);
	}

	/// <summary>
	/// Example: with 4 already received from this peer, id 5 is dispatched and 6 is then looked up
	/// in sideQueue; id 7 is parked and a request for 5 is queued; id 3 or lower is logged as a
	/// duplicate and dropped.
	/// </summary>
	void HandleNormalMessageParameters(ArrayList receivedItems, string inPeer)
	{
		int nextMessageId = GetNextExpectedMessageId(inPeer);
		int actualMessageId = GetMessageId(receivedItems);
		bool isExpectedMessage = nextMessageId == actualMessageId;

		if (isExpectedMessage)
		{
			PostMessage(receivedItems, inPeer);
			PostNextMessage(actualMessageId + 1, inPeer); //this will make sure that the queue is emptied each pass if so
		}
		else if (actualMessageId > nextMessageId)
		{
			PutMessageInSideQueue(receivedItems);
			CheckIfNeedToRequestMessage(nextMessageId, inPeer);
		}
		else
		{
			Synerex.Log.d("Received duplicate message: {0}", actualMessageId);
		}
	}

	/// <summary>
	/// The next id from a peer is one more than the number already dispatched from it, so a peer
	/// never seen starts at 1.
	/// </summary>
	int GetNextExpectedMessageId(string peerID)
	{
		int receivedCount = 0;
		var countsForPeer = getSendReceiveCountForPeer(peerID);
		receivedCount = Convert.ToInt32(countsForPeer[RECEIVED_MESSAGE]);
		return receivedCount + 1;
	}

	/// <summary>
	/// The id is the sender's SENT_MESSAGE count in item 1, which createNormalMessageDataForMessage
	/// fills after raising that count.
	/// </summary>
	int GetMessageId(ArrayList message)
	{
		Dictionary<string, object> messageCountDictionary = GetCountDictionaryFromMessage(message);
		int sentMessagesCount = 0;
		sentMessagesCount = Convert.ToInt32(messageCountDictionary[SENT_MESSAGE]);
		return sentMessagesCount;
	}

	Dictionary<string, object> GetCountDictionaryFromMessage(ArrayList message)
	{
		return (Dictionary<string, object>)message[1];
	}

	/// <summary>
	/// The received count goes up even when no listener takes the message, so a selector nobody
	/// implements still moves the sequence on. Items 0 to 2 are type, counts and selector, and the
	/// payload starts at index 3.
	/// </summary>
	void PostMessage(ArrayList message, string inPeer)
	{
		incrementReceivedMessageCountForPeer(inPeer);
		var actualMessage = PFPortableData.PortableData();
		int totalItems = message.Count;

		if (totalItems >= 4)
		{
			for (int i = 3; i < totalItems; i++)
			{
				actualMessage.AddItem(message[i]);
			}
		}

		string selector = GetSelectorFromMessage(message);

		bool successFlag = dispatchMessage(actualMessage, selector, inPeer);
		
		if (successFlag)
		{
			Log.d("Message Dispatched to {0}", selector);
			//succesfully posted, now set check for last message not received to -1
			ResetLastMessageReceived();
		}
		else
		{
			Log.d("Unable to dipatch message to {0}", selector);
		}
	}

	/// <summary>
	/// Recursion through HandleNormalMessageParameters drains consecutive ids from sideQueue. With
	/// 6, 7 and 9 parked when 5 arrives, 6 and 7 are dispatched, then 8 is found missing and
	/// requested.
	/// </summary>
	void PostNextMessage(int messageId, string peerId)
	{
		if (sideQueue.Count == 0)
		{
			return;
		}
		
		ArrayList sideQueuedMessage = GetSideQueuedMessage(messageId);

		if (sideQueuedMessage.IsNotNull())
		{
			HandleNormalMessageParameters(sideQueuedMessage, peerId);
		}
		else
		{
			Log.d("Missing message with id: {0}", messageId);
			CheckIfNeedToRequestMessage(messageId, peerId);
		}
	}

	string GetSelectorFromMessage(ArrayList message)
	{
		return (string)message[2];
	}

	/// <summary>
	/// A second message with the same id replaces the first.
	/// </summary>
	void PutMessageInSideQueue(ArrayList message)
	{
		int messageId = GetMessageId(message);
		sideQueue[messageId] = message;
	}

	/// <summary>
	/// The entry is removed when found, so each parked message is handed on at most once from here.
	/// </summary>
	ArrayList GetSideQueuedMessage(int messageId)
	{
		ArrayList message = null;
		sideQueue.TryGetValue(messageId, out message);

		if (message.IsNotNull())
		{
			sideQueue.Remove(messageId);
		}
		return message;
	}

	/// <summary>
	/// Because LAST_MESSAGE_MAX_CHECK_COUNT is 0, the post-increment test is 0 &gt;= 0, so a
	/// request is queued each time a gap is seen, whether or not the id is new.
	/// </summary>
	void CheckIfNeedToRequestMessage(int messageID, string peerId)
	{
		if (messageID != lastMessageNotReceived)
		{
			lastMessageNotReceived = messageID;
			lastMessageCheckCount = 0;
		}
		
		if ((lastMessageCheckCount++) >= LAST_MESSAGE_MAX_CHECK_COUNT)
		{
			RequestMessage(peerId);
			lastMessageCheckCount = 0;
		}
	}

	/// <summary>
	/// Appended to the tail, so the request goes out after messages already queued.
	/// </summary>
	void RequestMessage(string peerId)
	{
		FFMessage message = new FFMessage();
		message.messageType = FFMessageType.LOSTMESSAGE_REQUEST;
		message.peerID = peerId;

		PFPortableData countsData = createLostMessageRequestForPeer(peerId);
		message.messageData = countsData; //sending counts as data, this is a request message

		addMessage(message);
	}

	void ResetLastMessageReceived()
	{
		lastMessageNotReceived = -1;
		lastMessageCheckCount = 0;
	}

	/// <summary>
	/// The pause flag is set and cleared within this one synchronous call, and resendMessage
	/// inserts at the queue head in between.
	/// </summary>
	void HandleLostMessage(PFPortableData messageData, string inPeer)
	{
		Log.i("Received Lost Message Request");

		isMessageQueuePaused = true;

		resendMessage(messageData, inPeer);

		isMessageQueuePaused = false;
	}

	/// <summary>
	/// Started from init: waits 2 seconds, then every 0.25 seconds tries to send the head message,
	/// at most one per tick.
	/// </summary>
	IEnumerator messageQueueExecute()
	{
		yield return new WaitForSeconds (2);

		while (true)
		{
			if (messageQueue.Count != 0 && !isMessageQueuePaused)
			{
				FFMessage messageData = messageQueue [0];
				if (executeMessage (messageData))
				{
					messageQueue.RemoveAt (0); //removing now prior to all, may fail at times!
				}
			}
			yield return new WaitForSeconds (0.25f);
		}
		yield break;
	}

	/// <summary>
	/// Returns the seconds of game time since the previous call; the first call while date is NaN
	/// returns 0.
	/// </summary>
	double getTimeInterval()
	{
		if (double.IsNaN(date))
		{
			date = Time.time;
		}
		double timeInterval = Time.time - date;
		date = Time.time;
		return timeInterval;
	}

	/// <summary>
	/// Answers a peer's lost-message request, whose item 1 holds that peer's counts. Example: the
	/// peer has received 3 from us and we have sent 5. Our sent count becomes 3 and our received
	/// count becomes the peer's sent count. Saved messages 4 and 5 are taken out and put at the
	/// queue head, and executeMessage numbers them 4 and 5 again as it resends them. Equal counts
	/// mean nothing is missing, so the waiting indicator is hidden.
	/// </summary>
	void resendMessage(PFPortableData messageData, string peerId)
	{
		Log.d ("Testing :: resendMessages :: ToPeer :: " + SingletonScript<FFPFController>.Instance.getPeerName(peerId));
		var receivedCounts = (Dictionary<string, object>)messageData.Items[1];
		var sendReceiveCounts = getSendReceiveCountForPeer(peerId);

		int receivedReceivedMessagesCount = Convert.ToInt32(receivedCounts[RECEIVED_MESSAGE]);
		int savedSentMessageCount = Convert.ToInt32(sendReceiveCounts[SENT_MESSAGE]);
		
		Log.d("receivedReceivedMessagesCount : " + receivedReceivedMessagesCount + " || savedSentMessageCount : " + savedSentMessageCount);
		
		if (receivedReceivedMessagesCount == savedSentMessageCount)
		{
			Log.d("Already in sync");
			Extensions.PostMessage("HideWaiting");
			return;
		}

		sendReceiveCounts[SENT_MESSAGE] = receivedCounts[RECEIVED_MESSAGE];
		sendReceiveCounts[RECEIVED_MESSAGE] = receivedCounts[SENT_MESSAGE];
		setSendReceiveCountForPeer(sendReceiveCounts, peerId); //update count for sent messages and received messages

		var messages = getMessagesForPeer(peerId, Convert.ToInt32(receivedReceivedMessagesCount));
		// Walking backwards while inserting at index 0 leaves the lowest id first.
		for (int i = messages.Count - 1; i >= 0; i--)
		{
			messageQueue.Insert(0, messages[i]);
		}
	}

	/// <summary>
	/// When the list is full the oldest copy is dropped, so only the last 200 normal messages
	/// across all peers can be resent.
	/// </summary>
	void saveMessage(FFMessage message)
	{
		if (sentMessages.Count >= MAX_SAVED_MESSAGE_COUNT)
		{
			sentMessages.RemoveAt(0);
		}
		sentMessages.Add(message);
	}

#region queue helper methods
	/// <summary>
	/// Returns the dictionary stored in peerList, so callers that change it change the stored
	/// counts.
	/// </summary>
	Dictionary<string, object> getSendReceiveCountForPeer(string peerId)
	{
		Dictionary<string, object> receivedCounts = null;
		peerList.TryGetValue(peerId, out receivedCounts);
		if (receivedCounts.IsNull())
		{
			receivedCounts = new Dictionary<string, object>();
			receivedCounts[RECEIVED_MESSAGE] = 0;
			receivedCounts[SENT_MESSAGE] = 0;

			//set them to peerlist
			setSendReceiveCountForPeer(receivedCounts, peerId);
		}
		return receivedCounts;
	}
	
	void setSendReceiveCountForPeer(Dictionary<string, object> sendReceiveCounts, string peerId)
	{
		peerList[peerId] = sendReceiveCounts;
	}

	/// <summary>
	/// Layout read by the receiver: item 0 type, item 1 the counts dictionary for the peer, item 2
	/// selector, then every payload item.
	/// </summary>
	PFPortableData createNormalMessageDataForMessage(FFMessage message)
	{
		var messageData = PFPortableData.PortableData(); // PFPortableData.PortableData() is better than new PFPortableData
		messageData.AddInt((int)message.messageType);
		messageData.AddItem(getSendReceiveCountForPeer(message.peerID));
		messageData.AddString(message.selector);

		if (message.messageData.Items.Count > 0)
		{
			foreach(var item in message.messageData.Items)
			{
				messageData.AddItem(item);
			}
		}
		return messageData;
	}

	/// <summary>
	/// Layout: item 0 type, item 1 this side's counts for the peer, which resendMessage on the
	/// other side reads.
	/// </summary>
	PFPortableData createLostMessageRequestForPeer(string peerId)
	{
		var messageData = PFPortableData.PortableData();
		messageData.AddInt((int)FFMessageType.LOSTMESSAGE_REQUEST);
		messageData.AddItem(getSendReceiveCountForPeer(peerId));
		return messageData;
	}

	bool compareCountsForPeer(Dictionary<string, object> receivedCounts, string peerID)
	{
		bool checkFlag = true;
		var sendReceiveCounts = getSendReceiveCountForPeer(peerID);
		
		int sentMessageCount = Convert.ToInt32(receivedCounts[SENT_MESSAGE]);
		int savedReceivedMessageCount = Convert.ToInt32(sendReceiveCounts[RECEIVED_MESSAGE]);
		if (sentMessageCount != savedReceivedMessageCount + 1)
		{
			checkFlag = false;
		}
		
		return checkFlag;
	}

	//message helper methods

	//obj is type of object implementing portablemessenger but we send FFRoomManager/ FFReConnectionMgr/Controller
	//so for now make it compatible with both of them as well, and also if possible FFMessageHandler
	//make them a general singleton implementing/inheriting PortableMessenger to it
    bool dispatchMessage(PFPortableData message, string selector, string peerId)
    {
        bool successFlag = false;
        ArrayList messageListenerCopy = new ArrayList(messageListeners);//fix wrong cpllection enumeration as we are also removing item from original copy
        // Every listener is tried, not only the first, and success means at least one of them
        // accepted the call.
        foreach (object obj in messageListenerCopy)
        {
			if (obj.IsNotNull())
	        {
	            //see what is the object here
	            Type type = obj.GetType();
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.InvokeMethod;
				try
	            {
	                // Calls selector(message, peerId) whether it is public or not; a listener with
	                // no such method, or one that throws, is logged and skipped.
	                type.InvokeMember(selector, flags, null, obj, new object[] { message, peerId });
	                successFlag = true;
	            }
				catch (Exception)
	            {
					Log.w ("Method {0} did not respond to invocation on object type {1}.", selector, type.Name);
	            }
	        }
        }
        return successFlag;
	}

	void incrementReceivedMessageCountForPeer(string peer)
	{
		var countsForPeer = getSendReceiveCountForPeer(peer);
		countsForPeer[RECEIVED_MESSAGE] = Convert.ToInt32(countsForPeer[RECEIVED_MESSAGE]) + 1;
		setSendReceiveCountForPeer(countsForPeer, peer);
	}

	void incrementSentMessageCountForPeer(string peer)
	{
		var countsForPeer = getSendReceiveCountForPeer(peer);
		countsForPeer[SENT_MESSAGE] = Convert.ToInt32(countsForPeer[SENT_MESSAGE]) + 1;
		setSendReceiveCountForPeer(countsForPeer, peer);
	}

	/// <summary>
	/// Takes out of sentMessages every saved message to this peer with an id above inCount, in
	/// saved order; executeMessage saves each one again when it resends it.
	/// </summary>
	List<FFMessage> getMessagesForPeer(string peerId, int inCount)
	{
		Log.d ("Testing :: getMessagesForPeer :: {0} :: {1}"
				, SingletonScript<FFPFController>.Instance.getPeerName(peerId)
				, inCount);

		var messages = new List<FFMessage>();
		Log.d ("Sent Messages :: " + sentMessages);
		foreach (var message in sentMessages)
		{
			if (message.messageID > inCount && peerId == message.peerID)
			{
				messages.Add(message);
			}
		}
		
		//remove it as it need not be updated as we want to flush it for now
		foreach (var message in messages)
		{
			sentMessages.Remove(message);
		}
		return messages;
	}

	/// <summary>
	/// Clears per-peer counts, saved copies and pending messages, then calls the controller's
	/// CancelResyncWithOpponent.
	/// </summary>
	public void ResetPeerList()
	{
		peerList.Clear();
		sentMessages.Clear();
		sentMessages.Capacity = MAX_SAVED_MESSAGE_COUNT;
		messageQueue.Clear();
		SingletonScript<FFPFController>.Instance.CancelResyncWithOpponent();
	}
	//helper methods end
	#endregion
	#endregion
}
