/*
 * Runs a timed single-player challenge round on top of GameController. Start reads the level's
 * comma-separated settings (or built-in test data), stores the difficulty in PlayerPrefs, narrows
 * the goal collider to match and sets the timer. StartChallenge then shows a rules alert that
 * starts the clock and places the shot at one of twelve markers. Timer expiry or quitting from the
 * pause menu calls EndChallenge, which compares the active team's goals with the required count,
 * reports a success with the mission, game, pack and level ids, and offers a retry dialog either
 * way. Coin and purchase dialogs pause the timer, and their dismiss, cancel and failure handlers
 * resume it.
 */
using System;
using UnityEngine;
using Valtelor;

public class ChallengeGameController : GameController
{
    // api
    private const string CHALLENGE_POINTS_TAG					= "submit_challenge";
	private const string CHALLENGE_WON_TAG						= "challenge_won";

    // level settings
    private const Valtelor.Difficulty DEFAULT_DIFFICULTY			= Valtelor.Difficulty.EASY;
    private const int DEFAULT_TIMER								= 60;
    private const bool DEFAULT_MISS								= false;
    private const int DEFAULT_MIN_SHOTS							= 0;
    private const bool DEFAULT_ALLOW_ACC_TOKENS					= true;
    private const double DEFAULT_TIME_BONUS						= 0.0;

    // level settings
	public int timeAlotted = DEFAULT_TIMER;
	public bool challengerCanMiss;
	public int numberOfShotsRequired;
	public double timeBonus;
    
    public double timePenaltyRed							= 5.0;
	public double timePenaltyYellow						= 3.0;

    // references
    public UITimer challengeTimer;
	public int challengeTestCase = 0;					// For running test scenarios
    public BoxCollider goalCollider;

	#region Overrides

	public override void  Start()
	{
        this.SetupIAPCallbacks();

        this.InitializeFromGameLevelData();

	    // Restoring the saved id after base.Start keeps the mission's level id, which EndChallenge
	    // later sends with the score.
	    int missionLevelId = MenuManager.Instance.LevelId;   // base.Start sets the single-player round's level id
	    base.Start();
	    MenuManager.Instance.LevelId = missionLevelId;

		// Registered before StartChallenge so that the Try Again choice in ShowRetryDialog, which
		// posts this message, restarts the round.
		this.messageListener.AddMessageAction ("OnClickRetryChallenge", new ListenerAction(OnClickRetryChallenge));

		this.playsInQuarter = 1;
		this.StartChallenge ();
	}

	private void  OnClickRetryChallenge(MessageParams mp)
	{
		this.StartChallenge ();
	}

	/// <summary>
	/// Left empty so the base turn switching never runs; PrepareShotPlacement calls base.switchTeam
	/// directly instead.
	/// </summary>
	public override void switchTeam(Vector3 strikerPosition, bool showDice)
	{
    }
 
    protected override void pauseMenuQuitButtonAction()
	{
		base.pauseMenuQuitButtonAction ();
        // Quitting from the pause menu still ends the challenge, so the score check and retry
        // dialog still happen.
        EndChallenge();
	}

	protected override void quitMenuYesButtonAction()
	{
		int missionInviteId = MenuManager.Instance.MissionId;
		if (missionInviteId != 0 && ! SingletonScript<ValtelorChallengeSingleton>.Instance.ChallengeIsCompleted)
		{
			// not 0 must be the mission invite, so update the status to accepted.
			ValtelorAPI.UpdateMissionInvite ((long)missionInviteId, Valtelor.MissionInviteStatus.ACCEPTED);
		}

		base.quitMenuYesButtonAction ();
	}

	protected override void onCheatButtonAction()
    {
        // The timer stays paused while the coin dialog is open. The dismiss, cancel, purchase and
        // IAP failure handlers below resume it.
        challengeTimer.PauseTimer(true);
		this.ShowUseTicketsDialog("Would you like to spend "+ MenuManager.Instance.AppSettings.PerHintTicketCost + " coins on an timer bonus?");
	}

	protected override void onNotEnoughTicketsStandardAction()
	{
		this.ShowBuyTicketsDialog("You do not have enough coins to purchase an timer bonus. Would you like to purchase more coins now?\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable);
	}

    protected override void OnDismissCantCheatDialog(MessageParams mp)
    {
        base.OnDismissCantCheatDialog(mp);
        challengeTimer.PauseTimer(false);
    }

	protected override void  OnCancelBuyAccuracyBonusClicked(MessageParams mp)
	{
		base.OnCancelBuyAccuracyBonusClicked (mp);
		challengeTimer.PauseTimer (false);
	}

	protected override void  OnCancelBuyTicketsClicked(MessageParams mp)
	{
		base.OnCancelBuyTicketsClicked (mp);
		challengeTimer.PauseTimer (false);
	}

	protected override void  OnBuyAccuracyBonusClicked(MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Buy_Time");

		challengeTimer.PauseTimer (false);
		challengeTimer.AddTime(10, true);
		SetMessage("Time Bonus: +10 sec.", 2);
	}

	protected override void  UseTicketsForAccuracyToken(MessageParams msg)
	{
		hintExtension.SendUsedHint ("fs_time_bonus");
	}

    protected override void BuyTicketsForAccuracyToken(MessageParams msg)
    {
        hintExtension.HackQuickPurchase(true, "fs_time_bonus");
    }
    #endregion

	private void StartChallenge()
	{
		// Simple version that shows disclaimer based on challenge params.
		    var shots = numberOfShotsRequired.ToString();
			// For 2 shots, no misses and 30 seconds the alert reads "Complete 2 shots, without
			// missing in 30 seconds!". For 0 shots with misses allowed and 60 seconds it reads
			// "Complete as many shots as you can in 60 seconds!".
			if (numberOfShotsRequired <= 0) 
			{
				shots = "as many shots as you can";
			}
			else if (numberOfShotsRequired != 1) 
			{
				shots += " shots";
			} 
			else 
			{
				shots += " shot";
			}

			var miss = string.Empty;
			if (! challengerCanMiss) 
			{
				miss = ", without missing";
			}

			var time = string.Empty;
			// With no time limit the text keeps a space before the exclamation mark, as in
			// "Complete 1 shot !".
			if (timeAlotted > 0) 
			{
				time = "in " + timeAlotted + " seconds";
			}
				// StartTimer is handed to the alert as its callback, so this method does not start
				// the clock itself.
				DialogManager.Instance.ShowAlert (string.Format("Complete {0}{1} {2}!",
                                                                shots, miss, time), StartTimer);


        SetMessage("Start the challenge!!!", 3);
        
        // reset goal ball positions for self service challenges that attempt to learn new sweet spots.
        activeTeam.ResetGoals();

        // Invoke finds the method by its string name, so renaming PrepareShotPlacement breaks this
        // call without a compile error.
        Invoke("PrepareShotPlacement", 0.0f);
	}

    private void ResetShotPlacement()
    {
        Invoke("PrepareShotPlacement", 0.0f);
    }
    
	private void PrepareShotPlacement()
	{
		// Range excludes 120000, so the index runs from 1 to 12. A roll of 25 gives 25 % 12 + 1 =
		// 2 and the marker "L_Pass_Inner_2"; if no such object exists, the placement stays at the
		// world origin.
		int placeIndex = (UnityEngine.Random.Range(0, 120000) % 12) + 1;
		string pos = "L_Pass_Inner_" + placeIndex;

		GameObject gameBall = GameObject.Find(pos);
		Vector3 goalBallPos = Vector3.zero;
		if (gameBall != null) 
		{
			goalBallPos = gameBall.transform.position;
		}

		// The right-side team always takes the shot.
		activeTeam = rightSide_Team;
		base.switchTeam(goalBallPos, false);
	}

	#region Make Challenge Goal
	private void InitializeFromGameLevelData()
	{
		// Test data for challengeTestCase is the fallback; the default case 0 selects
		// "60,1,0,1,4". Real level data and its difficulty replace it when MenuManager has an
		// active level.
		var challengeData = GenerateTestLevelData(this.challengeTestCase);
		var challengeDifficultyLevel = Valtelor.Difficulty.EASY.ToString();
		var level = MenuManager.Instance.ActiveLevel;
		if (level.IsNotNull())
		{
			challengeDifficultyLevel = level.LevelDifficulty;
			challengeData = Valtelor.ValtelorIO.LoadGameLevelData(level.GameLevelId);
		}

        this.ParseDifficulty(challengeDifficultyLevel);

		string[] challengeParams = null;
		if (!string.IsNullOrEmpty(challengeData))
		{
			// StringSplitOptions.None keeps empty fields, so "30,,2" still puts 2 in the third
			// slot, and the empty second field parses as 0.
			challengeParams = challengeData.Split(new string[]{","}, StringSplitOptions.None);
		}
        this.ParseLevelParams(challengeParams);


        // setup the game timer.
        challengeTimer.onTimerExpire -= this.HandleGameTimerExpiration;
        challengeTimer.onTimerExpire += this.HandleGameTimerExpiration;
        challengeTimer.InitTimer(timeAlotted);

        // Reads back the difficulty that ParseDifficulty has just stored, and relies on
        // timeAlotted already being parsed for InitTimer above.
        ResizeGoalByDifficulty();
    }

    /// <summary>
    /// Maps the difficulty name to 0–3, ignoring case, and always writes the result to PlayerPrefs,
    /// so a value from an earlier level is overwritten. A null string, or a name that Enum.Parse
    /// rejects, leaves 0 (easy); a rejection is logged as a warning.
    /// </summary>
    private void ParseDifficulty(string levelDiff)
    {
        var diffInt = 0;
        if(levelDiff != null)
        {
            try
            {
                var chalDifficulty = (Valtelor.Difficulty)Enum.Parse(typeof(Valtelor.Difficulty), levelDiff, true);
                switch (chalDifficulty)
                {
                    case Valtelor.Difficulty.MEDIUM:
                        diffInt = 1;
                        break;

                    case Valtelor.Difficulty.HARD:
                        diffInt = 2;
                        break;

                    case Valtelor.Difficulty.VERY_HARD:
                        diffInt = 3;
                        break;

                    // default case is EASY
                    default:
                        diffInt = 0;
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex.Message);
            }
        }
        PlayerPrefs.SetInt("CHALL_DIFFICULTY_LEVEL", diffInt);
    }

    private void ResizeGoalByDifficulty()
    {
        // Only the goal's width changes: HARD (2) sets size.x to 0.8, and any value outside 1–3
        // sets 1.0. Vector3 is a struct, so the edited copy must be assigned back.
        int chalDifficulty = PlayerPrefs.GetInt("CHALL_DIFFICULTY_LEVEL", 0);
        var size = goalCollider.size;
        switch (chalDifficulty)
        {
            case 3:
                // very hard
                size.x = 0.7f;
                break;

            case 2:
                // HARD
                size.x = 0.8f;
                break;

            case 1:
                // MEDIUM
                size.x = 0.9f;
                break;

            case 0:
            default:
                // EASY (no change)
                size.x = 1.0f;
                break;
        }

        goalCollider.size = size;
    }

    /// <summary>
    /// Fields are reset to their defaults first so nothing carries over from a previous level, then
    /// read by position: seconds, can-miss flag, shots required, accuracy tokens allowed, time
    /// bonus. Missing trailing fields keep the defaults, but a field that is present and fails to
    /// parse becomes 0, so a non-numeric first field gives a 0-second timer rather than 60.
    /// Example: "30,1,2,0,10" yields 30 seconds, misses allowed, 2 shots, no tokens and a bonus of
    /// 10.
    /// </summary>
    private void ParseLevelParams(string[] levelParams)
    {
        timeAlotted = DEFAULT_TIMER;
        challengerCanMiss = false;
        numberOfShotsRequired = 0;
        accuracyTokensAllowed = true;
        timeBonus = 0;

        if(levelParams.IsNotNull())
        {
            if (levelParams.Length >= 1)
            {
                var val = 0;
                int.TryParse(levelParams[0], out val);
                timeAlotted = (val);
            }

            if (levelParams.Length >= 2)
            {
                var val = 0;
                int.TryParse(levelParams[1], out val);
                challengerCanMiss = (val > 0 ? true : false);
            }

            if (levelParams.Length >= 3)
            {
                int val = 0;
                int.TryParse(levelParams[2], out val);
                numberOfShotsRequired = (val);
            }

            if (levelParams.Length >= 4)
            {
                int val = 0;
                int.TryParse(levelParams[3], out val);
                accuracyTokensAllowed = (val > 0 ? true : false);
            }

            if (levelParams.Length >= 5)
            {
                double val = 0;
                double.TryParse(levelParams[4], out val);
                timeBonus = (val);
            }
        }
    }

    private void ShowRetryDialog()
    {
		MessageParams msg = new MessageParams ("CreateDialog");
		msg ["Prefab"] = this.QuitDialogPrefab;
		// The goal count shown comes from the left-side team. The choices post
		// "OnClickRetryChallenge", handled in this class, or "OnClickQuitYes".
		msg ["Text"] = string.Format("You scored {0} goals!", this.leftSide_Team.unitsReachedBase);
		msg ["ChoiceOneText"] = "Try Again";
		msg ["ChoiceOneMessage"] = "OnClickRetryChallenge";
		msg ["ChoiceTwoText"] = "Quit";
		msg ["ChoiceTwoMessage"] = "OnClickQuitYes";

		MessengerService.Instance.PostMessage(msg);
    }
    #endregion

	#region Challenge Game IS
	private void StartTimer()
	{
        // start the default game timer
        challengeTimer.StartTimer();
    }

    private void StopTimer()
    {
        challengeTimer.StopTimer();
    }

    private void HandleGameTimerExpiration()
    {
        EndChallenge();
    }

    private void EndChallenge()
    {
        // handle the end of the challenge.
        StopTimer();

        bool success = false;
        // Success means the active team's goal count reached the required count, so with 0
        // required any result succeeds. For example, with 2 required, 3 goals succeed and 1 fails.
        if (activeTeam.unitsReachedBase >= numberOfShotsRequired)
        {
            success = true;
            Debug.LogWarning("Succeeded by completing shots");
        }

        if(success)
        {
			SingletonScript<ValtelorChallengeSingleton>.Instance.ChallengeCompleted();
            // The int cast truncates elapsed time to whole seconds. A failed attempt sends nothing
            // and shows the same dialog.
            SendChallengeScore(activeTeam.unitsReachedBase, (int)challengeTimer.ElapsedTime, MenuManager.Instance.MissionId, MenuManager.Instance.GameId, MenuManager.Instance.PackId, MenuManager.Instance.LevelId);

            ShowRetryDialog();
        }
        else
        {
            ShowRetryDialog();
        }
    }


    private bool ScoreChallengeMet(int score)
    {
        // freeStyle challenge always meets requirements.
        if (numberOfShotsRequired <= 0)
            return false;

        if (score >= numberOfShotsRequired)
            return true;

        return false;
    }

	/// <summary>
	/// Only a positive mission id sends the score request and the two analytics events.
	/// </summary>
	private void SendChallengeScore(int score,int timeTaken,long missionId, long gameId, long packId, long gameLevelId)
	{
		// send the current challenge info up to the server (makes this game platform aware).
		if (missionId > 0)
		{
			ScoreSaveRequest scoreSaveRequest = new ScoreSaveRequest();
			scoreSaveRequest.Points = score;
			scoreSaveRequest.TimeTaken = timeTaken;
			scoreSaveRequest.MissionId = missionId;
			scoreSaveRequest.GameId = gameId;
			scoreSaveRequest.PackId = packId;
			scoreSaveRequest.GameLevelId = gameLevelId;
			APIHandler.Instance.MakeAPIRequest(scoreSaveRequest);

			SendAnalyticForChallengeScore(missionId);
		}
	}
    #endregion

    #region Testing Challenge Game Rules
    /// <summary>
    /// Each string follows the field order of ParseLevelParams. Any other case, including 0, logs
    /// and returns the fallback.
    /// </summary>
    public string GenerateTestLevelData(int testCase)
    {
        switch(testCase)
        {
			case 1: return "0,0,0,1,0";
			case 2: return "0,1,0,1,0";
			case 3: return "0,0,2,1,0";
			case 4: return "0,1,2,1,0";

			case 5: return "30,0,0,1,0";
			case 6: return "30,1,0,1,0";
			case 7: return "30,0,2,1,0";
			case 8: return "30,1,2,1,0";
			case 9: return "30,1,2,0,10";
			default:
				Debug.Log("Test data not supported case " + testCase + ". Default data will be supplied.");
				return "60,1,0,1,4";
        }
    }
    #endregion

	/// <summary>
	/// The points event increments by the left-side team's goal count; the won event increments by
	/// 1 and carries the mission id.
	/// </summary>
	private void SendAnalyticForChallengeScore(long missionId)
	{
		ValtelorAPI.SendAnalytic (new Valtelor.CustomeAnalyticRequest () { 
			Tag = CHALLENGE_POINTS_TAG,
			AchievementIncrement = this.leftSide_Team.unitsReachedBase,
			CustomID = 1 // Not used
		});

		ValtelorAPI.SendAnalytic (new Valtelor.CustomeAnalyticRequest () { 
			Tag = CHALLENGE_WON_TAG,
			AchievementIncrement = 1,
			CustomID = missionId
		});
	}

	#region GameController functions.
	/// <summary>
	/// These empty overrides turn off turnover and period analytics in challenges.
	/// </summary>
	protected override void SendAnalyticForTurnover()
	{
		return;
	}
	
	protected override void SendAnalyticForPeriodStart(int period)
	{
		return;
	}
	
	protected override void SendAnalyticForPeriodComplete(int period)
	{
		return;
	}
	#endregion

	#region getters
	public override bool IsLocalDeviceLeftSide()
	{
		return true;
	}

	public override bool GameTypeIsMultiplayer(bool checkTournamentAlso)
	{
		return false;
	}
	
	public override bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		return false;
	}
    #endregion

    #region IAP

    /// <summary>
    /// Detaching first means a second call still leaves one subscription per handler, since
    /// removing a handler that is not subscribed does nothing.
    /// </summary>
    private void SetupIAPCallbacks()
    {
        DetachIAPCallbacks();

        IAPSingleton.Instance.purchaseScript.onPurchaseCanceled += PurchaseCanceled;
        IAPSingleton.Instance.purchaseScript.onPurchaseFailed += PurchaseFailed;
    }

    private void DetachIAPCallbacks()
    {
        IAPSingleton.Instance.purchaseScript.onPurchaseCanceled -= PurchaseCanceled;
        IAPSingleton.Instance.purchaseScript.onPurchaseFailed -= PurchaseFailed;
    }

    /// <summary>
    /// Both IAP outcomes resume the timer paused by onCheatButtonAction and log the error text
    /// under the tag "IAP".
    /// </summary>
    private void PurchaseFailed(string error)
    {
        challengeTimer.PauseTimer(false);
        Synerex.Log.t("IAP", error);
    }

    private void PurchaseCanceled(string error)
    {
        challengeTimer.PauseTimer(false);
        Synerex.Log.t("IAP", error);
    }
    #endregion
}
