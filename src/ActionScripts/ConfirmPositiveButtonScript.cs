/// <summary>
/// Takes its callback and label from the dialog message's POSITIVE_ACTION and POSITIVE_BUTTON_TEXT
/// entries, then on click runs that callback before closing the dialog.
/// </summary>
public class ConfirmPositiveButtonScript : BaseActionButtonScript {

    #region Parameter Name Strings
    public const string PositiveAction = "POSITIVE_ACTION";
    public const string PositiveButtonText = "POSITIVE_BUTTON_TEXT";
    #endregion

    protected override void SetParameterNames() {
        base.SetParameterNames();
        actionParamName = PositiveAction;
        textParamName = PositiveButtonText;
    }

    public void PerformPositiveAction() {
        PerformAction();
        CloseDialog();
    }
}
