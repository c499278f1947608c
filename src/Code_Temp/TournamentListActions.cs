/*
 * Drives a three-tab menu screen listing upcoming tournaments, past tournaments and the current
 * account's rounds. OnShow subscribes handlers to the static ValtelorAPI events, and each tab
 * change starts a coroutine. The coroutine empties a grid, shows a loading message, sends one
 * request and waits on the shared serverCallComplete flag. Whichever handler answers (success,
 * invalid, failure or exception) sets that flag; success handlers fill the grid from prefabs, the
 * others show NOT_FOUND. Handlers must be subscribed before any request is sent, and CleanupEvents
 * detaches them when the screen hides or is disabled.
 */
using Valtelor;
using Valtelor.Services.Responses;
using Valtelor.Services.Responses.Common;
using Valtelor.Services.Responses.Games;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 618

/// <summary>
/// OnShow and OnHide are the visibility entry points; Start only installs the grid sort callbacks.
/// </summary>
public class TournamentListActions : MonoBehaviour, IMenuVisibilty
{
    public UIGrid upcomingGrid;
    public GameObject tournamentListPrefab;

    public UIGrid roundGrid;
    public GameObject roundListPrefab;

    public UIWidget upcomingTab;
    public UIToggle upcomingToggle;
    public UIWidget upcomingList;
    public UIWidget roundTab;
    public UIWidget roundList;
    public UIWidget pastTab;
    public UIToggle pastToggle;

    public UILabel message;

    /// <summary>
    /// One flag serves all four request coroutines, so whichever response arrives first releases
    /// every loop currently waiting on it.
    /// </summary>
    private bool serverCallComplete = false;

    private long accountId;

    /// <summary>
    /// The selected tab is drawn at this depth and the other tabs one or two below it, so the
    /// selected tab sits on top.
    /// </summary>
    private int selectDepth = 5;
    private string NOT_FOUND = "No items found.";

    /// <summary>
    /// Records whether the last tournament request asked for "ACTIVE" or "PAST", so
    /// UpdateTournamentList knows which toggle must be on before it reveals the list.
    /// </summary>
    private bool showActive = true;

    public void Start()
    {
        // Upcoming items sort newest start first, rounds earliest start first; both sorts are
        // applied when the grids' Reposition is called.
        upcomingGrid.onCustomSort = UpcomingDateSort;
        roundGrid.onCustomSort = RoundDateSort;
    }

    public void OnShow()
    {
        // Each OnShow adds these handlers once more; CleanupEvents must run before the next
        // OnShow, or every response would reach each handler twice.
        ValtelorAPI.onFindTournamentsException += OnException;
        ValtelorAPI.onFindTournamentsFailure += OnFailure;
        ValtelorAPI.onFindTournamentsInvalid += OnInvalid;
        ValtelorAPI.onFindTournamentsSuccess += OnUpcomingSuccess;

        ValtelorAPI.onFindRoundsException += OnException;
        ValtelorAPI.onFindRoundsFailure += OnFailure;
        ValtelorAPI.onFindRoundsInvalid += OnInvalid;
        ValtelorAPI.onFindRoundsSuccess += OnRoundSuccess;

        // A quit request shares the list's error handlers, so a failed quit also writes NOT_FOUND
        // into the list message.
        ValtelorAPI.onUpdateMissionInviteException += OnException;
        ValtelorAPI.onUpdateMissionInviteFailure += OnFailure;
        ValtelorAPI.onUpdateMissionInviteInvalid += OnInvalid;
        ValtelorAPI.onUpdateMissionInviteSuccess += OnUpdateSuccess;

        message.text = "Loading list...";

        // Depths 5, 4 and 3 put the upcoming tab in front.
        upcomingTab.depth = selectDepth;
        roundTab.depth = selectDepth - 1;
        pastTab.depth = selectDepth - 2;

        upcomingToggle.value = true;
    }

    public void OnHide()
    {
        CleanupEvents();

        // The screen is left with the past toggle on; the next OnShow turns the upcoming toggle
        // back on.
        pastTab.GetComponent<UIToggle>().value = true;
    }

    public void OnDisable()
    {
        // CleanupEvents may run from both OnHide and OnDisable; removing a delegate that is not
        // subscribed does nothing, so the repeat is harmless.
        CleanupEvents();
    }

    void CleanupEvents()
    {
        ValtelorAPI.onFindTournamentsException -= OnException;
        ValtelorAPI.onFindTournamentsFailure -= OnFailure;
        ValtelorAPI.onFindTournamentsInvalid -= OnInvalid;
        ValtelorAPI.onFindTournamentsSuccess -= OnUpcomingSuccess;

        ValtelorAPI.onFindRoundsException -= OnException;
        ValtelorAPI.onFindRoundsFailure -= OnFailure;
        ValtelorAPI.onFindRoundsInvalid -= OnInvalid;
        ValtelorAPI.onFindRoundsSuccess -= OnRoundSuccess;

        ValtelorAPI.onUpdateMissionInviteException -= OnException;
        ValtelorAPI.onUpdateMissionInviteFailure -= OnFailure;
        ValtelorAPI.onUpdateMissionInviteInvalid -= OnInvalid;
        ValtelorAPI.onUpdateMissionInviteSuccess -= OnUpdateSuccess;
    }

    public void OnChangeUpcomingTab()
    {
        // The toggle callback also fires when a toggle turns off; only the toggle being switched
        // on triggers a reload.
        if (UIToggle.current.value)
        {
            upcomingTab.depth = selectDepth;
            roundTab.depth = selectDepth - 1;
            pastTab.depth = selectDepth - 2;

            StartCoroutine(GetTournaments());
        }
    }

    public void OnChangeRoundTab()
    {
        if (UIToggle.current.value)
        {
            upcomingTab.depth = selectDepth - 1;
            roundTab.depth = selectDepth;
            // With the round tab selected, both other tabs share depth 4.
            pastTab.depth = selectDepth - 1;

            StartCoroutine(GetRounds());
        }
    }

    public void OnChangePastTab()
    {
        if (UIToggle.current.value)
        {
            upcomingTab.depth = selectDepth - 2;
            roundTab.depth = selectDepth - 1;
            pastTab.depth = selectDepth;

            StartCoroutine(GetPastTournaments());
        }
    }

    public void OnClickBack()
    {
        Debug.Log("OnClickBack");

        MenuManager.Navigation.NavigateBack();
    }

    public void OnQuitRound(GameObject button)
    {
        Debug.Log("OnQuitRound");

        // The button's name carries the mission id; a non-numeric name makes TryParse leave 0,
        // which the check below skips.
        long missionId = 0;
        Int64.TryParse(button.name, out missionId);

        if (missionId > 0)
        {
            StartCoroutine(UpdateMissionInvite(missionId));
        }
    }

    IEnumerator GetTournaments()
    {
        // The loop ends only because NGUITools.Destroy takes the child out of the grid at once; a
        // deferred Unity Destroy alone would leave childCount unchanged.
        while (upcomingGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(upcomingGrid.transform.GetChild(0).gameObject);
        }

        message.text = "Loading upcoming tournament list...";
        message.gameObject.SetActive(true);
        // Both lists stay hidden until a success handler decides which one to reveal.
        upcomingList.gameObject.SetActive(false);
        roundList.gameObject.SetActive(false);

        showActive = true;

        serverCallComplete = false;
        ValtelorAPI.FindTournaments(APIHandler.Instance.AppSettings.AppKey, "ACTIVE");

        // The coroutine has no timeout and runs until some handler sets the flag.
        while (!serverCallComplete)
            yield return new WaitForEndOfFrame();
    }

    IEnumerator GetRounds()
    {
        while (roundGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(roundGrid.transform.GetChild(0).gameObject);
        }

        message.text = "Loading upcoming rounds list...";
        message.gameObject.SetActive(true);
        upcomingList.gameObject.SetActive(false);
        roundList.gameObject.SetActive(false);

        serverCallComplete = false;
        ValtelorAPI.FindRounds(APIHandler.Instance.AppSettings.AppKey);

        while (!serverCallComplete)
            yield return new WaitForEndOfFrame();

    }

    IEnumerator GetPastTournaments()
    {
        // Past tournaments reuse the upcoming grid and list widget, so the two tournament tabs
        // share one display.
        while (upcomingGrid.transform.childCount > 0)
        {
            NGUITools.Destroy(upcomingGrid.transform.GetChild(0).gameObject);
        }

        message.text = "Loading past tournament list...";
        message.gameObject.SetActive(true);
        upcomingList.gameObject.SetActive(false);
        roundList.gameObject.SetActive(false);

        showActive = false;

        serverCallComplete = false;
        ValtelorAPI.FindTournaments(APIHandler.Instance.AppSettings.AppKey, "PAST");

        while (!serverCallComplete)
            yield return new WaitForEndOfFrame();
    }

    IEnumerator UpdateMissionInvite(long missionId)
    {
        // On a successful quit, OnUpdateSuccess also hides this dialog; on invalid, failure or
        // exception only the HideLoading call after the loop does.
        DialogManager.Instance.ShowLoading("Quiting the tournament");

        serverCallComplete = false;
        ValtelorAPI.UpdateMissionInvite(missionId, MissionInviteStatus.QUIT);

        while (!serverCallComplete)
            yield return new WaitForEndOfFrame();

        DialogManager.Instance.HideLoading();
    }

    private void OnUpcomingSuccess(MissionSearchResponse response)
    {
        // Setting the flag first lets the waiting coroutine finish on its next frame check.
        serverCallComplete = true;

        List<MissionShortResponse> items = response.getItems();
        UpdateTournamentList(items);
    }

    private void OnRoundSuccess(RoundSearchResponse response)
    {
        serverCallComplete = true;

        List<TournamentResponse> items = response.getItems();
        UpdateRoundList(items);
    }

    private void OnUpdateSuccess(MissionResponse response)
    {
        serverCallComplete = true;

        DialogManager.Instance.HideLoading();

        // GetRounds runs synchronously up to its first yield, so it resets serverCallComplete to
        // false right away. The quit coroutine therefore keeps waiting until the rounds response
        // arrives before its own HideLoading.
        StartCoroutine(GetRounds());
    }

    /// <summary>
    /// These three handlers only change the message text; the message is visible only if a list
    /// coroutine activated it earlier.
    /// </summary>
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

    private void UpdateTournamentList(List<MissionShortResponse> missions)
    {
        // An empty result leaves the loading message visible and replaces its text with NOT_FOUND.
        if (missions.Count > 0)
        {
            foreach (MissionShortResponse miss in missions)
            {
                AddTournamentToList(miss);
            }

            // If the toggle matching the request is not on, the code turns it on and leaves the
            // list hidden instead of revealing it.
            if (showActive)
            {
                if (upcomingToggle.value)
                {
                    message.gameObject.SetActive(false);
                    upcomingList.gameObject.SetActive(true);
                    roundList.gameObject.SetActive(false);
                }
                else
                {
                    upcomingToggle.value = true;
                }
            }
            else
            {
                if (pastToggle.value)
                {
                    message.gameObject.SetActive(false);
                    upcomingList.gameObject.SetActive(true);
                    roundList.gameObject.SetActive(false);
                }
                else
                {
                    pastToggle.value = true;
                }
            }
        }
        else
        {
            message.text = NOT_FOUND;
        }

        // Reposition lays the grid out again and applies the custom sort installed in Start.
        upcomingGrid.Reposition();
    }

    private void AddTournamentToList(MissionShortResponse item)
    {
        GameObject go = Instantiate(tournamentListPrefab) as GameObject;

        // The new item is re-parented and reset to unit scale and zero position, so Reposition
        // alone decides where it ends up.
        upcomingGrid.AddChild(go.transform);
        go.transform.parent = upcomingGrid.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        Debug.Log("MISSION: " + item.title);
        SetupTournamentItem setup = go.GetComponent<SetupTournamentItem>();
        setup.Setup(item.missionId, item.title, item.getStartDate(), item.getEndDate(), item.description);

        go.gameObject.SetActive(true);
    }

    private void UpdateRoundList(List<TournamentResponse> tournaments)
    {
        if (tournaments.Count > 0)
        {
            // The account id is cached before the items are built, because GetOpponent compares
            // each connection against it.
            accountId = MenuManager.Instance.profiles.currentProfile.accountId;

            foreach (TournamentResponse item in tournaments)
            {
                AddGameLevelToList(item);
            }

            message.gameObject.SetActive(false);
            upcomingList.gameObject.SetActive(false);
            roundList.gameObject.SetActive(true);
        }
        else
        {
            message.text = NOT_FOUND;
        }

        roundGrid.Reposition();
    }

    private void AddGameLevelToList(TournamentResponse item)
    {
        GameObject go = Instantiate(roundListPrefab) as GameObject;
        roundGrid.AddChild(go.transform);
        go.transform.parent = roundGrid.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        // These starting values are overwritten, since GetOpponent must assign all three out
        // parameters.
        string opponentId = "0";
        string opponentName = "TBD";
        string opponentAccountType = null;
        GetOpponent(item.level, out opponentId, out opponentName, out opponentAccountType);

        bool hasMinimum = true;
        // For example, 1 accepted with a minimum of 2 gives hasMinimum false.
        if (item.acceptedCount < item.minimumToPlay)
        {
            hasMinimum = false;
        }

        Debug.Log("GAME LEVEL: " + item.level.name);
        SetupGameLevelItem setup = go.GetComponent<SetupGameLevelItem>();
        setup.Setup(item.missionId, item.gameId, item.packId, item.level.gameLevelId, 
            MenuManager.Instance.profiles.currentProfile.accountId, opponentId, opponentAccountType, 
            item.missionTitle, item.packTitle, item.level.name, 
            item.level.getStartDate(), item.level.getEndDate(), opponentName, 
            hasMinimum, false, item.level.difficulty, 
            SetupGameLevelItem.ClickAction.DETAILS);

        go.gameObject.SetActive(true);
    }

    /// <summary>
    /// Scans the permission entries in order and takes the first one whose connection id parses to
    /// a positive number different from accountId. An entry that parses to 0, or fails to parse,
    /// stops the scan. With accountId 42, ids "42","77" give opponent 77, while "42","0","77" give
    /// the default "0" and "TBD".
    /// </summary>
    void GetOpponent(GameLevelResponse level, out string opponentId, out string opponentName, out string opponentAccountType)
    {
        UserPermissionsResponse opponent = null;
        if (level.userPermissionsList != null)
        {
            List<UserPermissionsResponse> items = level.userPermissionsList.getItems();
            if (items != null && items.Count > 0)
            {
                foreach (UserPermissionsResponse upr in items)
                {
                    long connectionAccountId = 0;
                    long.TryParse(upr.connection.connectionAccountId, out connectionAccountId);
                    if (connectionAccountId <= 0)
                    {
                        // we are at the count, so we had no opponents
                        break;
                    }

                    if (connectionAccountId != accountId)
                    {
                        opponent = upr;
                        break;
                    }
                }
            }
        }

        if (opponent != null)
        {
            opponentId = opponent.connection.connectionAccountId;
            opponentName = opponent.connection.getDisplay();
            opponentAccountType = opponent.connection.connectionAccountType;
        }
        else
        {
            opponentId = "0";
            opponentName = "TBD";
            opponentAccountType = null;
        }
    }

    int UpcomingDateSort(Transform a, Transform b)
    {
        SetupTournamentItem aSetup = a.GetComponent<SetupTournamentItem>();
        SetupTournamentItem bSetup = b.GetComponent<SetupTournamentItem>();

        // Arguments are compared in reverse, so an item starting on day 10 sorts before one
        // starting on day 3.
        return DateTime.Compare(bSetup.startTime, aSetup.startTime);
    }

    int RoundDateSort(Transform a, Transform b)
    {
        SetupGameLevelItem aSetup = a.GetComponent<SetupGameLevelItem>();
        SetupGameLevelItem bSetup = b.GetComponent<SetupGameLevelItem>();

        // Ascending order puts the earliest round start first.
        return DateTime.Compare(aSetup.startTime, bSetup.startTime);
    }
}
