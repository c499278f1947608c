using System;

public class TimedDialogInfo : BaseDialogInfo, IDialogMessage, IDialogConfirmMessage, IDialogCompleteAction, IDialogDuration {

    string _message;
    string _confirmMessage;
    Action _onComplete;
    float _duration;

    #region IDialogMessage Members

    [DialogParameter("Message")]
    public string Message {
        get { return _message; }
        set { _message = value; }
    }

    #endregion

    #region IDialogConfirmMessage Members

    [DialogParameter("ConfirmMessage")]
    public string ConfirmMessage {
        get { return _confirmMessage; }
        set { _confirmMessage = value; }
    }

    #endregion

    #region IDialogCompleteAction Members

    [DialogParameter("OnCompleteDelegate")]
    public Action OnCompleteAction {
        get { return _onComplete; }
        set { _onComplete = value; }
    }

    #endregion

    #region IDialogDuration Members

    [DialogParameter("Duration")]
    public float Duration {
        get { return _duration; }
        set { _duration = value; }
    }

    #endregion
}
