/*
 * Shows the results of one tournament pack, loading the tournament for missionId and listing one
 * row per level that has a winner. OnShow subscribes to four tournament events and starts
 * GetTournament, which polls each frame until a handler sets serverCallComplete. OnSuccess stores
 * the mission, and ShowPackWinners rebuilds the grid. The other handlers show a not-found message.
 * OnSelectTournament stores ids parsed from a button name for the next request.
 */
using UnityEngine;
using System.Collections;
using Valtelor;
using FastJSON;
using System.Collections.Generic;
using static Extensions;

public class TournamentRoundActions : MonoBehaviour, IMenuVisibilty {
	//Views
	public UILabel title;
	public UILabel message;
	public UILabel champion;
	public UIWidget roundsWidget;
	public UIWidget roundsTab;
	public UIGrid roundGrid;
	public GameObject winnerListPrefab;
	
	//Extra Variables
	long missionId = 0L;
	/// <summary>
	/// Both ids come from OnSelectTournament; zero means none has been chosen.
	/// </summary>
	long packId = 0L;
	Valtelor.Services.Responses.Games.MissionResponse mission;
	Valtelor.Services.Responses.Games.PackResponse pack;
	
	/// <summary>
	/// Set by any of the four handlers to end GetTournament's wait.
	/// </summary>
	bool serverCallComplete = false;
	/// <summary>
	/// Depth given to the rounds tab when it is shown or selected.
	/// </summary>
	int selectDepth = 5;
	string NOT_FOUND = "No tournament details found.";

	public void Start() {
	}

	public void OnShow() {
		//listen for events
		ValtelorAPI.onGetTournamentException += OnException;
		ValtelorAPI.onGetTournamentFailure += OnFailure;
		ValtelorAPI.onGetTournamentInvalid += OnInvalid;
		ValtelorAPI.onGetTournamentSuccess += OnSuccess;

		title.text = "Tournament Details";
		message.text = "Loading tournament details...";
		champion.gameObject.SetActive(false);
		roundsTab.depth = selectDepth;
		StartCoroutine(GetTournament());
	}

	public void OnHide() {
		CleanupEvents();
	}
	
	/// <summary>
	/// Events are removed on both hide and disable; removing a handler that isn't subscribed does
	/// nothing, so running both is harmless.
	/// </summary>
	public void OnDisable() {
		CleanupEvents();
	}
	
	private void CleanupEvents() {
		ValtelorAPI.onGetTournamentException -= OnException;
		ValtelorAPI.onGetTournamentFailure -= OnFailure;
		ValtelorAPI.onGetTournamentInvalid -= OnInvalid;
		ValtelorAPI.onGetTournamentSuccess -= OnSuccess;
	}
	
	public void OnClickBack() {
		
		Debug.Log("OnClickBack");
		MenuManager.Navigation.NavigateBack();
	}

	public void OnChangeRoundsTab() {
		// UIToggle.current is the toggle that fired; only its switch to on is handled, and the
		// grid is rebuilt only once a mission has loaded.
		if(UIToggle.current.value) {
			Debug.Log("OnChangeRoundsTab");
			if(mission != null) {
				ShowPackWinners();
			}
			roundsTab.depth = selectDepth;
			message.gameObject.SetActive(false);
			roundsWidget.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Expects two ids joined by an underscore: 42_7 gives mission 42 and pack 7. Other shapes,
	/// unparsable parts or non-positive ids don't navigate.
	/// </summary>
	public void OnSelectTournament (GameObject button) {
		Debug.Log("OnSelectTournament: " + button.name);
		string[] names = button.name.Split('_');
		if(names.Length == 2) {
			long.TryParse(names[0], out missionId);
			long.TryParse(names[1], out packId);
			if(missionId > 0 && packId > 0) {
				MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[17], true);
			}
		}
	}

	private IEnumerator GetTournament() {
		message.gameObject.SetActive(true);
		roundsWidget.gameObject.SetActive(false);

		serverCallComplete = false;
		// Requests with the ALL filter; the result comes back through the subscribed events.
		ValtelorAPI.GetTournament(missionId, "ALL");

		while(!serverCallComplete) {
			yield return new WaitForEndOfFrame();
		}
	}

	private void OnSuccess(Valtelor.Services.Responses.Games.MissionResponse response) {
		serverCallComplete = true;
		mission = response;
		ShowPackWinners();
	}

	private void OnInvalid(Valtelor.Services.Responses.ValtelorResponse sr) {
		Debug.LogWarning("Contacting server for defaults resulted in the following invalid message: " + sr.message);

		serverCallComplete = true;
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
	}

	private void OnFailure(string failure) {
		Debug.LogError("Contacting server for defaults resulted in the following error: " + failure);

		serverCallComplete = true;
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
	}

	private void OnException(System.Exception e) {
		Debug.LogWarning("Exception thrown in requesting defaults from server!");
		Debug.LogException(e);

		serverCallComplete = true;
		message.text = NOT_FOUND;
		DialogManager.Instance.HideLoading();
	}

	/// <summary>
	/// Rebuilds the winner grid for packId from the mission's first game, then sets the title,
	/// champion and message.
	/// </summary>
	private void ShowPackWinners() {
		Debug.Log("ROUND DETAIL: " + mission.title);
		// Relies on each call removing the child from the grid straight away; otherwise childCount
		// wouldn't drop and the loop wouldn't end.
		while(roundGrid.transform.childCount > 0) {
			NGUITools.Destroy(roundGrid.transform.GetChild(0).gameObject);
		}
		
		if(MenuManager.Instance.profiles.currentProfile == null) {
			return;
		}

		champion.gameObject.SetActive(false);
		int count = 0;
		List<Valtelor.Services.Responses.Games.GameResponse> games = mission.games != null ? mission.games.getItems() : null;
		if(games != null && games.Count > 0) {
			List<Valtelor.Services.Responses.Games.PackResponse> packs = games[0].getPacks();
			if(packs != null && packs.Count > 0) {
				foreach(Valtelor.Services.Responses.Games.PackResponse pr in packs) {
					if(pr.packId == packId) {
						pack = pr;
						// Account ids from the pack's scores; each level's winner is the first
						// listed id that is one of that level's two players.
						List<long> scorers = new List<long>();
						List<Valtelor.Services.Responses.Games.ScoreResponse> srs = pr.getScores();
						if(srs != null && srs.Count > 0) {
							foreach(Valtelor.Services.Responses.Games.ScoreResponse sr in srs) {
								scorers.Add(sr.accountId);
							}
						}
						List<Valtelor.Services.Responses.Games.GameLevelResponse> levels = pr.levels.getItems();
						if(levels != null && levels.Count > 0) {
							foreach(Valtelor.Services.Responses.Games.GameLevelResponse glr in levels) {
								WinnerData data = new WinnerData();
								// Levels with fewer than two scores get no players and no winner,
								// so they are left out of the list.
								if(glr.scores != null && glr.scores.count >= 2) {
									data.levelId = glr.gameLevelId;
									Valtelor.Services.Responses.Games.ScoreResponse sr1 = glr.scores.getItems()[0];
									data.player1Id = sr1.accountId;
									data.player1Name = sr1.accountDisplay;
									data.player1Score = sr1.points;
									Valtelor.Services.Responses.Games.ScoreResponse sr2 = glr.scores.getItems()[1];
									data.player2Id = sr2.accountId;
									data.player2Name = sr2.accountDisplay;
									data.player2Score = sr2.points;
									foreach(long l in scorers) {
										if(data.player1Id == l) {
											data.winnerId = l;
											break;
										} else if(data.player2Id == l) {
											data.winnerId = l;
											break;
										}
									}
									// Removes the first occurrence only: scorers 5, 9, 5 with
									// players 5 and 9 pick 5 and leave 9, 5 for later levels.
									scorers.Remove(data.winnerId);
									// A champion is shown only when the pack has one level and the
									// mission's end date hasn't passed.
									if(levels.Count == 1 && mission.getEndDate() >= System.DateTime.Now) {
										message.text = "Champion";
										message.gameObject.SetActive(true);
										if(data.player1Id == data.winnerId) {
											champion.text = data.player1Name;
											champion.gameObject.SetActive(true);
										}else if(data.player2Id == data.winnerId) {
											champion.text = data.player2Name;
											champion.gameObject.SetActive(true);
										}
									}
								}
								// Only levels with a winner and a positive score for either player
								// become rows; count feeds the No winners yet check.
								if(data.winnerId > 0) {
									if(data.player1Score > 0 || data.player2Score > 0) {
										AddScoreToList(data);
										count++;
									}
								}
							}
						}
						break;
					}
				}
			}
		}
		roundGrid.Reposition();
		title.text = pack != null ? System.String.Format("{0} - {1}", mission.getTitle(), pack.getName()) : mission.getTitle();
		
		UIToggle toggle = roundsTab.GetComponentInChildren<UIToggle>();
		// If the rounds tab is already on, the message stays visible only when a champion is
		// shown; otherwise the tab is switched on.
		if(toggle.value) {
			message.gameObject.SetActive(champion.gameObject.activeSelf);
			roundsWidget.gameObject.SetActive(true);
		} else {
			toggle.value = true;
		}
		if(count <= 0) {
			message.text = "No winners yet";
			message.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Instantiates a row from the prefab under the grid, resets its local scale and position, and
	/// fills it through SetupWinnerItem.
	/// </summary>
	private void AddScoreToList(WinnerData wd) {
		Debug.Log("AddScoreToList");
		GameObject item = Instantiate(winnerListPrefab) as GameObject;
			
		roundGrid.AddChild(item.transform);
		item.transform.parent = roundGrid.transform;
		item.transform.localScale = Vector3.one;
		item.transform.localPosition = Vector3.zero;
		
		SetupWinnerItem sri = item.GetComponent<SetupWinnerItem>();
		sri.Setup(wd.levelId, wd.winnerId, wd.player1Id, wd.player1Name, wd.player1Score, wd.player2Id, wd.player2Name, wd.player2Score);
		
		item.gameObject.SetActive(true);
		
	}

}
