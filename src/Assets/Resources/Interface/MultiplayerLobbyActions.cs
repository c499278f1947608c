/*
 * Drives the multiplayer lobby menu. Each time it is enabled it reads the find mode saved in
 * PlayerPrefs and switches between a host layout and a join layout. A search fills a grid of
 * selectable players. Starting a game writes both players' names, leagues and logos to PlayerPrefs
 * before navigating on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;


[RequireComponent(typeof(MessageListener))]
public class MultiplayerLobbyActions : MonoBehaviour 
{	
	public UILabel titleLabel;
	public UIWidget leftContainer;
	public UIInput hostField;
	public UIInput opponentField;
	public UISprite indicatorSprite;
	public UIButton selectGameButton;
	public UIInput searchField;
	public UIGrid playerList;
	public GameObject listItemPrefab;
	
	
	
	#region Private Fields
	MessageListener messageListener;
	
	/// <summary>
	/// Mode read in setMode; any value other than HOST gets the join layout, so JOIN and QUICK look
	/// the same here.
	/// </summary>
	string currentMode;
	#endregion
	
	#region MonoBehaviour
	public void Start()
	{
		messageListener = GetComponent<MessageListener> ();
		messageListener.AddMessageAction ("multiplayerStart", OnJoinedGame);
		// Disabling the input components leaves the two name fields for setMode to fill by code
		// rather than for typing.
		hostField.enabled = false;
		opponentField.enabled = false;
	}
	
	void OnEnable()
	{
		setMode ();
	}
	
	void setMode()
	{
		// Falls back to HOST when no mode was saved; the key is read with exactly this spelling,
		// so the code that saves the mode must use the same one.
		currentMode = PlayerPrefs.GetString ("MultiplyerFindMode","HOST");
		if(currentMode.Equals("HOST"))
		{
			titleLabel.text = "Host";
			hostField.value 	= PlayerPrefs.GetString ("name");
			opponentField.value = string.Empty;
			GameController.SetActiveRecursively(leftContainer.gameObject, true);
			GameController.SetActiveRecursively(selectGameButton.gameObject, false);
		}
		else
		{
			titleLabel.text = "Join";
			hostField.value 	= string.Empty;
			opponentField.value = string.Empty;
			GameController.SetActiveRecursively(leftContainer.gameObject, false);
			GameController.SetActiveRecursively(selectGameButton.gameObject, true);
		}
	}
	
	public void OnPlayerSelected(string name)
	{
		// UIToggle.current is the toggle firing this callback; acting only when it is on ignores
		// the event raised when a toggle switches off.
		if(UIToggle.current.value)
		{
			Debug.Log("OnPlayerSelected: " + name);
			opponentField.value = name;
		}
	}
	
	public void OnSearchClicked()
	{
		Debug.Log("OnSearchClicked: " + searchField.value);
		if(!string.IsNullOrEmpty(searchField.value))
		{
			Debug.Log("Execute search");
			UpdatePlayerList();
		}
	}
	
	void UpdatePlayerList()
	{
		// remove all current children
		while(playerList.transform.childCount > 0)
		{
			// Each pass removes child 0, so the loop ends only if the destroy detaches the child
			// at once and childCount drops.
			NGUITools.Destroy(playerList.transform.GetChild(0).gameObject);
		}
		
		// this would normally be populated through a search call to mulitply server
		string[] fakeMultiplayers = 
		{
			"Carol", "David", "Eddy", "Fred", "Gretchen", "Henry", "Ian", "Jullian", "Kevin"
		};
		
		foreach(string s in fakeMultiplayers)
		{
			// A league is picked first so the mascot name is drawn from that same league.
			string league = MascotAtlasHelper.Instance.GetRandomLeagueIndex();
			AddPlayerToList(s, league, MascotAtlasHelper.Instance.GetRandomMascotName(league));
		}
		
		playerList.Reposition();
	}
	
	void AddPlayerToList(string name, string leagueIndex, string spriteName)
	{
		GameObject child = Instantiate(listItemPrefab) as GameObject;
		playerList.AddChild(child.transform);
		// Scale and position are reset after parenting so the grid's Reposition call can place the
		// item.
		child.transform.parent = playerList.transform;
		child.transform.localScale = Vector3.one;
		child.transform.localPosition = Vector3.zero;
		
		SetupPlayerToggle script = child.GetComponent<SetupPlayerToggle>();
		script.SetupMascot(name, leagueIndex, spriteName);
		
		GameController.SetActiveRecursively(child.gameObject, true);
	}
	
	public void OnClearSearchClicked()
	{
		Debug.Log("OnClearSearchClicked");
		searchField.value = string.Empty;
	}

	public void OnSelectGameClicked()
	{
		Debug.Log("OnSelectGameClicked");
		// The loading dialog is tied to the multiplayerStart message; the Delay coroutine hides it
		// after three seconds.
		DialogManager.Instance.ShowLoading("Waiting for host to accept...", "multiplayerStart");
		StartCoroutine(Delay(3));
	}
	
	public void OnClickStartGame()
	{
		Debug.Log("OnClickStartGame");
		
		PlayerPrefs.SetString("UNITY_LOAD_LEVEL", "GamePlay");
			
		// Player 1 details are copied from the local profile prefs; player 2 takes the chosen
		// opponent name with a random league and a mascot from that league.
		PlayerPrefs.SetString("1_USER_NAME", PlayerPrefs.GetString("name"));
		PlayerPrefs.SetString("1_USER_LEAGUE", PlayerPrefs.GetString("leagueIndex"));
		PlayerPrefs.SetString("1_USER_LOGO", PlayerPrefs.GetString("teamLogo"));
		
		PlayerPrefs.SetString("2_USER_NAME", opponentField.value);
		
		string randomLeague = MascotAtlasHelper.Instance.GetRandomLeagueIndex();
		PlayerPrefs.SetString("2_USER_LEAGUE", randomLeague);
		PlayerPrefs.SetString("2_USER_LOGO", MascotAtlasHelper.Instance.GetRandomMascotName(randomLeague));
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[(int)MenuIndex.NativePerfectFifteen], false);
	}
	
	public void OnJoinedGame(MessageParams message)
	{
		
	}
	
	public void OnClickBack()
	{
		MenuManager.Navigation.NavigateBack();
	}
	
	IEnumerator Delay(int seconds)
	{
		yield return new WaitForSeconds(seconds);
		DialogManager.Instance.HideLoading();
	}
	#endregion
}
