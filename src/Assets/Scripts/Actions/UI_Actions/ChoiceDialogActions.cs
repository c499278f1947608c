using UnityEngine;

/// <summary>
/// ChoiceDialogActions contains the actions for a quest with choices
/// </summary>
public class ChoiceDialogActions : MonoBehaviour {

	/// The text
	public const string TEXT = "Text";
	
	/// The text associated with the first choice
	public const string CHOICE_ONE_TEXT = "ChoiceOneText";
	
	/// The text associated with the second choice
	public const string CHOICE_TWO_TEXT = "ChoiceTwoText";
	
	/// The message to send if the first choice is selected
	public const string CHOICE_ONE_MSG = "ChoiceOneMessage";

	/// The message to send if the second choice is selected
	public const string CHOICE_TWO_MSG = "ChoiceTwoMessage";
	
	/// if the first choice button is enabled
	public const string C_O_ENABLED = "ChoiceOneEnabled";
	
	/// if the second choice button is enabled
	public const string C_T_ENABLED = "ChoiceTwoEnabled";
	
	public UILabel messageLabel;
	public  UILabel choiceOne;
	public UILabel choiceTwo;
	public UIButton choiceOneButton;
	public UIButton choiceTwoButton;
	
	protected string choiceOneMessage;
	protected string choiceTwoMessage;
    /// <summary>
    /// Setup the choice dialog
    /// </summary>
    public void Setup(MessageParams mp)
    {
		messageLabel.text = mp.GetParameter<string>(TEXT);
		choiceOne.text = mp.GetParameter<string>(CHOICE_ONE_TEXT);
		choiceTwo.text = mp.GetParameter<string>(CHOICE_TWO_TEXT);
		choiceOneMessage =  mp.GetParameter<string>(CHOICE_ONE_MSG);
		choiceTwoMessage = mp.GetParameter<string>(CHOICE_TWO_MSG);
		if(mp.HasParameter(C_O_ENABLED))
		{
			choiceOneButton.isEnabled = mp.GetParameter<bool>(C_O_ENABLED);
		}
		else
		{
			choiceOneButton.isEnabled = true;
		}
		if(mp.HasParameter(C_T_ENABLED))
		{
			choiceTwoButton.isEnabled = mp.GetParameter<bool>(C_T_ENABLED);
		}
		else
		{
			choiceTwoButton.isEnabled = true;
		}
    }

	/// <summary>
	/// called when the player clicks on the first choice
	/// </summary>
	public virtual void OnClickChoiceOne()
	{
		// The message is posted before Destroy, and Destroy removes the whole dialog object. Each
		// dialog therefore answers one choice only.
		Debug.Log("OnClickChoiceOne: " +choiceOne.text);
		MessengerService.Instance.PostMessage(choiceOneMessage, MessageMode.Immediate);
		Destroy(this.gameObject);
		
	}
	
	/// <summary>
	/// called when the player clicks on the second choice
	/// </summary>
	public virtual void OnClickChoiceTwo()
	{
		Debug.Log("OnClickChoiceTwo: " + choiceTwo.text);
		MessengerService.Instance.PostMessage(choiceTwoMessage, MessageMode.Immediate);
		Destroy(this.gameObject);
	}
}
