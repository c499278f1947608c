/*
 * Base for labels whose text comes from a dialog message under a name that subclasses can replace.
 * The label shows the supplied text, or falls back to the text it had at awake.
 */
using UnityEngine;

public abstract class BaseLabelTextScript : BaseUIActionScript {

    #region Parameter Name Strings
    protected string textParamName = "__TEXT__";
    #endregion

    protected UILabel label;

    protected string defaultText;
    protected string text;

    protected override void OnAwake() {
        label = GetComponent<UILabel>();
        if(label != null) {
            defaultText = label.text;
        }
    }

    public override void Setup(MessageParams msg) {
        base.Setup(msg);

        msg.GetParameter(textParamName, out text);

        SetLabel(text);
    }

    protected void SetLabel(string text) {
        if(label != null) {
            // Resets to the default first, so a null or empty text restores it.
            label.text = defaultText;
            if(!string.IsNullOrEmpty(text)) {
                label.text = text;
            }
        }
    }
}
