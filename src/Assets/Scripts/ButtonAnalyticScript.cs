using UnityEngine;
using Valtelor;

/// <summary>
/// Sends the analytic name set in the inspector when SendAnalytic is called.
/// </summary>
public class ButtonAnalyticScript : MonoBehaviour
{
	//This is used to define the analytic name
	public string 	analytic;
	
	//On button click event
	public void SendAnalytic()
	{
		//Call the class that's able to run this task
		ValtelorAPI.SendAnalytic(analytic);	
	}	
}
