/*
 * Holds the game's single command queue and drains it in batches on a coroutine: each pass runs up
 * to commandsExecutable commands, then waits the configured delay. Awake publishes the instance
 * for PostCommand, OnDestroy clears it, and Init must run to build the delay and start processing.
 */
using System;
using System.Collections;
using UnityEngine;

public class CommandSingleton : MonoBehaviour 
{
    public static CommandSingleton Instance { get; private set; }

    public CommandSettings settingsCommand;
    WaitForSeconds delay;
    public float defaultCommandProcessDelay = 1.0f;

    public int commandsExecutable = 10;

    protected Queue commandQueue = new Queue();

	public void Init()
	{
        if (settingsCommand != null)
            delay = new WaitForSeconds(settingsCommand.commandExecuteDelay);
        else
            delay = new WaitForSeconds(defaultCommandProcessDelay);

		StartProcessingQueue(true);
	}

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void StartProcessingQueue(bool clearQueue)
    {
        // StopCoroutine with a string stops only coroutines started with the same string, so
        // StartCoroutine below must keep using the name.
        StopCoroutine("ProcessCommandQueue");
        
        if (clearQueue)
        {
            commandQueue.Clear();
        }

        StartCoroutine("ProcessCommandQueue");
    }

    IEnumerator ProcessCommandQueue()
    {
        while(true)
        {
            yield return StartCoroutine(ExecuteCommandsOnStack());
            yield return delay;
        }
    }

    IEnumerator ExecuteCommandsOnStack()
    {
        ACommand command = null;
        var count = 0;
        // With a limit of 10, 25 queued commands run as 10, 10 and 5 over three passes separated
        // by the delay. Skipped commands still count toward the limit.
        while(commandQueue.Count > 0 && count++ < commandsExecutable)
        {
            command = (ACommand)commandQueue.Dequeue();
            // A destroyed receiver compares equal to null under Unity's operator, so its command
            // is discarded. An exception is logged and the batch continues.
            if (command.IsNotNull() && command.receiver != null)
            {   
                try 
                {
                    command.Execute();
                }
                catch(Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        yield break;
    }

    public void AddCommand(ACommand command)
    {
        commandQueue.Enqueue(command);
    }
}
