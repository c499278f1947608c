/// <summary>
/// Closes the enclosing dialog when the cancel button's Cancel handler runs.
/// </summary>
public class CancelButtonScript : BaseButtonActionScript {

	public void Cancel() {
        CloseDialog();
	}
}
