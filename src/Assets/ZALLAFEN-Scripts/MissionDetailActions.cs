/*
 * Drives the challenge detail screen. When the menu is shown, it subscribes to the server
 * callbacks, asks for the player's own invite for the current mission id, and fills the labels,
 * the prize tab and the Join and Quit buttons from the returned mission. Each server request runs
 * as a coroutine that clears the shared serverCallComplete flag and then waits until a success,
 * invalid, failure or exception handler sets it again. Joining checks the login, the account type
 * and the ticket balance, creates an invite if one is needed, accepts it, deducts tickets locally
 * and starts the mission. Quitting sends a quit status and redraws. Hiding or disabling removes
 * the subscriptions, and hiding also clears the mission id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games.ClientActions;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;

/// <summary>
/// MessageListener is required because Start registers the confirm dialog's OkBuyTickets and
/// OkSpendTickets actions on it.
/// </summary>
[RequireComponent(typeof(MessageListener))]
public class MissionDetailActions : MonoBehaviour, IMenuVisibilty
{
	public UILabel title;
	public UILabel participants;
	public UILabel cost;
	public UILabel datetime;
	public UILabel description;
	public UILabel prize;
	public UILabel message;
	public UIWidget detailsWidget;
	public UIWidget prizeWidget;
	public UIWidget detailsTab;
	public UIWidget prizeTab;
	public UIButton joinButton;
	public UIButton quitButton;
	public Texture2D prizeImageDefault;
	public UITexture prizeImage;

	/// <summary>
	/// Start date label format, using a 12-hour clock with an AM/PM marker.
	/// </summary>
	private string format = "MM/dd/yyyy @hh:mm tt";
	/// <summary>
	/// The selected tab gets this depth so it draws above the other tab, which gets selectDepth -
	/// 1.
	/// </summary>
	private int selectDepth = 5;
	private string NOT_FOUND = "No challenge details found.";

	/// <summary>
	/// Box that the prize image is scaled to fit; GetAspectRatio turns it into one scale factor.
	/// </summary>
	private int targetWidth = 720;
	private int targetHeight = 220;

	private long missionId;
	private MissionInviteResponse missionInvite;
	private MissionResponse mission;

	/// <summary>
	/// Shared by every request coroutine: cleared before a call and set by whichever handler
	/// answers. A second request started before the first answers waits on the same flag.
	/// </summary>
	private bool serverCallComplete = false;

	private MessageListener listener;
	private ImageAsset rewardImage;

	private HintExtension hintExtension;
	/// <summary>
	/// Unix epoch in local time, set in OnShow. UpdateMissionDetail treats an end date equal to it
	/// as a challenge with no end, so it stays open.
	/// </summary>
	private DateTime ZERO_DATE;

	public void Start()
	{
		listener = GetComponent<MessageListener>();
		// These action names must match the confirm callbacks that OnClickJoin passes to
		// ShowConfirm.
		listener.AddMessageAction("OkBuyTickets", new ListenerAction(OkBuyTickets));
		listener.AddMessageAction("OkSpendTickets", new ListenerAction(OkSpendTickets));
		hintExtension = GetComponent<HintExtension>();
	}

	public void OnShow()
	{
		// A non-zero id set earlier by OnSelectMission is kept. OnHide resets it to zero, so the
		// next show falls back to the menu manager's id.
		if (missionId == 0) missionId = MenuManager.Instance.MissionId;   // opened by a challenge banner, not a list row
		ZERO_DATE = new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
		// Every handler added here has a matching removal in CleanupEvents. A new callback needs
		// both, or a hidden menu keeps reacting to server answers.
		ValtelorAPI.onGetMissionException += OnException;
		ValtelorAPI.onGetMissionFailure += OnFailure;
		ValtelorAPI.onGetMissionInvalid += OnInvalid;
		ValtelorAPI.onGetMissionSuccess += OnGetMissionSuccess;

		ValtelorAPI.onGetMissionInviteException += OnException;
		ValtelorAPI.onGetMissionInviteFailure += OnFailure;
		ValtelorAPI.onGetMissionInviteInvalid += OnGetInviteInvalid;
		ValtelorAPI.onGetMissionInviteSuccess += OnGetInviteSuccess;

		ValtelorAPI.onCreateMissionInviteException += OnException;
		ValtelorAPI.onCreateMissionInviteFailure += OnFailure;
		ValtelorAPI.onCreateMissionInviteInvalid += OnInvalid;
		ValtelorAPI.onCreateMissionInviteSuccess += OnCreateInviteSuccess;

		ValtelorAPI.onUpdateMissionInviteException += OnException;
		ValtelorAPI.onUpdateMissionInviteFailure += OnFailure;
		ValtelorAPI.onUpdateMissionInviteInvalid += OnInvalid;
		ValtelorAPI.onUpdateMissionInviteSuccess += OnUpdateInviteSuccess;

		title.text = "Challege Details";
		message.text = "Loading challenge details...";
		prizeImage.mainTexture = prizeImageDefault;
		// The details tab starts in front. The buttons stay hidden until UpdateMissionDetail
		// decides which of them apply.
		detailsTab.depth = selectDepth;
		prizeTab.depth = selectDepth - 1;
		joinButton.gameObject.SetActive(false);
		quitButton.gameObject.SetActive(false);
		// Starts with the invite lookup; if that answer is invalid, OnGetInviteInvalid falls back
		// to GetMission.
		StartCoroutine(GetMissionInvite());
	}

	public void OnHide()
	{
		CleanupEvents();
		// Forgets the id so the next OnShow reads it from the menu manager again.
		missionId = 0;
	}

	public void OnDisable()
	{
		// Unsubscribes here too, because the object can be disabled without OnHide. Removing a
		// handler that is not subscribed does nothing on a C# event.
		CleanupEvents();
	}

	private void CleanupEvents()
	{
		ValtelorAPI.onGetMissionException -= OnException;
		ValtelorAPI.onGetMissionFailure -= OnFailure;
		ValtelorAPI.onGetMissionInvalid -= OnInvalid;
		ValtelorAPI.onGetMissionSuccess -= OnGetMissionSuccess;

		ValtelorAPI.onGetMissionInviteException -= OnException;
		ValtelorAPI.onGetMissionInviteFailure -= OnFailure;
		ValtelorAPI.onGetMissionInviteInvalid -= OnGetInviteInvalid;
		ValtelorAPI.onGetMissionInviteSuccess -= OnGetInviteSuccess;

		ValtelorAPI.onCreateMissionInviteException -= OnException;
		ValtelorAPI.onCreateMissionInviteFailure -= OnFailure;
		ValtelorAPI.onCreateMissionInviteInvalid -= OnInvalid;
		ValtelorAPI.onCreateMissionInviteSuccess -= OnCreateInviteSuccess;

		ValtelorAPI.onUpdateMissionInviteException -= OnException;
		ValtelorAPI.onUpdateMissionInviteFailure -= OnFailure;
		ValtelorAPI.onUpdateMissionInviteInvalid -= OnInvalid;
		ValtelorAPI.onUpdateMissionInviteSuccess -= OnUpdateInviteSuccess;
	}

	public void OnClickBack()
	{
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}

	public void OnClickJoin()
	{
		Debug.Log("OnClickJoin");

		// There is nothing to join until a mission response has arrived.
		if (this.mission == null)
			return;

		if (MenuManager.Instance.profiles.currentProfile == null)
		{
			DialogManager.Instance.ShowTimedDialog(2f, "Please log back in");
			return;
		}

		// The account type is stored as a string, so it is compared with the enum's name.
		if (MenuManager.Instance.profiles.currentProfile.profileInfo.accountType ==
			AccountType.GUEST.ToString())
		{
			DialogManager.Instance.ShowTimedDialog(2f, "Please log in with a non-guest account");
			return;
		}

		// A paid mission asks for confirmation, and the OK button sends OkBuyTickets or
		// OkSpendTickets through the MessageListener. No action is registered here for the cancel
		// names. For example, with 3 tickets and a cost of 5 the buy dialog appears; with 5 or
		// more tickets the spend dialog appears.
		if (mission.costToPlay > 0)
		{
			if (MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable < mission.costToPlay)
			{
				DialogManager.Instance.ShowConfirm("Not enough tickets, would you like to buy enough to play?", "Buy", "OkBuyTickets", "Cancel", "CancelBuyTickets");
			}
			else
			{
				DialogManager.Instance.ShowConfirm(string.Format("Do you want to spend {0} tickets to play?", mission.costToPlay), "OK", "OkSpendTickets", "Cancel", "CancelSpendTickets");
			}
		}
		else
		{
			// Free play, no need to charge
			OkSpendTickets(null);
		}
	}
	public void OnClickQuit()
	{
		// The answer arrives in OnUpdateInviteSuccess, which only redraws the screen because the
		// returned status is not ACCEPTED.
		if (mission != null)
			StartCoroutine(UpdateMissionInvite(MissionInviteStatus.QUIT));
	}

	public void OnChangeDetailsTab()
	{
		// The toggle reports both turning on and turning off; only turning on swaps the panels.
		if (UIToggle.current.value)
		{
			detailsTab.depth = selectDepth;
			prizeTab.depth = selectDepth - 1;

			message.gameObject.SetActive(false);

			detailsWidget.gameObject.SetActive(true);
			prizeWidget.gameObject.SetActive(false);
		}
	}

	public void OnChangePrizeTab()
	{
		if (UIToggle.current.value)
		{
			detailsTab.depth = selectDepth - 1;
			prizeTab.depth = selectDepth;

			message.gameObject.SetActive(false);

			detailsWidget.gameObject.SetActive(false);
			prizeWidget.gameObject.SetActive(true);
		}
	}

	public void OnSelectMission(GameObject button)
	{
		// The list row's GameObject name holds the mission id. A name that does not parse leaves
		// missionId at 0, so no navigation happens.
		long.TryParse(button.name, out missionId);

		if (missionId > 0)
		{
			MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionPreviewMenu);
		}
	}

	public void OnClickPrize()
	{
		Application.OpenURL("http://prize-site.example");
	}

	public void OkBuyTickets(MessageParams mp)
	{
		hintExtension.HackQuickPurchase(false);
	}

	public void OkSpendTickets(MessageParams mp)
	{
		// An invite that is missing, or in any other status, goes through registration (create,
		// then accept). An accepted, active or updated invite already counts as joined, so the
		// mission starts straight away without another charge.
		if (missionInvite.IsNull() || !(missionInvite.status == MissionInviteStatus.ACCEPTED || missionInvite.status == MissionInviteStatus.ACTIVE || missionInvite.status == MissionInviteStatus.UPDATED))
			StartCoroutine(CreateMissionInvite());
		else
			StartMission((int)missionId);
	}

	private IEnumerator GetMission()
	{
		message.gameObject.SetActive(true);
		detailsWidget.gameObject.SetActive(false);
		prizeWidget.gameObject.SetActive(false);

		serverCallComplete = false;

		// The answer goes to OnGetMissionSuccess, which stores the mission and redraws, just as
		// OnGetInviteSuccess does for the invite lookup.
		ValtelorAPI.GetMission(missionId);

		while (serverCallComplete == false)
		{
			// Polls once per frame; the loop ends only when a handler sets the flag.
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator GetMissionInvite()
	{
		message.gameObject.SetActive(true);
		detailsWidget.gameObject.SetActive(false);
		prizeWidget.gameObject.SetActive(false);

		serverCallComplete = false;

		ValtelorAPI.GetMissionInvite(missionId, "MINE");

		while (serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator CreateMissionInvite()
	{
		// The loading dialog stays open through the create and the accept update that follows it.
		// OnUpdateInviteSuccess or an error handler closes it.
		DialogManager.Instance.ShowLoading("Registering for the challenge");

		this.serverCallComplete = false;

		ValtelorAPI.CreateMissionInvite(missionId);

		while (this.serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator UpdateMissionInvite(MissionInviteStatus status)
	{
		DialogManager.Instance.ShowLoading("Paying for the challenge");

		this.serverCallComplete = false;

		ValtelorAPI.UpdateMissionInvite(missionId, status);

		while (this.serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private void OnGetMissionSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		this.mission = response;
		UpdateMissionDetail();
	}

	private void OnGetInviteSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		this.mission = response;
		UpdateMissionDetail();
	}

	private void OnCreateInviteSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		this.mission = response;
		// Stores the new invite and then accepts it. Tickets are charged only when that update
		// comes back ACCEPTED.
		this.missionInvite = response.missionInvite;
		StartCoroutine(UpdateMissionInvite(MissionInviteStatus.ACCEPTED));
	}

	private void OnUpdateInviteSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		// The loading dialog is hidden first so that both exits from this handler leave it closed.
		DialogManager.Instance.HideLoading();
		this.mission = response;
		this.missionInvite = response.missionInvite;
		if (missionInvite == null || missionInvite.status != MissionInviteStatus.ACCEPTED) // only joining pays and starts
		{
			UpdateMissionDetail();
			return;
		}

		// If mission has a cost, update tickets charged
		if (MenuManager.Instance.profiles.currentProfile != null
			&& mission.costToPlay > 0)
		{
			// Local ticket counts are adjusted by the cost. For example, with 10 available and a
			// cost of 4, available becomes 6 and used grows by 4.
			MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable -= mission.costToPlay;
			MenuManager.Instance.profiles.currentProfile.appInfo.ticketsUsed += mission.costToPlay;
		}

		StartMission((int)response.missionId);
	}

	private void StartMission(int missionId)
	{
		// Marks the invite active on the server without waiting. If this menu is still subscribed
		// when the answer arrives, OnUpdateInviteSuccess only redraws, since the status is not
		// ACCEPTED.
		ValtelorAPI.UpdateMissionInvite(missionId, MissionInviteStatus.ACTIVE);
		// Needs a logged-in profile; OnClickJoin checks for one before the join path begins.
		MenuManager.Instance.profiles.currentProfile.ResumeMission(missionId, delegate ()
		{ });
	}

	private void OnGetInviteInvalid(ValtelorResponse sr)
	{
		// Instead of showing the not-found text, an invalid invite lookup falls back to fetching
		// the mission without an invite.
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
		serverCallComplete = true;
		StartCoroutine(GetMission());
	}

	private void OnInvalid(ValtelorResponse sr)
	{
		// Common error path for the remaining calls: it releases the waiting coroutine, shows the
		// not-found text and closes any loading dialog.
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
		serverCallComplete = true;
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

	private void UpdateMissionDetail()
	{
		// The invite comes from the mission response. A null invite means no registration yet, and
		// Join is still offered.
		missionInvite = mission.missionInvite;
		rewardImage = null;

		title.text = mission.getTitle();
		participants.text = mission.acceptedCount.ToString();
		cost.text = string.Format("{0} Tickets", mission.costToPlay);

		DateTime startDate = mission.getStartDate();
		DateTime endDate = mission.getEndDate();

		// An end time at or before now replaces the start date with the completion text.
		if (endDate <= DateTime.Now)
		{
			datetime.text = "Challenge Complete!";
		}
		else
		{
			datetime.text = startDate.ToLocalTime().ToString(format);
		}
		description.text = mission.getDescription();

		RewardResponse reward = null;
		prize.text = "0";
		// Only the first reward is shown. A ticket reward shows its count in the larger font (for
		// example, 12500 shows as 12,500 in a culture that groups with commas); any other type
		// shows a pointer to the prizes.
		if (mission.rewards.Count > 0)
		{
			reward = mission.rewards[0];
			if (reward.specialOfferType.Equals("TICKETS"))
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

		// If the details toggle is already on, the widgets are swapped here. Otherwise the toggle
		// is switched on, and the widgets are left to its change handling.
		UIToggle toggle = detailsTab.GetComponentInChildren<UIToggle>();
		if (toggle.value)
		{
			message.gameObject.SetActive(false);

			detailsWidget.gameObject.SetActive(true);
			prizeWidget.gameObject.SetActive(false);
		}
		else
		{
			toggle.value = true;
		}

		// rewardImage was cleared above, so every redraw that has a reward fetches its artwork
		// again.
		if (reward != null && rewardImage == null) PrepareImage(reward);

		bool showJoin = false;
		bool showQuit = false;

		DateTime now = DateTime.Now.ToLocalTime();
		// Buttons show only while the challenge is open: Join whenever it is open, and Quit as
		// well when the invite is accepted, active or updated.
		if (endDate == ZERO_DATE || now < endDate.ToLocalTime())
		{
			if (missionInvite != null)
			{
				showJoin = true;
				if (missionInvite.status == MissionInviteStatus.ACCEPTED ||
					missionInvite.status == MissionInviteStatus.ACTIVE ||
					missionInvite.status == MissionInviteStatus.UPDATED)
				{
					showQuit = true;
				}
			}
			else
			{
				showJoin = true;
				showQuit = false;
			}
		}
		else // Mission has ended
		{
			showQuit = false;
			showJoin = false;
		}
		joinButton.gameObject.SetActive(showJoin);
		quitButton.gameObject.SetActive(showQuit);
	}

	public void PrepareImage(RewardResponse reward)
	{
		// A reward without artwork keeps the default prize image set in OnShow.
		if (reward.artwork.IsNotNull())
		{
			string imageUrl = reward.artwork.fullURL;
			rewardImage = new ImageAsset(imageUrl);
			ValtelorIO.FetchAsset(rewardImage);
			StartCoroutine(CheckAssetReady());
		}
	}

	private IEnumerator CheckAssetReady()
	{
		// Checks the asset every quarter second. Any status other than in progress or complete
		// counts as a failure and ends the loop, leaving the current image in place.
		yield return new WaitForSeconds(0.25f);
		while (true)
		{
			if (rewardImage.assetStatus == AssetStatus.IN_PROGRESS)
			{
				yield return new WaitForSeconds(0.25f);
			}
			else if (rewardImage.assetStatus == AssetStatus.COMPLETE)
			{
				// Both sides are scaled by the same factor, so the image keeps its proportions.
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
	}

	private float GetAspectRatio(Texture2D texture)
	{
		// The factor reduces to targetWidth / width. If the height at that scale is more than
		// targetHeight, targetHeight / height is used instead. For 1440x880, 720/1440 = 0.5 gives
		// a height of 440 > 220, so the result is 220/880 = 0.25 (360x220). Small images grow:
		// 360x100 gives 2.0 (720x200).
		float sourceWidth = texture.width;
		float resizeWidth = targetWidth;
		float multiplier = 1 - ((sourceWidth - resizeWidth) / sourceWidth);
		int newHeight = Mathf.RoundToInt(texture.height * multiplier);

		if (newHeight > targetHeight)
		{
			sourceWidth = texture.height;
			resizeWidth = targetHeight;
			multiplier = 1 - ((sourceWidth - resizeWidth) / sourceWidth);
		}

		return multiplier; // Actual scale based on set target size
	}
}
