/*
 * These tests play single-player matches through the game's own controllers. StartMatch loads
 * EntryScene for the persistent menu objects, sets SceneLoader to human against AI, loads the
 * gameplay scene and returns GameController.Instance after three frames. Tests then advance game
 * time, set team counters directly, and read HUD labels through Text, the round data kept by
 * BGUtilities, and MenuManager's MenuToActivate. The nested Scores class runs on a BackendHost so
 * that the score a won match files can be read from the store.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The single-player match in the Player's "GamePlay" scene, driven through the game's own controllers.
    public class MatchTests : TestHost
    {
        // The menus scene's persistent objects the match uses (MenuManager, APIHandler).
        static void Menus()
        {
            EngineHost.LoadScene("EntryScene");
            // Tests also call this on its own before changing BGUtilities or MenuManager values,
            // so the match that follows reads those values from the persistent objects.
            Frames(1);
        }

        // a single-player game started the way the menus start one (SceneLoader's vars, then the scene load)
        static GameController StartMatch()
        {
            Menus();
            // The gameplay controllers read these SceneLoader values as the scene starts, so they
            // must be set before the load.
            SceneLoader.SetGamePlayToHumanVsAI();
            EngineHost.LoadScene(SceneLoader.SINGLEPLAYER_GAMESCENE);
            Frames(3);
            return GameController.Instance;
        }

        /// <summary>
        /// A path that isn't found makes this throw rather than return an empty string.
        /// </summary>
        static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

        static GameObject Spawn(Team team, UnitTypesEnum type)
        {
            // The spawn is queued as a command and runs on the queue's one-second tick, so 1.1 s
            // of game time covers it.
            CommandSingleton.Instance.SpawnUnit(team.teamBase, team.teamBase.transform.position, type, true);
            EngineHost.Advance(1.1f);   // the command queue runs every second
            // Last throws if no unit of that team and type exists, so a refused spawn fails here.
            return Object.FindObjectsOfType<UnitInfo>().Last(u => u.MyTeam == team && u.unitTypeEnum == type).gameObject;
        }

        static string MenuToActivate() { return MenuManager.Instance.GetVariable<MenuIdentifier>("MenuToActivate").menuName; }

        [Fact]
        public void StartsAMatch()
        {
            GameController game = StartMatch();
            Assert.IsType<AIGameController>(game);
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            Assert.True(Vector3.Distance(p1.teamBase.transform.position, p2.teamBase.transform.position) >= game.settings.MinBaseDistance);
            Assert.Same(p1, p1.teamBase.GetComponent<UnitInfo>().MyTeam);
            Assert.Equal(29, p1.teamBase.layer);
            Assert.Equal(28, p2.teamBase.layer);
            Assert.Equal(new Vector3(250, 20, 250), GameObject.Find("DEFAULT").GetComponent<Terrain>().terrainData.size);
            Assert.Same(p1, Team.GetTeam(Sides.PLAYER_1));
            // Round 0 gives LevelId 101 and HUD round 1; the later-rounds test saves round 3 and
            // sees 104 and 4.
            Assert.Equal(101, MenuManager.Instance.LevelId);
            Assert.Equal("10/50", Text("HUD/Resources/Value"));
            Assert.Equal("1", Text("HUD/Round/Value"));
            Assert.Equal("00:00", Text("HUD/Time"));
        }

        [Fact]
        public void ResourcesRiseToTheirCapAndTheAIPlays()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, ai = game.rightSide_Team;
            // A minute of play raises resources from 10 to 22. Setting 49 and playing 10 s more
            // stops at the cap of 50.
            EngineHost.Advance(60f);
            Assert.Equal("22/50", Text("HUD/Resources/Value"));
            Assert.Equal("01:00", Text("HUD/Time"));
            p1.resources = 49;
            EngineHost.Advance(10f);
            Assert.Equal(50, p1.resources);

            Assert.True(ai.GetUnitsSpawned() > 0);
            Assert.True(ai.GetRallypointsSpawned() >= 2);
            Assert.Equal(1, ai.GetBuildingsSpawned());
            // Only units with a movement speed are taken. Contains passes if any one of them moved
            // within the second, and u != null skips units destroyed meanwhile.
            UnitInfo[] troops = Object.FindObjectsOfType<UnitInfo>().Where(u => u.MyTeam == ai && u.MovementSpeed > 0).ToArray();
            Vector3[] before = troops.Select(u => u.transform.position).ToArray();
            EngineHost.Advance(1f);
            Assert.Contains(troops, u => u != null && u.transform.position != before[System.Array.IndexOf(troops, u)]);
        }

        [Fact]
        public void TheSpawnRuleRefusesUnitsOverTheCapAndOutpostsOverTheLimit()
        {
            Team p1 = StartMatch().leftSide_Team;
            RuleController rules = RuleController.Instance;
            Assert.True(rules.CanUnitBeSpawned(UnitTypesEnum.ScoutM, p1));
            // A full unit count blocks mobile units but not a RallyPoint. After two outposts are
            // counted, a third is refused.
            p1.unitCount = p1.unitCountMax;
            Assert.False(rules.CanUnitBeSpawned(UnitTypesEnum.ScoutM, p1));    // unit cap
            Assert.True(rules.CanUnitBeSpawned(UnitTypesEnum.RallyPoint, p1)); // buildings don't count
            for (int i = 0; i < 2; i++) p1.IncrementUnitSpawned(UnitTypesEnum.Outpost);
            Assert.False(rules.CanUnitBeSpawned(UnitTypesEnum.Outpost, p1));   // 2 outposts on Easy
        }

        [Fact]
        public void ArrivalStationsAtOwnPlacesAndScoresAGoalAtTheEnemyBase()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            // The AI's logic is stopped so its own units don't change the counts this test reads.
            p2.GetComponent<AIPlayerAgentScript>().StopLogicRoutine();
            GameObject scout = Spawn(p1, UnitTypesEnum.ScoutM);
            UnitAgentScript agent = scout.GetComponent<UnitAgentScript>();

            StationAndDeployUnits atBase = p1.teamBase.GetComponent<StationAndDeployUnits>();
            Assert.Equal(1, atBase.GetStationedUnitsCount(p1));    // a new unit walks to the auto-deploy point: the base
            atBase.DeployUnits(new[] { scout });
            // Reaching its own base while already stationed there leaves the count at 1.
            agent.SetRallyPoint(p1.teamBase);
            agent.ReachedRallyPoint(true);
            Assert.Equal(1, atBase.GetStationedUnitsCount(p1));

            // The rally point goes 10 units forward of the base, and a unit arriving there sets
            // canPlaceNearby back to true.
            GameObject rally = p1.teamBase.GetComponent<BaseUnitSpawner>().PlaceRallyPoint(p1.teamBase.transform.position + Vector3.forward * 10f, false);
            Assert.Equal("Rally Point", rally.tag);
            rally.GetComponent<RallypointPlaceable>().canPlaceNearby = false;
            agent.SetRallyPoint(rally);
            agent.ReachedRallyPoint(true);
            Assert.Equal(1, rally.GetComponent<StationAndDeployUnits>().GetStationedUnitsCount(p1));
            Assert.True(rally.GetComponent<RallypointPlaceable>().canPlaceNearby);

            // Reaching the enemy base counts one goal on both teams. A second later the unit is
            // gone or dead, and P2's base health drops from 5 to 4 without ending the match.
            agent.SetRallyPoint(p2.teamBase);
            agent.ReachedRallyPoint(true);
            Assert.Equal(1, p1.GetMyUnitsReachedEnemyBase());
            Assert.Equal(1, p2.GetUnitsReachedMyBase());
            EngineHost.Advance(1.1f);
            Assert.True(scout == null || scout.GetComponent<UnitInfo>().IsDead);
            Assert.Equal("4/5", Text("HUD/Player2 Base Health/Value"));
            Assert.False(game.gameOver);
        }

        [Fact]
        public void AWinEndsTheMatchWithTheStatsDialogThenBackToTheMainMenu()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team;
            EngineHost.Advance(10f);
            // numberOfEnemiesTouchBase goals are counted directly. A few frames let the game end,
            // freeze time at scale 0 and show the stats dialog.
            for (int i = 0; i < RuleController.Instance.numberOfEnemiesTouchBase; i++) p1.IncrementMyUnitsReachedEnemyBase();
            Frames(6);
            Assert.True(game.gameOver);
            Assert.True(p1.wonGame);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GameObject.Find("GameDialogs").transform.Find("Stats").gameObject.activeSelf);
            Assert.Equal("End of Game", Text("GameDialogs/Stats/Text"));
            Assert.Equal(RuleController.Instance.numberOfEnemiesTouchBase.ToString(), Text("GameDialogs/Stats/LeftGoals"));
            Assert.Equal("0", Text("GameDialogs/Stats/RightGoals"));
            Assert.Equal("DONE", Text("GameDialogs/Stats/Back/Label"));
            // A win moves the round from 0 to 1.
            Assert.Equal(1, BGUtilities.GetRoundNumber());
            Assert.Equal(p1.GetScore(), BGUtilities.GetAggregateScore());   // carried into the next round
            Assert.True(BGUtilities.GetTimePlayed() >= 10f);

            // Leaving the stats dialog restores time scale 1 and points the menus at the main
            // menu.
            MessengerService.Instance.PostMessage("OnClickBackStatsDialog", MessageMode.Immediate);
            Frames(2);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("MainMenuActions", MenuToActivate());
        }

        [Fact]
        public void ALossKeepsTheRoundAndTheTimeOfTheRound()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            EngineHost.Advance(5f);
            // autoWin lets P2 win with no goals. A loss keeps round 0, and the round's time, just
            // over 5 s here, is kept.
            p2.autoWin = true;
            Frames(6);
            Assert.True(game.gameOver);
            Assert.True(p2.wonGame);
            Assert.False(p1.wonGame);
            Assert.Equal(0, BGUtilities.GetRoundNumber());
            Assert.True(BGUtilities.GetCurrentTimePlayed() > 4f);
        }

        // The score a won match files as its stats screen shows (at the backend stand-in), from a fresh start each time.
        public class Scores : BackendHost
        {
            [Fact]
            public void TheWinScoreCountsTheTeamsDeedsAndGrowsWithDifficulty()
            {
                // For basic training, 1020 / 1000 = 1.02, which rounds up to 2.
                int[] expected = { 1020, 1360, 1701, 2040, 2 };   // Easy .. Pro; basic training (Easy): a thousandth, rounded up
                for (int d = 0; d < expected.Length; d++)
                {
                    // Each pass gets a new unique temp directory for FreshStart, then HostMachine
                    // is set again so the score reaches this host.
                    FreshStart(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid().ToString("N")));
                    Resources.Load<ApplicationSettings>("Settings/ApplicationSettings").HostMachine = Host;
                    // d % 4 maps pass 4 back to skill 0, with basic training on for that pass
                    // only.
                    PlayerPrefs.SetInt("PLAYER_SKILL_LEVEL", d % 4);
                    BGUtilities.SetBasicTraining(d == 4);
                    Team p1 = StartMatch().leftSide_Team;
                    p1.IncrementUnitSpawned(UnitTypesEnum.BruteM);
                    p1.IncrementUnitSpawned(UnitTypesEnum.Outpost);
                    p1.IncrementUnitsKilled();
                    for (int i = 0; i < RuleController.Instance.numberOfEnemiesTouchBase; i++) p1.IncrementMyUnitsReachedEnemyBase();
                    Frames(6);
                    Assert.True(GameObject.Find("GameDialogs").transform.Find("Stats").gameObject.activeSelf);
                    // Scores pile up across passes, so this pass's score is record d + 1 and the
                    // last one.
                    Until(() => store.Get("scores").Count() == d + 1, "the score is filed");
                    Assert.Equal(expected[d], (int)store.Get("scores").Last()["points"]);   // 5 + 10 + 5 + 1000 for the win, by difficulty
                }
            }
        }

        [Fact]
        public void TheAIEndsAMatchLeftToRunByReachingThePlayersBase()
        {
            // A fixed seed makes the AI's play repeat. The loop caps the match at 600 s of game
            // time and stops as soon as it ends.
            UnityEngine.Random.seed = 4;   // a match whose AI explores to the terrain's edge before it finds the player's base
            GameController game = StartMatch();
            Team ai = game.rightSide_Team;
            for (int s = 0; s < 600 && !game.gameOver; s++) EngineHost.Advance(1f);   // a match takes about 3 minutes of game time
            Assert.True(ai.wonGame);
            Assert.Equal(RuleController.Instance.numberOfEnemiesTouchBase, ai.GetMyUnitsReachedEnemyBase());
            Assert.Equal("0/5", Text("HUD/Player1 Base Health/Value"));
            Assert.True(GameObject.Find("GameDialogs").transform.Find("Stats").gameObject.activeSelf);
        }

        [Fact]
        public void LaterRoundsTakeTheirLevelIdABiggerFieldMoreResourcesAndAStrongerAI()
        {
            Menus();
            // SaveLevelSettings stores round 3 before the match reads it, so the level gets 104, a
            // 300 by 300 terrain, 16 starting resources and an AI that spawns at least 3 units.
            BGUtilities.SetRoundNumber(3);
            BGUtilities.SaveLevelSettings();   // as the stats screen does at the end of round 3
            GameController game = StartMatch();
            Assert.Equal(104, MenuManager.Instance.LevelId);
            Assert.Equal(new Vector3(300, 20, 300), GameObject.Find("DEFAULT").GetComponent<Terrain>().terrainData.size);
            Assert.Equal(16, game.leftSide_Team.resources);
            Assert.Equal("4", Text("HUD/Round/Value"));
            EngineHost.Advance(1f);
            Assert.Equal(3, game.rightSide_Team.GetComponent<AIPlayerAgentScript>().currentSettings.minSpawnUnits);
        }

        [Fact]
        public void PausingSavesTheGameAndResumeRestoresRoundBasesAndDifficulty()
        {
            Menus();
            PlayerPrefs.SetInt("PLAYER_SKILL_LEVEL", 0);   // a 0 is saved too (DefaultValueHandling.Include), not left to the -1 "unset"
            BGUtilities.SetRoundNumber(4);
            GameController game = StartMatch();
            Vector3 base1 = game.leftSide_Team.teamBase.transform.position, base2 = game.rightSide_Team.teamBase.transform.position;
            // Pausing saves the game, which turns on the main menu's resume button.
            EngineHost.Pause(true);
            Assert.True(BGUtilities.IsGameSaved());

            // The skill and round are changed after the save, so resuming must bring back the
            // saved 0 and 4, not these values.
            PlayerPrefs.SetInt("PLAYER_SKILL_LEVEL", 2);
            BGUtilities.SetRoundNumber(0);
            Menus();   // quit to the main menu: its resume button is on while a game is saved
            Frames(2);
            GameObject button = GameObject.Find("MainMenu/ResumeButton");
            Assert.True(button.GetComponent<UIButton>().isEnabled);
            button.SendMessage("ResumeGame");
            // The scene switch after ResumeGame takes a few frames, so this waits up to 10 frames
            // for the GamePlay scene and its controller.
            for (int i = 0; i < 10 && !(Application.loadedLevelName == "GamePlay" && GameController.Instance != null); i++) Frames(1);
            Frames(3);
            game = GameController.Instance;
            Assert.Equal(base1, game.leftSide_Team.teamBase.transform.position);
            Assert.Equal(base2, game.rightSide_Team.teamBase.transform.position);
            Assert.Equal(0, RuleController.Instance.difficulty);
            Assert.Equal(4, BGUtilities.GetRoundNumber());
            Assert.Equal("5", Text("HUD/Round/Value"));
            Assert.False(BGUtilities.IsResumingGame());
        }

        [Fact]
        public void AChallengeKeepsTheLevelIdOfItsMission()
        {
            Menus();
            MenuManager.Instance.LevelId = 7;   // as the challenge screen sets it for the mission's level
            SceneLoader.SetGamePlayToChallenge();
            // The challenge scene is loaded directly after SceneLoader is set to challenge, so
            // that LevelId set by hand reaches the ChallengeGameController.
            EngineHost.LoadScene("ChallengeGamePlay");
            Frames(3);
            Assert.IsType<ChallengeGameController>(GameController.Instance);
            Assert.Equal(7, MenuManager.Instance.LevelId);   // its score is filed under it
        }

        [Fact]
        public void PauseThenBackResumesAndPauseThenQuitGoesToTheMainMenu()
        {
            GameController game = StartMatch();
            // Escape opens the pause menu, and OnClickPauseBack closes it within the immediate
            // post.
            EngineHost.PressKey(KeyCode.Escape);
            Frames(2);
            Assert.True(game.IsShowingPauseMenu);
            MessengerService.Instance.PostMessage("OnClickPauseBack", MessageMode.Immediate);
            Assert.False(game.IsShowingPauseMenu);

            // PauseGame shows the Pause dialog at time scale 0. QuitGame replaces it with Quit,
            // whose positive action restores time scale 1 and sets the main menu to activate.
            GameObject.Find("HUD").SendMessage("PauseGame");
            GameObject pause = GameObject.Find("GameDialogs").transform.Find("Pause").gameObject;
            Assert.True(pause.activeSelf);
            Assert.Equal(0f, Time.timeScale);
            pause.transform.Find("QuitGame").SendMessage("OpenDialog");
            GameObject quit = GameObject.Find("GameDialogs").transform.Find("Quit").gameObject;
            Assert.True(quit.activeSelf);
            Assert.False(pause.activeSelf);
            quit.transform.Find("ConfirmPositive").SendMessage("PerformPositiveAction");
            Frames(2);
            Assert.False(quit.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("MainMenuActions", MenuToActivate());
        }
    }
}
