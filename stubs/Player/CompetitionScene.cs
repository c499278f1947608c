// The competition part of the menus scene ("EntryScene"): what the scene file holds for the leaderboard, challenge
// and tournament screens beyond their linked widgets: tab toggles wired to the screens' handlers, the list-row prefabs
// they instantiate, the ticket labels, the store object and the lobby's timing values.
using UnityEngine;

public static class CompetitionScene
{
    public static void Build(GameObject root)
    {
        GameObject iap = new GameObject("IAPSingleton");
        iap.AddComponent<InAppPurchaseScript>();
        iap.AddComponent<IAPSingleton>();

        LeaderboardActions board = Menu<LeaderboardActions>(root, "LeaderboardMenu");
        Tab(board.pointTab, board, 11, "OnChangePointTab");
        Tab(Child(board, "highRoundTab").AddComponent<UIWidget>(), board, 11, "OnChangeHighRoundTab");
        Tab(Child(board, "totalTimeTab").AddComponent<UIWidget>(), board, 11, "OnChangeTotalTimeTab");
        Tab(board.challengeTab, board, 11, "OnChangeChallengeTab");
        Tab(board.tournamentTab, board, 11, "OnChangeTournamentTab");
        board.listItemPrefab = Row<SetupRankItem>("RankItem", "rankLabel", "nameLabel", "pointsLabel");

        MissionListActions missions = Menu<MissionListActions>(root, "MissionMenu");
        Tab(missions.activeToggle, missions, 12, "OnChangeActiveTab");
        Tab(missions.availableToggle, missions, 12, "OnChangeAvailableTab");
        Tab(missions.completedToggle, missions, 12, "OnChangeCompletedTab");
        missions.missionListPrefab = Row<SetupTournamentItem>("MissionItem", "titleLabel", "dateLabel", "descriptionLabel");
        Tickets(missions);

        MissionDetailActions mission = Menu<MissionDetailActions>(root, "MissionPreviewMenu");
        Tab(mission.detailsTab, mission, 13, "OnChangeDetailsTab");
        Tab(mission.prizeTab, mission, 13, "OnChangePrizeTab");
        mission.gameObject.AddComponent<HintExtension>();
        Tickets(mission);

        TournamentListActions list = Menu<TournamentListActions>(root, "TournamentListMenu");
        Tab(list.upcomingToggle, list, 14, "OnChangeUpcomingTab");
        Tab(list.roundTab, list, 14, "OnChangeRoundTab");
        Tab(list.pastToggle, list, 14, "OnChangePastTab");
        list.tournamentListPrefab = Row<SetupTournamentItem>("TournamentItem", "titleLabel", "dateLabel", "descriptionLabel");
        list.roundListPrefab = LevelRow();

        TournamentDetailActions detail = Menu<TournamentDetailActions>(root, "TournamentDetailMenu");
        Tab(detail.detailsTab, detail, 15, "OnChangeDetailsTab");
        Tab(detail.roundsTab, detail, 15, "OnChangeRoundsTab");
        Tab(detail.prizeTab, detail, 15, "OnChangePrizeTab");
        detail.roundListPrefab = LevelRow();
        detail.gameObject.AddComponent<HintExtension>();
        Tickets(detail);

        TournamentRoundActions rounds = Menu<TournamentRoundActions>(root, "TournamentRoundMenu");
        Tab(rounds.roundsTab, rounds, 16, "OnChangeRoundsTab");
        rounds.winnerListPrefab = Row<SetupWinnerItem>("WinnerItem", "player1Label", "player2Label", "scoreLabel");

        TournamentLobbyActions lobby = Menu<TournamentLobbyActions>(root, "TournamentLobbyMenu");
        lobby.allowConnectBeforeGameInSeconds = 30;
        lobby.gracePeriodInSeconds = 60;
        lobby.matchPrepend = "Match starts in ";
        lobby.gracePrepend = "Waiting for the opponent ";
        lobby.postGracePeriodMessage = "This match is over";
        lobby.opponentNoShowMessage = "Your opponent did not show up";
    }

    static T Menu<T>(GameObject root, string name) where T : Component
    {
        return root.transform.Find(name).GetComponent<T>();
    }

    static GameObject Child(Component parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    // A tab: a toggle of the group on the tab's widget, running the screen's handler when it changes.
    static void Tab(Component tab, MonoBehaviour screen, int group, string handler)
    {
        UIToggle toggle = tab.GetComponent<UIToggle>() ?? tab.gameObject.AddComponent<UIToggle>();
        toggle.group = group;
        toggle.onChange.Add(new EventDelegate(screen, handler));
    }

    // A list-row prefab carrying T, each named label field on a child of that name.
    static GameObject Row<T>(string name, params string[] labels) where T : MonoBehaviour
    {
        GameObject go = EngineHost.MakeAsset(new GameObject(name));
        T row = go.AddComponent<T>();
        foreach (string label in labels)
            typeof(T).GetField(label).SetValue(row, Child(row, label).AddComponent<UILabel>());
        return go;
    }

    // The tournament round row: labels, the details/winners/play buttons (named by the row) and the winner mark.
    static GameObject LevelRow()
    {
        GameObject go = Row<SetupGameLevelItem>("GameLevelItem", "title", "start", "opponent");
        SetupGameLevelItem row = go.GetComponent<SetupGameLevelItem>();
        row.details = Child(row, "details").AddComponent<UIButton>();
        row.winners = Child(row, "winners").AddComponent<UIButton>();
        row.play = Child(row, "play").AddComponent<UIButton>();
        row.won = Child(row, "won").AddComponent<UISprite>();
        return go;
    }

    // The ticket count shown on a paying screen.
    static void Tickets(Component screen)
    {
        Child(screen, "Tickets").AddComponent<TrackTickets>().ticketCount = Child(screen, "ticketCount").AddComponent<UILabel>();
    }
}
