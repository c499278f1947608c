/*
 * Base for dialog buttons that turn themselves on and off through MeetsRestrictions. The check
 * runs on each Setup and, unless turned off, on every update. CloseDialog sends "Close" up the
 * hierarchy, where GameDialog.Close handles it.
 */
using UnityEngine;

public abstract class BaseButtonActionScript : BaseUIActionScript {
    protected UIButton button;
    
    public bool checkRestrictionsOnUpdate = true;

    protected override void OnAwake() {
        // Expects a UIButton on the same object, since OnUpdate and Setup dereference it.
        button = GetComponent<UIButton>();
    }

    protected override void OnUpdate() {
        if(checkRestrictionsOnUpdate) {
            button.isEnabled = MeetsRestrictions();
        }
    }

    public override void Setup(MessageParams msg) {
        base.Setup(msg);

        button.isEnabled = MeetsRestrictions();
    }

    public override bool MeetsRestrictions() {
        return true;
    }

    protected void CloseDialog() {
        // DontRequireReceiver: nothing happens if no ancestor defines Close.
        SendMessageUpwards("Close", SendMessageOptions.DontRequireReceiver);
    }
}
