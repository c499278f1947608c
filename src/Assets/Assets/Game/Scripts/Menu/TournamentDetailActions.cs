/*
 * Drives a tournament detail screen: on show it subscribes to ValtelorAPI events, asks the server
 * for the player's own mission invite, and falls back to a plain tournament fetch when that
 * request comes back invalid. Each success handler stores the returned MissionResponse, and most
 * then call UpdateTournamentDetail, which fills the labels, selects the details tab and decides
 * whether the join button shows. Joining goes through a confirm dialog whose OK reply comes back
 * through MessageListener. A new registration creates an invite and then updates it to ACCEPTED,
 * while a FAILED, QUIT or BUY_BACK invite is updated to BUY_BACK. The request coroutines share the
 * serverCallComplete flag, which every response handler sets, and the subscriptions are removed on
 * hide or disable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// MessageListener is required because Start registers the dialog reply names "OkBuyTickets" and
/// "OkSpendTickets" on it, and the confirm dialogs opened in OnClickJoin answer with those names.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class TournamentDetailActions : MonoBehaviour, IMenuVisibilty
{
	//game controls
	public UILabel title;
	public UILabel participants;
	public UILabel cost;
	public UILabel datetime;
	public UILabel description;
	public UILabel prize;
	public UILabel message;
	
	public UIWidget detailsWidget;
	public UIWidget roundsWidget;
	public UIWidget prizeWidget;
	public UIWidget detailsTab;
	public UIWidget roundsTab;
	public UIWidget prizeTab;
	
	public UIButton joinButton;
	public UIButton quitButton;
	
	public Texture2D prizeImageDefault;
	public UITexture prizeImage;
	
	public UIGrid roundGrid;
	public GameObject roundListPrefab;
	
	//private vars
	private long missionId;
	/// <summary>
	/// The player's own invite, taken from the latest response. Null means no invite, which makes
	/// OkSpendTickets create one and lets UpdateTournamentDetail judge open spots instead of the
	/// invite status.
	/// </summary>
	private MissionInviteResponse missionInvite;
	private MissionResponse mission;
	
	/// <summary>
	/// One flag serves all four request coroutines: each clears it and waits a frame at a time
	/// until a success, invalid, failure or exception handler sets it, so overlapping requests
	/// share the same wait.
	/// </summary>
	private bool serverCallComplete = false;
	private MessageListener listener;
	
	private string format = "MM/dd/yyyy @hh:mm tt";
	/// <summary>
	/// Depth given to the selected tab. The other tabs get one or two less so the selected one
	/// draws on top; with 5, details is 5, rounds 4 and prize 3 when details is selected.
	/// </summary>
	private int selectDepth = 5;
	private string NOT_FOUND = "No tournament details found.";
	private ImageAsset rewardImage;
	
	/// <summary>
	/// Box the prize image is scaled to fit; GetAspectRatio reads this and targetHeight.
	/// </summary>
	private int targetWidth = 720;
	private int targetHeight = 220;
	
	private HintExtension hintExtension;
	
	public void Start()
	{
		// Start runs once, so only the dialog replies and grid sorter are wired here; the API
		// events follow visibility in OnShow.
		listener = this.GetComponent<MessageListener>();
		listener.AddMessageAction("OkBuyTickets", new ListenerAction(OkBuyTickets));
		listener.AddMessageAction("OkSpendTickets", new ListenerAction(OkSpendTickets));
		// Round rows are ordered by DateSort, that is by each row's start time.
		roundGrid.onCustomSort = DateSort;
		hintExtension = GetComponent<HintExtension>();
	}
	
	/// <summary>
	/// Each call adds one subscription per event and CleanupEvents removes one, so OnShow needs to
	/// be paired with OnHide or OnDisable. It resets the view to a loading state with details on
	/// top and both buttons hidden, then requests the invite for whatever missionId was last
	/// stored.
	/// </summary>
	public void OnShow()
	{
		//register api calls
		ValtelorAPI.onGetTournamentException += OnException;
        ValtelorAPI.onGetTournamentFailure += OnFailure;
        ValtelorAPI.onGetTournamentInvalid += OnInvalid;
        ValtelorAPI.onGetTournamentSuccess += OnFindSuccess;
		ValtelorAPI.onGetMissionInviteException += OnException;
        ValtelorAPI.onGetMissionInviteFailure += OnFailure;
        // Only the invite request uses OnGetInvalid, which retries with GetTournament instead of
        // showing NOT_FOUND.
        ValtelorAPI.onGetMissionInviteInvalid += OnGetInvalid;
        ValtelorAPI.onGetMissionInviteSuccess += OnGetSuccess;
		ValtelorAPI.onCreateMissionInviteException += OnException;
        ValtelorAPI.onCreateMissionInviteFailure += OnFailure;
        ValtelorAPI.onCreateMissionInviteInvalid += OnInvalid;
        ValtelorAPI.onCreateMissionInviteSuccess += OnCreateSuccess;
		ValtelorAPI.onUpdateMissionInviteException += OnException;
        ValtelorAPI.onUpdateMissionInviteFailure += OnFailure;
        ValtelorAPI.onUpdateMissionInviteInvalid += OnInvalid;
        ValtelorAPI.onUpdateMissionInviteSuccess += OnUpdateSuccess;
		
		title.text = "Tournament Details";
		message.text = "Loading tournament details...";
		prizeImage.mainTexture = prizeImageDefault;
		detailsTab.depth = selectDepth;
		roundsTab.depth = selectDepth - 1;
		prizeTab.depth = selectDepth - 2;
		joinButton.gameObject.SetActive(false);
		quitButton.gameObject.SetActive(false);
		
		StartCoroutine(GetMissionInvite());
	}
	
	public void OnHide()
	{
		CleanupEvents();
	}
	
	public void OnDisable()
	{
		CleanupEvents();
	}
	
	private void CleanupEvents()
	{
		ValtelorAPI.onGetTournamentException -= OnException;
        ValtelorAPI.onGetTournamentFailure -= OnFailure;
        ValtelorAPI.onGetTournamentInvalid -= OnInvalid;
        ValtelorAPI.onGetTournamentSuccess -= OnFindSuccess;
		ValtelorAPI.onGetMissionInviteException -= OnException;
        ValtelorAPI.onGetMissionInviteFailure -= OnFailure;
        ValtelorAPI.onGetMissionInviteInvalid -= OnGetInvalid;
        ValtelorAPI.onGetMissionInviteSuccess -= OnGetSuccess;
		ValtelorAPI.onCreateMissionInviteException -= OnException;
        ValtelorAPI.onCreateMissionInviteFailure -= OnFailure;
        ValtelorAPI.onCreateMissionInviteInvalid -= OnInvalid;
        ValtelorAPI.onCreateMissionInviteSuccess -= OnCreateSuccess;
		ValtelorAPI.onUpdateMissionInviteException -= OnException;
        ValtelorAPI.onUpdateMissionInviteFailure -= OnFailure;
        ValtelorAPI.onUpdateMissionInviteInvalid -= OnInvalid;
        ValtelorAPI.onUpdateMissionInviteSuccess -= OnUpdateSuccess;
	}
	
	/*
	 *BUTTON EVENTS
	 */
	public void OnClickBack()
	{
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}
	
	public void OnClickJoin()
	{
		// Checks run in order: no mission, no free spots (limit 10 with 10 accepted leaves 0), no
		// profile, then tickets. With 3 tickets and a cost of 5 the buy dialog opens; otherwise
		// the spend dialog. Start registers no action for the Cancel replies.
		Debug.Log("OnClickJoin");
		if(mission == null)
		{
			return;
		}

		if(mission.availableLimit - mission.acceptedCount <= 0)
		{
			DialogManager.Instance.ShowTimedDialog(2f, "No more spots available");
			return;	
		}
		
		if(MenuManager.Instance.profiles.currentProfile == null)
		{
			DialogManager.Instance.ShowTimedDialog(2f, "Please log back in");
			return;
		}
		
		if(MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < mission.costToPlay)
		{
			DialogManager.Instance.ShowConfirm("Not enough tickets, would you like to buy enough to play?", "Buy", "OkBuyTickets", "Cancel", "CancelBuyTickets");
		}
		else
		{
			DialogManager.Instance.ShowConfirm(string.Format("Do you want to spend {0} tickets to play?", mission.costToPlay), "OK", "OkSpendTickets", "Cancel", "CancelSpendTickets");
		}
	}
	
	public void OnClickQuit()
	{
		Debug.Log("OnClickQuit");
		if(mission == null)
		{
			return;
		}
		
		// Sends QUIT for the current invite; OnUpdateSuccess then refreshes the screen from the
		// response.
		StartCoroutine(UpdateMissionInvite(MissionInviteStatus.QUIT));
	}
	
	public void OkBuyTickets(MessageParams mp)
	{
		Debug.Log("OkBuyTickets");
		// Opens the ticket purchase through the HintExtension found in Start.
		hintExtension.HackQuickPurchase(false);
	}
	
	public void OkSpendTickets(MessageParams mp)
	{
		Debug.Log("OkSpendTickets");
		// An earlier invite in BUY_BACK, FAILED or QUIT is updated to BUY_BACK. With no invite or
		// any other status a new invite is created, and OnCreateSuccess then moves it to ACCEPTED.
		if(missionInvite != null  && (missionInvite.status == MissionInviteStatus.BUY_BACK ||
		                              missionInvite.status == MissionInviteStatus.FAILED ||
		                              missionInvite.status == MissionInviteStatus.QUIT))
		{
			StartCoroutine(UpdateMissionInvite(MissionInviteStatus.BUY_BACK));
		}
		else
		{
			StartCoroutine(CreateMissionInvite());
		}
	}
	
	public void OnChangeDetailsTab()
	{
		// The tab handlers run on every toggle change, including the toggle being switched off, so
		// only the tab whose value became true rearranges the panels.
		if(UIToggle.current.value)
		{
			Debug.Log("OnChangeDetailsTab");
			detailsTab.depth = selectDepth;
			roundsTab.depth = selectDepth - 1;
			prizeTab.depth = selectDepth - 2;
			message.gameObject.SetActive(false);
			detailsWidget.gameObject.SetActive(true);
			roundsWidget.gameObject.SetActive(false);
			prizeWidget.gameObject.SetActive(false);
		}
	}
	
	public void OnChangeRoundsTab()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnChangeRoundsTab");
			if(mission != null)
			{
				// The rounds list is rebuilt from the stored mission each time this tab is
				// selected.
				FindAssignedGameLevels();
			}
			detailsTab.depth = selectDepth-1;
			roundsTab.depth = selectDepth;
			prizeTab.depth = selectDepth-1;
			message.gameObject.SetActive(false);
			detailsWidget.gameObject.SetActive(false);
			roundsWidget.gameObject.SetActive(true);
			prizeWidget.gameObject.SetActive(false);
		}
	}
	
	public void OnChangePrizeTab()
	{
		if(UIToggle.current.value)
		{
			Debug.Log("OnChangePrizeTab");
			detailsTab.depth = selectDepth-2;
			roundsTab.depth = selectDepth-1;
			prizeTab.depth = selectDepth;
			message.gameObject.SetActive(false);
			detailsWidget.gameObject.SetActive(false);
			roundsWidget.gameObject.SetActive(false);
			prizeWidget.gameObject.SetActive(true);
		}
	}
	
	public void OnSelectTournament(GameObject button)
	{
		Debug.Log("OnSelectTournament: " + button.name);
		// The button's name carries the mission id. A non-numeric name leaves missionId at 0, so
		// nothing is opened.
		long.TryParse(button.name, out missionId);
		
		if(missionId > 0)
		{
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[15], true);
		}
	}
	
	public void OnClickPrize()
	{
		Debug.Log("OnClickPrize");
		// Opens the external prize page through ValtelorIO.
		ValtelorIO.OpenURL("http://tournament-prizes.example");
	}
	
	/*
	 *VALTELOR API
	 */
	private IEnumerator GetTournament()
	{
		// Shows the loading message and hides all panels; the result arrives through OnFindSuccess
		// or an error handler, not from this coroutine.
		message.gameObject.SetActive(true);
        detailsWidget.gameObject.SetActive(false);
		roundsWidget.gameObject.SetActive(false);
		prizeWidget.gameObject.SetActive(false);
		serverCallComplete = false;
		ValtelorAPI.GetTournament(missionId);
		
		// The loop only waits for a handler to set the flag; it yields no result and has no
		// timeout.
		while (!serverCallComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	private IEnumerator GetMissionInvite()
	{
		message.gameObject.SetActive(true);
        detailsWidget.gameObject.SetActive(false);
		roundsWidget.gameObject.SetActive(false);
		prizeWidget.gameObject.SetActive(false);
		serverCallComplete = false;
		// A success goes to OnGetSuccess and an invalid reply to OnGetInvalid.
		ValtelorAPI.GetMissionInvite(missionId, "MINE");
		
		while (!serverCallComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	private IEnumerator CreateMissionInvite()
	{
		// The loading dialog stays up through the create and follow-up update; OnUpdateSuccess or
		// an error handler hides it, since OnCreateSuccess does not.
		DialogManager.Instance.ShowLoading("Registering for the tournament");
		serverCallComplete = false;
		ValtelorAPI.CreateMissionInvite(missionId);
		
		while (!serverCallComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	private IEnumerator UpdateMissionInvite(MissionInviteStatus status)
	{
		// The same coroutine sends QUIT, BUY_BACK and ACCEPTED, all with this loading text.
		DialogManager.Instance.ShowLoading("Paying for the tournament");
		serverCallComplete = false;
		ValtelorAPI.UpdateMissionInvite(missionId, status);
		
		while (!serverCallComplete)
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield break;
	}
	
	/*
	 * VALTELOR SUCCESS
	 */
	
	//get tournament success
	private void OnFindSuccess(MissionResponse response)
	{
		// Find and get successes are handled alike: store the mission and redraw it.
		serverCallComplete = true;
		mission = response;
		UpdateTournamentDetail();
	}
	
	private void OnGetSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		mission = response;
		UpdateTournamentDetail();
	}
	
	private void OnCreateSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		mission = response;
		// Creation is followed by a second request setting ACCEPTED. Setting the flag and then
		// starting that coroutine clears the flag again at once, because StartCoroutine runs up to
		// its first yield, so CreateMissionInvite's loop keeps waiting for the update reply.
		missionInvite = response.missionInvite;
		StartCoroutine(UpdateMissionInvite(MissionInviteStatus.ACCEPTED));
	}
	
	//update mission success
	private void OnUpdateSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		DialogManager.Instance.HideLoading();
		mission = response;
		missionInvite = response.missionInvite;
		// Local ticket counts are adjusted to match the payment only for ACCEPTED or BUY_BACK: 12
		// available at a cost of 5 becomes 7, and used grows by 5. QUIT leaves them alone.
		if(MenuManager.Instance.profiles.currentProfile != null && missionInvite != null && (missionInvite.status == MissionInviteStatus.ACCEPTED || missionInvite.status == MissionInviteStatus.BUY_BACK))
		{
			MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable -= mission.costToPlay;
			MenuManager.Instance.profiles.currentProfile.appInfo.ticketsUsed += mission.costToPlay;
		}
		// A response without games is refetched with GetMissionInvite; otherwise the screen
		// redraws from this response.
		if(mission.games == null)
		{
			StartCoroutine(GetMissionInvite());
		}
		else
		{
			UpdateTournamentDetail();
		}
	}
	
	/*
	 * VALTELOR EXCEPTIONS
	 */
	
	private void OnGetInvalid(ValtelorResponse sr)
	{
		// An invalid invite lookup falls back to fetching the tournament. GetTournament clears the
		// flag again before the waiting GetMissionInvite loop checks it, so that loop keeps
		// waiting for the tournament reply too.
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
        serverCallComplete = true;
		StartCoroutine(GetTournament());
	}
	
	private void OnInvalid(ValtelorResponse sr)
	{
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
        serverCallComplete = true;
		// Invalid, failure and exception replies all end the wait, put NOT_FOUND in the message
		// label and hide any loading dialog; the message is only seen while the panels are hidden.
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
	}
	
    private void OnFailure(string failure)
    {
        Debug.LogError("Contacting server for defaults resulted in the following error: " + failure);
        serverCallComplete = true;
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
    }
	
    private void OnException(Exception e)
    {
        Debug.LogWarning("Exception thrown in requesting defaults from server!");
        Debug.LogException(e);
        serverCallComplete = true;
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
    }
	
	/*
	 * VALTELOR MISSIONS
	 */
	
	private void UpdateTournamentDetail()
	{
		// Needs a non-null mission. missionInvite is replaced from the mission, so a response
		// without an invite clears it, and rewardImage is reset so each redraw fetches the prize
		// image again.
		Debug.Log("MISSION DETAIL: " + mission.title);
		missionInvite = mission.missionInvite;
		rewardImage = null;
		
		title.text = mission.getTitle();
		participants.text = mission.acceptedCount.ToString();
		cost.text = string.Format("{0} Tickets", mission.costToPlay);
		DateTime startTime = mission.getStartDate();
		DateTime endTime = mission.getEndDate();
		// Past the end the label reads "Tournament Complete"; otherwise the start is shown in
		// local time as month/day/year, 12-hour time and AM/PM marker.
		if(endTime <= System.DateTime.Now)
		{
			datetime.text = "Tournament Complete";
		}
		else
		{
			datetime.text = startTime.ToLocalTime().ToString(format);
		}
		description.text = mission.getDescription();
		
		RewardResponse reward = null;
		prize.text = "0";
		// Only the first reward is shown. A TICKETS reward shows its count with digit grouping,
		// 2500 as "2,500"; any other type shows "See Prizes" in a smaller font.
		if(mission.rewards.Count > 0)
		{
			reward = mission.rewards[0];
			if(reward.specialOfferType.Equals("TICKETS"))
			{
				prize.text = string.Format("{0:0,0}", reward.ticketReward);
				prize.fontSize = 46;
			}
			else
			{
				prize.text = "See Prizes";
				prize.fontSize = 38;
			}
		}
		
		// When the details toggle is already on, the panels are switched here; otherwise the
		// toggle is switched on instead, and UIToggle notifies its change listeners.
		UIToggle dt = detailsTab.GetComponentInChildren<UIToggle>();
		if(dt.value)
		{
			message.gameObject.SetActive(false);
			detailsWidget.gameObject.SetActive(true);
			roundsWidget.gameObject.SetActive(false);
			prizeWidget.gameObject.SetActive(false);
		}
		else
		{
			dt.value = true;
		}
		
		// rewardImage was cleared above, so this holds whenever the mission has a reward.
		if(reward != null && rewardImage == null)
		{
			PrepareImage(reward);
		}
		
		// Join is shown only if the end is still ahead. An ACCEPTED or INVITED invite hides it,
		// FAILED or QUIT defers to AllowBuyback, and other statuses keep it hidden. With no invite
		// it opens when spots remain before the start: limit 16 with 15 accepted is open.
		bool open = false;
		// DateTime comparisons ignore Kind, so the start date is compared as getStartDate returns
		// it while the end date is converted to local first.
		DateTime current = DateTime.Now.ToLocalTime();
		if(current >= endTime.ToLocalTime())
		{
			open = false;
		}
		else if(missionInvite != null) //in this case, the mission will show readonly
		{
			//to be able buyback, available has to be > 0 and system datetime < start datetime
			if(missionInvite.status == MissionInviteStatus.ACCEPTED || missionInvite.status == MissionInviteStatus.INVITED)
			{
				open = false;
			}
			else if(missionInvite.status == MissionInviteStatus.FAILED || missionInvite.status == MissionInviteStatus.QUIT)
			{
				open = AllowBuyback();
			}
		}
		else
		{
			long available = mission.availableLimit - mission.acceptedCount;
			if(available > 0 && current < startTime)
			{
				open = true;
			}
			else
			{
				open = false;
			}
		}
		joinButton.gameObject.SetActive(open);
		// The quit button is hidden after every redraw.
		quitButton.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// A buy-back uses the same test as a new entry: a free spot and a time before the start. Limit
	/// 8 with 8 accepted gives false.
	/// </summary>
	private bool AllowBuyback()
	{
		bool allow = false;
		long available = mission.availableLimit - mission.acceptedCount;
		DateTime startTime = mission.getStartDate();
		DateTime current = DateTime.Now.ToLocalTime();
		if(available > 0 && current < startTime)
		{
			allow = true;
		}
		return allow;
	}
	
	/// <summary>
	/// Clears the grid, then makes one row per pack of the first game only. A pack whose levels
	/// list the player becomes a level row with the opponent; others become placeholder rows.
	/// winner is set when the pack has any scores.
	/// </summary>
	private void FindAssignedGameLevels()
	{
		//remove all the children items
		while(roundGrid.transform.childCount > 0)
		{
			// The loop ends only because each destroy removes the child from the grid at once,
			// lowering childCount.
			NGUITools.Destroy(roundGrid.transform.GetChild(0).gameObject);
		}
		
		// Without a profile the grid stays empty and Reposition is skipped.
		if(MenuManager.Instance.profiles.currentProfile == null)
		{
			return;
		}
		
		long accountId = MenuManager.Instance.profiles.currentProfile.accountId;
		bool foundGameLevel;
		GameLevelResponse assignedLevel;
		UserPermissionsResponse opponent;
		bool winner;
		
		List<GameResponse> games = mission.games != null ? mission.games.getItems() : null;
		if(games != null && games.Count > 0)
		{
			GameResponse game = games[0];
			List<PackResponse> packs = game.getPacks();
			if(packs != null && packs.Count > 0)
			{
				foreach(PackResponse pack in packs)
				{
					foundGameLevel = false;
					assignedLevel = null;
					opponent = null;
					winner = false;
					
					List<ScoreResponse> scores = pack.getScores();
					if(scores != null && scores.Count > 0)
					{
						winner = true;
					}
					
					List<GameLevelResponse> levels = pack.levels.getItems();
					if(levels != null && levels.Count > 0)
					{
						foreach(GameLevelResponse level in levels)
						{
							if(level.userPermissionsList != null)
							{
								List<UserPermissionsResponse> userPermissions = level.userPermissionsList.getItems();
								if(userPermissions != null && userPermissions.Count > 0)
								{
									foreach(UserPermissionsResponse userPermission in userPermissions)
									{
										long connectionAccountId = 0;
						                long.TryParse(userPermission.connection.connectionAccountId, out connectionAccountId);
						                // The scan stops at the first entry whose account id is
						                // missing, non-numeric or not positive, so entries after
						                // it are never checked: a list of [0, me] does not find
						                // the player.
						                if (connectionAccountId <= 0)
						                {
						                    break;
						                }
									    if(connectionAccountId == accountId)
									    {
									        //This is me
											foundGameLevel = true;
											assignedLevel = level;
											break;
									    }
									}
									if(foundGameLevel)
									{
										//find the opponent
										foreach(UserPermissionsResponse userPermission in userPermissions)
										{
											long connectionAccountId = 0;
							                long.TryParse(userPermission.connection.connectionAccountId, out connectionAccountId);
							                if (connectionAccountId <= 0)
							                {
							                    //no one joined yet
							                    break;
							                }
										    if(connectionAccountId != accountId)
										    {
										        opponent = userPermission;
												break;
										    }
										}
										
									}
								}
								// Only the first level listing the player is used for this pack.
								if(foundGameLevel)
								{
									break;
								}
							}
						}
					}
						
					//If there are more than 1 pack is because there are more than 1 round in the tournament
					if(foundGameLevel)
					{
						// Each pack is treated as a round, and the game id always comes from the
						// first game.
						AddGameLevelToList(pack, assignedLevel, opponent, winner, games[0].gameId);
					}
					else
					{
						AddPackToList(pack);
					}
				}
			}
		}
		
		roundGrid.Reposition();
		
	}
	
	int DateSort(Transform a, Transform b)
    {
		// Sorts rows by ascending start time; both transforms must carry SetupGameLevelItem.
		SetupGameLevelItem item1 = a.GetComponent<SetupGameLevelItem>();
		SetupGameLevelItem item2 = b.GetComponent<SetupGameLevelItem>();
		
		return System.DateTime.Compare(item1.startTime, item2.startTime);
    }
	
	private void AddGameLevelToList(PackResponse pack, GameLevelResponse level, UserPermissionsResponse opponent, bool winner, long gameId)
	{
		// A level row with no opponent gets id "0", name "TBD" and a null account type. starting
		// is false while acceptedCount is below minimumToPlay, such as 3 of 4.
		if(level == null)
		{
			return;	
		}
		
		Debug.Log("GAME LEVEL: " + level.name);
		GameObject levelItem = Instantiate(roundListPrefab) as GameObject;
		// Scale and position are reset after parenting so the instantiated row sits at the grid's
		// own scale before Reposition lays it out.
		roundGrid.AddChild(levelItem.transform);//this will constrains the position of the item within the grid
		levelItem.transform.parent = roundGrid.transform;
		levelItem.transform.localScale = Vector3.one;
		levelItem.transform.localPosition = Vector3.zero;
		
		//opponent can be null
		string connectionAccountId = "0";
		string opponentName = "TBD";
		string connectionAccountType = null;
		if(opponent != null)
		{
			connectionAccountId = opponent.connection.connectionAccountId;
			opponentName = opponent.connection.getDisplay();
			connectionAccountType = opponent.connection.connectionAccountType;
		}
		
		bool starting = true;
		if(mission.acceptedCount < mission.minimumToPlay)
		{
			starting = false;	
		}
		
		SetupGameLevelItem script = levelItem.GetComponent<SetupGameLevelItem>();
		// currentProfile must be non-null here; FindAssignedGameLevels returns before any row is
		// added when it is null.
		script.Setup(missionId, gameId, pack.packId, level.gameLevelId, MenuManager.Instance.profiles.currentProfile.accountId, connectionAccountId, connectionAccountType, mission.title, pack.name, level.name, 
						level.getStartDate(), level.getEndDate(),
							opponentName, starting, winner, level.difficulty, SetupGameLevelItem.ClickAction.WINNERS);
		
		levelItem.gameObject.SetActive(true);
	}
	
	private void AddPackToList(PackResponse pack)
	{
		// Placeholder row for a pack where the player has no level: zero game and level ids, the
		// pack start date as both start and end, "TBD", not starting, no winner and "EASY".
		GameObject levelItem = Instantiate(roundListPrefab) as GameObject;
		roundGrid.AddChild(levelItem.transform);//this will constrains the position of the item within the grid
		levelItem.transform.parent = roundGrid.transform;
		levelItem.transform.localScale = Vector3.one;
		levelItem.transform.localPosition = Vector3.zero;
		
		Debug.Log("PACK: " + pack.name);
		SetupGameLevelItem script = levelItem.GetComponent<SetupGameLevelItem>();
		script.Setup(missionId, 0, pack.packId, 0, MenuManager.Instance.profiles.currentProfile.accountId, "0", null, mission.title, pack.name, string.Empty,
						pack.getStartDate(), pack.getStartDate(),
							"TBD", false, false, "EASY", SetupGameLevelItem.ClickAction.WINNERS);
		
		levelItem.gameObject.SetActive(true);
	}
	
	public void PrepareImage(RewardResponse reward)
	{
		// Without artwork nothing is fetched and the default texture set in OnShow stays.
		if(!reward.artwork.IsNotNull())
		{
			return;
		}
		
		string url = reward.artwork.fullURL;
		rewardImage = new ImageAsset(url);
		// The fetch runs on its own; CheckAssetReady polls its status.
		ValtelorIO.FetchAsset(rewardImage);
		StartCoroutine(CheckAssetReady());
	}
	
	private IEnumerator CheckAssetReady()
	{
		// Polls every quarter second while IN_PROGRESS. COMPLETE applies the texture; any other
		// status logs an error and keeps the default image.
		yield return new WaitForSeconds(0.25f);
		while(true)
		{
			if(rewardImage.assetStatus == AssetStatus.IN_PROGRESS)
			{
				yield return new WaitForSeconds(0.25f);
			}
			else if(rewardImage.assetStatus == AssetStatus.COMPLETE) 
			{
				// Both sides are multiplied by the same ratio, so the image keeps its proportions.
				float ratio = GetAspectRatio(rewardImage.actualImage);
				prizeImage.mainTexture = rewardImage.actualImage;
				prizeImage.width = Mathf.RoundToInt(rewardImage.actualImage.width * ratio);
				prizeImage.height = Mathf.RoundToInt(rewardImage.actualImage.height * ratio);
				break;
			}
			else
			{
				Debug.LogError("Could not load reward image");
				break;
			}
		}
		yield break;
	}
	
	private float GetAspectRatio(Texture2D texture)
	{
		int width = texture.width;
		
		int bound = targetWidth;
		// 1 - (width - bound) / width equals bound / width. A 1440x600 image gives 0.5 and a
		// height of 300, over 220, so the ratio becomes 220/600, about 0.367, or 528x220. A
		// 360x100 image gives 2.0 and a height of 200, so smaller images grow to 720x200.
		float ratio = 1 - (width-bound)/(float)width;
		int height = Mathf.RoundToInt(texture.height * ratio);
		
		if(height > targetHeight)
		{
			//adjust to height
			width = texture.height;
			bound = targetHeight;
			ratio = 1 - (width-bound)/(float)width;
		}
		
		
		return ratio;
	}
	
	
}
