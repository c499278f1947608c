/*
 * Sets up and runs one match: it builds the level, starts play, watches for the end of the game,
 * reports scores and routes the player's menu and purchase choices. Awake stores the singleton,
 * creates the resource-tick coroutine, collects the terrain creators and registers the unit
 * spawner. Start then maps each dialog reply message to a handler, attaches remote API event
 * handlers, runs PrepLevel and finally StartGame. Dialogs are built by posting MessageParams
 * through MessengerService, and a button press comes back as a named message that MessageListener
 * passes to the matching handler. BGUtilities.levelSettings is the shared state: it is read when a
 * saved game resumes and written back after the level is built and whenever play is saved. Update
 * polls gameOver and, once only, records progress, sends scores and shows the stats screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FullFrame;
using Synerex;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Tournament;
using Valtelor.Services;
using UnityEngine;

[RequireComponent(typeof(MessageListener))]
public partial class GameController : Parent, IGameStatusUpdater
{
	/// <summary>
	/// These strings are used twice: dialogs put them in as choice messages, and Start registers
	/// handlers for them. Both sides must use the same constant, or a button press reaches no
	/// handler.
	/// </summary>
	protected const string USE_TICKETS = "UseTicketsForAccuracyToken";
	protected const string BUY_TICKETS = "BuyTicketsForAccuracyToken";

	public GameSettings settings;
	public AudioManager audioManager;
	public GameObject audioController;
	public AudioSource soundFX;
	public AudioSource musicFX;	

	public RuleController ruleController;
	
	public GameObject GameCamera;
	public Team leftSide_Team,
					rightSide_Team;
	
	public Team activeTeam;

	/// <summary>
	/// Set in Awake to the most recently awakened controller. ShowPauseMenuDialog,
	/// OnClickBackStatsDialog and HandleStandardScoring call through it rather than through this.
	/// </summary>
	public static GameController Instance { get; private set; }

	/// <summary>
	/// IncrementResources reads this on every pass, so a new value takes effect once the current
	/// wait ends.
	/// </summary>
	public float resourceIncDelay = 5.0f;

	protected int playsInQuarter;

	public bool isUserPlayEnabled = false;
	
	private bool showStatsScreen = false;

	public event Action<GameModes> onGameModeChanged;
	public GameModes GameMode { get; private set; }

	public bool accuracyTokensAllowed = true;

	protected bool isShowingPauseDialog = false;
	protected bool isShowingQuitDialog = false;
	
	//Bounds for the game.  Players can only move teh base and Rally point within this area
	public Vector3 baseRange = Vector3.one;
	public float minBaseSeparationDistance = 1f;

	public int targetFrameRate = 30;
	/// <summary>
	/// Must be at least 1, because Update takes its frame counter modulo this value.
	/// </summary>
	public int framesPerValidationOfObjectives = 5;
 
    public bool IsShowingPauseMenu { get { return isShowingPauseDialog; } }
    
    //UI elements
	public UILabel messageLabel;
	
	public GameObject InfoDialogPrefab;
	public GameObject ChoiceDialogPrefab;
	public GameObject QuitDialogPrefab;
	public GameObject EndQuarterDialogPrefab;
	
	protected ScoreHandler scoreHandler;
	public ScoreHandler.GameType gameType;

    protected MessageListener messageListener;
    protected HintExtension hintExtension;

    /// <summary>
    /// Filled by AddStatusUpdater and emptied by ReleaseStatusUpdaters; StatusUpdate asks each
    /// entry for one line of text.
    /// </summary>
    private List<IGameStatusUpdater> updaters = new List<IGameStatusUpdater>();

	/// <summary>
	/// Lets SendScoresForGame report only once per match; StartGame clears it for a new match.
	/// </summary>
	protected bool scoresSent;

   	public bool stateLoggingActivated;

	/// <summary>
	/// gameOver is set from outside to end the match. startExit latches so that Update's
	/// end-of-game branch runs only on the first frame after gameOver becomes true.
	/// </summary>
	public bool gameOver = false;
	
	public bool startExit = false;

	/// <summary>
	/// Every reply message is registered before any dialog can post it. Saved volumes default to 1
	/// when no preference exists. PrepLevel must run before StartGame, because StartGame uses the
	/// team bases that BuildBases creates.
	/// </summary>
	public virtual void Start() 
	{
		Application.targetFrameRate = targetFrameRate;

		messageListener = GetComponent<MessageListener>();
		messageListener.AddMessageAction("OnClickPauseQuit", this.OnClickPauseQuit);
		messageListener.AddMessageAction("OnClickPauseBack", this.OnClickPauseBack);
		
		messageListener.AddMessageAction("OnClickQuitNo", this.OnClickQuitNo);
		messageListener.AddMessageAction("OnClickQuitYes", this.OnClickQuitYes);

		messageListener.AddMessageAction("OnClickBackStatsDialog", this.OnClickBackStatsDialog);

		messageListener.AddMessageAction("OnDismissCantCheatDialog", this.OnDismissCantCheatDialog);
		messageListener.AddMessageAction("OnCancelBuyAccuracyBonusClicked",this.OnCancelBuyAccuracyBonusClicked);
		messageListener.AddMessageAction("OnCancelBuyTicketsClicked", this.OnCancelBuyTicketsClicked);

		messageListener.AddMessageAction("OnBuyAccuracyBonusClicked", this.OnBuyAccuracyBonusClicked);
		messageListener.AddMessageAction("OnBuyTicketsClicked", this.OnBuyTicketsClicked);

		messageListener.AddMessageAction("Player Disconnected", this.ShowDisconnectDialog);

		hintExtension = GetComponent<HintExtension>();
		
		messageListener.AddMessageAction(USE_TICKETS, this.UseTicketsForAccuracyToken);
		messageListener.AddMessageAction(BUY_TICKETS, this.BuyTicketsForAccuracyToken);

		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen awake during play.
		Screen.sleepTimeout = -1;		

		AttachRedeemTicketHandlers();

		soundFX.volume = PlayerPrefs.GetFloat("SOUND_VALUE", 1f);
		musicFX.volume = PlayerPrefs.GetFloat("MUSIC_VALUE", 1f);

		AttachTournamentScoringEventHandlers();

		PrepLevel();
		StartGame();
	}
	
	/// <summary>
	/// Removing the handler before adding it keeps OnClickPause attached only once if Awake runs
	/// again. The coroutine object is only created here; StartGame starts it. The true argument
	/// also collects inactive terrain creators, so BuildTerrain can choose one that is disabled in
	/// the scene.
	/// </summary>
	public void Awake()
	{
		MenuManager.Instance.onBackAction -= OnClickPause;
		MenuManager.Instance.onBackAction += OnClickPause;
		
		Instance = this;

		increment = IncrementResources();
		
		terrainCreators = terrainRoot.GetComponentsInChildren<CreateTerrain>(true);
		RegisterBaseUnitSpawner();
	}

	/// <summary>
	/// Undoes the subscriptions made in Awake and Start, so static API events and the menu manager
	/// stop calling into a destroyed controller.
	/// </summary>
	public virtual void OnDestroy()
	{
		MenuManager.Instance.onBackAction -= OnClickPause;
		DetachTournamentScoringEventHandlers();
		DetachRedeemTicketHandlers();
		UnRegisterBaseUnitSpawner();
	}

	public void OnEnable()
	{
		scoreHandler = GetComponent<ScoreHandler>();
	}

	/// <summary>
	/// On a win, the session time and score are stored, the current-time counter is reset to 0 and
	/// the round number advances. On a loss, the running timer value is kept so it can carry into a
	/// later attempt. ShowStatsScreen then sets timeScale to 0.
	/// </summary>
	public virtual void Update()
	{
		if (gameOver && !startExit)
		{
			startExit = true;
			if (activeTeam.wonGame)
			{
				BGUtilities.SetTimePlayed(timer.SessionTime);
				BGUtilities.SetCurrentTimePlayed(0);
				BGUtilities.SetAggregateScore(activeTeam.GetScore());
				BGUtilities.IncrementRoundNumber();
			}
			else
				BGUtilities.SetCurrentTimePlayed(timer.time);
			
			SendScoresForGame();
			ShowStatsScreen();
		} else if (!gameOver) {
			// Post-increment with a value of 5 checks on counts 0, 5, 10 and so on: the first
			// frame, then every fifth frame.
			if (frameValidationCount++ % framesPerValidationOfObjectives == 0)
			{
				RuleController.Instance.ValidateObjectivesForAllTeams(leftSide_Team, rightSide_Team);
			}
		}
	}

	/// <summary>
	/// Saving on both pause and focus loss lets the game resume if it is closed from the
	/// background. One app switch may trigger both, which just saves twice.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			SaveCurrentPlay();
		}
	}
	
	private void OnApplicationFocus(bool focus)
	{
		if (!focus)
		{
			SaveCurrentPlay();
		}
	}

	/// <summary>
	/// Uses whichever network manager BGUtilities.GetNetImpl selects. UnRegisterBaseUnitSpawner
	/// must make the same choice so the removal reaches the same manager.
	/// </summary>
	private void RegisterBaseUnitSpawner()
	{
		if(BGUtilities.GetNetImpl() == NetImpl.TNET)
			TNManager.AddRCCs<BaseUnitSpawner>();
		else
			PFTNManager.AddRCCs<BaseUnitSpawner>();
	}

	private void UnRegisterBaseUnitSpawner()
	{
		if(BGUtilities.GetNetImpl() == NetImpl.TNET)
			TNManager.RemoveRCCs<BaseUnitSpawner>();
		else
			PFTNManager.RemoveRCCs<BaseUnitSpawner>();
	}
	/// <summary>
	/// Order matters. SetupTeams sets activeTeam, which BuildBases needs for the camera.
	/// CheckResumingLevel loads levelSettings, which BuildTerrain and BuildBases read.
	/// SaveLevelPropertiesOnPrep then writes back what was actually built.
	/// </summary>
	private void PrepLevel()
	{
		SetupTeams();
		
		CheckResumingLevel();
		
		BuildTerrain();
		BuildBases(2);
		
		SaveLevelPropertiesOnPrep();
	}

	/// <summary>
	/// Resets both teams and the end-of-match flags so that calling this again begins a clean
	/// match.
	/// </summary>
	public void StartGame()
	{
		leftSide_Team.ResetValues(true);
		rightSide_Team.ResetValues(true);
		gameOver = false;
		startExit = false;
		scoresSent = false;

		// Matching ignores case, and the single-player name is the default when the variable is
		// absent. Enum.Parse throws if the stored text is not a GameType member.
		gameType = (ScoreHandler.GameType) Enum.Parse(typeof(ScoreHandler.GameType), FFUtility.GetGamePlayVar("GameTypeMode", ScoreHandler.GameType.SINGLE_PLAYER.ToString()), true);

		ClearUnits();
		CommandSingleton.Instance.Init();
		// Each base is set as its own deployment and rally target, so units gather at home until
		// the player picks other points.
		CommandSingleton.Instance.AssignAutoDeployment(leftSide_Team.teamBase, leftSide_Team.teamBase);
		CommandSingleton.Instance.TargetRallyablePoint(leftSide_Team.teamBase, leftSide_Team.teamBase);

		// The left team's AI is always stopped. The right team's AI runs only when the game is
		// neither multiplayer nor basic training.
		leftSide_Team.GetComponent<AIPlayerAgentScript>().StopLogicRoutine();

		CommandSingleton.Instance.AssignAutoDeployment(rightSide_Team.teamBase, rightSide_Team.teamBase);
		CommandSingleton.Instance.TargetRallyablePoint(rightSide_Team.teamBase, rightSide_Team.teamBase);
		if (gameType == ScoreHandler.GameType.MULTIPLAYER || BGUtilities.IsBasicTraining())
		{
			rightSide_Team.GetComponent<AIPlayerAgentScript>().StopLogicRoutine();
		} else {
			rightSide_Team.GetComponent<AIPlayerAgentScript>().StartLogicRoutine();
		}
        
		// Stopping the same enumerator before starting it keeps two resource loops from running
		// after a restart.
		StopCoroutine(increment);        
		StartCoroutine(increment);

		PauseGame(false);
	}

	/// <summary>
	/// The message is posted immediately, so units from an earlier match are destroyed before
	/// CommandSingleton is initialised again.
	/// </summary>
	protected void ClearUnits()
	{
		Extensions.PostMessageImmediately("MassDestroy");
	}
	
	/// <summary>
	/// After the sides are set, setTeamBanners calls switchTeam, which is where activeTeam first
	/// gets its value.
	/// </summary>
	protected virtual void SetupTeams()
	{
		leftSide_Team.setSide(Sides.PLAYER_1, true);
		rightSide_Team.setSide(Sides.PLAYER_2, true);
		
		setTeamBanners();
	}
	
	private void setTeamBanners()
	{			
		switchTeam(Vector3.zero, false);
	}
	
	IEnumerator increment;
	
	/// <summary>
	/// The loop never exits on its own. WaitForSeconds counts scaled time, so no resources are
	/// added while PauseGame has timeScale at 0.
	/// </summary>
	private IEnumerator IncrementResources()
	{
		while( true )
		{			
			yield return new WaitForSeconds( resourceIncDelay );
			
			leftSide_Team.IncrementResourcesTimer();
			rightSide_Team.IncrementResourcesTimer();
		}
	}
	
	/// <summary>
	/// Level settings always load first; session values are restored from the save only when
	/// resuming. The level id comes from the session's round number.
	/// </summary>
	protected void CheckResumingLevel()
	{
		BGUtilities.LoadLevelSettings();

		if (BGUtilities.IsResumingGame())
		{
			BGUtilities.SetSessionValuesFromSavedGame();
		}
		
		MenuManager.Instance.LevelId = BGUtilities.GetLevelId(BGUtilities.levelSettings.session.roundNumber);
		
		// this is hack. right now the ruleset controller can create the difficulty level for whatever reason in the awake() 
		//    rather than the scene
		if (BGUtilities.levelSettings.difficulty.generalDifficulty >= 0)
			RuleController.Instance.difficulty = BGUtilities.levelSettings.difficulty.generalDifficulty;
        if (BGUtilities.levelSettings.difficulty.aiDifficulty >= 0)
            RuleController.Instance.aiDifficulty = BGUtilities.levelSettings.difficulty.aiDifficulty;
    }

    /// <summary>
    /// Multiplayer is checked first, so a resumed multiplayer game still reports a multiplayer
    /// start.
    /// </summary>
    private void SendStartGameAnalytics()
    {
	    if (SceneLoader.IsGamePlayMultiplayer())
	    {
		    ValtelorAPI.SendAnalytic("Start_Game_Multiplayer");
	    }
	    else if(BGUtilities.IsResumingGame())
	    {
		    ValtelorAPI.SendAnalytic("Resume_Game_Singleplayer");
	    }
	    else
	    {
		    ValtelorAPI.SendAnalytic("Start_Game_Singleplayer");
	    }
    }
    
    /**************************************************************************
     *  BUILD LEVEL
     */
	public GameObject basePrefab;
	public GameObject terrainRoot;
	protected CreateTerrain[] terrainCreators;
	private CreateTerrain mTerrain;

	/// <summary>
	/// Falls back to the first creator, with its own densities, when no child name matches the
	/// saved terrainCreatorName. At least one CreateTerrain child must exist, or the index throws.
	/// </summary>
	protected void BuildTerrain()
	{
		mTerrain = terrainCreators[0];
		
		Vector3 xlengths = settings.TerrainSize;
		string terrainCreatorName = BGUtilities.levelSettings.terrain.terrainCreatorName;
		
		foreach(CreateTerrain ct in terrainCreators)
		{
			if(ct.gameObject.name == terrainCreatorName)
			{
				mTerrain = ct;
				mTerrain.controlDensity = BGUtilities.levelSettings.terrain.controlDensity;
				mTerrain.noiseDensity1 = BGUtilities.levelSettings.terrain.noiseDensity1;
				mTerrain.noiseDensity2 = BGUtilities.levelSettings.terrain.noiseDensity2;
				break;
			}
		}
		// The size is set before Generate so generation uses the configured dimensions; the tree
		// area copies the x and z extents.
		mTerrain.terrain.terrainData.size = xlengths;
		
		if(mTerrain.placeTrees != null)
		{
			mTerrain.placeTrees.size = new Vector2(xlengths.x, xlengths.z);
		}
		
		mTerrain.Generate (true);
		
		Vector3 terrainSize = mTerrain.terrain.terrainData.size;
		
		Vector3 terrainPos = mTerrain.terrain.transform.position;
		// Example: a size of (200, 50, 100) gives a position of (-100, y, -50). The terrain then
		// spans -100..100 in x and -50..50 in z, centred on the origin as GetTerrainBounds
		// assumes.
		terrainPos = new Vector3(-terrainSize.x / 2f, terrainPos.y, -terrainSize.z / 2f);
		mTerrain.terrain.transform.position = terrainPos;
		
		if(mTerrain.placeTrees != null)
		{
			mTerrain.placeTrees.Repaint();
		}		
	}
	
	/// <summary>
	/// Both positions start at zero, so their distance of 0 forces at least one random draw
	/// whenever MinBaseDistance is positive.
	/// </summary>
	protected void BuildBases(int numBases)
	{
		Vector3 pos1 = Vector3.zero;
		Vector3 pos2 = Vector3.zero;
		
		baseRange = settings.BaseSpawnArea;
		
		if (!BGUtilities.IsResumingGame ())
		{
			// Draws pairs again until they are far enough apart. With a range of (50, 0, 40), x
			// falls in -50..50 and z in -40..40, and y is fixed at 10.
			while (Vector3.Distance (pos1, pos2) < settings.MinBaseDistance)
			{
				pos1.x = UnityEngine.Random.Range (-baseRange.x, baseRange.x);
				pos1.y = 10f;
				pos1.z = UnityEngine.Random.Range (-baseRange.z, baseRange.z);
		
				pos2.x = UnityEngine.Random.Range (-baseRange.x, baseRange.x);
				pos2.y = 10f;
				pos2.z = UnityEngine.Random.Range (-baseRange.z, baseRange.z);
			}
		} else
		{
			// A resumed game reuses the positions saved by SaveLevelPropertiesOnPrep, with index 0
			// for the left team and index 1 for the right.
			pos1 = BGUtilities.levelSettings.unit.baseLocations[0];
			pos2 = BGUtilities.levelSettings.unit.baseLocations[1];
		}
		
		GameObject obj = null;
			
		obj = (GameObject)GameObject.Instantiate (basePrefab, pos1, Quaternion.identity);
		obj.SetActive(true);
		obj.name = "Player1 Base";
		obj.GetComponent<UnitInfo>().AssignOwnership(leftSide_Team);
		leftSide_Team.teamBase = obj;
		// Each side's base and its children get their own layer (29 on the left, 28 on the right)
		// through the SetMyLayer broadcast.
		obj.BroadcastMessage("SetMyLayer", 29);

		obj = (GameObject)GameObject.Instantiate (basePrefab, pos2, Quaternion.identity);
		obj.SetActive(true);
		obj.name = "Player2 Base";
		obj.GetComponent<UnitInfo>().AssignOwnership(rightSide_Team);
		rightSide_Team.teamBase = obj;
		obj.BroadcastMessage("SetMyLayer", 28);		

		// Centres the camera over the local team's base and keeps the camera's current height.
		Vector3 temp = activeTeam.teamBase.transform.position;
		GameCamera.transform.position = new Vector3(temp.x, GameCamera.transform.position.y, temp.z);
	}
	
	/// <summary>
	/// Records the generated base positions, terrain choice and difficulty, so a later resume
	/// rebuilds the same level.
	/// </summary>
	protected void SaveLevelPropertiesOnPrep()
	{
		BGUtilities.levelSettings.unit.baseLocations[0] = leftSide_Team.teamBase.transform.position;
		BGUtilities.levelSettings.unit.baseLocations[1] = rightSide_Team.teamBase.transform.position;
		
		BGUtilities.levelSettings.terrain.terrainCreatorName = mTerrain.gameObject.name;
		BGUtilities.levelSettings.terrain.controlDensity = mTerrain.controlDensity;
		BGUtilities.levelSettings.terrain.noiseDensity1  = mTerrain.noiseDensity1;
		BGUtilities.levelSettings.terrain.noiseDensity2  = mTerrain.noiseDensity2;
		
		BGUtilities.levelSettings.difficulty.generalDifficulty = RuleController.Instance.difficulty;
        BGUtilities.levelSettings.difficulty.aiDifficulty = RuleController.Instance.aiDifficulty;

		// The multiplayer configuration is copied from these settings only in single-player play.
		if (SceneLoader.IsGamePlaySinglePlayer())
		{
			MultiplayerConfigurationSettings.SetMultiplayerConfiguration(BGUtilities.levelSettings);
		}

		BGUtilities.SetResumingGame(false);
	}

	/// <summary>
	/// Stores the running timer and writes levelSettings, so a reopened game can resume from this
	/// point.
	/// </summary>
	public void SaveCurrentPlay()
	{			
		//save state in case game is reopened
		BGUtilities.SetCurrentTimePlayed(timer.time);
		BGUtilities.SaveLevelSettings();
	}	
	
	/// <summary>
	/// Unpauses before navigating, because the stats screen leaves timeScale at 0 and the value is
	/// global.
	/// </summary>
	public void ContinueToNextRound(bool allowPackLoop)
	{
		BGUtilities.PrepareNextLevel( allowPackLoop );

		PauseGame(false);
		MenuManager.Navigation.NavigateToGame(MenuManager.Navigation.Game);
	}
	/// <summary>
	/// Passing false excludes tournaments, so only a plain single-player game returns true.
	/// </summary>
	protected virtual bool ShouldReturnFromEndOfPeriod()
	{
		return GameTypeIsSinglePlayer(false);
	}

	//Check to see if we are hosting the game or not
	private bool IsHosting() {
		// Asks the network manager chosen by GetNetImpl whether this device is hosting.
		bool hosting = true;
		if(BGUtilities.GetNetImpl() == NetImpl.TNET)
			hosting = TNManager.isHosting;
		else
			hosting = PFTNManager.isHosting;
		
		return hosting;
	}
    
	public GameTimer timer;

	int frameValidationCount = 0;

    /// <summary>
    /// The host plays the left team and every other device plays the right. Neither argument is
    /// used here.
    /// </summary>
    public virtual void switchTeam(Vector3 strikerPosition, bool showDice)
	{
		if (IsHosting())
			switchToLeftTeam(Vector3.zero);
		else
			switchToRightTeam(Vector3.zero);
	}

	public void switchToRightTeam(Vector3 strikerPosition)
	{
		activeTeam = rightSide_Team;
	}
	
	public void switchToLeftTeam(Vector3 strikerPosition)
	{		
        activeTeam = leftSide_Team;
	}

	public Team getActiveTeam()
	{
		return activeTeam;
	}

	/// <summary>
	/// Hides the HUD. Unless the stats flag is set, it prompts the active team to roll and blocks
	/// input until DiceAnimationCompleted enables it again.
	/// </summary>
	public virtual void ShowDice()
	{
		
		ToggleHUDButtons(false);
		
		if( showStatsScreen )
		{
			ShowStatsScreen();
		}
		else
		{				
			SetMessage( "Roll the dice " + getActiveTeam().userName + "." );
			this.enableUserPlay( false );
		}
	}
    
	private void DiceAnimationCompleted()
	{
	    DiceAnimationCompleted(false);
	}
	
	public virtual void DiceAnimationCompleted(bool checkForTackle)
	{										
		this.enableUserPlay( true );
		
		HighlightDiceResult();
	}
	
	public void HighlightDiceResult()
	{
		ToggleHUDButtons(true);
	}

	/// <summary>
	/// Stores the mode, then tells any subscribers; the null check covers the case where nobody has
	/// subscribed.
	/// </summary>
	protected void SetGameMode(GameModes mode)
	{
		this.GameMode = mode;
		if( onGameModeChanged != null ) { onGameModeChanged(this.GameMode); }
	}

	public void SwitchToPlaceRallyPointMode()
	{	
		SetGameMode(GameModes.PLACE_RALLY);
	}

	public void SwitchToSelectRallyPointMode()
	{		
		SetGameMode(GameModes.SELECT_RALLY);
	}

	public void SwitchToSelectDeployment()
	{		
		SetGameMode(GameModes.SELECT_DEPLOYMENT);
	}
	
	/// <summary>
	/// Stops any pending HideMessage so an older timed message cannot overwrite this text. Stopping
	/// by name works because the timed overload starts the coroutine by name.
	/// </summary>
	public void SetMessage(string message)
	{
		this.messageLabel.text = message;
		StopCoroutine("HideMessage");
	}
	
	/// <summary>
	/// After the delay, HideMessage shows a shot prompt for the active team, not the text that was
	/// there before.
	/// </summary>
	public void SetMessage ( string message, float forSeconds )
	{
		SetMessage(message);
		StartCoroutine( "HideMessage", forSeconds);
	}
	
	private IEnumerator HideMessage ( float inSeconds )
	{
		yield return new WaitForSeconds( inSeconds );

		string username = getActiveTeam().userName;
		messageLabel.text = String.Format("Take your shot {0}", username);
	}

	public virtual bool StrikerMoveCompleted( string colliderName )
	{		
		Debug.Log( "Collided with: " + colliderName );
		return true;
	}
    
	public virtual void enableUserPlay( bool enabled )
	{
		isUserPlayEnabled = enabled;
	}
	
	private void SwitchToPanAndZoom()
	{
		enableUserPlay(false);
	}
	
	private void SwitchToStriker()
	{
		enableUserPlay(true);
	}

	/// <summary>
	/// Invoke counts scaled time, so ShowDice does not fire while timeScale is 0.
	/// </summary>
	protected virtual void ResetAllAfterEndHalf()
	{
		showStatsScreen = false;
		ruleController.ResetState();
		Invoke( "ShowDice", 2.0f );
	}
	
	/*
	 * Game menu actions
	 */
	
	private void ShowStatsScreen()
	{			
		// Pauses and clears other dialogs first, then saves the settings. CurrentQuarter is fixed
		// at 2. The dialog's back message is handled by OnClickBackStatsDialog.
		PauseGame(true);
		GameDialogActions.Instance.HideAllDialogs();

		BGUtilities.SaveLevelSettings();
		MessageParams mp = new MessageParams( "Show Dialog" );
		mp["Dialog Type"] = "Stats";
		mp["BackMessage"] = "OnClickBackStatsDialog";
		mp["CurrentQuarter"] = 2;

		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
		MessengerService.Instance.PostMessage( "Winner Dialog" );
	}

	/// <summary>
	/// Saves progress before the dialog appears, so quitting from it does not lose the current
	/// time.
	/// </summary>
	public void ShowPauseMenuDialog()
	{
		Instance.SaveCurrentPlay();

		MessageParams mp = new MessageParams( "Show Dialog" );
		mp["Dialog Type"] = "Pause";
		mp["BackMessage"] = "OnClickBackStatsDialog";
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}

	/// <summary>
	/// The OK action is passed as a delegate straight to ExitGame(), which goes to the main menu
	/// without the play-again path.
	/// </summary>
	public void ShowDisconnectDialog( MessageParams message )
	{
		MessageParams mp = new MessageParams( "Show Dialog" );
		mp["Dialog Type"] = "Disconnect";
		mp["POSITIVE_ACTION"] = new Action(ExitGame);
		mp["POSITIVE_BUTTON_TEXT"] = "OK";
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}

	void DisconnectExit()
	{
		ValtelorAPI.SendAnalytic("DC_Button_Pressed");
		ExitGame();
	}
	
	private void ExitGame()
	{			
		ExitGame(false);
	}

	/// <summary>
	/// Clears the back stack first. Invoke counts scaled time, which is why OnClickBackStatsDialog
	/// resets timeScale to 1 before calling this with true.
	/// </summary>
	public void ExitGame(bool toPlayAgainScreen)
	{
		MenuManager.Navigation.ClearBackStack();

		if (toPlayAgainScreen)
		{
			if (GameTypeIsTournament())
			{
				// navigation stack has issues in attempting to navigate to player again screen after using remove back stack entry.
				// delay navigation until back stack is done processing

				Invoke("ToMainMenu", 0.1f);
			}
			else
			{
				ToMainMenu();
			}
		}
		else
		{
			ToMainMenu();
		}
	}

	/// <summary>
	/// Time.timeScale survives scene changes, so it is reset here to keep the main menu from
	/// opening frozen.
	/// </summary>
	private void ToMainMenu()
	{
		PauseGame(false);
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MainMenu);
	}
	
	/// <summary>
	/// Sets Unity's global time scale: 0 freezes scaled time, coroutine waits and Invoke calls, and
	/// 1 restores normal speed.
	/// </summary>
	public void PauseGame(bool pause)
	{
		if(pause)
		{
			Time.timeScale = 0;
		}
		else
		{
			Time.timeScale = 1;
		}
	}

	/// <summary>
	/// In a tournament, the match is reported as quit before the analytic is sent and the player
	/// leaves.
	/// </summary>
	protected virtual void quitMenuYesButtonAction()
	{
		if (GameTypeIsTournament())
		{
			BaseTournamentSettings currentTournamentSettings = TournamentSingleton.Instance.CurrentSettings;
			SingletonScript<TournamentSingleton>.Instance.quitTournament(currentTournamentSettings);
			SingletonScript<TournamentSingleton>.Instance.TournamantMatchQuit(currentTournamentSettings.MatchId);
		}

		SendAnalyticForQuit();
		ExitGame();
	}
	
	protected virtual void quitMenuNoButtonAction()
	{		
		enableUserPlay( true );		
		HighlightDiceResult();
	}
	
	/// <summary>
	/// YES and NO post OnClickQuitYes and OnClickQuitNo, which Start maps to the handlers below.
	/// </summary>
	protected virtual void confirmQuitAction()
	{		
		MessageParams mp = new MessageParams( "CreateDialog" );
		mp["Prefab"] = QuitDialogPrefab;
		mp["Text"] = "Are you sure you want to quit the current " 
						+ "game and return to the main menu?";
		mp["ChoiceOneText"] = "YES";
		mp["ChoiceTwoText"] = "NO";
		mp["ChoiceOneMessage"] = "OnClickQuitYes";
		mp["ChoiceTwoMessage"] = "OnClickQuitNo";
		
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}
	
	protected virtual void ShowQuitMenu()
	{
		isShowingQuitDialog = true;
		
		confirmQuitAction();
	}
	
	protected virtual void pauseMenuQuitButtonAction()
	{
		isShowingPauseDialog = false;
		
		ShowQuitMenu();
	}
	
	protected virtual void pauseMenuBackButtonAction()
	{
		enableUserPlay( true );
		HighlightDiceResult();
		isShowingPauseDialog = false;
	}
	
	protected virtual void ConfirmPauseAction() 
	{			
		MessageParams mp = new MessageParams( "CreateDialog" );
		mp["Prefab"] = ChoiceDialogPrefab;
		mp["Text"] = "Paused";
		mp["ChoiceOneText"] = "QUIT";
		mp["ChoiceTwoText"] = "BACK";
		mp["ChoiceOneMessage"] = "OnClickPauseQuit";
		mp["ChoiceTwoMessage"] = "OnClickPauseBack";
		
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}
	
	protected virtual void ShowPauseDialog()
	{
		isShowingPauseDialog = true;
		
		enableUserPlay(false);
		
		ConfirmPauseAction();
	}
	
	/// <summary>
	/// Reached from the menu back action through OnClickPause. It does nothing while the stats flag
	/// is set.
	/// </summary>
	public virtual void pauseButtonAction()
	{
		if( !showStatsScreen ) 
		{
			ToggleHUDButtons(false);
			ShowPauseDialog();
		}
	}
	
	public virtual void zoomPanButtonAction()
	{
		SwitchToPanAndZoom();
	}
	
	public virtual void strikerButtonAction()
	{
		SwitchToStriker();
	}
	
	/// <summary>
	/// Does nothing here; subclasses override it to show or hide their HUD controls.
	/// </summary>
	protected virtual void ToggleHUDButtons(bool enabled)
	{
	}

	private bool GetAccuracyBonusVisibility()
	{
		bool showIt                                           = true;
		if (accuracyTokensAllowed && showIt)
		{
			return true;
		}
		return false;
	}
	
	//UTIL
	public static void SetActiveRecursively( GameObject rootObject, bool active )
	{
		// Visits the root and then each descendant depth-first, setting every object's own active
		// flag rather than only the root's.
		rootObject.SetActive( active );
		
		foreach( Transform child in rootObject.transform )
		{
			SetActiveRecursively( child.gameObject, active );
		}
	}

    /// <summary>
    /// The quit flag is cleared only after the chosen action has run.
    /// </summary>
    public virtual void OnClickQuitYes(MessageParams mp)
    {
        quitMenuYesButtonAction();
		isShowingQuitDialog = false;
    }

    public virtual void OnClickQuitNo(MessageParams mp)
    {
        quitMenuNoButtonAction();
        isShowingQuitDialog = false;
    }

    public virtual void OnClickPauseQuit(MessageParams mp)
    {
        pauseMenuQuitButtonAction();
    }

	public void OnClickPause()
	{
		pauseButtonAction();
	}
	
    public virtual void OnClickPauseBack(MessageParams mp)
    {
        pauseMenuBackButtonAction();
    }
	
    /// <summary>
    /// Unpauses before exiting, so both the tournament's delayed Invoke and the next screen run at
    /// normal speed.
    /// </summary>
    public virtual void OnClickBackStatsDialog(MessageParams mp)
    {
	    Instance.PauseGame(false);
    	SendAnalyticForGameOver();
        ExitGame(true);
    }
	
	public void OnCheatButtonClicked()
	{		
		onCheatButtonAction();
	}
	
	protected virtual void OnDismissCantCheatDialog(MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Canceled_Cheat");
	}

	protected virtual void OnBuyTicketsClicked( MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Buy_Tickets");
	}

	protected virtual void OnCancelBuyTicketsClicked(MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Cancel_Buy_Tickets");
	}
	
	/// <summary>
	/// OnRedeemSuccess reaches this through a posted message. Multiplayer and tournament games show
	/// a 3-second timed dialog; other games show an alert.
	/// </summary>
	protected virtual void OnBuyAccuracyBonusClicked( MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Buy_Cheat");
		Log.t("GameController", "CHEATING!");
		if(GameTypeIsMultiplayer(true))
			DialogManager.Instance.ShowTimedDialog(3, "Accuracy bonus will be applied to your next shot.");
		else
			DialogManager.Instance.ShowAlert("Accuracy bonus will be applied to your next shot.");
	}
	
	protected virtual void OnCancelBuyAccuracyBonusClicked(MessageParams mp)
	{
		ValtelorAPI.SendAnalytic("Cancel_Buy_Cheat");		
	}
	
	/// <summary>
	/// The cost shown comes from AppSettings.PerHintTicketCost, and PURCHASE posts USE_TICKETS.
	/// </summary>
	protected virtual void onCheatButtonAction()
	{
		ShowUseTicketsDialog("Would you like to spend " + MenuManager.Instance.AppSettings.PerHintTicketCost.ToString() + " coins on an accuracy token?");
	}

	public void OnNotEnoughTicketsForRedeem()
	{
		// Acts only when the balance is below the cost. With a cost of 10, a balance of 7 shows a
		// dialog and a balance of 10 does nothing. Multiplayer and tournament games get an info
		// dialog; other games are offered a purchase.
		if (MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < MenuManager.Instance.AppSettings.PerHintTicketCost)
		{
			if (GameTypeIsMultiplayer(true))
			{
				onNotEnoughTicketsMPAction();
			} 
			else
			{
				onNotEnoughTicketsStandardAction();
			}
		}
	}
	
	protected virtual void onNotEnoughTicketsMPAction()
	{
		ShowInfoDialog("Sorry, you do not have enough coins to purchase an accuracy token, please purchase more from the shop before starting your next multiplayer game.\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString());
	}
	
	protected virtual void onNotEnoughTicketsStandardAction()
	{				
		ShowBuyTicketsDialog("You do not have enough coins to purchase an accuracy token. Would you like to purchase more coins now?\n\nCoins: " + MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable.ToString());
	}

	//intermediate listeners
	protected virtual void ShowUseTicketsDialog(string text)
	{
		MessageParams mp = new MessageParams( "CreateDialog" );
		mp["Prefab"] = ChoiceDialogPrefab;
		mp["Text"] = text;
		// Choosing PURCHASE runs UseTicketsForAccuracyToken, whose result comes back through the
		// redeem events attached in Start.
		mp["ChoiceOneMessage"] = USE_TICKETS;
		mp["ChoiceOneText"] = "PURCHASE";
		mp["ChoiceTwoMessage"] = "OnCancelBuyAccuracyBonusClicked";
		mp["ChoiceTwoText"] = "CANCEL";
		
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}

	protected virtual void ShowBuyTicketsDialog(string text)
	{
		MessageParams mp = new MessageParams( "CreateDialog" );
		mp["Prefab"] = ChoiceDialogPrefab;
		mp["ChoiceOneText"] = "BUY";
		mp["ChoiceOneMessage"] = BUY_TICKETS;
		mp["ChoiceTwoText"] = "CANCEL";
		mp["ChoiceTwoMessage"] = "OnCancelBuyTicketsClicked";
		mp["Text"] = text;

		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}

	protected virtual void ShowInfoDialog(string text)
	{		
		MessageParams mp = new MessageParams( "CreateDialog" );
		mp["Prefab"] = InfoDialogPrefab;
		mp["Text"] = text;
		mp["ButtonText"] = "OK";
		mp["ButtonMessage"] = "OnDismissCantCheatDialog";
		
		MessengerService.Instance.PostMessage( mp, MessageMode.Immediate );
	}

	/// <summary>
	/// Sends the hint use through HintExtension; success, invalid, failure and exception results
	/// arrive at the handlers in the Tickets region.
	/// </summary>
	protected virtual void UseTicketsForAccuracyToken( MessageParams msg )
	{
		hintExtension.SendUsedHint("fs_accuracy_token");
	}

	protected virtual void BuyTicketsForAccuracyToken( MessageParams msg )
	{
		hintExtension.HackQuickPurchase(true);
	}

	public virtual bool IsLocalDeviceLeftSide()
	{
		return true;
	}
	
	//helpers
	
	public void SendScoresForGame()
	{
		// Update calls this when the match ends. Tournaments run both tournament scoring and the
		// status update; other games use standard scoring.
		if (!scoresSent)
		{
			if (GameTypeIsTournament())
			{
				HandleTournamentScoring();
				HandleTournamentStatus();
			}
			else
			{
				HandleStandardScoring();
			}
			scoresSent = true;
		}
	}

	protected virtual void HandleStandardScoring()
	{	
		// A win or loss is judged by activeTeam.wonGame, and the time is rounded up: 61.2 seconds
		// is reported as 62.
		int mLeftScore  = leftSide_Team.GetScore();
		int mRightScore = rightSide_Team.GetScore();
		
		if (Instance.activeTeam.wonGame)
		{
			ScoreHandler.Instance.ScoreLevelOnWin(gameType, Instance.activeTeam, Mathf.CeilToInt(timer.time));
		}
		else
		{
			ScoreHandler.Instance.ScoreLevelOnLoss(gameType, Instance.activeTeam, Mathf.CeilToInt(timer.time));			
		}
	}
	
	/// <summary>
	/// Example: in a TOURNAMENT game, true returns true and false returns false.
	/// </summary>
	public virtual bool GameTypeIsMultiplayer(bool checkTournamentAlso)
	{
		bool result = gameType == ScoreHandler.GameType.MULTIPLAYER;
		
		if(checkTournamentAlso)
			result = result || gameType == ScoreHandler.GameType.TOURNAMENT;
	
		return result;
	}
	
	public virtual bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		bool result = gameType == ScoreHandler.GameType.SINGLE_PLAYER;
		
		if(checkTournamentAlso)
			result = result || gameType == ScoreHandler.GameType.TOURNAMENT;
	
		return result;
	}
	
	
	public virtual bool GameTypeIsTournament()
	{
		bool result = gameType == ScoreHandler.GameType.TOURNAMENT;
			
		return result;
	}
	
	private void AttachTournamentScoringEventHandlers()
	{
		// Detaching first keeps a repeated attach from subscribing twice; removing a handler that
		// is not attached does nothing.
		DetachTournamentScoringEventHandlers();
		
		ValtelorAPI.onSendTournamentScoreSuccess += OnSendTournamentScoreSuccess;
		ValtelorAPI.onSendTournamentScoreInvalid += OnSendTournamentScoreInvalid;
		ValtelorAPI.onSendTournamentScoreFailure += OnSendTournamentScoreFailure;
		ValtelorAPI.onSendTournamentScoreException += OnSendTournamentScoreException;
	}
	
	private void DetachTournamentScoringEventHandlers()
	{
		ValtelorAPI.onSendTournamentScoreSuccess -= OnSendTournamentScoreSuccess;
		ValtelorAPI.onSendTournamentScoreInvalid -= OnSendTournamentScoreInvalid;
		ValtelorAPI.onSendTournamentScoreFailure -= OnSendTournamentScoreFailure;
		ValtelorAPI.onSendTournamentScoreException -= OnSendTournamentScoreException;	
	}
	
	/// <summary>
	/// The left team is entry 0 and the right team entry 1. Points are the units that reached the
	/// base, and timeTaken is fixed at 1.
	/// </summary>
	private void SendTournamentScores()
	{
		FFTournamentSettings settings = SingletonScript<TournamentSingleton>.Instance.CurrentSettings as FFTournamentSettings;
		
		ScoreResponse[] scores = new ScoreResponse[2];
		
		ScoreResponse data = new ScoreResponse();
		data.accountId = leftSide_Team.accountId;
		data.points = leftSide_Team.unitsReachedBase;
		data.timeTaken = 1;
		scores[0] = data;
		
		data = new ScoreResponse();
		data.accountId = rightSide_Team.accountId;
		data.points = rightSide_Team.unitsReachedBase;
		data.timeTaken = 1;
		scores[1] = data;
		
		ValtelorAPI.SendTournamentScore(settings, scores);
	}
	
	private void OnSendTournamentScoreSuccess(ValtelorResponse response)
	{
		Log.d(response.getMessage());
	}
	
	
	private void OnSendTournamentScoreInvalid(ValtelorResponse response)
	{
		Log.d(response.getMessage());
	}
	
	private void OnSendTournamentScoreFailure(string error)
	{
		Log.e(error);
	}
	
	private void OnSendTournamentScoreException(Exception ex)
	{
		Log.e("EXCEPTION", ex);
	}
	public void AddStatusUpdater( IGameStatusUpdater updater ){
	    updaters.Add(updater);
	}
    
	public void ReleaseStatusUpdaters(){
	    updaters.Clear();
	}
	
	/// <summary>
	/// Runs only when stateLoggingActivated is set. Adding to a null string in C# treats it as
	/// empty, so each updater adds one line. With no updaters the string stays null and nothing is
	/// sent.
	/// </summary>
	private void StatusUpdate(){
		
		if(!stateLoggingActivated)return;
		
		string statusString=null;
	    
	    foreach( IGameStatusUpdater updater in updaters){
	       statusString += updater.GetStatusString()+"\n";
	    }
	    
	    if(!string.IsNullOrEmpty(statusString)){
			ValtelorAPI.SendAnalytic("GameState",statusString);
			Log.d(statusString);
		}
	}
	 
	public string GetStatusString(){
	    return string.Empty;
	}

	protected virtual void SendAnalyticForCompletion()
	{
		ValtelorAPI.SendAnalytic("Pass_Complete");
	}

	protected virtual void SendAnalyticForIncompletion()
	{
		ValtelorAPI.SendAnalytic("Pass_Incomplete");
	}

	protected virtual void SendAnalyticForGoal()
	{
		ValtelorAPI.SendAnalytic("Goal");
	}

	protected virtual void SendAnalyticForShot()
	{
		ValtelorAPI.SendAnalytic("Shot");
	}

	protected virtual void SendAnalyticForTurnover()
	{
		ValtelorAPI.SendAnalytic("Turnover");
	}

	protected virtual void SendAnalyticForPenalty()
	{
		ValtelorAPI.SendAnalytic("Penalty");
	}

	protected virtual void SendAnalyticForQuit()
	{
		ValtelorAPI.SendAnalytic("Quit");
	}

	/// <summary>
	/// Only periods 1 and 2 send an event; any other value sends nothing.
	/// SendAnalyticForPeriodComplete below follows the same rule.
	/// </summary>
	protected virtual void SendAnalyticForPeriodStart(int period)
	{
		switch (period)
		{
			case 1:
				ValtelorAPI.SendAnalytic("1st_Half_Start");
				break;
			case 2:
				ValtelorAPI.SendAnalytic("2nd_Half_Start");
				break;
		}
	}

	protected virtual void SendAnalyticForPeriodComplete(int period)
	{
		switch (period)
		{
			case 1:
				ValtelorAPI.SendAnalytic("1st_Half_Complete");
				break;
			case 2:
				ValtelorAPI.SendAnalytic("2nd_Half_Complete");
				break;
		}
	}

	protected virtual void SendAnalyticForGameOver()
	{
		ValtelorAPI.SendAnalytic("Game_Over");
	}

	#region Tickets

	private void DetachRedeemTicketHandlers()
	{
		ValtelorAPI.TicketAPI.onRedeemTicketSuccess -= OnRedeemSuccess;
		ValtelorAPI.TicketAPI.onRedeemTicketInvalid -= OnRedeemInvalid;
		ValtelorAPI.TicketAPI.onRedeemTicketFailure -= OnRedeemError;
		ValtelorAPI.TicketAPI.onRedeemTicketException -= OnRedeemException;
	}

	/// <summary>
	/// Attached in Start and removed in OnDestroy through DetachRedeemTicketHandlers.
	/// </summary>
	private void AttachRedeemTicketHandlers()
	{
		ValtelorAPI.TicketAPI.onRedeemTicketSuccess += OnRedeemSuccess;
		ValtelorAPI.TicketAPI.onRedeemTicketInvalid += OnRedeemInvalid;
		ValtelorAPI.TicketAPI.onRedeemTicketFailure += OnRedeemError;
		ValtelorAPI.TicketAPI.onRedeemTicketException += OnRedeemException;		
	}
	
	/// <summary>
	/// The posted message goes through MessageListener to OnBuyAccuracyBonusClicked, which confirms
	/// the bonus to the player.
	/// </summary>
	private void OnRedeemSuccess(ProfileResponse response)
	{
		Extensions.PostMessage("OnBuyAccuracyBonusClicked");		
	}

	/// <summary>
	/// Hands OnNotEnoughTicketsForRedeem to the alert; that method then checks the balance itself
	/// before showing anything.
	/// </summary>
	private void OnRedeemInvalid(ValtelorResponse response)
	{
		DialogManager.Instance.ShowAlert(response.getMessage(), OnNotEnoughTicketsForRedeem);
	}

	private void OnRedeemError(string error)
	{
		DialogManager.Instance.ShowAlert(error);
	}

	private void OnRedeemException(Exception e)
	{
		Debug.LogException(e);
	}


	#endregion //redemption

	#region Public Methodes & Accessors

	/// <summary>
	/// Example: a TerrainSize of (200, 50, 100) with an offset of (5, 0, 5) gives x and z extents
	/// of 95 and 45 around the origin. Replacing y with half of float.MaxValue means height never
	/// limits the bounds.
	/// </summary>
	public Bounds GetTerrainBounds()
	{
		Vector3 terrainSize = settings.TerrainSize;
		terrainSize.y = float.MaxValue / 2f;
		
		Bounds terrainBounds = new Bounds(Vector3.zero, terrainSize);
		terrainBounds.extents -= settings.terrainEdgeOffset;
		return terrainBounds;
	}

	#endregion // Public Methods & Accessors
}
