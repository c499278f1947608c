using UnityEngine;

public class ChoiceThreeDialogActions : MonoBehaviour
{
    /// The text
    public const string TEXT = "Text";

    /// The text associated with the first choice
    public const string CHOICE_ONE_TEXT = "ChoiceOneText";

    /// The text associated with the second choice
    public const string CHOICE_TWO_TEXT = "ChoiceTwoText";

    /// The text associated with the third choice
    public const string CHOICE_THREE_TEXT = "ChoiceThreeText";

    /// The message to send if the first choice is selected
    public const string CHOICE_ONE_MSG = "ChoiceOneMessage";

    /// The message to send if the second choice is selected
    public const string CHOICE_TWO_MSG = "ChoiceTwoMessage";

    /// The message to send if the third choice is selected
    public const string CHOICE_THREE_MSG = "ChoiceThreeMessage";

    /// if the first choice button is enabled
    public const string CHOICE_ONE_ENABLED = "ChoiceOneEnabled";

    /// if the second choice button is enabled
    public const string CHOICE_TWO_ENABLED = "ChoiceTwoEnabled";

    /// if the third choice button is enabled
    public const string CHOICE_THREE_ENABLED = "ChoiceThreeEnabled";

    public UILabel messageLabel;
    public UIButton ChoiceOne;
    public UIButton ChoiceTwo;
    public UIButton ChoiceThree;

    public UILabel choiceOneLabel;
    public UILabel choiceTwoLabel;
    public UILabel choiceThreeLabel;

    private string choiceOneMessage;
    private string choiceTwoMessage;
    private string choiceThreeMessage;

    /// <summary>
    /// Setup the choice dialog
    /// </summary>
    public void Setup(MessageParams mp)
    {
        messageLabel.text = mp.GetParameter<string>(TEXT);

        // Text and message keys are paired per choice, so a caller must set both for each of the
        // three buttons.
        choiceOneLabel.text = mp.GetParameter<string>(CHOICE_ONE_TEXT);
        choiceTwoLabel.text = mp.GetParameter<string>(CHOICE_TWO_TEXT);
        choiceThreeLabel.text = mp.GetParameter<string>(CHOICE_THREE_TEXT);

        choiceOneMessage = mp.GetParameter<string>(CHOICE_ONE_MSG);
        choiceTwoMessage = mp.GetParameter<string>(CHOICE_TWO_MSG);
        choiceThreeMessage = mp.GetParameter<string>(CHOICE_THREE_MSG);

        // Each enabled flag is checked separately, so any of the three choices can be disabled on
        // its own.
        if (mp.HasParameter(CHOICE_ONE_ENABLED))
        {
            ChoiceOne.isEnabled = mp.GetParameter<bool>(CHOICE_ONE_ENABLED);
        }
        else
        {
            ChoiceOne.isEnabled = true;
        }
        if (mp.HasParameter(CHOICE_TWO_ENABLED))
        {
            ChoiceTwo.isEnabled = mp.GetParameter<bool>(CHOICE_TWO_ENABLED);
        }
        else
        {
            ChoiceTwo.isEnabled = true;
        }
        if (mp.HasParameter(CHOICE_THREE_ENABLED))
        {
            ChoiceThree.isEnabled = mp.GetParameter<bool>(CHOICE_THREE_ENABLED);
        }
        else
        {
            ChoiceThree.isEnabled = true;
        }
    }

    /// <summary>
    /// called when the player clicks on the first choice
    /// </summary>
    public void OnClickChoiceOne()
    {
        // The message is posted before the dialog object is destroyed. After any click, no further
        // choice can be made.
        Debug.Log("OnClickChoiceOne: " + choiceOneLabel.text);
        MessengerService.Instance.PostMessage(choiceOneMessage, MessageMode.Immediate);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// called when the player clicks on the second choice
    /// </summary>
    public void OnClickChoiceTwo()
    {
        // Same order as choice one: post, then destroy.
        Debug.Log("OnClickChoiceTwo: " + choiceTwoLabel.text);
        MessengerService.Instance.PostMessage(choiceTwoMessage, MessageMode.Immediate);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// called when the player clicks on the third choice
    /// </summary>
    public void OnClickChoiceThree()
    {
        // Same order as choice one: post, then destroy.
        Debug.Log("OnClickChoiceThree: " + choiceThreeLabel.text);
        MessengerService.Instance.PostMessage(choiceThreeMessage, MessageMode.Immediate);
        Destroy(this.gameObject);
    }
}
