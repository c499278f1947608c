/*
 * Runs the lobby for one scheduled tournament match: it shows both teams and a countdown, then
 * either plays an AI account or connects for a live opponent. OnShow reads the current tournament
 * settings and derives a connect window around the match time. If that window isn't over, it
 * checks in and starts two named coroutines. Once the window opens, an AI opponent gets a short
 * wait and then a game. A live opponent must arrive through the client's startGame callback before
 * the grace period ends, or a substitute is requested. OnHide stops the coroutines, the pending
 * start and the substitute handlers.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using Valtelor.Services.Responses.Common;
using static Extensions;
using Debug = UnityEngine.Debug;


public class TournamentLobbyActions : MonoBehaviour, FFQuickPlayClientDelegator, IMenuVisibilty {
	//Views
	public UILabel tournamentNameLabel;
	public UILabel roundNameLabel;
	
	public UILabel homeLabel;
	public string homeLeague;
	public UISprite homeLogo;
		
	public UILabel awayLabel;
	public string awayLeague;
	public UISprite awayLogo;
	
	public UIButton backButton;
	public UIButton forfeitButton;
	
	public UILabel gameTimeLabel;
	public UILabel startTimeLabel;
	
	/// <summary>
	/// Applied to the start-time label once the match time has passed, marking the grace-period
	/// countdown.
	/// </summary>
	public Color gracePeriodColor = Color.red;
	
	/// <summary>
	/// Delay in seconds between deciding to start and OnClickStartGame running; both the live and
	/// the AI path use it.
	/// </summary>
	private float gameWaitTime = 2.0f;
	/// <summary>
	/// Seconds after the match time at which the AI account game starts; see
	/// CalculateAIPlayerStart.
	/// </summary>
	public float startAIProfileGameAfterConfirmationTime = 2.0f;
	/// <summary>
	/// When above zero, replaces the computed wait in the obsolete StartAIGame.
	/// </summary>
	public float testDelayAIStartGame = 0.0f;
	/// <summary>
	/// Lets SetVariablesFromSettings check in and start the timers even when the grace period is
	/// already over.
	/// </summary>
	public bool allowLateGames = false;

	//Flags
	private bool matched = false;
	/// <summary>
	/// Set from the opponent's account type; when the window opens it chooses between the AI game
	/// and the live connection.
	/// </summary>
	private bool playerIsAI = false;
	/// <summary>
	/// Set once WaitForProperTimeToConnect finishes waiting, so regaining focus no longer restarts
	/// that wait.
	/// </summary>
	private bool connectStarted = false;
	
	//Config Variables
	public int allowConnectBeforeGameInSeconds;
	/// <summary>
	/// Seconds after the match time that a live opponent still has to show up before a substitute
	/// is requested.
	/// </summary>
	public int gracePeriodInSeconds;
	public int difficulty;
	
	//Colors
	public string matchPrepend;
	/// <summary>
	/// Text put before the grace countdown, as matchPrepend is put before the match countdown.
	/// </summary>
	public string gracePrepend;
	
	public string postGracePeriodMessage;
	public string opponentNoShowMessage;
	
	//Extra Variables
	private System.DateTime matchTime;
	/// <summary>
	/// Bounds of the connect window: matchTime minus allowConnectBeforeGameInSeconds, and matchTime
	/// plus gracePeriodInSeconds.
	/// </summary>
	private System.DateTime preGameTimeWindow;
	private System.DateTime postGameTimeWindow;
	private FFTournamentSettings m_settings;
	
	/// <summary>
	/// One half-second wait, reused by every pass of UpdateCountdownTime.
	/// </summary>
	private WaitForSeconds timerWait;

	// Use this for initialization
	void OnEnable() {
	
		DisableStartButton();

		timerWait = new WaitForSeconds(.5f);
	}
	
	public void OnShow() {
		
		// Subscribed here and removed in OnHide; these handlers drive the substitute retry loop.
		AttachSubstituteEvents();
				
		homeLabel.text = PlayerPrefs.GetString("name");
		homeLeague = PlayerPrefs.GetString("leagueIndex");
		
		homeLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(homeLeague);
		homeLogo.spriteName = PlayerPrefs.GetString("teamLogo");
		
		// The flags are reset before the settings are applied, because SetVariablesFromSettings
		// may set playerIsAI and start the coroutines that read these flags.
		matched = false;
		playerIsAI = false;
		connectStarted = false;
		
		SetVariablesFromSettings(SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings);
	}
	
	public void OnHide() {
		
		DetachSubstituteEvents();
		
		// Cancels a start already scheduled by startGame or ProceedWithAIGame, so leaving the
		// lobby doesn't launch a game.
		CancelInvoke("OnClickStartGame");
		
		// Unity only stops a coroutine by name if it was started by name, which is why every
		// coroutine here is started with a string.
		StopCoroutine("OpponentDidntShow");
		StopCoroutine("StartAIAccountGame");
		StopCoroutine("UpdateCountdownTime");
		StopCoroutine("WaitForProperTimeToConnect");
	}
	
	private void SetVariablesFromSettings(FFTournamentSettings settings) {
		
		m_settings = settings;
		
		tournamentNameLabel.text = m_settings.tournamentTitle;
		roundNameLabel.text = string.Format("{0}, {1}", m_settings.roundTitle, m_settings.matchTitle);

		awayLabel.text = settings.OpponentName;
		// The away side gets a random league and mascot here; updateQuickPlayerView or SetAIPlayer
		// may replace them later.
		awayLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
		awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(awayLeague);
		awayLogo.spriteName = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(awayLeague);
		
		matchTime = settings.MatchStart;
		gameTimeLabel.text = matchTime.ToString();
		// Example: a match at 20:00 with 300 s early connect and 120 s grace gives a window from
		// 19:55 to 20:02.
		preGameTimeWindow = matchTime.Subtract(System.TimeSpan.FromSeconds(allowConnectBeforeGameInSeconds));
		postGameTimeWindow = matchTime.Add(System.TimeSpan.FromSeconds(gracePeriodInSeconds));
		difficulty = settings.Difficulty;
		
		// OpponentType is stored as a string, so it is compared to the enum's name.
		if(m_settings.OpponentType == AccountType.AI.ToString()) {
			playerIsAI = true;
		} else {
			playerIsAI = false;
		}
		
		System.DateTime now = System.DateTime.Now;
						
		// Past the grace end, nothing is checked in or started unless allowLateGames is set.
		if(now < postGameTimeWindow || allowLateGames) {
			CheckIn();
			
			StartCoroutine("UpdateCountdownTime");
			StartCoroutine("WaitForProperTimeToConnect");
		} else {
			startTimeLabel.text = postGracePeriodMessage;
		}
	}
	
	/// <summary>
	/// Asks for the opponent's profile and copies its account type into both the singleton settings
	/// and m_settings, then reports the opponent as verified; a null response or a request error
	/// reports it as not verified.
	/// </summary>
	[System.Obsolete("The AccountType of the opponent is now available in the TournamentSingleton's CurrentSettings.")]
	public void GetOpponentProfile() {
		
		ProfileRequest profileRequest = new ProfileRequest(m_settings.OpponentId);
		profileRequest.AddFilter(ProfileFilters.PROFILE);
		
		profileRequest.OnRequestCompletion += (APIRequest obj) => {
			
			// Ignores the reply if this component was disabled while the request was pending.
			if(!this.enabled) return;
		
			ProfileResponse pr = obj.GetResponse<ProfileResponse>();
			
			if(pr.IsNotNull()) {
				
				(SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings).OpponentType = pr.profileInfo.accountType;
				m_settings.OpponentType = pr.profileInfo.accountType;
				
				if(pr.profileInfo.accountType == AccountType.AI.ToString()) {
					playerIsAI = true;
					
					// An AI opponent inside the connect window starts the AI game straight away.
					if(ShouldConnect()) {
						StartCoroutine("StartAIAccountGame");
					}
				} else {
					
				}
				
				SingletonScript<TournamentSingleton>.Instance.TournamentMatchOpponentVerified(m_settings.MatchId);
				
			} else {
				SingletonScript<TournamentSingleton>.Instance.TournamentMatchOpponentNotVerified(m_settings.MatchId);
			}
		};
		
		profileRequest.OnRequestError += (APIRequest obj) => {
			
			if(!this.enabled) return;
			
			SingletonScript<TournamentSingleton>.Instance.TournamentMatchOpponentNotVerified(m_settings.MatchId);
		};
		
		Valtelor.ValtelorAPI.GetUserProfile(profileRequest);		
	}
	
	public void OnClickHomeProfile() {
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
	}

	public void OnClickAwayProfile() {
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu, true);
	}

	/// <summary>
	/// Reached through Invoke after gameWaitTime; it tells the tournament the match started before
	/// navigating to the game menu.
	/// </summary>
	public void OnClickStartGame() {
		Debug.Log("OnClickStartGame");
		SingletonScript<FFMessageHandler>.Instance.resetMessageHandler();
		
		StartMatch();
		
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[11], false);
	}
	
	/// <summary>
	/// Reports the forfeit through both forfeitTournament with the settings and
	/// TournamentMatchForfeit with the match id, then leaves.
	/// </summary>
	public void OnForfeitClicked() {
		SingletonScript<TournamentSingleton>.Instance.forfeitTournament(m_settings);
		Forfeit();
		MenuManager.Navigation.NavigateBack();
	}
	
	/// <summary>
	/// Disables the connection and checks out of the match before going back.
	/// </summary>
	public void OnClickBack() {
		SingletonScript<FFPFController>.Instance.DisableSynerex();
		Checkout ();
		MenuManager.Navigation.NavigateBack();
	}
	
	private void DisableStartButton() {
		MessageParams startParams = new MessageParams("Disable");
		startParams["Button Game Object Name"] = "Start Button";
		
		MessengerService.Instance.PostMessage(startParams);
	}
	
	private void EnableStartButton() {
		MessageParams startParams = new MessageParams("Enable");
		startParams["Button Game Object Name"] = "Start Button";
		
		MessengerService.Instance.PostMessage(startParams, MessageMode.Immediate);	
	}
	
	private void DeactivateButtons() {
		backButton.isEnabled = false;
		forfeitButton.isEnabled = false;
	}
	
	public void peerChangedType(FFQuickPlayClient inSender) {
	}

	/// <summary>
	/// Callback from the quick-play client once a live opponent is matched; it locks back and
	/// forfeit during the gameWaitTime delay.
	/// </summary>
	public void startGame(FFQuickPlayClient inSender) {
		
		matched = true;
		DeactivateButtons();
		Invoke("OnClickStartGame", gameWaitTime);
	}

	/// <summary>
	/// Replaces the random away team with the matched opponent's name, league and logo.
	/// </summary>
	public void updateQuickPlayerView(UserProfileData profileData) {

		awayLabel.text = profileData.pUserName;
		awayLeague = profileData.pTeamLeague;
		awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(awayLeague);
		awayLogo.spriteName = profileData.pTeamLogo;
	}

	/// <summary>
	/// Earlier AI path: waits DelayAIStart seconds and, if no match happened, clears the opponent
	/// type, reports a no-show and plays the AI.
	/// </summary>
	[System.Obsolete("We have replaced this with StartAIAccountGame. No longer will user play against an unknown AI.")]
	private IEnumerator StartAIGame() {
		
		yield return new WaitForSeconds(DelayAIStart());
		
		if(!matched) {
			
			(SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings).OpponentType = null;
			OpponentNoShow();
			
			DeactivateButtons();
			
			ProceedWithAIGame();
		}
	}
	
	/// <summary>
	/// If the grace period is still ahead, waits until it ends, then gives up on the live opponent
	/// and requests a substitute; if it has already ended, nothing happens.
	/// </summary>
	private IEnumerator OpponentDidntShow() {
		float timeTillGracePeriodExpires = CalculateTimeOfGracePeriodExpiration();
		
		if(timeTillGracePeriodExpires > 0.0f) {
			yield return new WaitForSeconds(timeTillGracePeriodExpires);
			
			SingletonScript<FFPFController>.Instance.DisableSynerex();
			
			startTimeLabel.text = opponentNoShowMessage;
			
			OpponentNoShow();
			
			RequestSubstitutePlayer();
		}
	}
	
	/// <summary>
	/// Waits until startAIProfileGameAfterConfirmationTime seconds past the match time; if that
	/// moment has passed, it starts at once.
	/// </summary>
	private IEnumerator StartAIAccountGame() {
		
		float time = CalculateAIPlayerStart();
		if(time > 0.0f) {
			yield return new WaitForSeconds(time); 
		}
		
		DeactivateButtons();
		
		ProceedWithAIGame();
	}
	
	/// <summary>
	/// Sets the AI game mode and fills the away side, then writes both players into the keys read
	/// by the game scene and schedules the start.
	/// </summary>
	private void ProceedWithAIGame() {
		
		SingletonScript<FFPFController>.Instance.DisableSynerex();
		
		SceneLoader.SetGamePlayToHumanVsAITournament();
		
		// Must come before the 2_USER values are stored, so they take the AI opponent's name and
		// new random mascot.
		SetAIPlayer();
		
		PlayerPrefs.SetString("1_USER_NAME", homeLabel.text);
		PlayerPrefs.SetString("1_USER_LEAGUE", homeLeague);
		PlayerPrefs.SetString("1_USER_LOGO", homeLogo.spriteName);
		FFUtility.SetGamePlayStringVar("1_USER_ID", MenuManager.Instance.profiles.currentProfile.profileInfo.accountId.ToString());
		
		PlayerPrefs.SetString("2_USER_NAME", awayLabel.text);
		PlayerPrefs.SetString("2_USER_LEAGUE", awayLeague);
		PlayerPrefs.SetString("2_USER_LOGO", awayLogo.spriteName);
		FFUtility.SetGamePlayStringVar("2_USER_ID", SingletonScript<TournamentSingleton>.Instance.CurrentSettings.OpponentId.ToString());
		
		Invoke("OnClickStartGame", gameWaitTime);
	}
	
	/// <summary>
	/// Refreshes the start-time label every half second; the loop never exits by itself and only
	/// OnHide stops it.
	/// </summary>
	private IEnumerator UpdateCountdownTime() {
		
		while(true) {
			System.DateTime now = System.DateTime.Now;
			
			if(now < matchTime) {
				
				startTimeLabel.text = matchPrepend + ConvertTimespanForDisplay(CalculateDurationFromNow(matchTime));
				
			} else {
				
				startTimeLabel.color = gracePeriodColor;
				
				// Once the grace period is over, the label is no longer updated and keeps its last
				// text.
				double toggleGracePeriod = CalculateDurationFromNow(postGameTimeWindow).TotalSeconds;
				
				if(toggleGracePeriod >= 0.0f) {
					startTimeLabel.text = gracePrepend + ConvertTimespanForDisplay(CalculateDurationFromNow(postGameTimeWindow));
				}
			}
			
			yield return timerWait;
		}
	}

	/// <summary>
	/// Sleeps until ShouldConnect is true, then takes the AI or the live path once.
	/// </summary>
	private IEnumerator WaitForProperTimeToConnect() {
		
		while(!ShouldConnect()) {
			
			double secRemaining = CalculateDurationFromNow(matchTime).TotalSeconds;
			
			// Waits half the remaining time, then polls every second in the last five: 60 s before
			// the match gives waits of 30, 15 and 7.5 s, then 1 s steps. A negative remaining time
			// also uses 1 s steps.
			if(secRemaining < 5.0f) {
				yield return new WaitForSeconds(1.0f);
			} else {
				yield return new WaitForSeconds((float)secRemaining / 2.0f);
			}
		}
		
		// Set before branching, so a later focus change can't restart this wait.
		connectStarted = true;
		
		if(playerIsAI) {
			StartCoroutine("StartAIAccountGame");
		} else {
			// The live path also starts the no-show timer, which runs until the grace end unless
			// OnHide stops it.
			ConnectToSynerex();
			StartCoroutine("OpponentDidntShow");
		}
	}
	
	/// <summary>
	/// Fills the away side from the settings' opponent name with a random league and mascot, and
	/// passes the difficulty to the single-player setup.
	/// </summary>
	private void SetAIPlayer() {
		
		awayLabel.text = m_settings.OpponentName;
		awayLeague = SingletonScript<MascotAtlasHelper>.Instance.GetRandomLeagueIndex();
		awayLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(awayLeague);
		awayLogo.spriteName = SingletonScript<MascotAtlasHelper>.Instance.GetRandomMascotName(awayLeague);
		
		SinglePlayerLobbyActions.SetDifficulty(difficulty);
	}
	
	/// <summary>
	/// Creates and initializes a tournament client only when none exists; the delegator is set
	/// every time so the client's callbacks reach this lobby.
	/// </summary>
	private void ConnectToSynerex() {
		
		if(SingletonScript<FFPFController>.Instance.client.IsNull()) {
			SingletonScript<FFPFController>.Instance.client = new FFTournamentClient(SingletonScript<TournamentSingleton>.Instance.CurrentSettings);
			
			(SingletonScript<FFPFController>.Instance.client as FFTournamentClient).init();
		}
	
		(SingletonScript<FFPFController>.Instance.client as FFTournamentClient).delegator = this;
	}
	
	private string CalculateGameTimeStart(System.DateTime gameTime) {
		return gameTime.ToString();
	}
	
	/// <summary>
	/// Positive when gameTime is in the future; gameTime is converted to local time before Now is
	/// subtracted.
	/// </summary>
	private System.TimeSpan CalculateDurationFromNow(System.DateTime gameTime) {
		return gameTime.ToLocalTime() - System.DateTime.Now;
	}
	
	private float CalculateTimeOfGracePeriodExpiration() {
		
		return (float)CalculateDurationFromNow(postGameTimeWindow).TotalSeconds;
	}

	/// <summary>
	/// Uses the Minutes and Seconds fields, zero-padded: 3 min 7 s gives 03:07.
	/// </summary>
	private string ConvertTimespanForDisplay(System.TimeSpan timeSpan) {
		return string.Format("{2}:{3}", 
			timeSpan.Days.ToString("00"), timeSpan.Hours.ToString("00"), 
			timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));
	}
	
	/// <summary>
	/// True only strictly inside the window; both bounds are excluded.
	/// </summary>
	private bool ShouldConnect() {
		System.DateTime now = System.DateTime.Now;
		
		if(preGameTimeWindow < now && now < postGameTimeWindow) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The test override wins; otherwise the result is the seconds until the grace period ends.
	/// </summary>
	private float DelayAIStart() {
		if(testDelayAIStartGame > 0.0f) {
			return testDelayAIStartGame;
		}
		return (float)CalculateDurationFromNow(postGameTimeWindow).TotalSeconds;
	}
	
	/// <summary>
	/// Negative once the AI start moment has passed, which StartAIAccountGame treats as start now.
	/// </summary>
	private float CalculateAIPlayerStart() {
		return (float)CalculateDurationFromNow(matchTime.AddSeconds(startAIProfileGameAfterConfirmationTime)).TotalSeconds;	
	}
	
#region Substitution Service
	
	private void AttachSubstituteEvents() {
		ValtelorAPI.onGetSubstitutePlayerSuccess += OnSubstituteSuccess;
		ValtelorAPI.onGetSubstitutePlayerInvalid += OnSubstituteInvalid;
		ValtelorAPI.onGetSubstitutePlayerFailure += OnSubstituteError;
		ValtelorAPI.onGetSubstitutePlayerException += OnSubstituteException;
	}
	
	private void DetachSubstituteEvents() {
		ValtelorAPI.onGetSubstitutePlayerSuccess -= OnSubstituteSuccess;
		ValtelorAPI.onGetSubstitutePlayerInvalid -= OnSubstituteInvalid;
		ValtelorAPI.onGetSubstitutePlayerFailure -= OnSubstituteError;
		ValtelorAPI.onGetSubstitutePlayerException -= OnSubstituteException;
	}
	
	/// <summary>
	/// Adopts the substitute as the opponent in the shared settings and starts the AI account game,
	/// whatever the substitute's account type.
	/// </summary>
	private void OnSubstituteSuccess(Valtelor.Services.Responses.Common.WrappedValtelorResponse<Valtelor.Services.Responses.Common.AccountShortResponse> response) {
		
		var settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings;
		settings.OpponentId = response.item.accountId;
		settings.OpponentType = response.item.getAccountType();
		settings.OpponentName = response.item.getDisplay();
		
		SingletonScript<TournamentSingleton>.Instance.CurrentSettings = settings;
		
		StartCoroutine("StartAIAccountGame");
	}
	
	/// <summary>
	/// Logs and requests a substitute again at once; the error, exception and invalid handlers all
	/// retry this way until a success arrives or OnHide detaches them.
	/// </summary>
	private void OnSubstituteError(string error) {
		
		Synerex.Log.t("Tournament Lobby", error);
		Synerex.Log.t("Tournament Lobby", "Retrying Substitute");
		
		RequestSubstitutePlayer();
	}
	
	private void OnSubstituteException(System.Exception ex) {
		
		Synerex.Log.e("Tournament Lobby", ex);
		Synerex.Log.t("Tournament Lobby", "Retrying Substitute");
		
		RequestSubstitutePlayer();
	}
	
	private void OnSubstituteInvalid(Valtelor.Services.Responses.ValtelorResponse response) {
		
		Synerex.Log.t("Tournament Lobby", response.getMessage());
		Synerex.Log.t("Tournament Lobby", "Retrying Substitute");
		
		RequestSubstitutePlayer();
	}
	
	private void RequestSubstitutePlayer() {
		// The outcome arrives only through the four events attached in OnShow.
		ValtelorAPI.GetSubstitutePlayer(m_settings);
	}
	
#endregion Substitution Service
		
#region Tournament Services
	
/// <summary>
/// Each wrapper in this region sends one tournament status for m_settings.MatchId.
/// </summary>
private void CheckIn() {
	 	SingletonScript<TournamentSingleton>.Instance.TournamentMatchCheckin(m_settings.MatchId);
	}
	
	private void Checkout() {
		SingletonScript<TournamentSingleton>.Instance.TournamentMatchCheckout(m_settings.MatchId);
	}
	
	private void OpponentNoShow() {
		SingletonScript<TournamentSingleton>.Instance.TournamentMatchOpponentNoShow(m_settings.MatchId);
	}
	
	private void Forfeit() {
		SingletonScript<TournamentSingleton>.Instance.TournamentMatchForfeit(m_settings.MatchId);
	}
	
	private void StartMatch() {
		SingletonScript<TournamentSingleton>.Instance.TournamentMatchStarted(m_settings.MatchId);
	}
	
#endregion Tournament Services

	/// <summary>
	/// On regaining focus before connecting, restarts the wait so its sleep lengths are recomputed
	/// from the current clock.
	/// </summary>
	void OnApplicationFocus(bool focusStatus) {
		if(focusStatus && enabled && !connectStarted) {
			
			StopCoroutine("WaitForProperTimeToConnect");
			StartCoroutine("WaitForProperTimeToConnect");
			
		}
	}
}
