/*
 * Turns off each non-null ad cycler in a configured list when disableAds is called, and turns them
 * back on in enableAds only if reenableAdCyclersDuringHide is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
public class AdDisabler : MonoBehaviour
{
	public List<AdCycler> disableDuringShow;
	public bool reenableAdCyclersDuringHide;
	
	public void disableAds ()
	{
		foreach(AdCycler cycler in disableDuringShow)
		{
			if(cycler != null)
			{
				cycler.disable();
			}
		}
	}

	public void enableAds ()
	{
		// When false, the cyclers stay disabled after hide.
		if(reenableAdCyclersDuringHide)
		{
			foreach(AdCycler cycler in disableDuringShow)
			{
				if(cycler != null)
				{
					cycler.enable();
				}
			}
		}
	}
}
