/*
 * Base for trigger components: Start fetches the required MessageListener before calling the
 * Startup hook, so subclasses can use listener there.
 */
using UnityEngine;


[RequireComponent(typeof(MessageListener))]
public class UnitTriggerScript : MonoBehaviour
{
    protected MessageListener listener;

    void Start()
    {
        SetupListener();
        Startup();
    }

    protected virtual void Startup()
    {
    }

    protected virtual void SetupListener()
    {
        listener = GetComponent<MessageListener>();
    }
}
