/*
 * Handles the game mode menu: each button sets the gameplay mode or writes match data into
 * PlayerPrefs, then navigates to the next menu. Challenge copies the player's stored name, league
 * and logo into the slot 1 keys. Quick play fills slot 2 with a random league and a mascot that
 * differs from the player's own, then installs a fresh quick-play client on the controller.
 */
using UnityEngine;
using Valtelor;

public class GameModeActions : MonoBehaviour
{
	public void OnClickSinglePlayer()
	{
		Debug.Log("OnClickSinglePlayer");

		SceneLoader.SetGamePlayToHumanVsAI();

		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[10]);
	}

	public void OnClickChallenge()
	{
		Debug.Log("OnClickChallenge");

		// The "1_" keys are what EndQuarterDialogActions reads for the left team's league.
		PlayerPrefs.SetString("1_USER_NAME", PlayerPrefs.GetString("name"));
		PlayerPrefs.SetString("1_USER_LEAGUE", PlayerPrefs.GetString("leagueIndex"));
		PlayerPrefs.SetString("1_USER_LOGO", PlayerPrefs.GetString("teamLogo"));

		SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();

		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu);
	}

	public void OnClickTournament()
	{
		Debug.Log("OnClickTournament");

		SceneLoader.SetGamePlayToTournament();

		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[14]);
	}

	public void OnClickBack()
	{
		Debug.Log("OnClickBack");

		MenuManager.Navigation.NavigateBack();
	}

	public void OnClickQuickPlay()
	{
		PlayerPrefs.SetString("MultiplyerFindMode", "QUICK");
		
		SceneLoader.SetGamePlayToMultiplayer();

		PlayerPrefs.SetString("2_USER_NAME", "Random Opponent");

		string awayLeague = GetAwayLeague();

		PlayerPrefs.SetString("2_USER_LEAGUE", awayLeague);
		PlayerPrefs.SetString("2_USER_LOGO", GetAwayMascot(awayLeague));

		// A new client is created and initialised before navigating to the matchmaking menu.
		SingletonScript<FFPFController>.Instance.client = new FFQuickPlayClient();
		(SingletonScript<FFPFController>.Instance.client as FFQuickPlayClient).init();

		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[12]);
	}

	string GetAwayLeague()
	{
		string leagueIndex = null;

		leagueIndex = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();

		return leagueIndex;
	}

	string GetAwayMascot(string awayLeague)
	{
		string mascotName = null;
		string homeMascot = PlayerPrefs.GetString("teamLogo");

		// Draws random names from the away league again whenever a name equals the player's stored
		// teamLogo.
		while (string.IsNullOrEmpty(mascotName))
		{
			string name = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(awayLeague);

			if (name.Equals(homeMascot))
			{
				//this will be caught by the while loop, and a new mascot
				// selected
				continue;
			}
			
			mascotName = name;
			break;
		}

		return mascotName;
	}
}
