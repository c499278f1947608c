/// <summary>
/// Takes its callback and label from the dialog message's NEGATIVE_ACTION and NEGATIVE_BUTTON_TEXT
/// entries, then on click runs that callback before closing the dialog.
/// </summary>
public class ConfirmNegativeButtonScript : BaseActionButtonScript {

    #region Parameter Name Strings
    public const string NegativeAction = "NEGATIVE_ACTION";
    public const string NegativeButtonText = "NEGATIVE_BUTTON_TEXT";
    #endregion

    protected override void SetParameterNames() {
        base.SetParameterNames();
        actionParamName = NegativeAction;
        textParamName = NegativeButtonText;
    }

    public void PerformNegativeAction() {
        PerformAction();
        CloseDialog();
    }
}
