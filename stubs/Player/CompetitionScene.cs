// The competition part of the menus scene ("EntryScene"): what the scene file holds for the leaderboard, challenge
// and tournament screens beyond their linked widgets and tabs: the leaderboard's high-round and total-time tabs, the
// list-row prefabs the screens instantiate, the ticket labels and the lobby's timing values (the store object is AdObjects').
using UnityEngine;

public static class CompetitionScene
{
    public static void Build(GameObject root)
    {
        LeaderboardActions board = Menu<LeaderboardActions>(root, "LeaderboardMenu");
        int tabs = board.pointTab.GetComponent<UIToggle>().group;   // the two tabs without a field join the screen's tab group
        Tab(Child(board, "highRoundTab").AddComponent<UIWidget>(), board, tabs, "OnChangeHighRoundTab");
        Tab(Child(board, "totalTimeTab").AddComponent<UIWidget>(), board, tabs, "OnChangeTotalTimeTab");
        board.listItemPrefab = Row<SetupRankItem>("RankItem", "rankLabel", "nameLabel", "pointsLabel");

        MissionListActions missions = Menu<MissionListActions>(root, "MissionMenu");
        missions.missionListPrefab = Row<SetupTournamentItem>("MissionItem", "titleLabel", "dateLabel", "descriptionLabel");
        Tickets(missions);

        MissionDetailActions mission = Menu<MissionDetailActions>(root, "MissionPreviewMenu");
        mission.gameObject.AddComponent<HintExtension>();
        Tickets(mission);

        TournamentListActions list = Menu<TournamentListActions>(root, "TournamentListMenu");
        list.tournamentListPrefab = Row<SetupTournamentItem>("TournamentItem", "titleLabel", "dateLabel", "descriptionLabel");
        list.roundListPrefab = LevelRow();

        TournamentDetailActions detail = Menu<TournamentDetailActions>(root, "TournamentDetailMenu");
        detail.roundListPrefab = LevelRow();
        detail.gameObject.AddComponent<HintExtension>();
        Tickets(detail);

        TournamentRoundActions rounds = Menu<TournamentRoundActions>(root, "TournamentRoundMenu");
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
        // Assigning parent keeps the new object's world position and scale, not its local ones.
        // Under a moved or scaled screen its local position and scale are therefore not zero and
        // one, as a scene file would store them.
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
