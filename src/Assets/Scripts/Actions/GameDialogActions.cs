/*
 * Maps alias strings to dialog GameObjects and shows or hides them in response to messages, so
 * other code can ask whether a dialog is visible. Start sets the static Instance, registers the
 * show and hide handlers with the required MessageListener, then fills the alias table from the
 * built-in fields followed by customDialogs. A message's Dialog Type parameter picks the alias.
 * Showing activates the object and broadcasts Setup with the same message. Visibility checks read
 * activeSelf on the stored objects.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// GameDialogActions is an abstraction of the Dialog Actions, but it keeps track of all game dialogs that are visible
/// this allows us to know what to ignore (if a dialog is open etc)
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class GameDialogActions : MonoBehaviour
{
    /// <summary>
    /// Message names handled by this component; the sender must also supply a Dialog Type parameter
    /// naming an alias.
    /// </summary>
    public const string ShowDialogMessage = "Show Dialog";
    public const string HideDialogMessage = "Hide Dialog";

    // dialog parameters
    public const string DialogType = "Dialog Type";
    public const string ClickedPoint = "Clicked Point";
    public const string ClickedItem = "Clicked Item";

    // dialogs
    public const string TerrainType = "Terrain";
		
    public const string RallyPointType = "Rally Point";

    public const string BaseType = "Base";

    public const string TowerType = "Tower";

	public const string StatsType = "Stats";

	public const string PauseType = "Pause";
	
	

    private MessageListener listener;
    public DialogAlias[] customDialogs;

    // private dictionary of the dialogs we have open
    private Dictionary<string, GameObject> aliasedDialogs = new Dictionary<string, GameObject>();

    // dialogs
    public DialogAlias terrain = TerrainType;
    /// <summary>
    /// Each string converts through DialogAlias's implicit operator, which sets the alias name and
    /// leaves the GameObject for the inspector to assign.
    /// </summary>
    public DialogAlias Base = BaseType;
    public DialogAlias rallyPoint = RallyPointType;
    public DialogAlias tower = TowerType;
	
	public DialogAlias stats = StatsType;
	
	public DialogAlias pause = PauseType;
	
	

    /// <summary>
    /// Assigned in Start, so it stays null until this component has started.
    /// </summary>
    public static GameDialogActions Instance { get; private set; }

	// Use this for initialization
	void Start ()
    {
	    Instance = this;
        listener = GetComponent<MessageListener>();

        SetMessages();
        SetDialogs();
	}

    private void SetMessages()
    {
        if (listener != null)
        {
            listener.AddMessageAction(ShowDialogMessage, ShowDialog);
            listener.AddMessageAction(HideDialogMessage, HideDialog);
        }
    }

    private void SetDialogs()
    {
        AddDialog(terrain);
        AddDialog(Base);
        AddDialog(rallyPoint);
        AddDialog(tower);
		AddDialog(stats);
		AddDialog(pause);
        // Custom entries are added after the built-in ones, so one that reuses a built-in alias
        // replaces that dialog; entries without a GameObject are skipped.
        foreach (DialogAlias alias in customDialogs)
        {
            if (alias != null && alias.dialog != null)
                AddDialog(alias);
        }
    }

    private void AddDialog(DialogAlias dialog)
    {
        if (dialog != null)
        {
            aliasedDialogs[dialog.alias] = dialog.dialog;
        }
    }

    private GameObject GetDialog(string alias)
    {
        GameObject result = null;
        // TryGetValue leaves result null when the alias was never added.
        aliasedDialogs.TryGetValue(alias, out result);
        return result;
    }

    public bool IsDialogOpen(string dialogName)
    {
        var result = false;
        GameObject dialog = GetDialog(dialogName);
        if (dialog != null && dialog.activeSelf)
        {
            result = true;
        }
        return result;
    }

    public bool IsAnyDialogOpen()
    {
        return aliasedDialogs.Any(obj => obj.Value.activeSelf);
    }

    private void ShowDialog(MessageParams msg)
    {
        string type = msg.GetParameter<string>(DialogType);

        GameObject dialog = GetDialog(type);

        ShowDialog(dialog, msg);
    }

    private void HideDialog(MessageParams msg)
    {
        string type = msg.GetParameter<string>(DialogType);

        GameObject dialog = GetDialog(type);

        HideDialog(dialog);
    }

    public void HideAllDialogs()
    {
        foreach (var pair in aliasedDialogs)
        {
            HideDialog(pair.Value);
        }
    }

    private void ShowDialog(GameObject dialog, MessageParams msg)
    {
        // show dialog...
        dialog.SetActive(true);
        // Setup receives the whole message, so dialog scripts can read any extra parameters the
        // sender added.
        dialog.BroadcastMessage("Setup", msg);
    }

    private void HideDialog(GameObject dialog)
    {
        // hide dialog
        dialog.SetActive(false);
    }
}

[System.Serializable]
public class DialogAlias
{
    public string alias;
    public GameObject dialog;
    public DialogAlias(string alias)
    {
        this.alias = alias;
    }

    /// <summary>
    /// Lets a field be initialised from a plain alias string, as the built-in dialog fields are.
    /// </summary>
    public static implicit operator DialogAlias(string alias)
    {
        return new DialogAlias(alias);
    }
}
