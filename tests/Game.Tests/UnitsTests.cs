/*
 * Plays single-player matches in the GamePlay scene, and one in ChallengeGamePlay, by tapping the
 * map, pressing HUD and dialog buttons and advancing simulated time. The tests then check
 * resources, units, towers, the camera, audio, the challenge timer, the command queue and saving.
 * StartMatch loads the menus' entry scene, sets up human against AI, loads the game scene and,
 * unless asked not to, stops the right side's AI so that only the player's orders act. Tap opens
 * the dialog for whatever lies under a point. Press sends a method to a button inside that dialog
 * and advances 1.1 s so the queued order has run. Units, Stationed and NearBase read back or place
 * positions for the checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The player's orders, unit behaviour and the HUD in the Player's "GamePlay" scene: HUD buttons, taps on the map and
    // the dialogs they open, driven through the game's own scripts (the AI opponent is stopped unless a test needs it).
    public class UnitsTests : TestHost
    {
        /// <summary>
        /// menusLoaded lets a test that has already loaded EntryScene, and set up its menu objects,
        /// go on without loading it again.
        /// </summary>
        static GameController StartMatch(bool ai = false, bool menusLoaded = false)
        {
            if (!menusLoaded) { EngineHost.LoadScene("EntryScene"); Frames(1); }
            BGUtilities.levelSettings = null;   // as a fresh start of the program has them
            SceneLoader.SetGamePlayToHumanVsAI();
            EngineHost.LoadScene(SceneLoader.SINGLEPLAYER_GAMESCENE);
            Frames(3);
            // With the right side's AI routine stopped, its spending and orders stay out of the
            // counts that the tests check.
            if (!ai) GameController.Instance.rightSide_Team.GetComponent<AIPlayerAgentScript>().StopLogicRoutine();
            return GameController.Instance;
        }

        /// <summary>
        /// The ground-plane x and z of the world point become the tap position; three frames let
        /// the dialog for the tapped object open.
        /// </summary>
        static void Tap(Vector3 at) { EngineHost.Tap(new Vector2(at.x, at.z)); Frames(3); }

        /// <summary>
        /// Transform.Find reaches inactive children, so dialogs are found whether they are showing
        /// or not, unlike GameObject.Find.
        /// </summary>
        static GameObject Dialog(string name) { return GameObject.Find("GameDialogs").transform.Find(name).gameObject; }

        static UIButton Button(string dialog, string name) { return Dialog(dialog).transform.Find(name).GetComponent<UIButton>(); }

        /// <summary>
        /// 1.1 s is just past the command queue's once-a-second run, so the order the button posted
        /// has executed.
        /// </summary>
        static void Press(string dialog, string name, string method) { Button(dialog, name).SendMessage(method); EngineHost.Advance(1.1f); }

        /// <summary>
        /// Bases and towers also carry UnitInfo; keeping only units with a movement speed above 0
        /// leaves the mobile troops.
        /// </summary>
        static UnitInfo[] Units(Team team) { return Object.FindObjectsOfType<UnitInfo>().Where(u => u.MyTeam == team && u.MovementSpeed > 0).ToArray(); }

        static int Stationed(GameObject at, Team team) { return at.GetComponent<StationAndDeployUnits>().GetStationedUnitsCount(team); }

        // a place on the terrain near the base (inside its rally-point area), on the side towards the map's centre
        static Vector3 NearBase(Team team) { Vector3 b = team.teamBase.transform.position; return b - new Vector3(b.x, 0f, b.z).normalized * 12f; }

        [Fact]
        public void EachSpawnButtonSpawnsItsUnitsPaysTheirCostAndTheyWalkToTheAutoDeployPoint()
        {
            Team p1 = StartMatch().leftSide_Team;
            // Resources are reset to 20 before each button, so each entry in left is 20 less that
            // button's cost; the heli button's method is called SpawnHelicopter, hence the
            // Replace.
            string[] buttons = { "SpawnBrute", "SpawnScout", "SpawnSabo", "SpawnTech", "SpawnTank", "SpawnHeli" };
            var left = new List<int>();
            for (int i = 0; i < buttons.Length; i++)
            {
                p1.resources = 20;
                GameObject.Find("HUD/" + buttons[i]).SendMessage(buttons[i].Replace("Heli", "Helicopter"));
                EngineHost.Advance(1.1f);
                left.Add(p1.resources);
            }
            // 20 less the cost (4, 2, 6, 4, 6, 5: infantry come as a pair, each paid); the income's tick at 5 s falls in the tank's second
            Assert.Equal(new[] { 16, 18, 14, 16, 15, 15 }, left);
            // One of each type: the four infantry kinds come as male and female pairs, plus one
            // tank and one heli. That makes 10 units, matching the "10/30" unit label and a score
            // of 50.
            foreach (UnitTypesEnum t in new[] { UnitTypesEnum.BruteM, UnitTypesEnum.BruteF, UnitTypesEnum.ScoutM, UnitTypesEnum.ScoutF,
                UnitTypesEnum.SaboM, UnitTypesEnum.SaboF, UnitTypesEnum.TechM, UnitTypesEnum.TechF, UnitTypesEnum.Tank, UnitTypesEnum.Heli })
                Assert.Single(Units(p1), u => u.unitTypeEnum == t);
            Assert.Equal("10/30", GameObject.Find("HUD/Units/Value").GetComponent<UILabel>().text);
            Assert.Equal("50", GameObject.Find("HUD/Score/Value").GetComponent<UILabel>().text);   // 5 a unit spawned
            // After five more seconds all ten have walked to the auto-deploy point, which is still
            // the base, and are stationed there.
            EngineHost.Advance(5f);
            Assert.Equal(10, Stationed(p1.teamBase, p1));
        }

        [Fact]
        public void ASpawnButtonThatCostsMoreThanTheResourcesIsDisabledAndRefused()
        {
            Team p1 = StartMatch().leftSide_Team;
            // 3 is below the tank's cost of 6 and above the scout's 2; one frame lets the HUD
            // refresh the enabled state of its buttons.
            p1.resources = 3;
            Frames(1);
            Assert.False(GameObject.Find("HUD/SpawnTank").GetComponent<UIButton>().isEnabled);
            Assert.True(GameObject.Find("HUD/SpawnScout").GetComponent<UIButton>().isEnabled);
            // Sending the message straight to the button gets past the disabled state, so this
            // checks that the spawn code itself refuses: no unit appears and no resources are
            // taken.
            GameObject.Find("HUD/SpawnTank").SendMessage("SpawnTank");
            EngineHost.Advance(1.1f);
            Assert.Empty(Units(p1));
            Assert.Equal(3, p1.resources);
        }

        [Fact]
        public void ATapOnTheMapOpensTheTerrainDialogAndAnAutoDeployRallyPointTakesTheNewUnits()
        {
            Team p1 = StartMatch().leftSide_Team;
            // NearBase lies inside the base's rally-point area, which is why SetRallyPoint is
            // enabled on the terrain dialog.
            Vector3 spot = NearBase(p1);
            Tap(spot);
            Assert.True(Dialog("Terrain").activeSelf);
            Assert.True(Button("Terrain", "SetRallyPoint").isEnabled);
            Press("Terrain", "AutoDeploy", "AssignAutoDeployHere");
            Assert.False(Dialog("Terrain").activeSelf);
            GameObject rally = p1.baseSpawner.AutoDeployPoint;
            Assert.Equal("Rally Point", rally.tag);
            Assert.Same(rally, p1.CurrentRallyPoint);
            // Only the ground-plane position is compared; the rally point must sit exactly where
            // the tap landed.
            Assert.Equal(new Vector2(spot.x, spot.z), new Vector2(rally.transform.position.x, rally.transform.position.z));

            GameObject.Find("HUD/SpawnScout").SendMessage("SpawnScout");
            // Ten seconds is long enough for the new scout pair to walk to the auto-deploy rally
            // point, and Label then taps it to read the dialog's count.
            EngineHost.Advance(10f);
            Assert.Equal(2, Stationed(rally, p1));
            Assert.Equal("2", Label(Dialog("Rally Point"), "UnitsStationedHere", rally.transform.position));
        }

        [Fact]
        public void ADragPansTheCameraAndAPinchZoomsItWithinItsLimits()
        {
            StartMatch();
            Camera cam = Camera.main;
            Vector3 at = cam.transform.position;
            // The camera moves by 0.03 world units a pixel, against the drag: a drag of 200 and
            // -100 pixels moves it by -6 along x and +3 along z.
            EngineHost.Drag(new Vector2(200f, -100f));
            Frames(3);
            Assert.True(Vector3.Distance(at + new Vector3(-6f, 0f, 3f), cam.transform.position) < 0.01f);   // the map follows the finger
            // Fingers moving 30 apart narrow the field of view to 45; a pinch of -100 would widen
            // it further, but it stops at 75.
            EngineHost.Pinch(30f);
            Frames(3);
            Assert.Equal(45f, cam.fieldOfView);   // fingers apart zoom in
            EngineHost.Pinch(-100f);
            Frames(3);
            Assert.Equal(75f, cam.fieldOfView);   // together zoom out, no wider than its limit
        }

        // the text of a dialog's label after a tap on the thing it shows
        static string Label(GameObject dialog, string child, Vector3 tapAt)
        {
            // The dialog fills its labels for whatever the tap hit, so the tap has to come before
            // the read.
            Tap(tapAt);
            return dialog.transform.Find(child + "/Label").GetComponent<UILabel>().text;
        }

        [Fact]
        public void BuildTowerOnTheTerrainBuildsAnOutpostThatBecomesTheRallyPoint()
        {
            Team p1 = StartMatch().leftSide_Team;
            // Building a tower makes the new outpost the current rally point, while auto-deploy
            // stays at the base.
            Tap(NearBase(p1));
            Press("Terrain", "BuildTower", "BuildTowerHere");
            Assert.Equal("Outpost", p1.CurrentRallyPoint.tag);
            Assert.Equal(UnitTypesEnum.Outpost, p1.CurrentRallyPoint.GetComponent<UnitInfo>().unitTypeEnum);
            Assert.Equal(1, p1.GetBuildingsSpawned());
            Assert.Same(p1.teamBase, p1.baseSpawner.AutoDeployPoint);
        }

        static GameObject PlaceRallyWithUnits(Team team, string spawnButton, out UnitInfo[] units)
        {
            Tap(NearBase(team));
            Press("Terrain", "AutoDeploy", "AssignAutoDeployHere");
            // 30 resources covers the spawn, and ten seconds lets the new units reach the rally
            // point; units holds every mobile unit the team has at that moment.
            team.resources = 30;
            GameObject.Find("HUD/" + spawnButton).SendMessage(spawnButton);
            EngineHost.Advance(10f);
            units = Units(team);
            return team.CurrentRallyPoint;
        }

        [Fact]
        public void ARallyPointHoldingTroopsConvertsToAnOutpost()
        {
            Team p1 = StartMatch().leftSide_Team;
            UnitInfo[] units;
            GameObject rally = PlaceRallyWithUnits(p1, "SpawnScout", out units);
            // A tap on a rally point that holds troops opens its own dialog, where conversion is
            // offered.
            Tap(rally.transform.position);
            Assert.True(Dialog("Rally Point").activeSelf);
            Assert.True(Button("Rally Point", "ConvertRallyPoint").isEnabled);
            Press("Rally Point", "ConvertRallyPoint", "ConvertRallyPoint");
            Assert.Equal("Outpost", rally.tag);
            Assert.Equal(UnitTypesEnum.Outpost, rally.GetComponent<UnitInfo>().unitTypeEnum);
            Assert.Equal(2, Stationed(rally, p1));   // the troops stay
        }

        [Fact]
        public void SelectedTroopsMoveToTheEnemyBaseAndScoreGoalsOnTheHUD()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            // Two brute pairs cost 4 each, well within 50; the three extra seconds let them finish
            // spawning.
            p1.resources = 50;
            for (int i = 0; i < 2; i++) { GameObject.Find("HUD/SpawnBrute").SendMessage("SpawnBrute"); EngineHost.Advance(1.1f); }
            EngineHost.Advance(3f);
            // the territory reaches the enemy base: a rally point inside the base's area (radius 55), then each inside the last one's (15)
            Vector3 from = p1.teamBase.transform.position, to = p2.teamBase.transform.position;
            // The point lies 58 units out on a diagonal, just outside the area's radius of 55, so
            // a rally point may not be placed there.
            Tap(from + new Vector3(-System.Math.Sign(from.x), 0f, -System.Math.Sign(from.z)).normalized * 58f);   // the area is round
            Assert.True(Dialog("Terrain").activeSelf);
            Assert.False(Button("Terrain", "SetRallyPoint").isEnabled);
            // The chain starts 50 units from the own base and ends 10 short of the enemy's, in
            // equal steps of at most 14. For example, bases 200 apart give length 140, steps 10
            // and points at 50, 64 … 190.
            float length = Vector3.Distance(from, to) - 60f;
            int steps = Mathf.CeilToInt(length / 14f);
            for (int i = 0; i <= steps; i++)
            {
                Tap(from + (to - from).normalized * (50f + i * length / steps));
                Press("Terrain", "SetRallyPoint", "PlaceRallyPoint");
            }
            Tap(p1.teamBase.transform.position);
            Assert.True(Dialog("Base").activeSelf);
            Assert.False(Button("Base", "MoveUnitsHere").isEnabled);   // nothing selected yet
            // Selecting pushes a TROOP_SELECTION action onto the team's action stack; moving the
            // troops uses it up, which leaves the top empty.
            Press("Base", "SelectUnits", "SelectAllUnits");
            Assert.Equal(GameAction.GameActionType.TROOP_SELECTION, p1.TopAction().type);

            Tap(p2.teamBase.transform.position);
            // On the enemy base the move button reads Attack, and it is enabled because troops are
            // selected.
            Assert.Equal("Attack", Dialog("Base").transform.Find("MoveUnitsHere/Label").GetComponent<UILabel>().text);
            Assert.True(Button("Base", "MoveUnitsHere").isEnabled);
            Press("Base", "MoveUnitsHere", "MoveUnitsHere");
            Assert.Null(p1.TopAction());
            Assert.All(Units(p1), u => Assert.Same(p2.teamBase, u.GetComponent<UnitAgentScript>().rallyPoint));

            // Two simulated minutes let the brutes wear down the base's defence and walk in.
            EngineHost.Advance(120f);
            Assert.True(p2.teamBase.GetComponent<UnitInfo>().IsDead);   // they first wore its defence down
            Assert.True(p1.GetMyUnitsReachedEnemyBase() >= 1);
            // The HUD shows the enemy base's health as 5 less the units that reached it.
            Assert.Equal((5 - p2.GetUnitsReachedMyBase()) + "/5", GameObject.Find("HUD/Player2 Base Health/Value").GetComponent<UILabel>().text);
            Assert.NotNull(p2.teamBase);   // a base is never destroyed
        }

        [Fact]
        public void ReinforcingAnOwnTowerConsumesTheTroopsToUpgradeIt()
        {
            Team p1 = StartMatch().leftSide_Team;
            Tap(NearBase(p1));
            Press("Terrain", "BuildTower", "BuildTowerHere");
            GameObject outpost = p1.CurrentRallyPoint;
            UnitInfo tower = outpost.GetComponent<UnitInfo>();
            // The player's own tower shows its stats, whereas an enemy tower shows only question
            // marks.
            Assert.Equal("1/5/6", Label(Dialog("Tower"), "TowerStatsUI", outpost.transform.position));
            // 10 resources buys one brute pair, and five seconds lets it station at the base so
            // Select All takes it.
            p1.resources = 10;
            GameObject.Find("HUD/SpawnBrute").SendMessage("SpawnBrute");
            EngineHost.Advance(5f);
            Tap(p1.teamBase.transform.position);
            Press("Base", "SelectUnits", "SelectAllUnits");
            Tap(outpost.transform.position);
            Assert.True(Button("Tower", "Reinforce").isEnabled);
            Press("Tower", "Reinforce", "MoveUnitsHere");
            EngineHost.Advance(30f);
            // The two brutes are used up by the reinforcement; the tower's health rises to 10 and
            // the team's unit count falls to 0.
            Assert.Equal(10, tower.Health);          // +2 per brute, up to its maximum
            Assert.Empty(Units(p1));                  // both were consumed
            Assert.Equal(0, p1.unitCount);
        }

        [Fact]
        public void DamageKillsAUnitForItsKillerAndAKilledTowerIsCapturedNotDestroyed()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            UnitInfo[] units;
            GameObject rally = PlaceRallyWithUnits(p1, "SpawnScout", out units);
            UnitInfo scout = units[0], tower = rally.GetComponent<UnitInfo>();

            CommandSingleton.Instance.DamageUnit(scout.gameObject, p2.teamBase, 1, SvS.DamageUnitCommand.DamageType.Normal);
            EngineHost.Advance(1.1f);
            // One point of normal damage leaves the scout at 1 health; InstantDeath then kills it
            // whatever its health.
            Assert.Equal(1, scout.Health);
            CommandSingleton.Instance.DamageUnit(scout.gameObject, p2.teamBase, 1, SvS.DamageUnitCommand.DamageType.InstantDeath);
            EngineHost.Advance(1.1f);
            Assert.True(scout.IsDead);
            Assert.Equal(UnitAgentScript.ActionState.DEATH, scout.GetComponent<UnitAgentScript>().state);
            // The kill counts for the team of the base given as the damage source, and the loss
            // counts for the scout's team; the other scout of the pair remains.
            Assert.Equal(1, p2.GetUnitsKilled());
            Assert.Equal(1, p1.GetUnitsLost());
            Assert.Equal(1, p1.unitCount);
            // The extra 1.5 s lets the death animation finish and the object be destroyed.
            EngineHost.Advance(1.5f);
            Assert.True(scout == null);               // the death animation ends in Die()

            // Damage well past the tower's health does not destroy it: the tower changes owner,
            // and the capture counts for the attacking side.
            CommandSingleton.Instance.DamageUnit(rally, p2.teamBase, 100, SvS.DamageUnitCommand.DamageType.Normal);
            EngineHost.Advance(1.1f);
            Assert.Same(p2, tower.MyTeam);
            Assert.Equal(4, tower.Health);            // a captured tower starts afresh for its new owner
            Assert.Equal(28, rally.layer);
            Assert.Equal(1, p2.GetBuildingsCaptured());
            Assert.Equal(0, p1.GetBuildingsCaptured());
            CommandSingleton.Instance.DamageUnit(rally, p1.teamBase, 100, SvS.DamageUnitCommand.DamageType.Normal);
            EngineHost.Advance(1.1f);
            Assert.Same(p1, tower.MyTeam);
            Assert.Equal(1, p1.GetBuildingsCaptured());   // each side counts its own captures

            // Even the mass-destroy message leaves both bases standing.
            MessengerService.Instance.PostMessage(UnitInfo.MASS_DESTROY_UNITS, MessageMode.Immediate);
            Frames(1);
            Assert.True(p1.teamBase != null && p2.teamBase != null);
        }

        [Fact]
        public void TheMenuMusicTheMatchMusicAndAUnitsAttackSoundPlayAtTheVolumesTheSettingsHold()
        {
            // The volumes are stored before EntryScene loads, so the menu music picks them up on
            // start.
            PlayerPrefs.SetFloat(FFConstants.MUSIC_VALUE, 0.3f);
            PlayerPrefs.SetFloat(FFConstants.SOUND_VALUE, 0.4f);
            EngineHost.LoadScene("EntryScene");
            EngineHost.Advance(0.3f);   // MenuMusicRemote's "UpdateAudioClip" is delivered
            AudioSource music = GameObject.Find("MenuMusic").GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal(0.3f, music.volume);

            GameController game = StartMatch(false, true);
            Assert.True(game.musicFX.isPlaying);   // the match's music source plays on awake
            Assert.Equal("GameMusic", game.musicFX.clip.name);
            Assert.Equal(0.3f, game.musicFX.volume);
            Team p1 = game.leftSide_Team;
            // An enemy outpost 3 units along x from the player's base gives the brutes a target
            // within reach; the loop waits up to 200 frames for the first sound effect.
            game.rightSide_Team.baseSpawner.BuildOutpost(p1.teamBase.transform.position + new Vector3(3f, 0f, 0f));
            GameObject.Find("HUD/SpawnBrute").SendMessage("SpawnBrute");
            AudioSource effects = AudioManager.Instance.GetComponent<AudioSource>();
            for (int i = 0; i < 200 && effects.clip == null; i++) Frames(1);
            Assert.Equal("Shoot", effects.clip.name);   // the brutes attack the enemy outpost beside their base
            Assert.Equal(0.4f, effects.volume);
        }

        [Fact]
        public void TheChallengeCountdownRunsInRealTimeHoldsWhilePausedAndTakesTheTimeBonus()
        {
            EngineHost.LoadScene("EntryScene");
            Frames(1);
            EngineHost.LoadScene("ChallengeGamePlay");
            Frames(3);
            ChallengeGameController game = (ChallengeGameController)GameController.Instance;
            UILabel label = game.challengeTimer.timerLabel;
            Assert.Equal("01:00", label.text);   // the default level: 60 s
            // The first active dialog in the scene is the opening one; its OK starts the
            // countdown.
            EngineHost.SceneObjects.Select(g => g.GetComponent<BasicDialogActions>()).First(d => d != null && d.gameObject.activeInHierarchy).OnClickOk();
            // The timer reads the clock, so real time has to pass. After 1.2 s, anywhere from 57
            // to 59 seconds left allows for frame pacing.
            RealTime(1.2f);
            int left = Seconds(label.text);
            Assert.InRange(left, 57, 59);
            game.OnCheatButtonClicked();           // the time-bonus offer pauses the countdown
            RealTime(3f);
            MessengerService.Instance.PostMessage("OnBuyAccuracyBonusClicked", MessageMode.Immediate);
            RealTime(0.1f);
            // The bonus adds 10 s, and the paused 3 s are not counted. The range of 9 to 10 allows
            // for the 0.1 s that runs after the bonus.
            Assert.InRange(Seconds(label.text), left + 9, left + 10);   // not drained by the 3 s paused
            Assert.False(game.challengeTimer.HasExpired);
        }

        /// <summary>
        /// Reads "mm:ss" as seconds, e.g. "01:00" gives 60; the input must have two-digit fields on
        /// either side of the separator.
        /// </summary>
        static int Seconds(string mmss) { return int.Parse(mmss.Substring(0, 2)) * 60 + int.Parse(mmss.Substring(3, 2)); }

        // frames paced at the game's frame step in real time, as the device runs them (the timer reads the clock)
        static void RealTime(float seconds)
        {
            System.DateTime end = System.DateTime.Now.AddSeconds(seconds);
            // Each frame is followed by a sleep of one frame step in milliseconds, so simulated
            // and real time advance together.
            while (System.DateTime.Now < end) { EngineHost.Frame(); System.Threading.Thread.Sleep((int)(EngineHost.FrameStep * 1000)); }
        }

        /// <summary>
        /// A queued command that does nothing but add its id to a shared log, so the log shows the
        /// order in which commands run.
        /// </summary>
        class Probe : ACommand
        {
            readonly List<int> log; readonly int id;
            public Probe(GameObject receiver, int id, List<int> log) : base(receiver) { this.id = id; this.log = log; }
            public override void Execute() { log.Add(id); }
        }

        [Fact]
        public void TheCommandQueueRunsInOrderAtMostTenAtATime()
        {
            StartMatch();
            EngineHost.Advance(1.1f);   // the start's own commands are done
            List<int> log = new List<int>();
            // Thirteen commands are posted. The first run executes ids 0 to 9; the remaining three
            // wait for the next run about a second later, which is why 0.9 s keeps the count at 10
            // and 0.2 s more completes it.
            for (int i = 0; i < 13; i++) new Probe(CommandSingleton.Instance.gameObject, i, log).PostCommand();
            for (int i = 0; i < 40 && log.Count == 0; i++) Frames(1);   // the queue runs once a second
            Assert.Equal(Enumerable.Range(0, 10), log);
            EngineHost.Advance(0.9f);
            Assert.Equal(10, log.Count);
            EngineHost.Advance(0.2f);
            Assert.Equal(Enumerable.Range(0, 13), log);
        }

        [Fact]
        public void TheHUDShowsTheModeTowerStatsOnlyForOwnTowersAndThePauseMenuResumes()
        {
            GameController game = StartMatch();
            Team p1 = game.leftSide_Team, p2 = game.rightSide_Team;
            UIGameModeActions modes = GameObject.Find("HUD").GetComponent<UIGameModeActions>();
            game.SwitchToSelectRallyPointMode();
            Assert.Equal("btn_pan_active", modes.moveUnitsButton.normalSprite);
            game.SwitchToPlaceRallyPointMode();
            Assert.Equal("btn_slider_active", modes.rallyPointButton.normalSprite);

            GameObject enemyOutpost = p2.baseSpawner.BuildOutpost(NearBase(p2));
            // For an enemy tower the stats are hidden and Reinforce is disabled.
            Assert.Equal("??/??/??", Label(Dialog("Tower"), "TowerStatsUI", enemyOutpost.transform.position));
            Assert.False(Button("Tower", "Reinforce").isEnabled);

            // Pausing stops game time; Resume brings the time scale back to 1 and hides the pause
            // dialog.
            GameObject.Find("HUD").SendMessage("PauseGame");
            Assert.Equal(0f, Time.timeScale);
            Dialog("Pause").transform.Find("ResumeGame").SendMessage("Resume");
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Dialog("Pause").activeSelf);
        }

        [Fact]
        public void SaveAndQuitFromTheHUDPauseMenuSavesTheGameAndGoesToTheMainMenu()
        {
            StartMatch();
            // Three seconds of play, so the saved play time must be at least 3.
            EngineHost.Advance(3f);
            Assert.False(BGUtilities.IsGameSaved());
            GameObject.Find("HUD").SendMessage("PauseGame");
            Dialog("Pause").transform.Find("SaveGame").SendMessage("OpenDialog");
            Assert.True(Dialog("Save&Quit").activeSelf);
            Dialog("Save&Quit").transform.Find("ConfirmPositive").SendMessage("PerformPositiveAction");
            Frames(2);
            Assert.True(BGUtilities.IsGameSaved());
            Assert.True(BGUtilities.GetCurrentTimePlayed() >= 3f);
            Assert.Equal(1f, Time.timeScale);
            // After save and quit, time runs again and the menu manager is set to open the main
            // menu next.
            Assert.Equal("MainMenuActions", MenuManager.Instance.GetVariable<MenuIdentifier>("MenuToActivate").menuName);
        }
    }
}
