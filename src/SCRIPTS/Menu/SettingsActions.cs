/*
 * Routes taps on the settings hub to the sound, game and account sub-menus, sending an analytics
 * event before opening the game and account pages, and navigates back on Back.
 */
using UnityEngine;


using Valtelor;


public class SettingsActions : MonoBehaviour {
	
	public void OnClickSound()
	{
		Debug.Log ("OnClickSound");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.Sound], true);
	}
	
	public void OnClickGame()
	{
		Debug.Log ("OnClickGame");
        ValtelorAPI.SendAnalytic("Settings_Game_Viewed");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.Game], true);
	}
	
	public void OnClickAccount()
	{
		Debug.Log ("OnClickAccount");
        ValtelorAPI.SendAnalytic("Settings_Account_Viewed");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)GamePlayManager.CustomMenuKeys.Account], true);
	}
	
	public void OnClickBack()
	{
		Debug.Log ("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}
}
