/*
 * Passes the click's parameters on as a "Rally Point" dialog request, adding the station script
 * found on this object or a parent.
 */
using UnityEngine;

public class RallypointShowUI : MonoBehaviour, IShowUIScript {

    public void ShowUI(MessageParams input) {
        MessageParams mp = new MessageParams("Show Dialog", input.GetParameters());
        mp["Dialog Type"] = "Rally Point";
        mp["Units stationed"] = GetComponentInParent<StationAndDeployUnits>();
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }
}
