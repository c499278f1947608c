/*
 * Runs the loading screen shown around a match. OnShow either shows a challenge overlay or fills
 * both players' names and mascots from PlayerPrefs. When a replay flag was stored, it also shows a
 * win or loss message with a Play Again option. That flag is read once and cleared, and it decides
 * whether finishing the intro tween starts the game by itself or waits for OnClickStartGame.
 * OnClickDone plays the game-over video and returns to the main menu after it.
 */
using UnityEngine;
using System;
using System.Collections;
using Valtelor;

public class LoadingActions : MonoBehaviour, IMenuVisibilty {
	public UILabel homeLabel;
	public string homeLeague;
	public UISprite homeMascot;
	public UILabel awayLabel;
	public string awayLeague;
	public UISprite awayMascot;
	public UILabel messageLabel;
    public UISprite bottomNav;
	public UITexture gameOver;
	public UITexture challengeOverlay;
	public float startDelay;
	/// <summary>
	/// Holds the replay flag read by the latest non-challenge OnShow; the challenge branch keeps
	/// the previous value.
	/// </summary>
	private int replay = 0;
    private const string _USER_UNITS = "_USER_UNITS";

	public void OnShow() {
		// The level name defaults to "GamePlay" when the variable is unset; only the exact string
		// "ChallengeGamePlay" takes the challenge branch.
		string levelToLoad = FFUtility.GetGamePlayVar("UNITY_LOAD_LEVEL", "GamePlay");
		if (levelToLoad.Equals("ChallengeGamePlay")) {
			GameController.SetActiveRecursively(challengeOverlay.gameObject, true);
			GameController.SetActiveRecursively(homeLabel.gameObject, false);
			GameController.SetActiveRecursively(awayLabel.gameObject, false);
            GameController.SetActiveRecursively(bottomNav.gameObject, false);
			messageLabel.text = "Loading...";
		} else {
			GameController.SetActiveRecursively(challengeOverlay.gameObject, false);
			GameController.SetActiveRecursively(homeLabel.gameObject, false);
			GameController.SetActiveRecursively(awayLabel.gameObject, false);
			homeLabel.text = PlayerPrefs.GetString("1_USER_NAME");
			homeLeague = PlayerPrefs.GetString("1_USER_LEAGUE");
			// The atlas is chosen from the league, and it is set before the sprite name so the
			// name is looked up in that atlas.
			homeMascot.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(homeLeague);
			homeMascot.spriteName = PlayerPrefs.GetString("1_USER_LOGO");
			awayLabel.text = PlayerPrefs.GetString("2_USER_NAME");
			awayLeague = PlayerPrefs.GetString("2_USER_LEAGUE");
			awayMascot.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(awayLeague);
			awayMascot.spriteName = PlayerPrefs.GetString("2_USER_LOGO");
			replay = PlayerPrefs.GetInt("REPLAY_REQUEST", 0);
			// Cleared right after reading so that a later OnShow does not show the result screen
			// again.
			PlayerPrefs.SetInt("REPLAY_REQUEST", 0);
			if (replay >= 1) {
				string msg = "You Won!!!";
				int h1 = FFUtility.GetGamePlayVar(((int)Sides.PLAYER_1).ToString() + LoadingActions._USER_UNITS, 0);
				int h2 = FFUtility.GetGamePlayVar(((int)Sides.PLAYER_2).ToString() + LoadingActions._USER_UNITS, 0);
				// Compares the stored unit counts, and a tie counts as a loss, e.g. 3 against 3
				// gives "You Lost!!!".
				if (h1 > h2) {
					msg = "You Won!!!";
				} else {
					msg = "You Lost!!!";
				}
				messageLabel.text = String.Format("{0}\nPlay Again???", msg);
                GameController.SetActiveRecursively(bottomNav.gameObject, true);
			} else {
				messageLabel.text = "Game Loading...";
                GameController.SetActiveRecursively(bottomNav.gameObject, false);
			}
		}
	}
	
	public void OnHide() {
	}

	public void OnTweenComplete() {
		Debug.Log("OnTweenComplete");
		// On a replay screen the game starts only from OnClickStartGame.
		if (replay <= 0) {
			StartCoroutine(StartGame(startDelay));	
		}
	}
	
	public void OnClickDone() {
		PlayVideo video = gameOver.GetComponent<PlayVideo>();
		// This OnClickDone is called in the end of a game
		float videoDuration = video.Play();

		// Waits for the returned video length before navigating so the video plays out;
		// DisableSynerex below runs at once, not after the wait.
		StartCoroutine(EndGame(videoDuration));
		// Disable access to the synerex
		SingletonScript<FFPFController>.Instance.DisableSynerex();
	}
	
	public void OnClickStartGame() {
		if (replay >= 1) {
			ValtelorAPI.SendAnalytic("Play_Again");
			// Game data is prepared again only on a replay.
			BGUtilities.PrepareGameData();
		}
		StartCoroutine(StartGame(0f));
	}
	
	private IEnumerator StartGame(float duration) {
		PlayerPrefs.SetInt("REPLAY_REQUEST", 0);
		yield return new WaitForSeconds(duration);
		gameObject.GetComponent<SceneLoader>().StartGame();
	}
	
	private IEnumerator EndGame(float duration) {
		PlayerPrefs.SetInt("REPLAY_REQUEST", 0);	
		yield return new WaitForSeconds(duration);
		// Clears the navigation history before going to the main menu.
		MenuManager.Instance.navigation.ClearBackStack();
		MenuManager.Instance.navigation.NavigateTo(MenuManager.Instance.navigation.MainMenu, false, new MenuIdentifier[0]);
	}
}
