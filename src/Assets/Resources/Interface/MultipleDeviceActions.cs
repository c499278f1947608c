/*
 * Stores the multiplayer find mode chosen by three toggles in PlayerPrefs. On OK it routes quick
 * games to social sign-in with a fresh quick-play client, and host or join games to the lobby,
 * which reads the same key.
 */
using System;
using UnityEngine;


public class MultipleDeviceActions : MonoBehaviour 
{
	
	#region MonoBehaviour
	public void OnClickQuickGame()
	{
		// Only the toggle being switched on writes the mode, so deselection events leave the saved
		// choice alone.
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickQuickGame");
			PlayerPrefs.SetString("MultiplyerFindMode","QUICK");
		}
	}
	
	public void OnClickHostGame()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickHostGame");
			PlayerPrefs.SetString("MultiplyerFindMode","HOST");
		}
	}
	
	public void OnClickJoinGame()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnClickJoinGame");
			PlayerPrefs.SetString("MultiplyerFindMode","JOIN");
		}
	}
	
	public void OnClickOk()
	{
		Debug.Log("OnClickOk: " + PlayerPrefs.GetString("MultiplyerFindMode"));
		SceneLoader.SetGamePlayToMultiplayer();
		
		// A missing key counts as QUICK, so pressing OK with no toggle ever chosen starts a quick
		// game.
		if(PlayerPrefs.GetString("MultiplyerFindMode","QUICK").Equals("QUICK"))
		{
			PlayerPrefs.SetString("2_USER_NAME", "Random Opponent");
			PlayerPrefs.SetString("2_USER_LOGO", MascotAtlasHelper.Instance.GetRandomMascotName(MascotAtlasHelper.Instance.GetRandomLeagueIndex()));
			
			FFPFController.Instance.client = new FFQuickPlayClient();
			(FFPFController.Instance.client as FFQuickPlayClient).init();
			
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)MenuIndex.SignInSocial], true);
		}
		else
		{
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)MenuIndex.MultiplayerLobby], true);
		}
	}
	
	public void OnClickBack()
	{
		MenuManager.Navigation.NavigateBack();
	}
	#endregion
}
