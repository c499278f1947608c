/*
 * Coin toss variant that adds nothing to CoinToss beyond an empty constructor.
 */
using UnityEngine;

public class AICoinToss :  CoinToss 
{
	public AICoinToss()
	{
	}
}
