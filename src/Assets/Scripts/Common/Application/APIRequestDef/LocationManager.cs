/*
 * Starts Unity's location service when the component starts, waits a limited number of seconds for
 * it to leave Initializing, then keeps a coroutine alive while it runs. Startup first records the
 * user's permission through LocationContainer.Instance, so that singleton must already exist.
 * StopService stops both coroutines by name and then the service.
 */
using UnityEngine;
using System.Collections;

public class LocationManager : MonoBehaviour
{
	//Establish startup and running variables
	private bool userEnabled = true;
	private int maxWait;
	
	//LocationManager configurable variables
	public int maxInitializingWait = 20;     //Configurable setting for Initializing timeout
	
	void Start ()
	{
		StartService();
	}
	
	IEnumerator waitForSeconds(int seconds)
	{
		Debug.Log("Waiting for Location Service to Initialize");
		
		// The countdown uses the maxWait field, not the seconds argument; with maxInitializingWait
		// at 20 it polls once a second for at most about 20 seconds.
		while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0)
		{
			yield return new WaitForSeconds(1);
			maxWait--;
		}
		
		Debug.Log(string.Format("Location Status: {0}", Input.location.status));
		
	}

	//Appropriate Startup methods 
	public void StartService()
	{
		// Started by name so that StopService can stop it with StopCoroutine("Startup").
		StartCoroutine("Startup");
	}

	IEnumerator Startup()
	{
		
		userEnabled = Input.location.isEnabledByUser;
		LocationContainer.Instance.LocationsEnabled = Input.location.isEnabledByUser;
		if ( !userEnabled )
		{
			Debug.Log("User denied access to location service.");
			yield break;
		}

		Debug.Log("Starting location service");
		Input.location.Start();

		//Set max wait
		maxWait = maxInitializingWait;
		
		// Wait until service initializes
		yield return StartCoroutine( waitForSeconds(maxWait) );
		
		// If the service is still initializing after the timeout, or has failed, Run is never
		// started and nothing retries.
		if (Input.location.status == LocationServiceStatus.Running)
		{
			StartCoroutine("Run");
		}
	}
	
	//Begins running Location Service
	IEnumerator Run()
	{
		Debug.Log("Location Service has started running");
		while (Input.location.status == LocationServiceStatus.Running)
		{
			yield return new WaitForEndOfFrame();
		}
		Debug.Log("LocationManager: User denied access to device location");
	}

	//Appropriate Stoping methods
	public void StopService()
	{
		StopCoroutine("Startup");
		StopCoroutine("Run");

		Input.location.Stop();
		
		Debug.Log(string.Format("Location Status: {0}", Input.location.status));
		Debug.Log("Location Service has stopped");
	}
}
