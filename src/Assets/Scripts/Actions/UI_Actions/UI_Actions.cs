using UnityEngine;

/// <summary>
/// UI_Actions is a base class to modify the UI.
/// </summary>
public abstract class BaseUIActionScript : MonoBehaviour,IButtonActionScript
{
    /// <summary>
    /// Awake is called when the script instance is being loaded.
    /// </summary>
    void Awake()
    {
        // Unity calls Awake, Start and Update by name on this class. Subclasses override the On*
        // hooks instead; declaring their own Awake, Start or Update would hide these and skip the
        // hooks.
        OnAwake();
    }

    /// <summary>
    /// Start is called just before any of the Update methods is called the first time.
    /// </summary>
    void Start()
    {
        OnStart();
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    void Update()
    {
        OnUpdate();
    }

    protected virtual void OnAwake()
    {
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnUpdate()
    {
    }

    /// <summary>
    /// Setup this instance.
    /// </summary>
    public virtual void Setup(MessageParams msg)
    {
        // Subclasses cache their own parameters and then call base.Setup, so SetParameterNames
        // runs after their reads.
        SetParameterNames();
    }

    /// <summary>
    /// Determines whether this instance meets restrictions.
    /// </summary>
    /// <returns><c>true</c> if this instance meets restrictions; otherwise, <c>false</c>.</returns>
    public virtual bool MeetsRestrictions()
    {
        // With no override, the restriction check always passes.
        return true;
    }

    /// <summary>
    /// Sets the parameter names.
    /// </summary>
    protected virtual void SetParameterNames()
    {
    }
}
