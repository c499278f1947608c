using UnityEngine;

/// <summary>
/// Valid messages
/// 
/// CreateDialog
///     Params:
///         0: Prefab - GameObject we want to spawn into the scene as a child of this GameObject.
///             It runs the method "Setup(MessageParams mp)"
///             Passes along the params it was sent, no matter what they are so you can pass along anything
///  
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class DialogsActions : MonoBehaviour {

    /// <summary>
    /// Create a dialog from a prefab, calling "Setup" on it
    /// </summary>
	public const string CREATE_DIALOG = "CreateDialog";
    /// <summary>
    /// Create a dialog from a prefab, calling "Setup" on it, without replacing the active dialog
    /// </summary>
	public const string CREATE_DIALOG_MODAL = "CreateModalDialog";
    /// <summary>
    /// Destroys a Dialog Instance if you pass one in, otherwise destroys the last created Dialog
    /// </summary>
	public const string DESTROY_DIALOG = "DestroyDialog";

    /// <summary>
    /// The prefab that is instantiated as the dialog
    /// </summary>
	public const string DIALOG_PREFAB = "Prefab";
    /// <summary>
    /// The Dialog Instance to destroy, if you pass this parained of the DESTROY_DIALOG method, it will only destroy the instance,
    /// otherwise it will destroy the last instantiated dialog
    /// </summary>
    public const string DIALOG_INSTANCE = "Dialog Instance";

    private MessageListener listener;
    private GameObject activeDialog;
    private GameObject activePrefab; // the prefab activeDialog was made from

	public void Start()
	{
		listener = GetComponent<MessageListener>();
		
		listener.AddMessageAction(CREATE_DIALOG, onCreateDialog);
		listener.AddMessageAction(CREATE_DIALOG_MODAL, onCreateDialogModal);
		listener.AddMessageAction(DESTROY_DIALOG, onDestroyDialog);
	}

	/// <summary>
	/// Only one non-modal dialog is kept: any current one is destroyed before the new one is made.
	/// </summary>
	void onCreateDialog(MessageParams mp)
	{
		GameObject dialog = mp.GetParameter<GameObject>(DIALOG_PREFAB);

        // The cast picks the MessageParams overload, since a bare null would be ambiguous between
        // the two.
        onDestroyDialog((MessageParams)null);

        activeDialog = Instantiate(dialog) as GameObject;
        activePrefab = dialog;
        try
        {
            activeDialog.SendMessage("Setup", mp);
            // Reparenting keeps the world scale, so the local scale is reset to one under this
            // object.
            activeDialog.transform.parent = this.transform;
            activeDialog.transform.localScale = Vector3.one;
        }
        catch (System.Exception e)
        {
            Debug.Log("Need to implete a Setup method for the dialog game object being created");
            Debug.LogException(e);
            // If Setup fails, the instance is removed at once. activeDialog then compares equal to
            // null, so later destroy requests skip it.
            DestroyImmediate(activeDialog);
        }
	}
	
	/// <summary>
	/// Modal instances are not kept in activeDialog, so no DestroyDialog message removes them.
	/// </summary>
	void onCreateDialogModal(MessageParams mp)
	{
		GameObject dialog = mp.GetParameter<GameObject>(DIALOG_PREFAB);

        GameObject newInstance = Instantiate(dialog) as GameObject;
        try
        {
            newInstance.SendMessage("Setup", mp);
            newInstance.transform.parent = this.transform;
            newInstance.transform.localScale = Vector3.one;
        }
        catch (System.Exception e)
        {
            Debug.Log("Need to implete a Setup method for the modal dialog game object being created");
            Debug.LogException(e);
            DestroyImmediate(newInstance);
        }
	}

    void onDestroyDialog(MessageParams mp)
    {
        // Precedence is an explicit instance, then a prefab, then whatever dialog is active.
        if (mp.IsNotNull() && mp.HasParameter<GameObject>(DIALOG_INSTANCE))
        {
            onDestroyDialog(mp.GetParameter<GameObject>(DIALOG_INSTANCE));
        }
        else if (mp.IsNotNull() && mp.HasParameter<GameObject>(DIALOG_PREFAB))
        {
            // only the dialog made from that prefab (HideLoading names the loading prefab)
            if (activeDialog != null && activePrefab == mp.GetParameter<GameObject>(DIALOG_PREFAB))
                Destroy(activeDialog);
        }
        else
        {
            if (activeDialog != null)
                Destroy(activeDialog);
        }
    }

    /// <summary>
    /// An instance that is not the active dialog is left alone.
    /// </summary>
    void onDestroyDialog(GameObject go)
    {
        if (activeDialog == go)
        {
            Destroy(activeDialog);
        }
    }
}
