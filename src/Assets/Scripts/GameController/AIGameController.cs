/*
 * Game controller for play against the computer, with the right-side team treated as the AI. The
 * HUD is switched off on the AI's turn, analytics go out only on the left side's turn in single
 * player or tournament games, and the game never counts as multiplayer.
 */
using UnityEngine;

public class AIGameController : GameController
{
	const float _FLICK_STRIKER_AFTER_TIME = 4.0f;

	public AIGameController() : base() {}
	
	public override void Start()
	{
		int aiSkillLevel = PlayerPrefs.GetInt("AI_SKILL_LEVEL", 0);
		int tempNumberForRandom = UnityEngine.Random.Range(1, 100 + 1) % 5;
		
		switch (aiSkillLevel)
		{
		case 1:	
			tempNumberForRandom += 80;
			break;
		case 2:
			tempNumberForRandom += 85;
			break;
		case 3:
			tempNumberForRandom += 90;
			break;
		default:
			tempNumberForRandom += 75;
			break;
		}
		
		base.Start();
	}
	
	protected override bool ShouldReturnFromEndOfPeriod()
	{
		// Tournament games count here too, since the check passes true.
		return GameTypeIsSinglePlayer(true);
	}
	
	protected override void ToggleHUDButtons(bool enabled)
	{
		//check to see if this is the AI's turn, if it is then turn off HUD buttons.
		//other wise send the value passed in.
		
		if (this.activeTeam == this.rightSide_Team)
		{
			// The right side is the AI, so the human gets no HUD buttons on its turn whatever the
			// caller asked for.
			enabled = false;
		}

		base.ToggleHUDButtons(enabled);
	}

	public override void DiceAnimationCompleted(bool checkForTackle)
	{
		base.DiceAnimationCompleted( checkForTackle );
	}
	
	protected override void quitMenuYesButtonAction()
	{
		if (GameTypeIsSinglePlayer(true))
		{
			// The second argument is true only when the left side has strictly more units at base;
			// a tie reports false.
			scoreHandler.OnQuit(gameType, leftSide_Team.unitsReachedBase > rightSide_Team.unitsReachedBase);
		}
		
		base.quitMenuYesButtonAction();
	}
	
	protected override void SendAnalyticForCompletion()
	{
		// Only the human's actions are reported: analytics are dropped on the AI's turn and
		// outside single player or tournament games; every SendAnalytic override below uses this
		// same gate.
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForCompletion();
		}
	}

	protected override void SendAnalyticForIncompletion()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForIncompletion();
		}
	}

	protected override void SendAnalyticForGoal()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForGoal();
		}
	}
	
	protected override void SendAnalyticForShot()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForShot();
		}
	}
	
	protected override void SendAnalyticForTurnover()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForTurnover();
		}
	}

	protected override void SendAnalyticForPenalty()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForPenalty();
		}
	}
	
	protected override void SendAnalyticForQuit()
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForQuit();
		}
	}
	
	protected override void SendAnalyticForPeriodStart(int period)
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForPeriodStart(period);
		}
	}
	
	protected override void SendAnalyticForPeriodComplete(int period)
	{
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForPeriodComplete(period);
		}
	}
	
	protected override void SendAnalyticForGameOver()
	{	
		if (GameTypeIsSinglePlayer(true) && this.activeTeam == this.leftSide_Team)
		{
			base.SendAnalyticForGameOver();
		}
	}

	public override bool GameTypeIsMultiplayer(bool checkTournamentAlso)
	{
		// Always false, whatever the argument, so code asking this controller never takes a
		// multiplayer path.
		return false;
	}
	
	public override bool GameTypeIsSinglePlayer(bool checkTournamentAlso)
	{
		bool isSinglePlayer = (this.gameType == ScoreHandler.GameType.SINGLE_PLAYER);
		if (checkTournamentAlso)
		{
			// With the flag set a TOURNAMENT game also counts; for example a tournament gives
			// false with false and true with true.
			isSinglePlayer |= (this.gameType == ScoreHandler.GameType.TOURNAMENT);
		}
		return isSinglePlayer;
	}
}
