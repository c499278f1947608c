/*
 * Passes the click's parameters on as a "Terrain" dialog request.
 */
using UnityEngine;

public class TerrainShowUI : MonoBehaviour, IShowUIScript {

    public void ShowUI(MessageParams input) {
        MessageParams mp = new MessageParams("Show Dialog", input.GetParameters());
        mp["Dialog Type"] = "Terrain";
        MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
    }
}
