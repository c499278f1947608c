/*
 * Reposts the incoming parameters as an immediate "Show Dialog" message of type Base, carrying
 * this object's StationAndDeployUnits.
 */
using UnityEngine;

public class BaseShowUI : MonoBehaviour, IShowUIScript
{
	public void ShowUI(MessageParams input)
	{
		MessageParams mp = new MessageParams("Show Dialog", input.GetParameters());
		mp["Dialog Type"] = "Base";
		mp["Units stationed"] = GetComponent<StationAndDeployUnits>();
		
		MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
	}
}
