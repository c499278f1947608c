/*
 * Drives the main menu screen. Start registers listeners that refresh the ticket label, starts the
 * ad services and queries one store product. OnShow and OnHide run as the menu appears and
 * disappears: they send analytics, toggle the ad cycler when one is set, start a sync, reset the
 * mission and hide configured objects. The click handlers mostly send an analytics event and
 * navigate through MenuManager.Navigation.
 */
using UnityEngine;
using Prime31;
using Valtelor;
using Extensions = global::Extensions;

public class MainMenuActions : MonoBehaviour, IMenuVisibilty
{
	private MessageListener listener;

	/// <summary>
	/// TV API Exposed Values.
	/// </summary>
    public GameObject[] objectsToDisableOnShow;
	public int timeSinceLastSyncCheck = 300; //wait 5 minutes before sync

	public float adOffsetX;
	public float adOffsetY;
	public float adScale;
	public UILabel ticketValue;
	Valtelor.AdCycler adCycler;
	ValtelorAdManager.AdBuilder builder;

    public void Start()
	{
		
		// Requires a MessageListener on the same GameObject; without one the AddMessageAction
		// calls below throw.
		listener = GetComponent<MessageListener> ();
        // Both sync completion and profile updates can change the current profile's tickets, so
        // either one refreshes the label.
        listener.AddMessageAction("Sync Complete", UpdateTicketCounts);
        listener.AddMessageAction("Valtelor Profile Updated", UpdateTicketCounts);

	 	ValtelorAdManager.Instance.StartServices();
		GoogleIAB.queryInventory(new string[] { "1000_coins_ff_androidv2" });
	}



    public void OnShow()
	{
		ValtelorAPI.SendAnalytic ("Main_Menu_Viewed");

		if(adCycler !=null){
			adCycler.enable();
		}
		SingletonScript<FFPFController>.Instance.DisableSynerex ();

		//Make sure everything is in sync and live.
		UpdaterService.Instance.StartSync (true);
		UpdateTicketCounts();

		MenuManager.Instance.SetToDefaultMission();

		// Guards against an unassigned array only; the elements themselves are not null-checked.
		if (objectsToDisableOnShow.IsNotNull ()) 
		{
			foreach (var obj in objectsToDisableOnShow) 
			{
				obj.SetActive(false);
			}
		}
    }

    public void OnHide()
	{
		if(adCycler !=null)
			adCycler.disable();
    }

    public void OnClickPlay()
    {
		ValtelorAPI.SendAnalytic ("Play_Game_Viewed");
		// CustomMenus is indexed by position (5 here, 2 and 7 below), so reordering that list
		// changes which menu each button opens.
		MenuManager.Navigation.NavigateTo (MenuManager.Navigation.CustomMenus [5], true);
	}

    public void OnClickChallenge()
    {
		SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu, true);
		
	}
    
    public void OnClickProfile()
	{
		ValtelorAPI.SendAnalytic ("Profile_Viewed");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
	}
	
	
	public void OnClickTournament()
	{
		Debug.Log("OnClickTournament");
	}
	
	
	public void OnClickLeaderboard()
	{
		ValtelorAPI.SendAnalytic ("Leaderboard_Viewed");
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LeaderboardMenu, true);
	}

    public void OnClickHowTo()
	{
		ValtelorAPI.SendAnalytic ("How_to_Play_Viewed");
		MenuManager.Navigation.NavigateTo (MenuManager.Navigation.CustomMenus [2], true);
    }


    public void OnClickSettings()
    {
		ValtelorAPI.SendAnalytic ("Settings_Viewed");
		MenuManager.Navigation.NavigateTo (MenuManager.Navigation.CustomMenus [7], true);
    }


    public void OnClickShop()
    {
    }


	//testing method for going directly into game
	public void OnClickGoDirectlyToGame()
	{
		Debug.Log("Going Directly to game.");
		SceneLoader.SetGamePlayToHumanVsAI ();
		MenuManager.Navigation.NavigateToGame (MenuManager.Navigation.Game, true);
	}

	public void OnClickAbout()
	{
		ValtelorIO.OpenURL ("http://www.gamestudio.example/about/");
	}

	/// <summary>
	/// Adapts the messenger callback signature; the params are ignored.
	/// </summary>
	private void UpdateTicketCounts (MessageParams param)
	{
        UpdateTicketCounts();
	}
   
 	private void UpdateTicketCounts()
    {
        // Shows "0" whenever logged out or without a profile, e.g. right after LogoutHandler sets
        // LoginStatus to false.
        if (MenuManager.Instance.LoginStatus == true && MenuManager.Instance.profiles.currentProfile != null)
            ticketValue.text = MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString();
        else
            ticketValue.text = "0";
    }

}
