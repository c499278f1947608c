/*
 * Holds the ids of the tournament match in play and reports tournament events to the backend,
 * either as analytic tags or as mission invite updates. It also tracks whether the current brand
 * challenge was completed, so completion is reported once per attempt. LeaderboardObject keeps the
 * rankings of the last reply and picks one list by mode, sort field and rank type, turning its
 * rows into RankItem values. The Setup components write those values, tournament rows and match
 * results into optional NGUI labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valtelor;
using Valtelor.Services.Responses.Games;

/// <summary>The ids of the tournament match being played (tournament = mission, round = pack, match = level).</summary>
public class BaseTournamentSettings {
	public long TournamentId { get; set; }
	public long GameId { get; set; }
	public long RoundId { get; set; }
	public long MatchId { get; set; }
	public long OpponentId { get; set; }
}

namespace Valtelor.Services.Tournament { }

/// <summary>Holds the current tournament match and reports its status changes to the backend.</summary>
public class TournamentSingleton : SingletonScript<TournamentSingleton> {
	public BaseTournamentSettings CurrentSettings { get; set; }

	public void setTournamentSettings(BaseTournamentSettings settings) {
		CurrentSettings = settings;
	}

	public void TournamentMatchCheckin(long matchId) { SendMatchStatus("Checkin", matchId); }
	public void TournamentMatchCheckout(long matchId) { SendMatchStatus("Checkout", matchId); }
	public void TournamentMatchOpponentNoShow(long matchId) { SendMatchStatus("Opponent_NoShow", matchId); }
	public void TournamentMatchForfeit(long matchId) { SendMatchStatus("Forfeit", matchId); }
	public void TournamentMatchStarted(long matchId) { SendMatchStatus("Started", matchId); }
	public void TournamentMatchCompleted(long matchId) { SendMatchStatus("Completed", matchId); }
	public void TournamentMatchOpponentVerified(long matchId) { SendMatchStatus("Opponent_Verified", matchId); }
	public void TournamentMatchOpponentNotVerified(long matchId) { SendMatchStatus("Opponent_NotVerified", matchId); }
	public void TournamantMatchQuit(long matchId) { SendMatchStatus("Quit", matchId); }

	/// <summary>The account leaves the tournament (quit from a match).</summary>
	public void quitTournament(BaseTournamentSettings settings) {
		UpdateInvite(settings, MissionInviteStatus.QUIT);
	}

	/// <summary>The account gives up the match (left the lobby).</summary>
	public void forfeitTournament(BaseTournamentSettings settings) {
		UpdateInvite(settings, MissionInviteStatus.FAILED);
	}

	/// <summary>
	/// Quit and forfeit both come through here, and a missing settings object or a TournamentId of
	/// 0 sends nothing, so calling them outside a tournament is harmless.
	/// </summary>
	private void UpdateInvite(BaseTournamentSettings settings, MissionInviteStatus status) {
		if (settings == null || settings.TournamentId == 0)
			return;
		ValtelorAPI.UpdateMissionInvite(settings.TournamentId, settings.GameId, settings.RoundId, settings.MatchId, status);
	}

	/// <summary>
	/// These calls only log and send an analytic event; they do not touch the invite. For example,
	/// TournamentMatchForfeit(42) sends tag "Tournament_Match_Forfeit" with 42 as its custom id.
	/// </summary>
	private void SendMatchStatus(string status, long matchId) {
		Debug.Log(string.Format("Tournament match {0}: {1}", matchId, status));
		ValtelorAPI.SendAnalytic("Tournament_Match_" + status, matchId);
	}
}

/// <summary>State of the brand challenge being played from the mission screens.</summary>
public class ValtelorChallengeSingleton : SingletonScript<ValtelorChallengeSingleton> {
	public bool ChallengeIsCompleted { get; private set; }

	/// <summary>Starts a new challenge attempt: the next game is the challenge game.</summary>
	public void SetChallengeValues() {
		// Clearing the flag lets ChallengeCompleted report again for this new attempt.
		ChallengeIsCompleted = false;
		SceneLoader.SetGamePlayToChallenge();
	}

	/// <summary>Goes to the loading screen, which starts the challenge game.</summary>
	public void GoToChallenge() {
		// The analytic uses the mission id MenuManager holds at the moment of navigation, so it
		// must already be set.
		ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Played, (long)MenuManager.Instance.MissionId);
		MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[11], false);
	}

	public void ChallengeCompleted() {
		// Repeated completion calls do nothing until SetChallengeValues starts a new attempt.
		if (ChallengeIsCompleted)
			return;
		ChallengeIsCompleted = true;
		long missionId = MenuManager.Instance.MissionId;
		// With no mission set (id 0) the attempt is still marked completed, but neither the invite
		// update nor the analytic is sent.
		if (missionId != 0) {
			ValtelorAPI.UpdateMissionInvite(missionId, MissionInviteStatus.COMPLETED);
			ValtelorAPI.SendAnalytic(AnalyticDefinedTags.Mission_Completed, missionId);
		}
	}
}

/// <summary>One row of a leaderboard.</summary>
public class RankItem {
	public string rank;
	public string name;
	public long accountId;
	public long scoreValue;

	/// <summary>
	/// The empty row stands in when there is no matching list or no user rank: empty strings,
	/// account 0, score 0.
	/// </summary>
	public RankItem() { rank = string.Empty; name = string.Empty; }

	public RankItem(RankResponse r) {
		rank = r.getRank();
		// A row without an owner gets an empty name and account id 0.
		name = r.owner != null ? r.owner.getDisplay() : string.Empty;
		accountId = r.owner != null ? r.owner.accountId : 0;
		scoreValue = r.scoreValue;
	}
}

/// <summary>The rankings of the last leaderboard reply, by mode / sort / rank type.</summary>
public class LeaderboardObject {
	private List<RankListResponse> rankings = new List<RankListResponse>();

	public void Cleanup() {
		rankings = new List<RankListResponse>();
	}

	public void Populate(RankFullResponse response) {
		rankings = response.getRankings();
	}

	/// <summary>
	/// Returns the first list whose three fields all match. When none matches, a reply holding
	/// exactly one list still yields that list; with two or more unmatched lists the result is
	/// null.
	/// </summary>
	private RankListResponse Find(LeaderboardMode mode, LeaderboardSortFields sort, RankType type) {
		foreach (RankListResponse list in rankings) {
			if (Same(list.leaderboardMode, mode.ToString()) && Same(list.sortField, sort.ToString()) && Same(list.rankType, type.ToString()))
				return list;
		}
		return rankings.Count == 1 ? rankings[0] : null;
	}

	private static bool Same(string a, string b) {
		// An empty or missing field in the reply matches any requested value, and the comparison
		// ignores case, so "weekly" matches an enum named Weekly.
		return string.IsNullOrEmpty(a) || string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
	}

	public RankItem GetLeaderboardForUser(LeaderboardMode mode, LeaderboardSortFields sort, RankType type) {
		RankListResponse list = Find(mode, sort, type);
		// Callers always get a row, never null; the empty row covers a missing list or missing
		// user rank.
		return (list == null || list.userRank == null) ? new RankItem() : new RankItem(list.userRank);
	}

	public List<RankItem> GetLeaderboardList(LeaderboardMode mode, LeaderboardSortFields sort, RankType type) {
		List<RankItem> result = new List<RankItem>();
		RankListResponse list = Find(mode, sort, type);
		if (list != null) {
			foreach (RankResponse r in list.getItems())
				result.Add(new RankItem(r));
		}
		// Always a list, empty when nothing matched.
		return result;
	}
}

public class SetupRankItem : MonoBehaviour {
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel pointsLabel;

	public void Setup(RankItem item) {
		Setup(item.rank, item.name, item.scoreValue.ToString());
	}

	public void Setup(string rank, string name, string points) {
		// Each label is optional; unassigned labels are skipped.
		if (rankLabel != null) rankLabel.text = rank;
		if (nameLabel != null) nameLabel.text = name;
		if (pointsLabel != null) pointsLabel.text = points;
	}
}

/// <summary>A tournament / mission row; its object is named by the mission id (read back by the list's buttons).</summary>
public class SetupTournamentItem : MonoBehaviour {
	public UILabel titleLabel;
	public UILabel dateLabel;
	public UILabel descriptionLabel;

	public long missionId;
	public DateTime startTime;
	public DateTime endTime;

	public void Setup(long missionId, string title, DateTime start, DateTime end, string description) {
		this.missionId = missionId;
		startTime = start;
		endTime = end;
		// For example, mission 57 gives an object named "57".
		gameObject.name = missionId.ToString();
		if (titleLabel != null) titleLabel.text = title;
		// The {0:d} format uses the current culture's short date pattern.
		if (dateLabel != null) dateLabel.text = string.Format("{0:d} - {1:d}", start, end);
		if (descriptionLabel != null) descriptionLabel.text = description;
	}
}

public class WinnerData {
	public long levelId;
	public long winnerId;
	public long player1Id;
	public string player1Name;
	public int player1Score;
	public long player2Id;
	public string player2Name;
	public int player2Score;
}

public class SetupWinnerItem : MonoBehaviour {
	public UILabel player1Label;
	public UILabel player2Label;
	public UILabel scoreLabel;

	public void Setup(long levelId, long winnerId, long player1Id, string player1Name, int player1Score, long player2Id, string player2Name, int player2Score) {
		// Only the player whose id equals winnerId gets the "* " prefix; if the winner matches
		// neither id, neither name is marked.
		if (player1Label != null) player1Label.text = (winnerId == player1Id ? "* " : string.Empty) + player1Name;
		if (player2Label != null) player2Label.text = (winnerId == player2Id ? "* " : string.Empty) + player2Name;
		// Scores are shown player 1 first, for example "3 - 1".
		if (scoreLabel != null) scoreLabel.text = string.Format("{0} - {1}", player1Score, player2Score);
	}
}
