/*
 * Shows a randomly chosen tutorial from a list of ids when tutorials are enabled. Otherwise, or on
 * any exception, it fires the close callback at once.
 */
using UnityEngine;
using System;

public class QuickTipTutorial : MonoBehaviour {

	public int[] tutorialIds;

    [ContextMenu("Show Random Tutorial")]
    public void ShowRandomQuickTip()
    {
        ShowRandomQuickTip(null);
    }

    public void ShowRandomQuickTip(Action onCloseCallback)
    {
        if(TutorialContainer.AreTutorialsEnabled())
        {
            try
            {
                // Range with int bounds excludes the upper bound, so rolls run 0 to 9999; for
                // example, with 3 ids a roll of 7 gives index 1. An empty array divides by zero
                // and falls into the catch below.
                int index = UnityEngine.Random.Range(0, 10000) % tutorialIds.Length;
                Tutorial tut = MenuManager.Instance.tutorials.GetTutorial(tutorialIds[index]);

                ShowTutorial (tut, onCloseCallback);
            }
            catch(Exception x)
            {
                Debug.LogException(x);
                // The callback still fires on failure, so a caller waiting on it continues.
                onCloseCallback.SafeFire();
                return;
            }
        }
        else
        {
            onCloseCallback.SafeFire();
        }
    }

    static public void ShowTutorial(Tutorial tut, Action onCloseCallBack) {
        // The implicit conversion builds the info from the tutorial's first page and first
        // message.
        TutorialDialogInfo tdi = tut;

        tdi.OnCompleteAction = onCloseCallBack;

        ShowTutorial(tdi);
    }

    static public void ShowTutorial(TutorialDialogInfo tdi) {
        DialogManager.Instance.ShowTutorialDialog(tdi);
    }
}
