/*
 * Asset holding the seconds CommandSingleton waits between command batches.
 */
using UnityEngine;

public class CommandSettings : ScriptableObject
{
    public float commandExecuteDelay = 1.0f;

    public void DoNothing()
    {
    }
}
