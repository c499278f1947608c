/*
 * Carries a tutorial dialog's title, message, confirm message, completion action and texture. Each
 * property is tagged with a parameter name matching the keys TutorialDialogActions reads. A
 * Tutorial converts to it implicitly, taking only its first page.
 */
using System;

public class TutorialDialogInfo : BaseDialogInfo,
    IDialogTitle, IDialogMessage, IDialogConfirmMessage, IDialogCompleteAction, IDialogTexture {

    /// <summary>
    /// These names must equal the keys TutorialDialogActions looks up, or those fields stay unset.
    /// </summary>
    public const string TitleParam          = "Title";
    public const string MessageParam        = "Message";
    public const string ConfirmMessageParam = "ConfirmMessage";
    public const string OnCompleteParam     = "OnCompleteDelegate";
    public const string TextureParam        = "Texture";

    private string _title;
    private string _message;
    private string _confirmMessage;
    private Action _onComplete;
    private UnityEngine.Texture2D _texture;

    public TutorialDialogInfo() {}

    public TutorialDialogInfo(Tutorial tut) {
        // Needs at least one page with at least one message; otherwise the indexing throws.
        var item = tut.pages[0].messages[0];
        Texture = item.image;
        Message = item.text;
        Title = tut.pages[0].title;
    }

    [DialogParameter(TitleParam)]
    public string Title {
        get { return _title; }
        set { _title = value; }
    }

    [DialogParameter(MessageParam)]
    public string Message {
        get { return _message; }
        set { _message = value; }
    }

    [DialogParameter(ConfirmMessageParam)]
    public string ConfirmMessage {
        get { return _confirmMessage; }
        set { _confirmMessage = value; }
    }

    [DialogParameter(OnCompleteParam)]
    public Action OnCompleteAction {
        get { return _onComplete; }
        set { _onComplete = value; }
    }

    [DialogParameter(TextureParam)]
    public UnityEngine.Texture2D Texture {
        get { return _texture; }
        set { _texture = value; }
    }

    /// <summary>
    /// Lets QuickTipTutorial pass a Tutorial where this type is expected.
    /// </summary>
    public static implicit operator TutorialDialogInfo(Tutorial tut) {
        return new TutorialDialogInfo(tut);
    }
}
