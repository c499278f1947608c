/*
 * Carries named messages from posters to listeners. A MessageParams holds the name and its own
 * copy of the parameters, and MessengerService.PostMessage either delivers it at once or queues it
 * for the next Update or LateUpdate. Deliver then hands it to every registered MessageListener,
 * which runs the actions combined under that name. A MessageListener registers itself with the
 * service on its first AddMessageAction and unregisters when destroyed. Listeners that are
 * disabled or inactive at delivery miss the message, and nothing is kept for them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The game's message bus: a named message with keyed parameters, posted through the MessengerService
// and delivered to the actions every MessageListener registered for that name.

/// <summary>When a posted message is delivered.</summary>
public enum MessageMode
{
    Immediate,  // at once, inside the PostMessage call
    Update,     // in the MessengerService's next Update
    LateUpdate  // in the MessengerService's next LateUpdate
}

public delegate void ListenerAction(MessageParams msg);

/// <summary>A message name plus its parameters by key.</summary>
public class MessageParams
{
    public string message;
    private Dictionary<string, object> parameters;

    public MessageParams() : this(null, null)
    {
    }

    public MessageParams(string message) : this(message, null)
    {
    }

    public MessageParams(string message, Dictionary<string, object> parameters)
    {
        this.message = message;
        // Copies the caller's dictionary, so later edits to it do not change this message; a null
        // gives an empty table.
        this.parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
    }

    public object this[string key]
    {
        get
        {
            object value;
            // A missing key gives null, while a null key makes the dictionary throw.
            parameters.TryGetValue(key, out value);
            return value;
        }
        set { parameters[key] = value; }
    }

    /// <summary>The parameter as T, or default(T) when it is missing or of another type.</summary>
    public T GetParameter<T>(string key)
    {
        T value;
        GetParameter(key, out value);
        return value;
    }

    public bool GetParameter<T>(string key, out T value)
    {
        object o;
        // The is-test fails for a null value and for a different boxed type: a stored int 5 read
        // as long gives 0 and false, since a boxed int is not a long.
        if (key != null && parameters.TryGetValue(key, out o) && o is T)
        {
            value = (T)o;
            return true;
        }
        value = default(T);
        return false;
    }

    public bool HasParameter(string key)
    {
        return key != null && parameters.ContainsKey(key);
    }

    /// <summary>True when the parameter is there and is a T (a null value is not).</summary>
    public bool HasParameter<T>(string key)
    {
        object o;
        return key != null && parameters.TryGetValue(key, out o) && o is T;
    }

    public Dictionary<string, object> GetParameters()
    {
        // Returns the live table, not a copy, so changes made through it change this message.
        return parameters;
    }

    public override string ToString()
    {
        return string.Format("MessageParams({0}, {1} params)", message, parameters.Count);
    }
}

/// <summary>Delivers posted messages by name to the registered listeners.</summary>
public class MessengerService : SingletonScript<MessengerService>
{
    private List<MessageListener> listeners = new List<MessageListener>();
    private List<MessageParams> updateQueue = new List<MessageParams>();
    private List<MessageParams> lateUpdateQueue = new List<MessageParams>();

    public void AddListener(MessageListener listener)
    {
        // Duplicates are ignored, so a listener gets each message once however often it is added.
        if (!listeners.Contains(listener))
            listeners.Add(listener);
    }

    public void RemoveListener(MessageListener listener)
    {
        listeners.Remove(listener);
    }

    public void PostMessage(string message)
    {
        PostMessage(new MessageParams(message), MessageMode.Update);
    }

    public void PostMessage(string message, MessageMode mode)
    {
        PostMessage(new MessageParams(message), mode);
    }

    public void PostMessage(MessageParams message)
    {
        PostMessage(message, MessageMode.Update);
    }

    public void PostMessage(MessageParams message, MessageMode mode)
    {
        // A null message is dropped without a log.
        if (message == null)
            return;
        switch (mode)
        {
            case MessageMode.Immediate: Deliver(message); break;
            case MessageMode.LateUpdate: lateUpdateQueue.Add(message); break;
            // Update and any other mode value go to the Update queue.
            default: updateQueue.Add(message); break;
        }
    }

    public void PostDelayedMessage(string message, float delay)
    {
        PostDelayedMessage(new MessageParams(message), delay);
    }

    public void PostDelayedMessage(MessageParams message, float delay)
    {
        // The delay runs on this service's coroutine in scaled game time, and the message is then
        // delivered at once rather than queued.
        StartCoroutine(DelayedPost(message, delay));
    }

    private IEnumerator DelayedPost(MessageParams message, float delay)
    {
        yield return new WaitForSeconds(delay);
        Deliver(message);
    }

    void Update()
    {
        Flush(updateQueue);
    }

    void LateUpdate()
    {
        Flush(lateUpdateQueue);
    }

    private void Flush(List<MessageParams> queue)
    {
        if (queue.Count == 0)
            return;
        // messages posted while delivering wait for the next frame
        MessageParams[] pending = queue.ToArray();
        queue.Clear();
        foreach (MessageParams m in pending)
            Deliver(m);
    }

    private void Deliver(MessageParams message)
    {
        // A message without a name reaches no listener.
        if (message == null || string.IsNullOrEmpty(message.message))
            return;
        // Iterates a snapshot so a listener may add or remove listeners while receiving; those
        // changes take effect from the next message.
        foreach (MessageListener listener in listeners.ToArray())
        {
            // The null test also catches listeners whose GameObject was destroyed; disabled or
            // inactive ones miss this message.
            if (listener == null || !listener.enabled || !listener.gameObject.activeInHierarchy)
                continue;
            try
            {
                listener.Receive(message);
            }
            catch (Exception e)
            {
                // An exception in one listener is logged, and the remaining listeners still
                // receive the message.
                Debug.LogException(e);
            }
        }
    }
}

/// <summary>Holds the actions of one GameObject by message name; registered with the MessengerService.</summary>
public class MessageListener : MonoBehaviour
{
    private Dictionary<string, ListenerAction> actions = new Dictionary<string, ListenerAction>();
    private bool registered;

    public void AddMessageAction(string message, ListenerAction action)
    {
        if (string.IsNullOrEmpty(message) || action == null)
            return;
        ListenerAction current;
        actions.TryGetValue(message, out current);
        // Delegates combine, so adding the same action twice makes it run twice per message.
        actions[message] = current + action;
        // Registers with the service only on the first action added, and stays registered even
        // after every action is removed.
        if (!registered)
        {
            MessengerService.Instance.AddListener(this);
            registered = true;
        }
    }

    public void RemoveMessageAction(string message, ListenerAction action)
    {
        ListenerAction current;
        if (message == null || !actions.TryGetValue(message, out current))
            return;
        // Takes off the last matching entry, and the name is dropped from the table once no action
        // remains.
        current -= action;
        if (current == null)
            actions.Remove(message);
        else
            actions[message] = current;
    }

    public void Receive(MessageParams message)
    {
        ListenerAction action;
        // Deliver passes only named messages; a message with a null name given here directly would
        // make the lookup throw.
        if (actions.TryGetValue(message.message, out action) && action != null)
            action(message);
    }

    void OnDestroy()
    {
        // Touches the service only if this listener registered and a service instance exists.
        if (registered && MessengerService.InstanceExists())
            MessengerService.Instance.RemoveListener(this);
        registered = false;
    }
}
