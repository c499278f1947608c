/*
 * Holds a timed dialog's message, confirm message, completion action and duration, each behind a
 * property for its dialog interface.
 */
using System;

public class TimedDialogInfo : BaseDialogInfo, IDialogMessage, IDialogConfirmMessage, IDialogCompleteAction, IDialogDuration {

    string _message;
    string _confirmMessage;
    Action _onComplete;
    float _duration;

    #region IDialogMessage Members

    public string Message {
        get { return _message; }
        set { _message = value; }
    }

    #endregion

    #region IDialogConfirmMessage Members

    public string ConfirmMessage {
        get { return _confirmMessage; }
        set { _confirmMessage = value; }
    }

    #endregion

    #region IDialogCompleteAction Members

    public Action OnCompleteAction {
        get { return _onComplete; }
        set { _onComplete = value; }
    }

    #endregion

    #region IDialogDuration Members

    public float Duration {
        get { return _duration; }
        set { _duration = value; }
    }

    #endregion
}
