/*
 * Starts a countdown in Awake and calls disable on the assigned AdCycler once adExpiration seconds
 * have passed.
 */
using UnityEngine;
using System.Collections;
using Valtelor;

[RequireComponent(typeof(AdCycler))]
public class AdCyclerTimer : MonoBehaviour
{
	public AdCycler adCycler;
	public float adExpiration;
	
  	void Awake ()
	{
		// If adCycler is not assigned, no countdown starts and the ad is never disabled.
		if (adCycler != null)
			StartCoroutine(Countdown());
	}

	IEnumerator Countdown ()
	{
		yield return new WaitForSeconds(adExpiration);
    	adCycler.disable();
	}
}
