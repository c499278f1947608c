/*
 * Shows the challenge list with three tabs: active, available and completed. Each tab clears the
 * grid, records in showActive which invite statuses to keep, and asks the server for missions. The
 * active and completed tabs search the player's invites by status, while the available tab lists
 * missions. Both kinds of answer go through OnFindMissionsSuccess, which parses them into the
 * current profile before UpdateTournamentList builds one row per kept mission. As on the detail
 * screen, each request coroutine clears the shared serverCallComplete flag and polls it until a
 * handler sets it. Subscriptions are removed on hide and on disable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Games.ClientActions;
using Valtelor.Services.Responses.Games;

public class MissionListActions : MonoBehaviour, IMenuVisibilty
{
	public UIWidget missionContainer;
	public UIGrid missionGrid;
	public GameObject missionListPrefab;
	public UIWidget activeTab;
	public UIToggle activeToggle;
	public UIWidget availableTab;
	public UIToggle availableToggle;
	public UIWidget completedTab;
	public UIToggle completedToggle;
	public UILabel message;

	private bool serverCallComplete = false;
	private int selectDepth = 5;
	private string NOT_FOUND = "No items found.\nPress the Quick Play button for an instant challenge!";

	/// <summary>
	/// Filter read by UpdateTournamentList. The tabs set AVAILABLE, ACTIVE or COMPLETED; any other
	/// value matches no case, so no rows are shown.
	/// </summary>
	private MissionInviteStatus showActive = MissionInviteStatus.AVAILABLE;

	public void Start()
	{
		// The grid's custom sort compares rows by start time; see OrderByDateSort.
		missionGrid.onCustomSort = OrderByDateSort;
	}

	public void OnShow()
	{
		// Each handler added here has a matching removal in CleanupEvents, which both OnHide and
		// OnDisable call.
		ValtelorAPI.onMissionFindException += OnException;
		ValtelorAPI.onMissionFindFailure += OnFailure;
		ValtelorAPI.onMissionFindInvalid += OnInvalid;
		ValtelorAPI.onMissionFindSuccess += OnFindMissionsSuccess;

		ValtelorAPI.onUpdateMissionInviteException += OnException;
		ValtelorAPI.onUpdateMissionInviteFailure += OnFailure;
		ValtelorAPI.onUpdateMissionInviteInvalid += OnInvalid;
		ValtelorAPI.onUpdateMissionInviteSuccess += OnInviteUpdateSuccess;

		ValtelorAPI.onSearchMissionInviteException += OnException;
		ValtelorAPI.onSearchMissionInviteFailure += OnFailure;
		ValtelorAPI.onSearchMissionInviteInvalid += OnInvalid;
		ValtelorAPI.onSearchMissionInviteSuccess += OnInviteSearchSuccess;

		message.text = "Loading list...";
		activeTab.depth = selectDepth;
		availableTab.depth = selectDepth - 1;
		completedTab.depth = selectDepth - 2;
		// Opening the menu selects the available tab.
		availableToggle.value = true;
	}

	public void OnHide()
	{
		CleanupEvents();
		// Hiding moves the selection to the completed tab; OnShow moves it back to available.
		completedToggle.value = true;
	}

	public void OnDisable()
	{
		CleanupEvents();
	}

	private void CleanupEvents()
	{
		ValtelorAPI.onMissionFindException -= OnException;
		ValtelorAPI.onMissionFindFailure -= OnFailure;
		ValtelorAPI.onMissionFindInvalid -= OnInvalid;
		ValtelorAPI.onMissionFindSuccess -= OnFindMissionsSuccess;

		ValtelorAPI.onUpdateMissionInviteException -= OnException;
		ValtelorAPI.onUpdateMissionInviteFailure -= OnFailure;
		ValtelorAPI.onUpdateMissionInviteInvalid -= OnInvalid;
		ValtelorAPI.onUpdateMissionInviteSuccess -= OnInviteUpdateSuccess;

		ValtelorAPI.onSearchMissionInviteException -= OnException;
		ValtelorAPI.onSearchMissionInviteFailure -= OnFailure;
		ValtelorAPI.onSearchMissionInviteInvalid -= OnInvalid;
		ValtelorAPI.onSearchMissionInviteSuccess -= OnInviteSearchSuccess;
	}

	public void OnChangeActiveTab()
	{
		if (UIToggle.current.value)
		{
			activeTab.depth = selectDepth;
			availableTab.depth = selectDepth - 1;
			completedTab.depth = selectDepth - 2;

			StartCoroutine(GetMissions());
		}
	}

	public void OnChangeAvailableTab()
	{
		if (UIToggle.current.value)
		{
			activeTab.depth = selectDepth - 1;
			availableTab.depth = selectDepth;
			completedTab.depth = selectDepth - 1;

			StartCoroutine(GetAvailableMissions());
		}
	}

	public void OnChangeCompletedTab()
	{
		if (UIToggle.current.value)
		{
			activeTab.depth = selectDepth - 2;
			availableTab.depth = selectDepth - 1;
			completedTab.depth = selectDepth;

			StartCoroutine(GetCompletedMissions());
		}
	}

	public void OnClickChallenge()
	{
		SingletonScript<ValtelorChallengeSingleton>.Instance.SetChallengeValues();
		SingletonScript<ValtelorChallengeSingleton>.Instance.GoToChallenge();
	}

	public void OnClickBack()
	{
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}

	public void OnQuitMission(GameObject button)
	{
		Debug.Log("OnQuitRound");
		long missionId = 0;
		// Row names hold the mission id. A name that does not parse leaves 0, so no quit request
		// is sent.
		long.TryParse(button.name, out missionId);

		if (missionId > 0)
			StartCoroutine(UpdateMissionInvite(missionId));
	}

	private IEnumerator GetMissions()
	{
		CleanupList("Loading active challenges list...", missionContainer);

		showActive = MissionInviteStatus.ACTIVE;

		serverCallComplete = false;

		// Pending invites are requested too, but the ACTIVE case in UpdateTournamentList keeps
		// only active, accepted and updated ones.
		ValtelorAPI.SearchMissionInvite(MenuManager.Instance.LoginAccountId, new MissionInviteStatus[]{
			MissionInviteStatus.PENDING,
			MissionInviteStatus.ACTIVE,
			MissionInviteStatus.ACCEPTED,
			MissionInviteStatus.UPDATED});

		while (serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator GetAvailableMissions()
	{
		CleanupList("Loading available challenges list...", missionContainer);

		showActive = MissionInviteStatus.AVAILABLE;

		serverCallComplete = false;

		// Lists missions rather than invites. The AVAILABLE filter keeps those with no invite
		// status or with an available or pending one.
		ValtelorAPI.FindMissions(int.MaxValue, GameDataSuffix.fs_challenge1);

		while (serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator GetCompletedMissions()
	{
		CleanupList("Loading completed challenges list...", missionContainer);

		showActive = MissionInviteStatus.COMPLETED;

		serverCallComplete = false;

		ValtelorAPI.SearchMissionInvite(MenuManager.Instance.LoginAccountId, new MissionInviteStatus[]{
			MissionInviteStatus.COMPLETED});

		while (serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	private IEnumerator UpdateMissionInvite(long missionId)
	{
		DialogManager.Instance.ShowLoading("Quiting the challenge");

		this.serverCallComplete = false;

		// The answer goes to OnInviteUpdateSuccess, which hides the loading dialog and reloads the
		// available list. The dialog is hidden again after the wait below.
		ValtelorAPI.UpdateMissionInvite(missionId, MissionInviteStatus.QUIT);

		while (this.serverCallComplete == false)
		{
			yield return new WaitForEndOfFrame();
		}

		DialogManager.Instance.HideLoading();
	}

	private void CleanupList(string text, UIWidget widget)
	{
		// Relies on each destroy detaching the child immediately; otherwise childCount would not
		// drop and this loop would not end.
		while (missionGrid.transform.childCount > 0)
			NGUITools.Destroy(missionGrid.transform.GetChild(0).gameObject);

		missionGrid.Reposition();

		message.text = text;
		message.gameObject.SetActive(true);
	}

	private void OnFindMissionsSuccess(List<MissionResponse> response)
	{
		serverCallComplete = true;
		List<MissionResponse> missions = response;

		AppDataHelper helper = new AppDataHelper();
		// The missions are parsed into the current profile before any rows are built from them.
		helper.ParseMissions(new MissionListResponse() { items = missions }, MenuManager.Instance.profiles.currentProfile);

		UpdateTournamentList(missions);
	}

	private void OnInviteUpdateSuccess(MissionResponse response)
	{
		serverCallComplete = true;
		DialogManager.Instance.HideLoading();
		// After a quit, the available list is loaded, whichever tab is currently selected.
		StartCoroutine(GetAvailableMissions());
	}

	private void OnInviteSearchSuccess(MissionListResponse response)
	{
		// Search results take the same path as found missions, so showActive decides what appears.
		OnFindMissionsSuccess(response.getItems());
	}

	private void OnInvalid(ValtelorResponse sr)
	{
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);
		serverCallComplete = true;
		message.text = NOT_FOUND;
	}

	private void OnFailure(string failure)
	{
		Debug.LogError("Contacting server for defaults resulted in the following error: " + failure);
		serverCallComplete = true;
		message.text = NOT_FOUND;
	}

	private void OnException(Exception e)
	{
		Debug.LogWarning("Exception thrown in requesting defaults from server!");
		Debug.LogException(e);
		serverCallComplete = true;
		message.text = NOT_FOUND;
	}

	private void UpdateTournamentList(List<MissionResponse> missions)
	{
		// The message is hidden as soon as one row is added. Skipped missions only change its
		// text, so it stays visible with the not-found text only when no mission matched or the
		// list is empty.
		if (missions.Count > 0)
		{
			foreach (MissionResponse mission in missions)
			{
				bool showMission = false;
				switch (showActive)
				{
					case MissionInviteStatus.ACTIVE:
						if (mission.inviteStatus == MissionInviteStatus.ACTIVE.ToString()
							|| mission.inviteStatus == MissionInviteStatus.ACCEPTED.ToString()
							|| mission.inviteStatus == MissionInviteStatus.UPDATED.ToString())
						{
							showMission = true;
						}
						break;
					case MissionInviteStatus.AVAILABLE:
						if (string.IsNullOrEmpty(mission.inviteStatus)
							|| mission.inviteStatus == MissionInviteStatus.AVAILABLE.ToString()
							|| mission.inviteStatus == MissionInviteStatus.PENDING.ToString())
						{
							showMission = true;
						}
						break;
					case MissionInviteStatus.COMPLETED:
						if (mission.inviteStatus == MissionInviteStatus.COMPLETED.ToString())
						{
							showMission = true;
						}
						break;
				}

				if (showMission)
				{
					AddMissionToList(mission);
					message.gameObject.SetActive(false);
				}
				else
				{
					message.text = NOT_FOUND;
				}
			}
		}
		else
		{
			message.text = NOT_FOUND;
		}

		missionGrid.Reposition();
	}

	private void AddMissionToList(MissionShortResponse item)
	{
		GameObject foo = Instantiate(missionListPrefab) as GameObject;
		missionGrid.AddChild(foo.transform);
		foo.transform.parent = missionGrid.transform;
		foo.transform.localScale = Vector3.one;
		foo.transform.localPosition = Vector3.zero;

		Debug.Log("MISSION: " + item.title);

		SetupTournamentItem setup = foo.GetComponent<SetupTournamentItem>();
		// OrderByDateSort later reads startTime from this same component.
		setup.Setup(item.missionId, item.title, item.getStartDate(), item.getEndDate(), item.description);
		foo.gameObject.SetActive(true);
	}

	private int OrderByDateSort(Transform a, Transform b)
	{
		SetupTournamentItem ag = a.GetComponent<SetupTournamentItem>();
		SetupTournamentItem bg = b.GetComponent<SetupTournamentItem>();

		// The arguments are swapped, so later start times sort first: a row starting tomorrow
		// comes before one starting today.
		return DateTime.Compare(bg.startTime, ag.startTime);
	}
}
