/*
 * Extends the game controller for networked matches so that pause and quit stay in step across
 * devices. Local pause, back and quit actions send a numeric condition code through messageSender,
 * and ReceivedMessage turns incoming codes back into the same actions. receivedMessageToPause and
 * receivedMessageToQuit record that the other device started a pause or quit; this suppresses some
 * outgoing messages and disables dialog choices. teamController decides whether this device holds
 * the active side, which gates touch input, HUD buttons, quit-dialog choices and most analytics.
 */
using UnityEngine;
using System.Collections;

public class MPGameController : GameController 
{
	
	private const string _OTHER_PLAYERS_PAUSED_THE_GAME = "Other Players paused the game";
	private const string _OTHER_PLAYERS_EXITED_THE_GAME = "Other Players exited the game";
	
	/// <summary>
	/// These values travel as the second message field and run 0 to 4 in declared order, so
	/// reordering them changes what the other device decodes.
	/// </summary>
	public enum GameControllerMessageConditions
	{
		PAUSE_GAME = 0,
		EXIT_PAUSE,
		EXIT_GAME,
		EXIT_GAME_CONFIRMED,
		EXIT_GAME_DECLINED
	}
	
	public MessageHandler messageSender;
	public MPTeamController teamController;
	public iPhoneTouchListner touchListner;
	
	private bool receivedMessageToQuit = false;
	private bool receivedMessageToPause = false;

	public GameObject PauseDialogPrefab;

	
	/// <summary>
	/// Registers a terminateGame action that runs the quit path, and hides the pause dialog
	/// whenever the reconnection manager reports a lost connection.
	/// </summary>
	public override void Start() 
	{
		base.Start();
		messageListener.AddMessageAction("terminateGame", msg => showTerminateGameDialog());
		FFReConnectionMgr.Instance.onLostConnection += HidePauseMenu;
		FFReConnectionMgr.Instance.ffpfControllerDelegator();
	}

	/// <summary>
	/// Checks that the reconnection singleton still exists before removing the handler that Start
	/// added.
	/// </summary>
	public override void OnDestroy ()
	{
		base.OnDestroy ();
		if (SingletonScript<FFReConnectionMgr>.InstanceExists()) {
			FFReConnectionMgr.Instance.onLostConnection -= HidePauseMenu;
		}
	}
	
	private void HidePauseMenu()
	{
		Extensions.PostMessage("HidePauseDialog");
	}

	protected override void ResetAllAfterEndHalf()
	{
		base.ResetAllAfterEndHalf();
	}
	
	#region Pre-Game

	/// <summary>
	/// Switches the team controller first, then runs the base switch.
	/// </summary>
	public override void switchTeam(Vector3 strikerPosition, bool showDice)
	{
		teamController.switchTeam();
		base.switchTeam(strikerPosition, showDice);
	}
	
	public override void ShowDice()
	{
		base.ShowDice();
		sendSynchronizeMessage();
	}

	/// <summary>
	/// Sends a synchronize message with no parameters under this controller's listener ID.
	/// MessageHandler then stops delivering messages until synchronizationDone reports true.
	/// </summary>
	public void sendSynchronizeMessage()
	{
		ArrayList parameters = new ArrayList();
		messageSender.sendSynchronizeMessage(messageListnerID, parameters);
	}
		
	/// <summary>
	/// Calls the base quit directly, skipping this class's override, so no score report or
	/// EXIT_GAME_CONFIRMED message is sent.
	/// </summary>
	public void showTerminateGameDialog()
	{
		base.quitMenuYesButtonAction();
	}
	
	#endregion
	
	#region HUD Menu
	
	/// <summary>
	/// These MessageParams overloads just forward to the parameterless overrides.
	/// </summary>
	private void quitMenuNoButtonAction(MessageParams msg)
	{
		quitMenuNoButtonAction();
	}
	
	/// <summary>
	/// After the base handling, tells the other device the quit was declined, unless a remote
	/// EXIT_GAME is pending.
	/// </summary>
	protected override void quitMenuNoButtonAction()
	{
		base.quitMenuNoButtonAction();
		
		if (!receivedMessageToQuit)
		{
			ArrayList parameters = new ArrayList();
			int id = (int)GameControllerMessageConditions.EXIT_GAME_DECLINED;
			parameters.Add(string.Empty + id);
			messageSender.sendMessage(messageListnerID, parameters);
		}
	}
	
	private void quitMenuYesButtonAction(MessageParams msg)
	{
		quitMenuYesButtonAction();
	}
	
	/// <summary>
	/// In multiplayer or tournament games, reports the result to scoreHandler before leaving. The
	/// base quit is deferred 0.5 seconds by Invoke, so the EXIT_GAME_CONFIRMED message below goes
	/// out first.
	/// </summary>
	protected override void quitMenuYesButtonAction()
	{		
		if (GameTypeIsMultiplayer(true))
		{
			bool won = false;
			// The device team wins only with strictly more units reached base than the other side:
			// for example, 3 against 2 wins, and a 2–2 tie reports false.
			if (leftSide_Team == teamController.getDeviceTeam())
			{
				won = (leftSide_Team.unitsReachedBase > rightSide_Team.unitsReachedBase);
			}
			else
			{
				won = (rightSide_Team.unitsReachedBase > leftSide_Team.unitsReachedBase);
			}
			scoreHandler.OnQuit(gameType, won);
		}
		// Invoke looks the method up by name, so renaming BaseQuitMenuYesButtonAction would
		// quietly stop the deferred quit.
		Invoke("BaseQuitMenuYesButtonAction", 0.5f);
		
		if (!receivedMessageToQuit)
		{
			ArrayList parameters = new ArrayList();
			int id = (int)GameControllerMessageConditions.EXIT_GAME_CONFIRMED;
			parameters.Add(string.Empty + id);
			messageSender.sendMessage(messageListnerID, parameters);
		}
	}
	
	private void BaseQuitMenuYesButtonAction()
	{
		base.quitMenuYesButtonAction();
	}	
	
	/// <summary>
	/// The isShowingQuitDialog guard makes repeated calls post only one dialog. The pause dialog is
	/// hidden first, and both choices are disabled on a device that does not hold the active team.
	/// </summary>
	protected override void ShowQuitMenu()
	{
		if (!isShowingQuitDialog)
		{
			Extensions.PostMessage("HidePauseDialog");

			MessageParams mp = new MessageParams("CreateDialog");
			mp["Prefab"] = QuitDialogPrefab;
			mp["Text"] = "Are you sure you want to quit the current game and return to the main menu?";
			mp["ChoiceOneText"] = "YES";
			mp["ChoiceTwoText"] = "NO";
			mp["ChoiceOneMessage"] = "OnClickQuitYes";
			mp["ChoiceTwoMessage"] = "OnClickQuitNo";

			if (teamController.getIsActiveTeamOnDevice())
			{
				mp["ChoiceOneEnabled"] = true;
				mp["ChoiceTwoEnabled"] = true;
			}
			else
			{
				mp["ChoiceOneEnabled"] = false;
				mp["ChoiceTwoEnabled"] = false;
			}

			MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);

			isShowingQuitDialog = true;
		}
	}
	
	/// <summary>
	/// If the pause came from the other device, hides the pause dialog and shows an alert with the
	/// base quit as its callback. Otherwise it sends EXIT_GAME so the other device records a
	/// pending quit.
	/// </summary>
	protected override void pauseMenuQuitButtonAction()
	{
		base.pauseMenuQuitButtonAction();
		
		if (receivedMessageToPause)
		{
			receivedMessageToPause = false;
			
			Extensions.PostMessage("HidePauseDialog");

			DialogManager.Instance.ShowAlert(_OTHER_PLAYERS_EXITED_THE_GAME, base.quitMenuYesButtonAction);
		}
		else
		{
			ArrayList parameters = new ArrayList();
			int id = (int)GameControllerMessageConditions.EXIT_GAME;
			parameters.Add(string.Empty + id);
			messageSender.sendMessage(messageListnerID, parameters);
		}
	}
	
	/// <summary>
	/// Mirrors the quit path: a remotely started pause just clears its flag and closes the dialog,
	/// while a local pause sends EXIT_PAUSE.
	/// </summary>
	protected override void pauseMenuBackButtonAction()
	{
		base.pauseMenuBackButtonAction();
		
		if (receivedMessageToPause)
		{
			receivedMessageToPause = false;
			Extensions.PostMessage("HidePauseDialog");
		}
		else
		{
			ArrayList parameters = new ArrayList();
			int id = (int)GameControllerMessageConditions.EXIT_PAUSE;
			parameters.Add(string.Empty + id);
			messageSender.sendMessage(messageListnerID, parameters);
		}
	}
	
	/// <summary>
	/// Both pause choices are disabled on the device that received the pause, so only the device
	/// that paused can quit or resume.
	/// </summary>
	protected override void ConfirmPauseAction()
	{

		MessageParams mp = new MessageParams("ShowPauseDialog");
		mp["Text"] = "Paused";
		mp["ChoiceOneText"] = "QUIT";
		mp["ChoiceTwoText"] = "BACK";
		mp["ChoiceOneMessage"] = "OnClickPauseQuit";
		mp["ChoiceTwoMessage"] = "OnClickPauseBack";

		if (receivedMessageToPause)
		{
			mp["ChoiceOneEnabled"] = false;
			mp["ChoiceTwoEnabled"] = false;
		}
		else
		{
			mp["ChoiceOneEnabled"] = true;
			mp["ChoiceTwoEnabled"] = true;
		}
		MessengerService.Instance.PostMessage(mp, MessageMode.Immediate);
	}
	
	/// <summary>
	/// Sends PAUSE_GAME only for a local pause. A remote pause arrives with receivedMessageToPause
	/// already set, which stops it from being sent back.
	/// </summary>
	public override void pauseButtonAction()
	{
		base.pauseButtonAction();
		
		if (!receivedMessageToPause)
		{
			ArrayList parameters = new ArrayList();
			int id = (int)GameControllerMessageConditions.PAUSE_GAME;
			parameters.Add(string.Empty + id);
			messageSender.sendMessage(messageListnerID, parameters);
		}
	}
	
	#endregion
	
	#region ActionController
	
	/// <summary>
	/// Touch input is always disabled first, then re-enabled only when play is enabled and this
	/// device holds the active team.
	/// </summary>
	public override void enableUserPlay(bool enabled)
	{
		base.enableUserPlay(enabled);
		touchListner.DisableTouchInput();
		if (enabled && teamController.getIsActiveTeamOnDevice())
		{
			touchListner.EnableTouchInput();
		}
	}

	/// <summary>
	/// A request to enable is downgraded to disable when this device does not hold the active team;
	/// a request to disable passes through unchanged.
	/// </summary>
	protected override void ToggleHUDButtons(bool enabled)
	{
		if(enabled)	enabled = teamController.getIsActiveTeamOnDevice();
		base.ToggleHUDButtons(enabled);
	}
	#endregion
	
	#region StatsDialog
	
	/// <summary>
	/// Sends the synchronize message before the base handler closes the stats dialog.
	/// </summary>
	public override void OnClickBackStatsDialog(MessageParams mp)
	{
		sendSynchronizeMessage();
		base.OnClickBackStatsDialog(mp);
	}
	
	#endregion
	
	#region MessageListener

	/// <summary>
	/// Expects parameters[0] to equal this listener's ID and parameters[1] to be a condition code.
	/// Anything shorter or unparsable is ignored, and an unknown code matches no case. For example,
	/// "5/1" reaching listener 5 acts as EXIT_PAUSE.
	/// </summary>
	public override void ReceivedMessage(ArrayList parameters)
	{
		int senderID;
		int conditionID;
		if (parameters.Count < 2 || !int.TryParse(string.Empty + parameters[0], out senderID) || messageListnerID != senderID)
		{
			return;
		}
		if (!int.TryParse(string.Empty + parameters[1], out conditionID))
		{
			return;
		}
		GameControllerMessageConditions condition = (GameControllerMessageConditions)conditionID;
		
		switch (condition)
		{
		case GameControllerMessageConditions.PAUSE_GAME:
			receivedMessageToPause = true;
			pauseButtonAction();
			break;
		case GameControllerMessageConditions.EXIT_PAUSE:
			pauseMenuBackButtonAction();
			break;
		// Only records the remote quit, which stops this device from sending its own confirm or
		// decline message.
		case GameControllerMessageConditions.EXIT_GAME:
			receivedMessageToQuit = true;
			break;
		// Runs the pause-menu quit path, which shows the exit alert when the pause came from the
		// other device.
		case GameControllerMessageConditions.EXIT_GAME_CONFIRMED:
			pauseMenuQuitButtonAction();
			break;
		// Clears the pending quit, then closes the pause as if back had been pressed.
		case GameControllerMessageConditions.EXIT_GAME_DECLINED:
			receivedMessageToQuit = false;
			pauseMenuBackButtonAction();
			break;
		}
	}
	
	#endregion

	#region ANALYTICS

	/// <summary>
	/// This event, like incompletion, goal, shot, turnover and penalty, is sent only in multiplayer
	/// or tournament games and only from the device holding the active team.
	/// </summary>
	protected override void SendAnalyticForCompletion()
	{
		    
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForCompletion();
		}
	}
	
	protected override void SendAnalyticForIncompletion()
	{
	
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForIncompletion();
		}
	}
	
	protected override void SendAnalyticForGoal()
	{
	
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForGoal();
		}
	}
	
	protected override void SendAnalyticForShot()
	{
	
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForShot();
		}
	}
	
	protected override void SendAnalyticForTurnover()
	{
	
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForTurnover();
		}
	}
	protected override void SendAnalyticForPenalty()
	{
	
		
		if(GameTypeIsMultiplayer(true) && teamController.getIsActiveTeamOnDevice())
		{
			base.SendAnalyticForPenalty();
		}
		
	}
	
	/// <summary>
	/// Quit and game-over analytics check only the game type, not which team is active.
	/// </summary>
	protected override void SendAnalyticForQuit()
	{
		if(GameTypeIsMultiplayer(true))
		{
			base.SendAnalyticForQuit();
		}
	}
	
	protected override void SendAnalyticForPeriodStart(int period)
	{

		base.SendAnalyticForPeriodStart(period);
	}
	
	protected override void SendAnalyticForPeriodComplete(int period)
	{
		
		base.SendAnalyticForPeriodComplete(period);
	}
	
	protected override void SendAnalyticForGameOver()
	{
		if(GameTypeIsMultiplayer(true))
		{
			base.SendAnalyticForGameOver();
		}
	}
	#endregion
	
	public override bool IsLocalDeviceLeftSide()
	{
		return teamController.getDeviceTeam() == leftSide_Team;
	}

	/// <summary>
	/// With checkTournamentAlso set, tournament games also count as multiplayer.
	/// </summary>
	public override bool GameTypeIsMultiplayer(bool checkTournamentAlso)
	{
		bool ret = (gameType == ScoreHandler.GameType.MULTIPLAYER);
		if (checkTournamentAlso)
		{
			ret |= gameType == ScoreHandler.GameType.TOURNAMENT;
		}
		
		return ret;
	}
	
	/// <summary>
	/// Always false here, whatever the argument.
	/// </summary>
	public override bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		return false;
	}
}
