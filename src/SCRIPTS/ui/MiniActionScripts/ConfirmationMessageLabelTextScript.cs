/// <summary>
/// Makes its base label read its text from the "Confirmation Message" parameter.
/// </summary>
public class ConfirmationMessageLabelTextScript : BaseLabelTextScript {

    #region Parameter Name Strings
    public const string ConfirmationMessage = "Confirmation Message";
    #endregion

    protected override void SetParameterNames() {
        base.SetParameterNames();
        textParamName = ConfirmationMessage;
    }
}
