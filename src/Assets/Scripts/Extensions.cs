/*
 * Collects extension helpers used across the game: queuing commands, opening timed and tutorial
 * dialogs, posting string messages through the messenger service, null tests on raw references,
 * level-filtered colored logging, and null-checked delegate calls. Each log method checks a bit in
 * the logging level, formats the text and wraps it in a Unity rich-text color tag. It then hands
 * the text to write, which appends one line per stack frame and emits the result through a
 * non-public Debug method found by reflection.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// ShowTutorialDialog sets this as the confirm message, so anything matching on that message
    /// must use this constant.
    /// </summary>
    public const string TutorialDialogComplete = "TutorialDialogComplete";

    #region commands
    /// <summary>
    /// Commands reach the queue only while CommandSingleton.Instance exists. Otherwise the command
    /// is dropped after an error log, so calls made before the singleton's Awake or after its
    /// OnDestroy are lost.
    /// </summary>
    public static void PostCommand(this ACommand command)
    {
        if (CommandSingleton.Instance.IsNotNull())
        {
            CommandSingleton.Instance.AddCommand(command);
        }
        else
        {
            UnityEngine.Debug.LogError("CommandSingleton instance was null, and your command was not added");
        }
    }
    #endregion

    #region dialogs
    public static void ShowTimedDialog(this DialogManager dm, TimedDialogInfo info)
    {
        MessageParams msg = info.CreateMessage();
        msg["Prefab"] = dm.timedDialogPrefab;
        msg["ConfirmMessage"] = "timedDialogComplete";
        MessengerService.Instance.PostMessage(msg);
    }

    public static void ShowTutorialDialog(this DialogManager dm, TutorialDialogInfo info)
    {
        MessageParams msg = info.CreateMessage();
        msg["Prefab"] = dm.tutorialDialogPrefab;
        msg["ConfirmMessage"] = TutorialDialogComplete;
        MessengerService.Instance.PostMessage(msg);
    }
    #endregion

    #region messages
    public static void PostMessage(this string message)
    {
        MessengerService.Instance.PostMessage(message);
    }

    public static void PostMessageImmediately(this string message)
    {
        MessengerService.Instance.PostMessage(message, MessageMode.Immediate);
    }

    public static void PostMessageLateUpdate(this string message)
    {
        MessengerService.Instance.PostMessage(message, MessageMode.LateUpdate);
    }

    public static void PostDelayedMessage(this string message, float delay)
    {
        if (MessengerService.Instance != null)
        {
            MessengerService.Instance.PostDelayedMessage(message, delay);
        }
    }
    #endregion

    #region null checks
    /// <summary>
    /// The cast to object compares the raw reference and bypasses Unity's overloaded == on
    /// UnityEngine.Object, so a destroyed component that is still referenced reports not null.
    /// Value types are boxed and never report null.
    /// </summary>
    public static bool IsNull<T>(this T obj)
    {
        return (object)obj == null;
    }

    public static bool IsNotNull<T>(this T obj)
    {
        return !((object)obj == null);
    }
    #endregion

    #region logging
    public static void LogDebug(this MonoBehaviour mb, string message, params object[] args)
    {
        // Returns unless every bit of the level flag is set in LoggingLevel, the same test the
        // other log methods use. The message is a composite format string, so literal braces must
        // be doubled or string.Format throws.
        if ((Synerex.Log.LoggingLevel & Synerex.Log.Level.DEBUG) != Synerex.Log.Level.DEBUG)
            return;

        var text = string.Format(message, args);
        var colored = string.Format("<color=green>(D) {0}</color>", text);
        write(mb, colored, int.MaxValue);
    }

    public static void LogInfo(this MonoBehaviour mb, string message, params object[] args)
    {
        if ((Synerex.Log.LoggingLevel & Synerex.Log.Level.INFO) != Synerex.Log.Level.INFO)
            return;

        var text = string.Format(message, args);
        var colored = string.Format("<color=white>(I) {0}</color>", text);
        write(mb, colored, int.MaxValue);
    }

    public static void LogWarn(this MonoBehaviour mb, string message, params object[] args)
    {
        if ((Synerex.Log.LoggingLevel & Synerex.Log.Level.WARN) != Synerex.Log.Level.WARN)
            return;

        var text = string.Format(message, args);
        var colored = string.Format("<color=yellow>(W) {0}</color>", text);
        write(mb, colored, int.MaxValue);
    }

    public static void LogError(this MonoBehaviour mb, string message, params object[] args)
    {
        if ((Synerex.Log.LoggingLevel & Synerex.Log.Level.ERROR) != Synerex.Log.Level.ERROR)
            return;

        var text = string.Format(message, args);
        var colored = string.Format("<color=red>(E) {0}</color>", text);
        write(mb, colored, int.MaxValue);
    }

    public static void LogTag(this MonoBehaviour mb, string tag, string message, params object[] args)
    {
        if ((Synerex.Log.LoggingLevel & Synerex.Log.Level.TAG) != Synerex.Log.Level.TAG || !Synerex.Log.TagEnabled(tag))
            return;

        var text = string.Format(message, args);
        // Tagged messages reuse the (D) prefix but print in cyan, and they are also dropped when
        // the tag itself is not enabled.
        var colored = string.Format("<color=cyan>(D) {0}</color>", text);
        write(mb, colored, int.MaxValue);
    }

    private static void write(this MonoBehaviour mb, string message, int stackDepth)
    {
        var builder = new StringBuilder(message);
        // Skipping two frames drops write and the public Log method, so frame 0 is the code that
        // called LogInfo or its siblings. Passing true captures file and line data.
        var trace = new StackTrace(2, true);
        stackDepth = Mathf.Min(stackDepth, trace.FrameCount);

        int frameIndex = 0;
        string fileName = string.Empty;
        int lineNumber = 0;
        int columnNumber = 0;
        do
        {
            var frame = trace.GetFrame(frameIndex);
            var method = frame.GetMethod();
            string methodName = method.Name;
            int frameLine = frame.GetFileLineNumber();
            if (frameIndex == 0)
            {
                // path relative to the project folder
                fileName = frame.GetFileName() ?? string.Empty;
                // Keeps the path from the Assets folder on: with a dataPath of "/proj/Assets" (12
                // characters), the first 6 characters go, so "/proj/Assets/Scripts/A.cs" becomes
                // "Assets/Scripts/A.cs".
                if (fileName.Length > 0)
                    fileName = fileName.Remove(0, Application.dataPath.Length - "Assets".Length);
                lineNumber = frame.GetFileLineNumber();
                columnNumber = frame.GetFileColumnNumber();
            }
            frameIndex++;
            // Each line pairs the frame's method name and line with the MonoBehaviour's name and
            // type, which are the same for every frame. The leading newline plus AppendLine's
            // newline leaves a blank line between entries.
            builder.AppendLine(string.Format("\n{0}.{1} {2}() ln {3}", mb.name, mb.GetType().ToString(), methodName, frameLine));
        } while (frameIndex < stackDepth);

        // Looks up a static non-public member of UnityEngine.Debug by name and invokes it with the
        // text and the first frame's file, line and column.
        var logMethod = typeof(UnityEngine.Debug).GetMethod("LogPlayerBuildError", BindingFlags.Static | BindingFlags.NonPublic);
        logMethod.Invoke(null, new object[] { builder.ToString(), fileName, lineNumber, columnNumber });
    }
    #endregion

    #region events
    /// <summary>
    /// Each overload calls the delegate only when it has subscribers. Because the delegate arrives
    /// as a parameter, a handler that unsubscribes from the source field between the check and the
    /// call cannot make it null here.
    /// </summary>
    public static void SafeFire<TEventArgs>(this EventHandler<TEventArgs> theEvent, object obj, TEventArgs theEventArgs) where TEventArgs : EventArgs
    {
        if (theEvent != null)
        {
            theEvent(obj, theEventArgs);
        }
    }

    public static void SafeFire<T1, T2>(this Action<T1, T2> theEvent, T1 obj1, T2 obj2)
    {
        if (theEvent != null)
        {
            theEvent(obj1, obj2);
        }
    }

    public static void SafeFire<T>(this Action<T> theEvent, T obj)
    {
        if (theEvent != null)
        {
            theEvent(obj);
        }
    }

    public static void SafeFire(this Action theEvent)
    {
        if (theEvent != null)
        {
            theEvent();
        }
    }
    #endregion
}
