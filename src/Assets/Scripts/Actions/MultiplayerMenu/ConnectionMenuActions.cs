/*
 * Back button: turns off Synerex on an existing FFPFController, then returns to the previous menu.
 */
using UnityEngine;

public class ConnectionMenuActions : MonoBehaviour {

    public void OnClickBack()
    {
        if (FFPFController.InstanceExists() == true)
        {
            FFPFController.Instance.DisableSynerex();
        }

        MenuManager.Navigation.NavigateBack();
    }
}
