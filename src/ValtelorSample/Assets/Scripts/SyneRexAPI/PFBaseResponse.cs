/// <summary>
/// Holds a code and a message, and GetMessage turns a null message into an empty string.
/// </summary>
public class PFBaseResponse {

	public int code;
	public string message;
	
	public string GetMessage(){
		if (message == null) {
			message = "";
		}
		return message;
	}

}
