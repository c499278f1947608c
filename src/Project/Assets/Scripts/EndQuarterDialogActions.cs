/*
 * Fills an end-of-period dialog with both teams' names, logos and one stat, and titles it from the
 * period number passed in. OnEnable finds the two Team objects by their scene names and reads
 * their leagues from PlayerPrefs, while Setup takes the back message and period from
 * MessageParams. Pressing back posts the stored message at once and destroys the dialog.
 */
using UnityEngine;

public class EndQuarterDialogActions : MonoBehaviour
{
	/// <summary>
	/// Parameter keys that Setup reads from the MessageParams.
	/// </summary>
	public const string BACK_MSG = "BackMessage";
	public const string CURRENT_PERIOD = "CurrentQuarter";
	private const string decimalFormat = "0.00";

	public UILabel Title;
	
	public UILabel			LTeamName;
	public string			LTeamLeague;
	public UISprite			LTeamLogo;
	public UILabel 			LStat1;
	public UILabel 			LStat2;
	public UILabel 			LStat3;
	public UILabel 			LStat4;
	public UILabel 			LStat5;
	public UILabel 			LStat6;
	
	public UILabel			RTeamName;
	public string			RTeamLeague;
	public UISprite			RTeamLogo;
	public UILabel 			RStat1;
	public UILabel 			RStat2;
	public UILabel 			RStat3;
	public UILabel 			RStat4;
	public UILabel 			RStat5;
	public UILabel 			RStat6;
	

	public UIButton BackButton;
	public UILabel BackButtonLabel;
	
	private Team leftTeam;
	private Team rightTeam;

	private 	string 			backMessage;
	private 	int				currentPeriod;

	public void Setup(MessageParams mp)
	{
		backMessage = mp.GetParameter<string>(BACK_MSG);
		currentPeriod = mp.GetParameter<int>(CURRENT_PERIOD);

		// Period 1 gives "Half Time", period 2 gives "End of Game" with a DONE button, and any
		// other value gives "End of Period".
		if (currentPeriod == 1)
		{
			Title.text = "Half Time";
			BackButtonLabel.text = "BACK";
		}
		else if (currentPeriod == 2)
		{
			Title.text = "End of Game";
			BackButtonLabel.text = "DONE";
		}
		else
		{
			Title.text = "End of Period";
			BackButtonLabel.text = "BACK";
		}
	}
	
	void OnEnable()
	{
		// Needs scene objects named exactly LeftSide_Team and RightSide_Team; the league read from
		// PlayerPrefs chooses the atlas before the sprite name is set.
		leftTeam = GameObject.Find("LeftSide_Team").GetComponent<Team>();
		LTeamName.text = leftTeam.GetUserName();
		LTeamLeague = PlayerPrefs.GetString("1_USER_LEAGUE");
		LTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(LTeamLeague);
		LTeamLogo.spriteName = leftTeam.GetMascot();

		// Of the six stat labels per side, only the fifth is filled, with the count of units that
		// reached the enemy base.
		LStat5.text = leftTeam.GetMyUnitsReachedEnemyBase().ToString();
		
		rightTeam = GameObject.Find("RightSide_Team").GetComponent<Team>();
		RTeamName.text = rightTeam.GetUserName();
		RTeamLeague = PlayerPrefs.GetString("2_USER_LEAGUE");
		RTeamLogo.atlas = SingletonScript<MascotAtlasHelper>.Instance.GetMascotUIAtlasForLeague(RTeamLeague);
		RTeamLogo.spriteName = rightTeam.GetMascot();

		RStat5.text = rightTeam.GetMyUnitsReachedEnemyBase().ToString();
		
		BackButton.isEnabled = true;
	}

	public void OnClickBack()
	{
		Debug.Log("OnClickBack EndQuarterMenu");

		// The message is posted before the dialog destroys itself.
		MessengerService.Instance.PostMessage(backMessage, MessageMode.Immediate);
		Destroy(gameObject);
	}
}
