/*
 * Base class for queued game commands that act on a receiver GameObject. A subclass stores its
 * arguments, CommandSingleton later calls Execute, and GetReceiverComponent fetches the script
 * Execute needs, logging when that script is absent.
 */
using UnityEngine;

public abstract class ACommand : ICommand
{
    GameObject m_receiver;

    public ACommand(GameObject receiver)
	{
		this.receiver = receiver;
    }

    public GameObject receiver
    {
        get { return m_receiver; }
        private set { m_receiver = value; }
    }

    public static T Create<T>(GameObject receiver) where T : ACommand, new()
    {
        var command = new T()
        {
            receiver = receiver
        };

        return command;
    }

    protected void LogComponentException<T>() where T : MonoBehaviour
    {
        Debug.LogError(string.Format("The receiver did not have a component of {0} in {1}", typeof(T).Name, GetType().Name));
    }

    protected void LogExecuteException(string reason)
    {
        Debug.LogError(string.Format("The {0} could not execute for the following reason:\n{1}", GetType().Name, reason));
    }

    /// <summary>
    /// Returns null after logging when the receiver lacks T, so callers must check the result
    /// before using it.
    /// </summary>
    protected T GetReceiverComponent<T>() where T : MonoBehaviour
    {
        var script = receiver.GetComponent<T>();
        if (script.IsNull())
        {
            LogComponentException<T>();
        }

        return script;
    }

    public abstract void Execute();
}
