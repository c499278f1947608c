/*
 * Tests the competition screens of the menus scene: leaderboard, challenges, tournaments and the
 * ticket spending they involve, against an in-process backend. Each test seeds records into the
 * store as JSON under its lock, logs in through the profile screen, then calls screen handler
 * methods directly on components found by object name. Replies arrive asynchronously, so results
 * are polled with Until, each with a description of what it waits for. Ticket balances are checked
 * on both sides: the client profile's value and the stored account's.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Valtelor;
using Xunit;

namespace Game.Tests
{
    // The competition screens (leaderboard, challenges, tournaments, tickets) in the menus scene, against the
    // backend stand-in started in-process.
    public class CompetitionTests : BackendHost
    {
        /// <summary>
        /// Runs for each test, so every test starts from a freshly loaded scene after three frames.
        /// </summary>
        public CompetitionTests()
        {
            EngineHost.LoadScene(Scenes.First);
            Frames(3);
        }

        /// <summary>
        /// Waits real time while still running frames about every 5 ms; used where wall-clock time
        /// must pass, such as a countdown, rather than for a condition.
        /// </summary>
        static void Wait(float seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < end) { EngineHost.Frame(); Thread.Sleep(5); }
        }

        /// <summary>
        /// The e-mail is built from the name and the password is always "pw", matching what LogIn
        /// sends; returns the accountId the store assigned.
        /// </summary>
        long Account(string name, long tickets)
        {
            lock (store.Lock)
                return (long)store.Put("accounts", new JObject { ["name"] = name, ["email"] = name + "@example.com", ["password"] = "pw",
                    ["accountType"] = "USER", ["ticketsAvailable"] = tickets })["accountId"];
        }

        /// <summary>
        /// JSON here is written with single quotes, which JObject.Parse accepts.
        /// </summary>
        JObject Put(string collection, string json)
        {
            lock (store.Lock) return store.Put(collection, JObject.Parse(json));
        }

        /// <summary>
        /// Returns the first matching record or null, so tests use null to mean none was stored and
        /// ?. where the record may not exist yet.
        /// </summary>
        JObject Server(string collection, Func<JObject, bool> which)
        {
            lock (store.Lock) return store.Get(collection).FirstOrDefault(which);
        }

        /// <summary>
        /// Reads the stored balance as a long, the value the server charged against.
        /// </summary>
        long ServerTickets(long account) { return (long)Server("accounts", a => (long)a["accountId"] == account)["ticketsAvailable"]; }

        // Logs in from the profile screen.
        static void LogIn(string name, long account)
        {
            // The profile menu is navigated to first so its LogInHandler is the one in use.
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.ProfileMenu);
            Frames(2);
            Screen<LogInHandler>("ProfileMenu").onLogInClicked(name + "@example.com", "pw");
            // Waits for both the manager's id and the current profile's id, since the profile is
            // filled separately from the login flag.
            Until(() => MenuManager.Instance.LoginAccountId == account && MenuManager.Instance.profiles.currentProfile.accountId == account, "logged in as " + name);
        }

        /// <summary>
        /// Finds the first scene object with the name by scanning EngineHost.SceneObjects rather
        /// than GameObject.Find; First throws if there is none.
        /// </summary>
        static T Screen<T>(string menu) where T : Component { return EngineHost.SceneObjects.First(g => g.name == menu).GetComponent<T>(); }

        static string Label(Component screen, string field)
        {
            // Reads a public UILabel field by name through reflection.
            return ((UILabel)screen.GetType().GetField(field).GetValue(screen)).text;
        }

        /// <summary>
        /// The client-side balance is a double, compared here with whole numbers.
        /// </summary>
        static double Tickets() { return MenuManager.Instance.profiles.currentProfile.appInfo.ticketsAvailable; }

        static GameObject Row(UIGrid grid, string name)
        {
            // Rows are named by the id they show, so lookups pass an id as a string; null when no
            // row has it yet.
            return grid.GetChildList().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }

        /// <summary>
        /// Matches by prefix so instantiated dialogs, whose names end in "(Clone)", are found.
        /// </summary>
        static bool Dialog(string name) { return EngineHost.SceneObjects.Any(g => g.activeInHierarchy && g.name.StartsWith(name)); }

        // Presses OK on the open confirm dialog; returns the message it answered with.
        static string PressOk()
        {
            // Takes the first active object carrying BasicDialogActions, which must be the open
            // confirm dialog.
            BasicDialogActions dialog = EngineHost.SceneObjects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<BasicDialogActions>()).First(d => d != null);
            // The private confirmMessage is read before OnClickOk, so the test can check which
            // confirmation it answered, such as "OkSpendTickets".
            string message = (string)typeof(BasicDialogActions).GetField("confirmMessage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
            dialog.OnClickOk();
            Frames(2);
            return message;
        }

        // ---------------------------------------------------------------- leaderboard

        [Fact]
        public void LeaderboardListsTheScoresTheMatchSentInRankOrder()
        {
            // Each score is created while its own account is logged in, so LoginAccountId sends it
            // under that account.
            long ann = Account("ann", 0), bob = Account("bob", 0);
            LogIn("ann", ann);
            ValtelorAPI.CreateScore(APIHandler.Instance.AppSettings.AppKey, MenuManager.Instance.LoginAccountId, 0, 0, 0, -1, 120, 300);
            Until(() => Server("scores", s => (long)s["accountId"] == ann) != null, "ann's score kept");
            LogIn("bob", bob);
            ValtelorAPI.CreateScore(APIHandler.Instance.AppSettings.AppKey, MenuManager.Instance.LoginAccountId, 0, 0, 0, -1, 450, 200);
            Until(() => Server("scores", s => (long)s["accountId"] == bob) != null, "bob's score kept");

            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.LeaderboardMenu);
            LeaderboardActions board = Screen<LeaderboardActions>("LeaderboardMenu");
            // Waits for both ranks before reading the rows.
            Until(() => board.grid.transform.childCount == 2, "two ranks listed");
            var rows = board.grid.GetChildList().Select(t => t.GetComponent<SetupRankItem>()).ToList();
            // By points the 450 score ranks above the 120 one.
            Assert.Equal(new[] { "1 bob 450", "2 ann 120" }, rows.Select(r => r.rankLabel.text + " " + r.nameLabel.text + " " + r.pointsLabel.text));
            Assert.Equal("1", board.rank.text);
            Assert.Equal("450", board.points.text);

            // the total time tab ranks by the time the matches took
            Child(board, "totalTimeTab").GetComponent<UIToggle>().value = true;
            // The time tab puts the 300 entry first, above the 200 one, so the first-ranked name
            // changes.
            Until(() => board.grid.transform.childCount == 2 && board.grid.GetChildList()[0].GetComponent<SetupRankItem>().pointsLabel.text == "300", "ranked by total time");
            Assert.Equal("ann", board.grid.GetChildList()[0].GetComponent<SetupRankItem>().nameLabel.text);
        }

        /// <summary>
        /// transform.Find searches the component's children by name; a missing child throws on
        /// .gameObject.
        /// </summary>
        static GameObject Child(Component c, string name) { return c.transform.Find(name).gameObject; }

        // ---------------------------------------------------------------- challenges

        const string Challenge = "{ 'title': 'Cup', 'costToPlay': 3, 'suffix': 'fs_challenge1', 'games': [ { 'packs': [ { 'levels': [ { 'name': 'L1' } ] } ] } ] }";

        MissionDetailActions OpenMission(long missionId, bool active = false)
        {
            // Navigates to the mission list; its rows load asynchronously, hence the polls below.
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu);
            MissionListActions list = Screen<MissionListActions>("MissionMenu");
            Frames(2);
            // The active tab lists challenges already joined; the default lists those available.
            if (active) list.activeToggle.value = true;
            Until(() => Row(list.missionGrid, missionId.ToString()) != null, active ? "the challenge is listed as active" : "the challenge is listed as available");
            MissionDetailActions detail = Screen<MissionDetailActions>("MissionPreviewMenu");
            // Selecting the row fills the preview screen, which is read from MissionPreviewMenu.
            detail.OnSelectMission(Row(list.missionGrid, missionId.ToString()));
            Until(() => detail.title.text == "Cup" && detail.joinButton.gameObject.activeSelf, "the challenge detail shows Join");
            return detail;
        }

        [Fact]
        public void AGuestsJoinIsRefusedAskingForAnAccount()
        {
            // No login here, so the client is a guest when Join is pressed.
            long missionId = (long)Put("missions", Challenge)["missionId"];
            var dialogs = new List<string>();
            // This recorder is not kept across loads; the test stays in one scene.
            new GameObject("recorder").AddComponent<MessageListener>().AddMessageAction("CreateDialog", m => dialogs.Add((string)m["Message"]));
            MissionDetailActions detail = OpenMission(missionId);
            detail.OnClickJoin();
            Frames(2);
            Assert.Equal("Please log in with a non-guest account", dialogs.Last());
            // The refusal happens on the client: no invite is stored.
            Assert.Null(Server("invites", i => true));
        }

        // A challenge invite stored without an update time is still listed; tournament invites are not challenges.
        [Fact]
        public void TheActiveChallengesListTheJoinedChallengesOnly()
        {
            long missionId = (long)Put("missions", Challenge)["missionId"];
            // The account gets both a registered tournament invite and a paid ACTIVE challenge
            // invite.
            long ann = Account("ann", 5);
            long tournament = RegisteredTournament(ann);
            Put("invites", "{ 'missionId': " + missionId + ", 'accountId': " + ann + ", 'status': 'ACTIVE', 'paid': true }");
            LogIn("ann", ann);
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.MissionMenu);
            MissionListActions list = Screen<MissionListActions>("MissionMenu");
            Frames(2);
            Until(() => list.message.text != "Loading available challenges list...", "the available tab is loaded");   // its reply can't fill the active tab
            list.activeToggle.value = true;
            Until(() => Row(list.missionGrid, missionId.ToString()) != null, "the challenge is listed as active");
            // The tournament's id must not appear among the active challenges.
            Assert.Null(Row(list.missionGrid, tournament.ToString()));

            list.OnQuitMission(new GameObject("999"));   // a challenge the server doesn't know: its refusal takes the loading down too
            Until(() => EngineHost.SceneObjects.Any(g => g.name == "LoadingDialog(Clone)"), "the loading shows");
            Until(() => !EngineHost.SceneObjects.Any(g => g.name == "LoadingDialog(Clone)"), "the loading is hidden");
        }

        [Fact]
        public void JoiningAChallengePaysItsCostAndStartsItQuittingChargesNothingAndJoiningAgainPaysAgain()
        {
            long missionId = (long)Put("missions", Challenge)["missionId"];
            // Ticket trace: 10 at start, 10 − 3 = 7 after the first join, still 7 after quitting,
            // 7 − 3 = 4 after joining again.
            long ann = Account("ann", 10);
            LogIn("ann", ann);
            MissionDetailActions detail = OpenMission(missionId);
            Assert.Equal("3 Tickets", detail.cost.text);
            bool started = false;
            // Records whether any invite update reply reports the challenge ACTIVE; it is removed
            // once heard so it does not affect later steps.
            Action<Valtelor.Services.Responses.Games.MissionResponse> heard = r => started |= r.missionInvite != null && r.missionInvite.status == MissionInviteStatus.ACTIVE;
            ValtelorAPI.onUpdateMissionInviteSuccess += heard;
            detail.OnClickJoin();
            Frames(2);
            Assert.Equal("OkSpendTickets", PressOk());
            Until(() => started, "joined: the client heard the challenge start");   // before the list screen listens to updates
            ValtelorAPI.onUpdateMissionInviteSuccess -= heard;
            Assert.Equal("ACTIVE", (string)Server("invites", i => (long)i["accountId"] == ann)["status"]);
            Until(() => Tickets() == 7, "the client shows 7 tickets");
            Assert.Equal(7, ServerTickets(ann));
            // Joining also records the mission id and sets the level to load as the challenge
            // gameplay scene.
            Assert.Equal((int)missionId, MenuManager.Instance.MissionId);
            Assert.Equal("ChallengeGamePlay", FFUtility.GetGamePlayVar(SceneLoader.LEVEL_TO_LOAD, ""));

            // Reopened from the active tab so the detail offers Quit.
            detail = OpenMission(missionId, true);
            Until(() => detail.quitButton.gameObject.activeSelf, "Quit shown for a joined challenge");
            detail.OnClickQuit();
            Until(() => (string)Server("invites", i => (long)i["accountId"] == ann)["status"] == "QUIT", "quit");
            Until(() => Tickets() == 7, "the client shows 7 tickets");
            Assert.Equal(7, ServerTickets(ann));
            Assert.Equal("QUIT", (string)Server("invites", i => (long)i["accountId"] == ann)["status"]);   // a quit does not start the game

            // The detail is still shown after the quit, so Join can be pressed again.
            detail.OnClickJoin();
            Frames(2);
            Assert.Equal("OkSpendTickets", PressOk());
            Until(() => (string)Server("invites", i => (long)i["accountId"] == ann)["status"] == "ACTIVE", "joined again");
            Until(() => Tickets() == 4, "the client shows 4 tickets");
            Assert.Equal(4, ServerTickets(ann));
        }
    

        [Fact]
        public void TheChallengeGameRunsItsTimeAndSendsItsScore()
        {
            // Adds a difficulty and game data to the challenge's level by string replacement.
            long missionId = (long)Put("missions", Challenge.Replace("'name': 'L1'", "'name': 'L1', 'difficulty': 'EASY', 'gameData': '1,1,0,1,0'"))["missionId"];
            long ann = Account("ann", 10);
            LogIn("ann", ann);
            MissionDetailActions detail = OpenMission(missionId);
            detail.OnClickJoin();
            Frames(2);
            PressOk();
            // The invite may not be stored yet, hence the null-conditional read.
            Until(() => (string)Server("invites", i => (long)i["accountId"] == ann)?["status"] == "ACTIVE", "joined");
            Until(() => Screen<LoadingActions>("LoadingMenu").gameObject.activeInHierarchy, "the loading screen shows");
            Screen<LoadingActions>("LoadingMenu").OnClickStartGame();
            Until(() => Application.loadedLevelName == "ChallengeGamePlay" && GameController.Instance is ChallengeGameController, "the challenge game loads");
            Frames(3);
            ChallengeGameController game = (ChallengeGameController)GameController.Instance;
            Assert.Equal(1, game.timeAlotted);   // the level's data: "seconds,canMiss,shots,tokensAllowed,timeBonus"

            PressOk();   // the start alert starts the timer
            // Once the alotted time runs out, the score is sent with the challenge's mission id
            // and the invite is marked completed.
            Until(() => Server("scores", s => (long)s["accountId"] == ann) != null, "the challenge score is sent");
            JObject score = Server("scores", s => (long)s["accountId"] == ann);
            Assert.Equal(missionId, (long)score["missionId"]);
            Until(() => (string)Server("invites", i => (long)i["accountId"] == ann)["status"] == "COMPLETED", "the challenge is completed");
            // No goals were scored, and the retry dialog reports zero.
            Assert.Equal("You scored 0 goals!", EngineHost.SceneObjects.First(g => g.name == "RetryDialog(Clone)").GetComponent<ChoiceDialogActions>().messageLabel.text);
        }

        // ---------------------------------------------------------------- tournaments

        [Fact]
        public void ATournamentOnTheServerIsListedRegisteredForAndItsLobbyCountsDown()
        {
            // Times are Unix milliseconds: the tournament starts an hour from now and ends a day
            // from now, and its match starts 26 hours and 125 seconds from now.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long id = (long)Put("tournaments", "{ 'title': 'Open', 'costToPlay': 2, 'availableLimit': 8, 'minimumToPlay': 1, 'startDate': " + (now + 3600000)
                + ", 'endDate': " + (now + 86400000) + ", 'games': [ { 'packs': [ { 'name': 'Round 1', 'startDate': " + (now + 3600000)
                + ", 'levels': [ { 'name': 'Match 1', 'difficulty': 'EASY', 'startDate': " + (now + 3600000 * 26 + 125000) + " } ] } ] } ] }")["missionId"];
            long ann = Account("ann", 5);
            LogIn("ann", ann);

            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[14]);
            TournamentListActions list = Screen<TournamentListActions>("TournamentListMenu");
            Until(() => Row(list.upcomingGrid, id.ToString()) != null, "the tournament is listed");
            TournamentDetailActions detail = Screen<TournamentDetailActions>("TournamentDetailMenu");
            detail.OnSelectTournament(Row(list.upcomingGrid, id.ToString()));
            Until(() => detail.title.text == "Open" && detail.joinButton.gameObject.activeSelf, "the detail offers to register");

            // Registration costs 2 tickets: 5 − 2 = 3 on both sides, and the invite is ACCEPTED
            // rather than ACTIVE.
            detail.OnClickJoin();
            Frames(2);
            Assert.Equal("OkSpendTickets", PressOk());
            Until(() => (string)Server("invites", i => (long)i["accountId"] == ann)?["status"] == "ACCEPTED", "registered");
            Until(() => Tickets() == 3, "the client shows 3 tickets");
            Assert.Equal(3, ServerTickets(ann));

            // Returning to the list reloads it so the rounds tab includes the registered
            // tournament.
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[14]);
            Frames(2);
            list.roundTab.GetComponent<UIToggle>().value = true;
            Until(() => list.roundGrid.transform.childCount == 1, "the round is listed");
            SetupGameLevelItem match = list.roundGrid.GetChildList()[0].GetComponent<SetupGameLevelItem>();
            // A round row's title joins the tournament, round and match names.
            Assert.Equal("Open Round 1 Match 1", match.title.text);
            match.OnPlayRound();
            TournamentLobbyActions lobby = Screen<TournamentLobbyActions>("TournamentLobbyMenu");
            Until(() => lobby.startTimeLabel.text.StartsWith("Match starts in "), "the lobby counts down");
            string first = lobby.startTimeLabel.text;
            Assert.StartsWith("Match starts in 02:0", first);   // minutes:seconds, as the lobby's timer
            // After 1.2 seconds the countdown must have changed its text.
            Wait(1.2f);
            Assert.NotEqual(first, lobby.startTimeLabel.text);
        }

        // A tournament starting now with one match, which ann has registered for (paid), listed in her rounds.
        long RegisteredTournament(long account, string title = "Open")
        {
            // Starts now with one match three seconds later; the invite is stored as already paid
            // with an update time, so no tickets are taken.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            long id = (long)Put("tournaments", "{ 'title': '" + title + "', 'costToPlay': 2, 'minimumToPlay': 1, 'startDate': " + now + ", 'endDate': " + (now + 86400000)
                + ", 'games': [ { 'packs': [ { 'name': 'Round 1', 'startDate': " + now + ", 'levels': [ { 'name': 'Match 1', 'difficulty': 'EASY', 'startDate': " + (now + 3000) + " } ] } ] } ] }")["missionId"];
            Put("invites", "{ 'missionId': " + id + ", 'accountId': " + account + ", 'status': 'ACCEPTED', 'paid': true, 'updated': " + now + " }");
            return id;
        }

        [Fact]
        public void AnOpponentWhoDoesNotShowIsReplacedByTheAISubstituteAndTheMatchSendsTheTournamentScore()
        {
            long ann = Account("ann", 5);
            LogIn("ann", ann);
            long id = RegisteredTournament(ann);
            Screen<GameModeActions>("GameModeMenu").OnClickTournament();
            TournamentListActions list = Screen<TournamentListActions>("TournamentListMenu");
            Frames(2);
            list.roundTab.GetComponent<UIToggle>().value = true;
            Until(() => list.roundGrid.transform.childCount == 1, "the round is listed");
            TournamentLobbyActions lobby = Screen<TournamentLobbyActions>("TournamentLobbyMenu");
            // Set before the round is played so the lobby waits only one second for the opponent.
            lobby.gracePeriodInSeconds = 1;
            list.roundGrid.GetChildList()[0].GetComponent<SetupGameLevelItem>().OnPlayRound();
            Until(() => SingletonScript<FFPFController>.Instance.client != null, "the lobby connects");
            EngineHost.Pause(true);   // the app leaves and comes back inside the connect window
            EngineHost.Pause(false);

            // After the grace period the lobby reports the no-show and shows the AI substitute as
            // the away player.
            Until(() => lobby.startTimeLabel.text == lobby.opponentNoShowMessage, "the opponent is reported missing");
            Until(() => lobby.awayLabel.text.StartsWith("AI Player"), "the substitute is the opponent");
            Until(() => Screen<LoadingActions>("LoadingMenu").gameObject.activeInHierarchy, "the game is started");
            Screen<LoadingActions>("LoadingMenu").OnClickStartGame();
            Until(() => Application.loadedLevelName == "GamePlay" && GameController.Instance != null, "the match loads");
            Frames(3);
            Assert.True(GameController.Instance.GameTypeIsTournament());
            // autoWin lets the left side win without play, which ends the match and sends the
            // scores.
            GameController.Instance.leftSide_Team.autoWin = true;
            Until(() => Server("scores", s => (long)s["missionId"] == id && (long)s["accountId"] == ann) != null, "the tournament score is sent");
            long ai = (long)Server("accounts", a => (string)a["accountType"] == "AI")["accountId"];
            // A score is stored for the AI account too, alongside the player's.
            Assert.NotNull(Server("scores", s => (long)s["missionId"] == id && (long)s["accountId"] == ai));
            // Exactly one no-show analytics record must have been stored.
            lock (store.Lock) Assert.Single(store.Get("analytics"), a => (string)a["tag"] == "Tournament_Match_Opponent_NoShow");
        }

        [Fact]
        public void EachRoundRowPlaysItsOwnMatchAndAForfeitedTournamentsRoundIsNoLongerListed()
        {
            long ann = Account("ann", 5);
            LogIn("ann", ann);
            RegisteredTournament(ann);
            // Two registered tournaments give two round rows, told apart by their titles.
            long second = RegisteredTournament(ann, "Second");
            GameModeActions mode = Screen<GameModeActions>("GameModeMenu");
            TournamentListActions list = Screen<TournamentListActions>("TournamentListMenu");
            mode.OnClickTournament();
            Frames(2);
            list.roundTab.GetComponent<UIToggle>().value = true;
            Until(() => list.roundGrid.transform.childCount == 2, "both rounds are listed");
            // The second tournament's row must open its own lobby, checked by the lobby's
            // tournament name.
            list.roundGrid.GetChildList().Select(t => t.GetComponent<SetupGameLevelItem>()).Single(r => r.title.text == "Second Round 1 Match 1").OnPlayRound();
            TournamentLobbyActions lobby = Screen<TournamentLobbyActions>("TournamentLobbyMenu");
            Until(() => lobby.gameObject.activeInHierarchy, "the lobby shows");
            Assert.Equal("Second", lobby.tournamentNameLabel.text);

            bool answered = false;   // the forfeit's answer, which a shown tournament list would take as its own
            Action<Valtelor.Services.Responses.Games.MissionResponse> answer = r => answered = true;
            ValtelorAPI.onUpdateMissionInviteSuccess += answer;
            lobby.OnForfeitClicked();
            Until(() => answered, "the forfeit is answered");
            ValtelorAPI.onUpdateMissionInviteSuccess -= answer;
            // The forfeit marks the second tournament's invite FAILED.
            Assert.Equal("FAILED", (string)Server("invites", i => (long)i["missionId"] == second)["status"]);
            // Reopening the list drops the forfeited round, leaving only the first tournament's.
            mode.OnClickTournament();
            Frames(2);
            list.roundTab.GetComponent<UIToggle>().value = true;
            Until(() => list.roundGrid.transform.childCount == 1, "one round is listed");
            Assert.Equal("Open Round 1 Match 1", list.roundGrid.GetChildList()[0].GetComponent<SetupGameLevelItem>().title.text);
        }

        [Fact]
        public void TheWinnersScreenListsEachPlayedMatchWithItsWinnerAndScore()
        {
            long ann = Account("ann", 5), bob = Account("bob", 5);
            long id = RegisteredTournament(ann);
            // The level id is read back from the stored tournament, since the store assigned it.
            long levelId = (long)Server("tournaments", t => (long)t["missionId"] == id)["games"][0]["packs"][0]["levels"][0]["gameLevelId"];
            // Two scores for the same match: 3 points for the registered account and 1 for the
            // other.
            foreach (var s in new[] { new { a = ann, n = "ann", p = 3 }, new { a = bob, n = "bob", p = 1 } })
                Put("scores", "{ 'accountId': " + s.a + ", 'accountDisplay': '" + s.n + "', 'missionId': " + id + ", 'gameLevelId': " + levelId + ", 'points': " + s.p + ", 'timeTaken': 60 }");
            LogIn("ann", ann);
            MenuManager.Navigation.NavigateTo(MenuManager.Navigation.CustomMenus[14]);
            TournamentListActions list = Screen<TournamentListActions>("TournamentListMenu");
            Until(() => Row(list.upcomingGrid, id.ToString()) != null, "the tournament is listed");
            TournamentDetailActions detail = Screen<TournamentDetailActions>("TournamentDetailMenu");
            detail.OnSelectTournament(Row(list.upcomingGrid, id.ToString()));
            Until(() => detail.title.text == "Open", "the tournament's detail shows");
            detail.roundsTab.GetComponent<UIToggle>().value = true;
            // The detail's rounds tab lists the single round whose winners are shown next.
            Until(() => detail.roundGrid.transform.childCount == 1, "its round is listed");

            TournamentRoundActions rounds = Screen<TournamentRoundActions>("TournamentRoundMenu");
            rounds.OnSelectTournament(detail.roundGrid.GetChildList()[0].GetComponent<SetupGameLevelItem>().winners.gameObject);   // the row's winners button
            Until(() => rounds.roundGrid.transform.childCount == 1, "the played match is listed");
            SetupWinnerItem row = rounds.roundGrid.GetChildList()[0].GetComponent<SetupWinnerItem>();
            // The winner's name is marked with "* " and the score reads winner's points first, 3 -
            // 1.
            Assert.Equal(new[] { "* ann", "bob", "3 - 1" }, new[] { row.player1Label.text, row.player2Label.text, row.scoreLabel.text });
            Assert.Equal("Open - Round 1", rounds.title.text);
            // The round's title joins tournament and round names, and the champion is the winning
            // account.
            Assert.Equal("ann", rounds.champion.text);
        }
    }
}
