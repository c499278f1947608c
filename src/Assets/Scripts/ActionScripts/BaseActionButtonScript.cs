/*
 * Base for buttons whose click callback and label come from the dialog message. Subclasses change
 * the two parameter names, and Setup looks both up under those names. The label shows the supplied
 * text, or falls back to the text it had at start.
 */
using System;
using UnityEngine;

public abstract class BaseActionButtonScript : BaseButtonActionScript {

    #region Parameter Name Strings
    /// <summary>
    /// Placeholder keys that subclasses replace in their SetParameterNames override.
    /// </summary>
    protected string actionParamName = "__ACTION__";
    protected string textParamName = "__TEXT__";
    #endregion

    protected Action action;

    public UILabel buttonLabel;

    protected string defaultText;
    protected string text;

    protected override void OnStart() {
        base.OnStart();

        // Keeps the label's design-time text so that SetButtonLabel can restore it.
        if(buttonLabel != null) {
            defaultText = buttonLabel.text;
        }
    }

    public override void Setup(MessageParams msg) {
        base.Setup(msg);

        msg.GetParameter(actionParamName, out action);
        msg.GetParameter(textParamName, out text);

        SetButtonLabel(text);
    }

    protected void SetButtonLabel(string text) {
        if(buttonLabel != null) {
            // Resets to the default first, so a null or empty text restores it instead of keeping
            // the previous dialog's label.
            buttonLabel.text = defaultText;
            if(!string.IsNullOrEmpty(text)) {
                buttonLabel.text = text;
            }
        }
    }

    protected virtual void PerformAction() {
        action.SafeFire();
    }
}
