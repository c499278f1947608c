/*
 * Drives a leaderboard screen. Each tab toggle handler clears the cached data, stores a mode, rank
 * type and sort field, and raises the chosen tab's widget depth. It then requests the first 100
 * entries from ValtelorAPI. The success callback fills the shared LeaderboardObject, then reads
 * back the user's own row and the ranked list, building one prefab row per entry in the grid. It
 * reads these using the stored mode, sort and type fields rather than the request, so those fields
 * must be set before GetLeaderboard runs.
 */
using UnityEngine;
using System.Collections.Generic;
using Valtelor;
using Valtelor.Services.Responses.Games;

/**
 * LeaderboardActions is a class that defines MonoBehavior callbacks for Leaderboard class.
 * @see Leaderboard
 * */
public class LeaderboardActions : MonoBehaviour, IMenuVisibilty {
    public UIGrid grid;
    public GameObject listItemPrefab;
    public UILabel points;
    public UILabel rank;
    public UIWidget pointTab;
    public UIWidget challengeTab;
    public UIWidget tournamentTab;
    public UILabel message;

    private bool updateList = false;

    private LeaderboardMode mode = LeaderboardMode.GLOBAL;
    private RankType type = RankType.POINTS;
    private LeaderboardSortFields sort = LeaderboardSortFields.TOTAL;
    private LeaderboardObject leaderboard = new LeaderboardObject();

    /// <summary>
    /// Depth given to the selected tab's widget; the other tabs get 4 or 3, so in NGUI the selected
    /// tab draws above its neighbours.
    /// </summary>
    private int selectDepth = 5;

    private string NOT_FOUND = "No items found.";

    /** 
	 * OnShow is called when Unity API shows leaderboard UI.
     * @see IMenuVisibilty
     * @see Leaderboard
     * @see UnityEngine.MonoBehavior
     * */
	public void OnShow() {
		// Resets the query to global points sorted by total without issuing a request itself; the
		// list is fetched from a tab handler once a toggle reports on.
		mode = LeaderboardMode.GLOBAL;
		type = RankType.POINTS;
		sort = LeaderboardSortFields.TOTAL;
        pointTab.depth = selectDepth;
        challengeTab.depth = selectDepth - 1;
        tournamentTab.depth = selectDepth - 2;
        pointTab.GetComponent<UIToggle>().value = true;
	}

    /** 
	 * OnHide is called when Unity API hides leaderboard UI.
     * @see Leaderboard
     * @see IMenuVisibilty
     * @see UniyEngine.MonoBehavior
     * */
	public void OnHide() {
        // Drops the cached leaderboard data so the next showing starts empty, and the tournament
        // toggle is switched on as the screen closes.
        leaderboard.Cleanup();
        tournamentTab.GetComponent<UIToggle>().value = true;
	}

	public void OnChangePointTab() {
        // The handler runs on a toggle turning off as well as on; only the tab turning on clears
        // data and fetches.
        if (UIToggle.current.value) {
            leaderboard.Cleanup();
            mode = LeaderboardMode.GLOBAL;
            type = RankType.POINTS;
            sort = LeaderboardSortFields.TOTAL;
            pointTab.depth = selectDepth;
            challengeTab.depth = selectDepth - 1;
            tournamentTab.depth = selectDepth - 2;
            GetLeaderboard(mode, type, sort);
        }
	}

	public void OnChangeHighRoundTab() {
        if (UIToggle.current.value) {
            leaderboard.Cleanup();
            mode = LeaderboardMode.GLOBAL;
            type = RankType.POINTS;
            sort = LeaderboardSortFields.TOTAL_COUNT;
            // The selected tab gets depth 5 and both others get 4; the High Round and Total Time
            // handlers both raise the challenge tab widget.
            pointTab.depth = selectDepth - 1;
            challengeTab.depth = selectDepth;
            tournamentTab.depth = selectDepth - 1;
            GetLeaderboard(mode, type, sort);
        }
    }

    public void OnChangeTotalTimeTab() {
        if (UIToggle.current.value) {
            leaderboard.Cleanup();
            mode = LeaderboardMode.GLOBAL;
            type = RankType.POINTS;
            sort = LeaderboardSortFields.TOTAL_TIME;
            pointTab.depth = selectDepth - 1;
            challengeTab.depth = selectDepth;
            tournamentTab.depth = selectDepth - 1;
            GetLeaderboard(mode, type, sort);
        }
    }

    public void OnChangeChallengeTab() {
		if (UIToggle.current.value) {
			leaderboard.Cleanup();
			mode = LeaderboardMode.GLOBAL;
            // The challenge tab ranks by actions with the TOP sort field instead of points.
            type = RankType.ACTIONS;
            sort = LeaderboardSortFields.TOP;
            pointTab.depth = selectDepth - 1;
            challengeTab.depth = selectDepth;
            tournamentTab.depth = selectDepth - 1;
            GetLeaderboard(mode, type, sort);
		}
	}

	public void OnChangeTournamentTab() {
		if (UIToggle.current.value) {
			leaderboard.Cleanup();
			mode = LeaderboardMode.GLOBAL;
			type = RankType.CREATIONS;
			sort = LeaderboardSortFields.TOTAL;
			pointTab.depth = selectDepth - 2;
            challengeTab.depth = selectDepth - 1;
			tournamentTab.depth = selectDepth;
			GetLeaderboard(mode, type, sort);
		}
	}

    /** 
	 * OnClickBack is called when Unity API detects input from the player. 
     * OnClickBack provides the onClick logic for a UI Navigation Back button.
     * @see MenuManager
     * */
	public void OnClickBack() {
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}

	/// <summary>
	/// Clears the rows, shows a loading note and sends an asynchronous request; rows appear later
	/// in LeaderboardSuccess, or the note changes in LeaderboardFailure.
	/// </summary>
	private void GetLeaderboard(LeaderboardMode mode, RankType rankType, LeaderboardSortFields sortField) {
		while(grid.transform.childCount > 0) NGUITools.Destroy(grid.transform.GetChild(0).gameObject);
        message.text = "Loading list...";
        message.gameObject.SetActive(true);
        LeaderboardRequest request = new LeaderboardRequest();
		request.LeaderboardMode = mode;
		request.RankType = rankType;
        request.SortField = sortField;
        // Start 0 and Limit 100 ask for the first page of at most 100 entries, e.g. ranks 1 to
        // 100.
        request.Start = 0;
        request.Limit = 100;
        request.ExternalData = new APILoadingData(true, true, true, LocalizationManager.Instance["API.Load.GetLeaderboard"]);
		// The handlers are attached to this new request object, so each fetch carries its own
		// subscriptions.
		request.OnRequestCompletion += this.LeaderboardSuccess;
		request.OnRequestError += this.LeaderboardFailure;
		ValtelorAPI.LeaderboardUpdate(request);
	}

	private void LeaderboardFailure(APIRequest request) {
        // Replaces "Loading list..." with the not-found text, whatever the error was.
        message.text = NOT_FOUND;
    }
	
	private void LeaderboardSuccess(APIRequest request) {
        RankFullResponse obj = request.GetResponse<RankFullResponse>();
        // A null response, or an invalid one with a null or empty message, leaves "Loading
        // list..." on screen.
        if (obj != null) {
            if (obj.valid) {
                message.gameObject.SetActive(false);
                // Populate must run before UpdateRankList, which reads from the same
                // LeaderboardObject.
                leaderboard.Populate(obj);
                UpdateRankList();
            } else if (obj.message != null && obj.message.Length > 0) {
                message.text = obj.message;
            }
        }
	}

    private void UpdateRankList() {
        // Reads the player's own entry using the current values of the mode, sort and type fields,
        // passed in that order.
        RankItem user = leaderboard.GetLeaderboardForUser(mode, sort, type);
        points.text = user.scoreValue.ToString();
        rank.text = user.rank;
        
        List<RankItem> list = leaderboard.GetLeaderboardList(mode, sort, type);
        // Rows are added in the order the list returns them, and grid.Reposition afterwards lays
        // them all out in one pass.
        foreach (RankItem item in list) {
            AddPlayerToList(item);
        }
        grid.Reposition();
    }

    private void AddPlayerToList(RankItem item) {
        // Each row is a fresh copy of the prefab parented under the grid; scale is reset to one
        // and position to zero so that Reposition alone sets its place.
        GameObject obj = Instantiate(listItemPrefab) as GameObject;
        grid.AddChild(obj.transform);
        obj.transform.parent = grid.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        SetupRankItem rank = obj.GetComponent<SetupRankItem>();
        rank.Setup(item);
        obj.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the same row as the RankItem overload, but fills it from three ready-made strings.
    /// </summary>
    private void AddPlayerToList(string rank, string name, string points) {
        GameObject obj = Instantiate(listItemPrefab) as GameObject;
        grid.AddChild(obj.transform);
        obj.transform.parent = grid.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        SetupRankItem listItem = obj.GetComponent<SetupRankItem>();
        listItem.Setup(rank, name, points);
        obj.gameObject.SetActive(true);
    }

}
