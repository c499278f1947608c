// The gameplay scenes ("GamePlay", "ChallengeGamePlay"): the root objects and the values a Unity scene file would hold.
// The tuning assets (GameSettings, RuleControllerSettings, ScoreSettings, CommandSettings) are scene-linked assets
// with the values below; models, sounds and sprites are blank placeholders.
using System;
using UnityEngine;

public static class GameplayScene
{
    public static void Build() { Build(false); }

    public static void BuildChallenge() { Build(true); }

    static void Build(bool challenge)
    {

        GameObject cam = Make("Main Camera", null);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 100f, 0f);
        cam.AddComponent<CameraPinchScript>().zoomCamera = cam.GetComponent<Camera>();   // a pinch zooms, a drag pans the camera

        GameObject terrainRoot = Make("Terrain Root", null);
        terrainRoot.tag = "Terrain";
        GameObject terrainGo = Make("DEFAULT", terrainRoot);
        terrainGo.layer = 8;
        CreateTerrain creator = terrainGo.AddComponent<CreateTerrain>();
        creator.terrain = terrainGo.AddComponent<Terrain>();
        terrainGo.AddComponent<TerrainCollider>();
        terrainGo.AddComponent<TerrainShowUI>();

        PregeneratedLevelIds levels = Make("PregeneratedLevelIds", null).AddComponent<PregeneratedLevelIds>();
        levels.prodIds = new System.Collections.Generic.List<int> { 201, 202, 203, 204, 205, 206, 207, 208, 209, 210 };
        levels.testIds = new System.Collections.Generic.List<int> { 101, 102, 103, 104, 105, 106, 107, 108, 109, 110 };

        // the controller is made before the teams so its Start (which places the bases) runs before theirs
        GameObject gc = Make("GameController", null);
        // a quick-play match (the menus set the game type to MULTIPLAYER) runs the multiplayer controller; so does a
        // tournament match against a person: both kinds of tournament set TOURNAMENT, but the lobby's AI path shuts the
        // network and the game link down (DisableSynerex) before it starts, the human one keeps its PFTNet link
        bool multi = !challenge && (SceneLoader.IsGamePlayMultiplayer() || (PFTNManager.isConnected
            && FFUtility.GetGamePlayVar(SceneLoader.GAME_TYPE_MODE, "") == ScoreHandler.GameType.TOURNAMENT.ToString()));
        // The GameObject is active here, so Unity runs the added controller's Awake (and OnEnable)
        // inside this AddComponent, before settings, musicFX, terrainRoot, ruleController and the
        // other links below are assigned. A loaded scene has its serialized fields in place before
        // Awake. Only Start, which Unity calls later, sees these links.
        GameController game = challenge ? (GameController)gc.AddComponent<ChallengeGameController>()
            : multi ? (GameController)gc.AddComponent<MPGameController>() : gc.AddComponent<AIGameController>();
        gc.AddComponent<MessageListener>();
        // The score settings are a fresh instance holding only their field defaults. Nothing in
        // this builder sets any ScoreSettings values.
        gc.AddComponent<ScoreHandler>().settings = ScriptableObject.CreateInstance<ScoreSettings>();
        gc.AddComponent<HintExtension>();
        game.settings = Settings();
        game.musicFX = gc.AddComponent<AudioSource>();
        game.musicFX.clip = Resources.Load<AudioClip>("Configurations/Audio/GameMusic");
        game.musicFX.playOnAwake = true;
        game.GameCamera = cam;
        game.terrainRoot = terrainRoot;
        game.basePrefab = BasePrefab(UnitPrefabs());

        RuleController rule = Make("RuleController", null).AddComponent<RuleController>();
        rule.gameObject.AddComponent<TNObject>();
        rule.gameObject.AddComponent<PFTNObject>();
        rule.settings = Rules();
        rule.gameController = game;
        game.ruleController = rule;

        CommandSingleton commands = Make("CommandSingleton", null).AddComponent<CommandSingleton>();
        // Like the score settings, the command settings are a new instance left at their field
        // defaults.
        commands.settingsCommand = ScriptableObject.CreateInstance<CommandSettings>();

        AudioManager audio = Make("AudioManager", null).AddComponent<AudioManager>();
        game.soundFX = audio.gameObject.AddComponent<AudioSource>();   // the effects the settings' sound volume governs
        audio.gameController = game;
        game.audioManager = rule.audioManager = audio;

        // named as the stats dialog (EndQuarterDialogActions) finds them
        Team p1 = MakeTeam("LeftSide_Team", Sides.PLAYER_1), p2 = MakeTeam("RightSide_Team", Sides.PLAYER_2);
        p1.GetComponent<AIPlayerAgentScript>().opponent = p2;
        p2.GetComponent<AIPlayerAgentScript>().opponent = p1;
        game.leftSide_Team = game.activeTeam = p1;
        game.rightSide_Team = p2;
        if (multi) Multiplayer((MPGameController)game, p1, p2);

        GameObject hud = Make("HUD", null);
        hud.AddComponent<SetGameModeOnActive>().gameModeOnEnable = SetGameModeOnActive.GameMode.BATTLE_FIELD;
        game.messageLabel = Label("Message", hud);
        game.timer = Make("Time", hud).AddComponent<GameTimer>();
        game.timer.label = game.timer.gameObject.AddComponent<UILabel>();
        Make("Resources", hud).AddComponent<ResourceUpdateUI>().resourceValueLabel = Label("Value", hud.transform.Find("Resources").gameObject);
        Make("Units", hud).AddComponent<UnitCountUpdateUI>().unitCountValueLabel = Label("Value", hud.transform.Find("Units").gameObject);
        Make("Score", hud).AddComponent<ScoreUI>().scoreValueLabel = Label("Value", hud.transform.Find("Score").gameObject);
        Make("Round", hud).AddComponent<RoundUI>().roundValueLabel = Label("Value", hud.transform.Find("Round").gameObject);
        foreach (Team t in new[] { p1, p2 })
        {
            BaseHealthIUI health = Make((t == p1 ? "Player1" : "Player2") + " Base Health", hud).AddComponent<BaseHealthIUI>();
            health.team = t;
            health.roundValueLabel = Label("Value", health.gameObject);
        }
        UIGameModeActions modes = hud.AddComponent<UIGameModeActions>();
        modes.pauseButton = Button("Pause", hud);
        modes.rallyPointButton = Button("RallyPoint", hud);
        modes.moveUnitsButton = Button("MoveUnits", hud);
        UnitTypesEnum[] spawnTypes = { UnitTypesEnum.BruteM, UnitTypesEnum.ScoutM, UnitTypesEnum.SaboM, UnitTypesEnum.TechM, UnitTypesEnum.Tank, UnitTypesEnum.Heli };
        string[] spawnNames = { "SpawnBrute", "SpawnScout", "SpawnSabo", "SpawnTech", "SpawnTank", "SpawnHeli" };
        for (int i = 0; i < spawnTypes.Length; i++)
        {
            GameObject b = Button(spawnNames[i], hud).gameObject;
            b.AddComponent<UnitButtonActionScript>().unitType = spawnTypes[i];
            b.AddComponent<UnitSpawnActions>();
        }
        StoreObjects.Gameplay(game, hud);
        game.QuitDialogPrefab = game.ChoiceDialogPrefab;   // "Are you sure you want to quit...": YES / NO
        if (challenge)
        {
            ChallengeGameController cgc = (ChallengeGameController)game;
            cgc.challengeTimer = Make("ChallengeTimer", hud).AddComponent<UITimer>();
            cgc.challengeTimer.timerLabel = cgc.challengeTimer.gameObject.AddComponent<UILabel>();
            cgc.goalCollider = Make("Goal", null).AddComponent<BoxCollider>();
            ChoiceDialogActions retry = EngineHost.MakeAsset(new GameObject("RetryDialog")).AddComponent<ChoiceDialogActions>();
            retry.messageLabel = Label("Text", retry.gameObject);
            retry.choiceOne = Label("ChoiceOne", (retry.choiceOneButton = Button("ChoiceOneButton", retry.gameObject)).gameObject);
            retry.choiceTwo = Label("ChoiceTwo", (retry.choiceTwoButton = Button("ChoiceTwoButton", retry.gameObject)).gameObject);
            cgc.QuitDialogPrefab = retry.gameObject;
        }

        // touch input: a tap on the map opens the dialog of what lies under it; a drag pans the camera
        GameObject input = Make("Input", null);
        input.AddComponent<EasyTouch>();
        TapController tap = input.AddComponent<TapController>();
        tap.raycastCam = cam.GetComponent<Camera>();
        tap.sphereCastRadius = 1f;
        tap.terrainMask = 1 << 8;
        tap.sphereCastMask = (1 << 8) | (1 << 9) | (1 << 10);
        tap.rallypointSpawnMask = 1 << 9;
        tap.raycastSelectorMask = 1 << 10;
        DragController drag = input.AddComponent<DragController>();
        drag.defaultDragObject = cam.transform;   // a drag goes to the camera's OnDragContinue (CameraPinchScript)
        drag.invert = true;                       // the map follows the finger

        GameObject dialogs = Make("GameDialogs", null);
        GameDialogActions actions = dialogs.AddComponent<GameDialogActions>();
        dialogs.AddComponent<MessageListener>();
        actions.terrain.dialog = Dialog("Terrain", dialogs, typeof(SetRallyPointButtonScript), typeof(AutoDeployButtonScript),
            typeof(BuildTowerButtonScript), typeof(MoveUnitsHereButtonScript), typeof(CancelButtonScript));
        actions.Base.dialog = Dialog("Base", dialogs, typeof(AutoDeployButtonScript), typeof(SelectUnitsButtonScript),
            typeof(MoveUnitsHereButtonScript), typeof(UnitsStationedHere), typeof(CancelButtonScript));
        actions.rallyPoint.dialog = Dialog("Rally Point", dialogs, typeof(AutoDeployButtonScript), typeof(SelectUnitsButtonScript),
            typeof(ConvertRallyPointButtonScript), typeof(MoveUnitsHereButtonScript), typeof(UnitsStationedHere), typeof(CancelButtonScript));
        actions.tower.dialog = Dialog("Tower", dialogs, typeof(AutoDeployButtonScript), typeof(SelectUnitsButtonScript),
            typeof(MoveUnitsHereButtonScript), typeof(TowerStatsUI), typeof(UnitsStationedHere), typeof(CancelButtonScript));
        MoveUnitsHereButtonScript reinforce = Button("Reinforce", actions.tower.dialog).gameObject.AddComponent<MoveUnitsHereButtonScript>();
        Wire(reinforce);
        reinforce.specialActionOnDeploy = true;
        actions.stats.dialog = Dialog("Stats", dialogs, typeof(QuitGameButtonScript));
        Stats(actions.stats.dialog.AddComponent<EndQuarterDialogActions>());
        actions.pause.dialog = Dialog("Pause", dialogs, typeof(ResumeGameButtonScript), typeof(QuitGameButtonScript), typeof(SaveGameButtonScript));
        actions.customDialogs = new DialogAlias[] { "Quit", "Save&Quit", "Disconnect" };
        foreach (DialogAlias alias in actions.customDialogs)
            alias.dialog = Dialog(alias.alias, dialogs, typeof(ConfirmPositiveButtonScript), typeof(ConfirmNegativeButtonScript));
        // the texts the dialogs show, in the game's own words (GameController's pause and quit dialogs)
        dialogs.transform.Find("Pause/Text").GetComponent<UILabel>().text = "Paused";
        dialogs.transform.Find("Quit/Text").GetComponent<UILabel>().text = "Are you sure you want to quit the current game and return to the main menu?";
    }

    // the multiplayer parts: the in-game message handler (pause/quit sync with the other peer through FFMessageHandler),
    // the team and touch controllers, and the pause dialog that GameplayMenuActions shows and hides
    static void Multiplayer(MPGameController game, Team left, Team right)
    {
        GameObject net = Make("MessageHandler", null);
        game.messageSender = net.AddComponent<MessageHandler>();
        game.messageSender.messageListners = new Parent[] { game };
        game.teamController = net.AddComponent<MPTeamController>();
        game.teamController.leftSideTeam = left;
        game.teamController.rightSideTeam = right;
        game.touchListner = net.AddComponent<iPhoneTouchListner>();
        game.touchListner.listners = new Parent[0];
        GameObject menu = Make("GameplayMenu", null);
        GameObject dialog = Make("PauseDialog", menu);
        dialog.tag = "Dialog";
        PauseDialogActions pause = dialog.AddComponent<PauseDialogActions>();
        pause.messageLabel = Label("Text", dialog);
        pause.choiceOneButton = Button("ChoiceOne", dialog);
        pause.choiceOne = pause.choiceOneButton.GetComponentInChildren<UILabel>();
        pause.choiceTwoButton = Button("ChoiceTwo", dialog);
        pause.choiceTwo = pause.choiceTwoButton.GetComponentInChildren<UILabel>();
        menu.AddComponent<GameplayMenuActions>().pauseDialog = pause;
        NetObjects.Gameplay();
    }

    static GameSettings Settings()
    {
        GameSettings s = ScriptableObject.CreateInstance<GameSettings>();
        s.terrainSizeByDifficulty = new[] { new Vector3(250, 20, 250), new Vector3(300, 20, 300), new Vector3(350, 20, 350), new Vector3(400, 20, 400) };
        s.terrainEdgeOffset = new Vector3(10, 0, 10);
        s.baseSpawnAreas = new[] { new Vector3(60, 0, 60), new Vector3(75, 0, 75), new Vector3(90, 0, 90), new Vector3(105, 0, 105) };
        s.minBaseDistances = new[] { 60f, 75f, 90f, 105f };
        s.aiRallypointOffsets = new[] { 10f, 12f, 14f, 16f };
        s.increaseTerrainSizeEveryXRounds = 3;
        return s;
    }

    // per type: cost, movement, health/max, damage/max, reload/best reload, range/max, avoid %, spawn limits Easy..Pro
    static RuleControllerSettings Rules()
    {
        RuleControllerSettings s = ScriptableObject.CreateInstance<RuleControllerSettings>();
        s.units = new[] {
            Info(UnitTypesEnum.Base, 0, 0, 10, 10, 1, 1, 1, 1, 4, 4, 0),
            Info(UnitTypesEnum.RallyPoint, 0, 0, 4, 4, 0, 0, 1, 1, 0, 0, 0),
            Info(UnitTypesEnum.Outpost, 5, 0, 6, 10, 1, 3, 2, 1, 5, 8, 0, 2, 2, 1, 1),
            Info(UnitTypesEnum.BruteM, 2, 3, 4, 6, 1, 3, 1, 0.5f, 1, 2, 0), Info(UnitTypesEnum.BruteF, 2, 3, 4, 6, 1, 3, 1, 0.5f, 1, 2, 0),
            Info(UnitTypesEnum.ScoutM, 1, 5, 2, 4, 1, 2, 1, 0.5f, 3, 5, 20), Info(UnitTypesEnum.ScoutF, 1, 5, 2, 4, 1, 2, 1, 0.5f, 3, 5, 20),
            Info(UnitTypesEnum.SaboM, 3, 3, 3, 5, 2, 4, 1.5f, 1, 1, 2, 10), Info(UnitTypesEnum.SaboF, 3, 3, 3, 5, 2, 4, 1.5f, 1, 1, 2, 10),
            Info(UnitTypesEnum.TechM, 2, 3, 3, 5, 1, 2, 1, 0.5f, 2, 3, 10), Info(UnitTypesEnum.TechF, 2, 3, 3, 5, 1, 2, 1, 0.5f, 2, 3, 10),
            Info(UnitTypesEnum.Tank, 6, 2, 10, 12, 3, 4, 2, 1.5f, 4, 6, 0),
            Info(UnitTypesEnum.Heli, 5, 6, 6, 8, 2, 3, 1.5f, 1, 4, 6, 0) };
        return s;
    }

    static UnitSpawnInfo Info(UnitTypesEnum type, int cost, float move, int hp, int hpMax, int dmg, int dmgMax,
        float reload, float reloadBest, float range, float rangeMax, float avoid, params int[] limits)
    {
        UnitSpawnInfo i = type;
        i.cost = cost; i.movement = move; i.health = hp; i.healthMaximum = hpMax; i.damage = dmg; i.damageMaximum = dmgMax;
        i.reload = reload; i.reloadMaximum = reloadBest; i.range = range; i.rangeMaximum = rangeMax; i.avoid = avoid;
        if (limits.Length == 4) { i.maxSpawnableEasy = limits[0]; i.maxSpawnableMed = limits[1]; i.maxSpawnableHard = limits[2]; i.maxSpawnablePro = limits[3]; }
        return i;
    }

    static Team MakeTeam(string name, Sides side)
    {
        GameObject go = Make(name, null);
        Team team = go.AddComponent<Team>();
        team.teamSide = side;
        team.resourcesStartByDifficulty = new[] { 10, 8, 6, 5 };
        team.resourceRoundIncrement = new[] { 2, 2, 2, 2 };
        team.resourcesMaxByDifficulty = new[] { 50, 40, 30, 25 };
        team.resourceIncrement = 1;
        team.unitCountMax = 30;
        team.highlightCurrent = Make("Current Rally", go);
        team.highlightAuto = Make("Auto Deploy", go);
        team.highlightCurrent.SetActive(false);
        team.highlightAuto.SetActive(false);

        AIPlayerAgentScript ai = go.AddComponent<AIPlayerAgentScript>();
        ai.me = team;
        ai.prefs = new AIPlayerAgentScript.ActionPreferences { attackPreference = 30, defendPreference = 30, advancePreference = 40 };
        ai.settings = new AIPlayerAgentScript.DifficultySettings[4];
        for (int i = 0; i < 4; i++)
            ai.settings[i] = new AIPlayerAgentScript.DifficultySettings
            {
                minDecisionTime = 2f, maxDecisionTime = 6f, decisionCurve = new AnimationCurve(new Keyframe(0f, 6f), new Keyframe(1f, 2f)),
                minSpawnUnits = 1, maxSpawnUnits = 2 + i, halfExploreAngle = 45f, halfExplorAngleMax = 60f,
                halfExploreAngleMin = 20f, halfExploreRoundDecrement = 5f, exploreCorrectiveValue = 0.5f
            };
        return team;
    }

    // the troop prefabs by type, in BaseUnitSpawner's field order
    static GameObject[] UnitPrefabs()
    {
        string[] names = { "BruteM", "BruteF", "ScoutM", "ScoutF", "SaboM", "SaboF", "TechM", "TechF", "Tank", "Heli" };
        GameObject[] prefabs = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            UnitTypesEnum type = (UnitTypesEnum)Enum.Parse(typeof(UnitTypesEnum), names[i]);
            GameObject go = EngineHost.MakeAsset(new GameObject(names[i]));
            go.tag = type == UnitTypesEnum.Tank ? "Armor" : type == UnitTypesEnum.Heli ? "Aerial" : "Player";
            Unit(go, type);
            UnitAgentScript agent = go.GetComponent<UnitAgentScript>();
            agent.rallypointDetection = go.AddComponent<RallyPointPerceptron>();
            agent.disperseDetection = go.AddComponent<DispersePerceptron>();
            agent.avoidDetection = go.AddComponent<AvoidancePerceptron>();
            agent.perceptrons = new PerceptronScript[] { agent.unitDetection, agent.targetDetection, agent.rallypointDetection, agent.disperseDetection, agent.avoidDetection };
            agent.movement = go.AddComponent<MoveToRallyPoint>();
            agent.movement.forceMode = ForceMode.VelocityChange;
            agent.look = go.AddComponent<LookAtObjectScript>();
            agent.look.items = new Transform[0];
            agent.look.itemsToOrient = new Transform[0];
            if (type == UnitTypesEnum.Tank || type == UnitTypesEnum.Heli)
            {
                VehicleAnimationActuator anim = go.AddComponent<VehicleAnimationActuator>();
                anim.deathDestructDelay = 1f;
                anim.explosionPrefab = EngineHost.MakeAsset(new GameObject("Explosion"));
                agent.animationScript = anim;
            }
            else
                agent.animationScript = go.AddComponent<TroopAnimationActuator>();
            Animation animation = go.AddComponent<Animation>();
            if (agent.animationScript is TroopAnimationActuator) ((TroopAnimationActuator)agent.animationScript).animator = animation;
            if (type == UnitTypesEnum.Heli)
            {
                GenericHoverScript hover = go.AddComponent<GenericHoverScript>();
                hover.minimumHeight = 3f;
                hover.transformToHover = hover.transformToRaycastFrom = go.transform;
            }
            agent.audioScript = go.AddComponent<UnitAudioScript>();
            agent.audioScript.audioGroups = new[] {
                new UnitAudioScript.AudioGroup { type = UnitAudioScript.AudioType.Shoot, clips = new[] { new AudioClip { name = "Shoot" } } },
                new UnitAudioScript.AudioGroup { type = UnitAudioScript.AudioType.Death, clips = new[] { new AudioClip { name = "Death" } } } };
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<CapsuleCollider>().radius = 0.5f;
            go.AddComponent<StandardUnitStatScript>();
            prefabs[i] = go;
        }
        return prefabs;
    }

    // what units, towers and bases share: identity, ownership, perception of enemies and an attack
    static UnitInfo Unit(GameObject go, UnitTypesEnum type)
    {
        UnitInfo info = go.AddComponent<UnitInfo>();
        info.unitTypeEnum = type;
        info.unitOwner = new UnitOwner();
        go.AddComponent<MessageListener>();
        go.AddComponent<TNObject>();
        go.AddComponent<PFTNObject>();
        go.AddComponent<SetMyPhysicsLayer>();
        UnitAgentScript agent = go.AddComponent<UnitAgentScript>();
        DetectUnitByTrigger detect = go.AddComponent<DetectUnitByTrigger>();
        detect.P1unitLayersToPerceive = (1 << 31) | (1 << 28);
        detect.P2unitLayersToPerceive = (1 << 30) | (1 << 29);
        detect.targetPriorities = new System.Collections.Generic.List<UnitTypesEnum>();
        agent.unitDetection = detect;
        agent.targetDetection = go.AddComponent<TargetPerceptron>();
        agent.perceptrons = new PerceptronScript[] { detect, agent.targetDetection };
        agent.attack = go.AddComponent(type == UnitTypesEnum.SaboM || type == UnitTypesEnum.SaboF ? typeof(SaboAttackActuator) : typeof(AttackActuatorScript)) as AttackActuatorScript;
        agent.attack.dealDamageFromAttackDelay = 0.3f;
        GameObject detection = Make("Detection", go);   // a trigger sized from the unit's range, on "Ignore Raycast"
        detection.layer = 2;
        detection.AddComponent<SphereCollider>().isTrigger = true;
        detection.AddComponent<SetDetectionFromUnitStats>();
        return info;
    }

    static GameObject BasePrefab(GameObject[] units)
    {
        GameObject go = EngineHost.MakeAsset(new GameObject("Base"));
        go.tag = "Base";
        Unit(go, UnitTypesEnum.Base);
        BaseUnitSpawner spawner = go.AddComponent<BaseUnitSpawner>();
        spawner.player1TroopLayer = 30;
        spawner.player2TroopLayer = 31;
        spawner.player1Building = 29;
        spawner.player2Building = 28;
        spawner.bruteMPrefab = units[0]; spawner.bruteFPrefab = units[1];
        spawner.scoutMPrefab = units[2]; spawner.scoutFPrefab = units[3];
        spawner.saboMPrefab = units[4]; spawner.saboFPrefab = units[5];
        spawner.techMPrefab = units[6]; spawner.techFPrefab = units[7];
        spawner.tankPrefab = units[8]; spawner.heliPrefab = units[9];
        spawner.towerPrefab = TowerPrefab();
        SphereCollider body = go.AddComponent<SphereCollider>();
        body.radius = 3f;
        spawner.BaseCollider = body;
        go.AddComponent<StationAndDeployUnits>();
        BaseModel model = go.AddComponent<BaseModel>();
        model.player1Model = Make("Player1 Model", go);
        model.player2Model = Make("Player2 Model", go);
        go.AddComponent<BaseUnitStats>();
        go.AddComponent<RallypointPlaceable>();
        go.AddComponent<BaseShowUI>();
        Placeable(Make("Colliders", go), 55f).size = new Vector3(6f, 6f, 6f);   // AI: placeable radius - 5 >= rallypointOtherOffset (50)
        return go;
    }

    static GameObject TowerPrefab()
    {
        GameObject go = EngineHost.MakeAsset(new GameObject("Tower"));
        Unit(go, UnitTypesEnum.RallyPoint);
        ChangeTower change = go.AddComponent<ChangeTower>();
        GameObject rally = EngineHost.MakeAsset(new GameObject("RallyPointModel"));
        rally.tag = "Rally Point";
        rally.AddComponent<RallypointShowUI>();
        GameObject outpost = EngineHost.MakeAsset(new GameObject("OutpostModel"));
        outpost.tag = "Outpost";
        outpost.AddComponent<TowerShowUI>();
        change.typesOfTowers = new[] {
            new ChangeTower.TypePrefab { type = UnitTypesEnum.RallyPoint, prefab = rally },
            new ChangeTower.TypePrefab { type = UnitTypesEnum.Outpost, prefab = outpost } };
        go.AddComponent<StationAndDeployUnits>();
        go.AddComponent<ConsumeUnitScript>();
        go.AddComponent<StandardTowerStats>();
        go.AddComponent<RallypointPlaceable>();
        go.GetComponent<UnitAgentScript>().death = go.AddComponent<TowerDeath>();   // a tower killed is captured
        go.AddComponent<SphereCollider>().radius = 2f;
        Placeable(go, 15f).size = new Vector3(4f, 4f, 4f);
        return go;
    }

    // the area around a building where rally points may be placed (layer 9) and its tap selector (layer 10)
    static BoxCollider Placeable(GameObject parent, float radius)
    {
        GameObject placeable = Make("Placeable", parent);
        placeable.layer = 9;
        placeable.AddComponent<SphereCollider>().radius = radius;
        placeable.AddComponent<RallypointPlaceable>();
        GameObject selector = Make("Selector", parent);
        selector.layer = 10;
        return selector.AddComponent<BoxCollider>();
    }

    // the stats dialog's board (EndQuarterDialogActions): its title, each side's name, mascot and goals (stat 5), its back button
    static void Stats(EndQuarterDialogActions end)
    {
        GameObject go = end.gameObject;
        end.Title = go.transform.Find("Text").GetComponent<UILabel>();
        end.LTeamName = Label("LeftName", go);
        end.RTeamName = Label("RightName", go);
        end.LTeamLogo = Make("LeftLogo", go).AddComponent<UISprite>();
        end.RTeamLogo = Make("RightLogo", go).AddComponent<UISprite>();
        end.LStat5 = Label("LeftGoals", go);
        end.RStat5 = Label("RightGoals", go);
        end.BackButton = Button("Back", go);
        end.BackButtonLabel = end.BackButton.transform.Find("Label").GetComponent<UILabel>();
    }

    // a dialog: inactive, with its buttons (each a UIButton with a label and its action script) and a text label
    static GameObject Dialog(string name, GameObject parent, params Type[] buttons)
    {
        GameObject go = Make(name, parent);
        go.tag = "Dialog";
        go.AddComponent<GameDialog>();
        Label("Text", go);
        foreach (Type script in buttons)
        {
            UIButton b = Button(script.Name.Replace("ButtonScript", ""), go);
            Wire(b.gameObject.AddComponent(script));
        }
        // The button scripts above were added while this object was still active, so Unity has
        // already run their Awake and OnEnable. Deactivating now only calls OnDisable. In a loaded
        // scene, an object saved inactive gets no Awake until it is first activated.
        go.SetActive(false);
        return go;
    }

    // the inspector links of a dialog's scripts: their labels, texts and the unit type they stand for
    static void Wire(Component c)
    {
        UILabel label = c.transform.Find("Label").GetComponent<UILabel>();
        if (c is MoveUnitsHereButtonScript)
        {
            MoveUnitsHereButtonScript m = (MoveUnitsHereButtonScript)c;
            m.buttonText = label;
            m.neutralText = m.friendlyText = "Move Here";
            m.enemyText = "Attack";
        }
        if (c is UnitButtonActionScript)
            ((UnitButtonActionScript)c).unitType = c is BuildTowerButtonScript || c is ConvertRallyPointButtonScript ? UnitTypesEnum.Outpost : UnitTypesEnum.RallyPoint;
        if (c is UnitsStationedHere) ((UnitsStationedHere)c).stationedLabel = label;
        if (c is BaseActionButtonScript) ((BaseActionButtonScript)c).buttonLabel = label;   // "Yes", "No", "OK"
        if (c is TowerStatsUI) ((TowerStatsUI)c).statsLabel = label;
    }

    static UIButton Button(string name, GameObject parent)
    {
        GameObject go = Make(name, parent);
        Label("Label", go);
        return go.AddComponent<UIButton>();
    }

    static UILabel Label(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<UILabel>();
    }

    static GameObject Make(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }
}
