using System;
using System.Collections.Generic;
using UnityEngine;

// The dialog interfaces: IMGUI dialogs that the DialogManager draws, and the parts of a dialog info
// (BaseDialogInfo subclasses) that become the "CreateDialog" message's parameters.

/// <summary>An IMGUI dialog held in the DialogManager's table and drawn from its OnGUI while active.</summary>
public interface IDialogRenderer
{
    int getDialogId();
    bool isActive();
    void setActive(bool active);
    int getDepth();
    void setDepth(int depth);
    void Draw();
    void showDialog(Dictionary<string, object> data);
}

public interface IDialogTitle
{
    string Title { get; set; }
}

public interface IDialogMessage
{
    string Message { get; set; }
}

/// <summary>The message posted when the dialog is confirmed or completes.</summary>
public interface IDialogConfirmMessage
{
    string ConfirmMessage { get; set; }
}

/// <summary>The callback fired when the dialog is confirmed or completes.</summary>
public interface IDialogCompleteAction
{
    Action OnCompleteAction { get; set; }
}

public interface IDialogTexture
{
    Texture2D Texture { get; set; }
}

/// <summary>Seconds a timed dialog stays up.</summary>
public interface IDialogDuration
{
    float Duration { get; set; }
}
