/*
 * Fills the player stats labels with fixed numbers and a fixed mascot sprite each time the screen
 * is enabled, and navigates back on request.
 */
using UnityEngine;


public class PlayerStatsActions : MonoBehaviour 
{
	public UILabel gamesPlayedValue;
	public UILabel winsValue;
	public UILabel lossesValue;
	public UILabel tiesdValue;
	public UISprite mascotSprite;
	
	
	public void OnEnable()
	{
		gamesPlayedValue.text = string.Format("{0}", 14);
		winsValue.text = string.Format("{0}", 9);
		lossesValue.text = string.Format("{0}", 4);
		tiesdValue.text = string.Format("{0}", 1);
		mascotSprite.spriteName = "Emoticon - Laugh";
	}
	
	public void OnClickBack()
	{
		MenuManager.Navigation.NavigateBack();
	}
}
