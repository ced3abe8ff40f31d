// The level scenes (AsteroidField, ShipGraveyard, CrystalCaves, AlienSpace): the objects a level
// scene holds, made in code. Shared by all four: the EventSystem, the MissionManager with its goal
// gate, and the player ship (PlayerScript, DebugCommands, ColourPicker, save data, emitters, the
// camera rig with CameraShake and the photo camera, the HUD with UIScript, the pause canvas with
// the options, and the prefabs it spawns: results screen, quests, checkpoint, popups). Each
// level's spawning is in LevelSceneWorld.cs. Values the scripts never write are set as the
// prefabs and scenes would hold them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class LevelScenes
{
    // Layer of spawned obstacles (RandomSpawning puts them there); the placement masks test it.
    const int ObstacleLayer = 12;
    /// <summary>
    /// A mask with only bit 12 set (1 &lt;&lt; 12 = 4096), so any test given it sees only the
    /// spawned obstacles; the ship's checkpoint and victory-move masks and the photo camera use it.
    /// </summary>
    const int ObstacleMask = 1 << ObstacleLayer;

    /// <summary>Sets the PlayerPrefs the menu sets before a run: the mission and the chosen parts.</summary>
    public static void SetMissionPrefs(string mission, int ship = 0, int wing = 0, int engine = 0)
    {
        // These four keys are what a level reads in place of the menu's choices; the zero defaults
        // select the first entry of each part list, which Assets builds with price 0 and so
        // unlocked.
        PlayerPrefs.SetString("Mission", mission);
        PlayerPrefs.SetInt("Ship", ship);
        PlayerPrefs.SetInt("Wing", wing);
        PlayerPrefs.SetInt("Engine", engine);
    }

    /// <summary>
    /// Objects are made inactive and woken together near the end in a set order: mission manager,
    /// then the level's world objects in list order, then the ship, so each one's Awake finds the
    /// others already built and wired.
    /// </summary>
    public static void Build(string scene)
    {
        // A second set of tagged sources is made only when no AudioSource-tagged object exists, as
        // when a level is built without the boot scene having run first.
        if (GameObject.FindGameObjectWithTag("AudioSource") == null) BootScene.AudioSources();
        // This one EventSystem is handed on to the ship, which passes it to the pause menu, the
        // options and the results screens.
        EventSystem es = MenuScene.Events();

        // Inactive, so MissionManager does not wake until the gate, the world and the ship are all
        // in place; it is woken first at the activation step below.
        GameObject mmGo = Make.Obj("MissionManager", null, false);
        mmGo.tag = "MissionManager";
        MissionManager mm = mmGo.AddComponent<MissionManager>();
        // CrystalCaves gets no goal gate, so its manager's gate and the three gate distances keep
        // their defaults; every other scene gets a gate with 1000, 1500 and 2000 for easy, medium
        // and hard.
        if (scene != "CrystalCaves") {
            mm.gate = Gate();
            mm.gateDistanceEasy = 1000;
            mm.gateDistanceMedium = 1500;
            mm.gateDistanceHard = 2000;
        }

        // The level's own objects are made inactive and woken after the mission is known; the
        // spawner is in the scene before the ship looks it up by tag.
        List<GameObject> world = new List<GameObject>();
        // An unknown scene name adds no world objects, leaving just the star field and the ship;
        // two of the builders return one object and two return several.
        switch (scene) {
            case "AsteroidField": world.Add(Asteroids(mm, false)); break;
            case "AlienSpace": world.AddRange(AlienWorld(mm)); break;
            case "ShipGraveyard": world.Add(Graveyard(mm)); break;
            case "CrystalCaves": world.AddRange(Caves(mm)); break;
        }
        // Every scene gets a star field, and only AlienSpace passes true.
        world.Add(StarField(scene == "AlienSpace"));

        // The ship comes back inactive with its HUD, pause canvas and prefabs already wired, and
        // is woken last.
        PlayerScript player = Player(scene, es);
        // Waking the manager before the world keeps the rule in the comment above: the mission is
        // known before the level's objects run their own start-up.
        mmGo.SetActive(true);
        foreach (GameObject w in world) w.SetActive(true);
        player.gameObject.SetActive(true);
        // Objects wake in the order they were made, so this one wakes after the ship is built.
        if (scene == "CrystalCaves") Make.Obj("CaveFog").AddComponent<ShipFog>();
    }

    // The goal gate: a solid frame tagged EndGoal with an always-shown objective marker.
    static GameObject Gate()
    {
        // Left inactive here; nothing in this method wakes it, so it only appears once something
        // activates it.
        GameObject gate = Make.Obj("Gate", null, false);
        gate.tag = "EndGoal";
        gate.AddComponent<MeshRenderer>();
        // A thin, wide solid frame: 60 by 60 across and only 4 deep along z.
        gate.AddComponent<BoxCollider>().size = new Vector3(60, 60, 4);
        MarkerObject m = gate.AddComponent<MarkerObject>();
        m.spawnMarkerAtStart = true;
        m.markerType = UIScript.MarkerType.OutOfRange;
        return gate;
    }

    // ---------------------------------------------------------------- the player ship

    static PlayerScript Player(string scene, EventSystem es)
    {
        // Built inactive so that none of the components added below get Awake until Build
        // activates the root, by which time every field set here is already filled.
        GameObject root = Make.Obj("Player", null, false);
        Transform t = root.transform;
        Rigidbody rb = root.AddComponent<Rigidbody>();
        rb.useGravity = false;
        // FreezeAll stops the physics engine from moving or turning the body.
        rb.constraints = RigidbodyConstraints.FreezeAll;
        PlayerSaveData stats = root.AddComponent<PlayerSaveData>();
        stats.shipParts = Assets.PartsList;
        root.AddComponent<ColourPicker>().hueChangeAmount = 0.2f;
        PlayerScript ps = root.AddComponent<PlayerScript>();
        // The debug commands get the PlayerScript added on the line before, so it must exist
        // first.
        root.AddComponent<DebugCommands>().player = ps;
        ps.playerStats = stats;
        ps.partsList = Assets.PartsList;
        // The trailing space shapes clip names: the profile and its defaultSound clip are named
        // "Player", while every other clip becomes "Player " plus the field name.
        ps.audioProfile = Sounds<PlayerAudioProfile>("Player ");
        // Two separate AudioSource components on the same root, one looping clip each, so engine
        // and boost sound can play at once.
        ps.engineAudio = root.AddComponent<AudioSource>();
        ps.boostAudio = root.AddComponent<AudioSource>();
        ps.engineAudio.clip = Assets.Clip("Engine Loop");
        ps.boostAudio.clip = Assets.Clip("Boost Loop");
        // The music event path is built from the scene name, for example
        // "event:/Music/AsteroidField".
        ps.musicEvent = "event:/Music/" + scene;

        // Flight (ShipScript); the chosen parts add 5 speed or turn per stat point.
        ps.moveSpeed = 60;
        ps.turnSpeed = 80;
        ps.rollSpeed = 45;
        ps.turnAcceleration = 1;
        ps.turnCurveLength = 0.4f;
        ps.exitCurveLength = 0.3f;
        ps.minTurnVelocity = 0.5f;
        ps.dodgeCurveLength = 0.8f;
        ps.dodgeSpeedMove = 25;
        ps.dodgeRollAmount = 1;
        ps.dodgeCooldownTime = 0.3f;
        ps.dodgeRecoverSpeed = 360;
        ps.rotObj = Make.Obj("RotationObject", t);
        ps.shipModelParent = Make.Obj("ShipModel", t);
        ps.headlights = Make.Obj("Headlights", t);
        ps.headlights.AddComponent<Light>();

        // Run values
        ps.cameraCurveLength = 0.5f;
        ps.cameraTurnSpeed = 200;
        ps.cameraFollowTime = 0.5f;
        ps.cameraSnapDistance = 1;
        ps.boostTime = 5;
        ps.startBoostTime = 3;
        ps.boostAmount = 2;
        ps.maxShields = 3;
        ps.shieldLossInvulnerabilityTime = 1;
        ps.multiplierTime = 10;
        ps.pointsForScrap = 1000;
        // Eleven ascending thresholds, from 5000 up to 100000.
        ps.nextLevelExp = new List<int> { 5000, 10000, 15000, 20000, 25000, 30000, 40000, 50000, 60000, 80000, 100000 };
        ps.startingFuel = 400;
        ps.fuelLossPerSecond = 2;
        ps.minQuestWaitTime = 10;
        ps.maxQuestWaitTime = 20;
        ps.deathTime = 3;
        ps.deathLaunchAmount = 10;
        ps.obstacleHitLaunchForce = 20;
        ps.obstacleHitLaunchDrag = 1;
        ps.startTime = 3;
        ps.startMoveSpeed = 20;
        ps.startCountdownTime = 1;
        // Both masks test only the obstacle layer, so the ship's checkpoint and victory-move
        // checks ignore every other layer.
        ps.checkpointMask = ObstacleMask;
        ps.victoryMoveMask = ObstacleMask;
        ps.normalParticleDensity = 20;
        ps.boostParticleDensity = 60;
        ps.normalFOV = 60;
        ps.boostFOV = 75;
        // Each gradient runs from an opaque colour to a transparent one, since Grad takes its
        // alpha keys from the colours and the second colour has alpha 0.
        ps.normalEngineColour = Grad(new Color(0.2f, 0.6f, 1f), new Color(0.1f, 0.2f, 1f, 0f));
        ps.boostEngineColour = Grad(new Color(1f, 0.6f, 0.2f), new Color(1f, 0.2f, 0.1f, 0f));
        ps.boostBlurAmount = 0.5f;
        ps.boostDesaturateAmount = 0.3f;
        ps.BoostEffectFadeInTime = 0.5f;
        ps.BoostEffectFadeOutTime = 1f;
        ps.useLevel = true;
        ps.useCollision = true;

        // Emitters: turning thrusters (the six groups SetVariables looks up), dust, speed lines.
        Transform turning = Make.Obj("TurningEmitters", t).transform;
        // Each group gets a child named "Thruster" holding the particle system, giving paths like
        // TurningEmitters/TurnUp/Thruster.
        foreach (string g in new[] { "TurnUp", "TurnDown", "TurnLeft", "TurnRight", "RollLeft", "RollRight" })
            Make.Obj("Thruster", Make.Obj(g, turning).transform).AddComponent<ParticleSystem>();
        Make.Obj("AsteroidSpawner", t).AddComponent<ParticleSystem>();
        ps.speedParticles = Make.Obj("SpeedParticles", t).AddComponent<ParticleSystem>();

        // Camera rig: PlayerCamera (detached in SetVariables) > CameraShake > Main Camera > PhotoCamera.
        ps.playerCam = Make.Obj("PlayerCamera", t);
        ps.shakeCam = Make.Obj("CameraShake", ps.playerCam.transform).AddComponent<CameraShake>();
        ps.shakeCam.shakeTime = 0.5f;
        ps.shakeCam.shakeIntensity = 2;
        GameObject camGo = Make.Obj("Main Camera", ps.shakeCam.transform);
        // The MainCamera tag is what Unity's Camera.main looks for, so this is the camera other
        // code gets from it.
        camGo.tag = "MainCamera";
        // Sits 4 up and 15 behind its parent, the shake object, so shake offsets move the view
        // around this point.
        camGo.transform.localPosition = new Vector3(0, 4, -15);
        ps.actualCam = camGo.AddComponent<Camera>();
        ps.actualCam.fieldOfView = 60;
        camGo.AddComponent<UnityStandardAssets.CinematicEffects.LensAberrations>();
        camGo.AddComponent<ScreenEffectsManager>();
        camGo.AddComponent<FPSDisplay>();
        // FloatingOrigin is given a threshold of 1000.
        camGo.AddComponent<FloatingOrigin>().threshold = 1000;
        ps.photoCamera = PhotoCamera(camGo.transform);

        // Every prefab here is built through Prefab, so it is made with BuildingAssets on, as an
        // asset rather than a live scene object.
        ps.explosionEffect = Prefab(() => { GameObject e = Make.Obj("Explosion"); e.AddComponent<ParticleSystem>(); return e; });
        // The checkpoint is a large trigger of radius 15 with value 0, no popup text and an
        // out-of-range marker.
        ps.CheckpointPrefab = Prefab(() => Pickup("Checkpoint", PickUp.PickUpType.Checkpoint, 15, 0, "", UIScript.MarkerType.OutOfRange));
        // Method groups work here because Prefab takes any function returning the object, so each
        // quest prefab is built once, now.
        ps.quests = new List<MiniQuest> { Prefab(GetPickupQuestPrefab), Prefab(NoRollQuestPrefab) };

        // The HUD is built before the pause canvas and both before the results prefab; the results
        // closure runs at once inside Prefab, capturing the ship, the EventSystem and the save
        // data.
        Hud(ps, t);
        PauseCanvas(ps, t, es);
        ps.resultsScreen = Prefab(() => Results(ps, es, stats));
        return ps;
    }

    static GameObject PhotoCamera(Transform cam)
    {
        // Starts inactive under the main camera and is not woken here.
        GameObject go = Make.Obj("PhotoCamera", cam, false);
        go.AddComponent<Camera>();
        PhotoModeScript pm = go.AddComponent<PhotoModeScript>();
        pm.maxDistance = 20;
        pm.moveSpeed = 10;
        pm.rotSpeed = 60;
        pm.maxResolutionModifier = 4;
        pm.photoMessageTime = 3;
        // The defaultSound clip is named "Camera Shutter"; any other AudioClip field gets that
        // name directly followed by the field name, with no space.
        pm.audioProfile = Sounds<AudioProfile>("Camera Shutter");
        pm.mask = ObstacleMask;
        GameObject canvas = Make.Obj("PhotoCanvas", go.transform);
        canvas.AddComponent<Canvas>();
        Make.Label("Instructions", canvas.transform, "TAKE PHOTO | CLOSE CAMERA | RESOLUTION UP/DOWN");
        // Starts empty.
        pm.resolutionText1 = Make.Label("Resolution", canvas.transform, "");
        return go;
    }

    // The HUD canvas (tag UICanvas). Child 0 is the HUD group that notifications and markers go
    // under; the overlay canvas holds the black fade.
    static void Hud(PlayerScript ps, Transform parent)
    {
        GameObject canvas = Make.Obj("HUDCanvas", parent);
        canvas.tag = "UICanvas";
        canvas.AddComponent<Canvas>();
        UIScript ui = canvas.AddComponent<UIScript>();
        // The link goes both ways: the ship holds the UIScript and the UIScript holds the ship and
        // its main camera.
        ps.uiCanvas = ui;
        ui.player = ps;
        ui.mainCamera = ps.actualCam;
        ui.markerRadius = 0.8f;
        ui.markerScaleDistance = 300;
        ui.markerScaleMinimum = 0.3f;
        ui.markerPrefabMain = Prefab(() => Marker("ObjectiveMarker"));
        ui.markerPrefabEnemy = Prefab(() => Marker("EnemyMarker"));
        ui.markerPrefabPower = Prefab(() => Marker("PowerUpMarker"));
        ui.markerPrefabMissile = Prefab(() => Marker("MissileMarker"));
        ui.markerPrefabLockOn = Prefab(() => Marker("LockOnMarker"));

        // Made before the overlay canvas so that it is child 0, as the comment above requires;
        // creating any other child of the canvas ahead of it would break that lookup.
        GameObject hud = Make.Obj("HUD", canvas.transform);
        ui.group = hud.AddComponent<CanvasGroup>();
        ui.scoreText = Make.Label("Score", hud.transform, "0");
        ui.multiplierTimerSprite = Make.Img("MultiplierTimer", hud.transform);
        // Alpha 0, so the multiplier timer starts invisible.
        ui.multiplierTimerSprite.color = new Color(1, 1, 1, 0);
        ui.boostTimerSprite = Make.Img("BoostTimer", hud.transform);
        ui.surviveTimerText = Make.Label("SurviveTimer", hud.transform, "");
        ui.fuelContainer = Make.Img("FuelContainer", hud.transform);
        ui.fuelBar = Make.Img("FuelBar", ui.fuelContainer.transform);
        // Both fuel gradients are opaque at both ends: green to red for the bar, white to red for
        // its container.
        ui.fuelColour = Grad(Color.green, Color.red);
        ui.fuelContainerColour = Grad(Color.white, Color.red);
        ps.startText = Make.Label("StartText", hud.transform, "");

        GameObject overlay = Make.Obj("OverlayCanvas", canvas.transform);
        overlay.AddComponent<Canvas>();
        ui.blackOverlay = Make.Img("BlackOverlay", overlay.transform);
        // Alpha 0, so the fade starts fully transparent and does not cover the view.
        ui.blackOverlay.color = new Color(0, 0, 0, 0);

        // Each popup prefab gets its own timing: notifications 0.5 s in and 2 s shown, quest
        // notifications 0.5 s in and 3 s shown.
        ps.notificationText = Prefab(() => {
            UINotification n = Make.Obj("Notification").AddComponent<UINotification>();
            n.moveTime = 0.5f;
            n.displayTime = 2;
            Make.Label("Text", n.transform, "");
            return n;
        });
        ps.questText = Prefab(() => {
            QuestNotification q = Make.Obj("QuestNotification").AddComponent<QuestNotification>();
            q.moveTime = 0.5f;
            q.displayTime = 3;
            Make.Label("Text", q.transform, "");
            return q;
        });
        ps.questStatusText = Prefab(() => {
            QuestStatusUI q = Make.Obj("QuestStatus").AddComponent<QuestStatusUI>();
            q.moveTime = 0.5f;
            q.desc = Make.Label("Progress", q.transform, "");
            q.questTimer = Make.Img("QuestTimer", q.transform);
            return q;
        });
    }

    // A marker icon: child 0 the direction arrow, child 1 the distance text.
    static GameObject Marker(string name)
    {
        GameObject m = Make.Obj(name);
        m.AddComponent<Image>();
        // The arrow is created before the distance text so the order stays arrow at child 0 and
        // text at child 1.
        Make.Img("Arrow", m.transform);
        Make.Label("Distance", m.transform, "");
        return m;
    }

    // The pause canvas (starts hidden): the pause page and the options, switched without fades.
    static void PauseCanvas(PlayerScript ps, Transform parent, EventSystem es)
    {
        // Stays inactive; the ship holds it as pauseCanvas, and nothing here shows it.
        GameObject canvas = Make.Obj("PauseCanvas", parent, false);
        canvas.AddComponent<Canvas>();
        MenuScript menu = canvas.AddComponent<MenuScript>();
        menu.eventSystem = es;
        ps.pauseCanvas = canvas;

        // Make.Screen gives the page a CanvasGroup and makes it inactive; it is activated only
        // after its buttons are wired.
        GameObject page = Make.Screen("PauseMenu", canvas.transform);
        Transform p = page.transform;
        Make.Label("Title", p, "PAUSED");
        ps.missionText = Make.Label("MissionText", p, "");
        ps.challengeDisplay = Make.Obj("ChallengeDisplay", p);
        ps.challengeText = Make.Label("ChallengeText", ps.challengeDisplay.transform, "");
        // Each button gets a persistent listener on a ship method; only Options goes through a
        // lambda, which captures this canvas's MenuScript.
        Make.Btn("Resume", p, "RESUME", ps.PauseAndUnpause);
        Make.Btn("Options", p, "OPTIONS", () => menu.GoToMenu("OptionsMenu"));
        Make.Btn("PhotoMode", p, "PHOTO MODE", ps.StartPhotoMode);
        Make.Btn("Restart", p, "RESTART", ps.RestartScene);
        Make.Btn("MainMenu", p, "MAIN MENU", ps.GoToMenu);
        Make.Btn("Quit", p, "QUIT", ps.QuitGame);
        // Activated here, but it stays hidden in the hierarchy until the inactive pause canvas
        // above it is shown.
        page.SetActive(true);

        // The options screen is built by the menu scene's own builder, with both extra arguments
        // null.
        GameObject options = MenuScene.Options(canvas.transform, null, null).gameObject;
        // Order is pause page first, options second; both are found by their CanvasGroup.
        menu.menus = new List<CanvasGroup> { page.GetComponent<CanvasGroup>(), options.GetComponent<CanvasGroup>() };
    }

    // ---------------------------------------------------------------- the results prefab

    // Results: the screen camera and the menu (score, leaderboard, experience, retry), which the
    // unlock screens are inserted into. It uses the scene's EventSystem and the ship's save data.
    static GameObject Results(PlayerScript ps, EventSystem es, PlayerSaveData stats)
    {
        GameObject root = Make.Obj("ResultsScreen");
        Make.Obj("ScreenCamera", root.transform).AddComponent<Camera>();
        GameObject menuGo = Make.Obj("ResultsMenu", root.transform);
        menuGo.AddComponent<Canvas>();
        MenuScript menu = menuGo.AddComponent<MenuScript>();
        menu.eventSystem = es;
        // The results screens fade, each change taking 0.5 s.
        menu.fadeMenus = true;
        menu.fadeTime = 0.5f;
        Transform m = menuGo.transform;

        // Unlike the other screens it is made with Make.Obj, so it is active from the start and is
        // the screen first shown; the others come from Make.Screen and start inactive.
        GameObject scoreGo = Make.Obj("ScoreCanvas", m);
        scoreGo.AddComponent<CanvasGroup>();
        ScoreCanvasScript score = scoreGo.AddComponent<ScoreCanvasScript>();
        score.eventSystem = es;
        score.scoreTallyTime = 1;
        Transform s = scoreGo.transform;
        Make.Label("WinText", s, "");
        score.currentScoreText = Make.Label("ScoreText", s, "");
        score.timeScoreText = Make.Label("TimeBonusText", s, "");
        score.fuelScoreText = Make.Label("FuelBonusText", s, "");
        score.scrapText = Make.Label("ScrapText", s, "");
        score.totalScoreText = Make.Label("TotalText", s, "");
        // The link targets are the names given to the screens built below, such as "ExpCanvas" and
        // "HighScoresCanvas", so renaming a screen means changing these strings too.
        score.nextButton = Link(Make.Btn("Next", s, "NEXT"), menu, "ExpCanvas");
        score.leaderboardButton = Link(Make.Btn("Leaderboard", s, "LEADERBOARD"), menu, "HighScoresCanvas");
        score.buttonColliders = Make.Obj("ButtonColliders", s);

        GameObject boardGo = Make.Screen("HighScoresCanvas", m);
        boardGo.AddComponent<HighScoresCanvasScript>();
        Make.Label("Title", boardGo.transform, "LEADERBOARD");
        Link(Make.Btn("Back", boardGo.transform, "BACK"), menu, "ScoreCanvas");

        GameObject expGo = Make.Screen("ExpCanvas", m);
        ExpCanvasScript exp = expGo.AddComponent<ExpCanvasScript>();
        Transform e = expGo.transform;
        exp.eventSystem = es;
        exp.menu = menu;
        exp.audioProfile = Sounds<AudioProfile>("Level Up");
        exp.expBar = Make.Obj("ExpBar", e).AddComponent<CanvasGroup>();
        exp.barFill = Make.Img("BarFill", exp.expBar.transform);
        exp.levelText = Make.Label("LevelText", e, "");
        exp.expText = Make.Label("ExpText", e, "");
        // A null target makes MenuLink call GoToNextMenu(false) rather than naming a screen.
        exp.nextButton = Link(Make.Btn("Next", e, "NEXT"), menu, null);
        exp.backButton = Link(Make.Btn("Back", e, "BACK"), menu, "ScoreCanvas");
        exp.buttonColliders = Make.Obj("ButtonColliders", e);
        // Built now, while the whole results build is still under Prefab, so the unlock canvas is
        // also made with BuildingAssets on.
        exp.unlockedCanvasPrefab = UnlockCanvas(stats);

        GameObject retryGo = Make.Screen("RetryCanvas", m);
        RetryCanvasScript retry = retryGo.AddComponent<RetryCanvasScript>();
        Transform r = retryGo.transform;
        retry.eventSystem = es;
        retry.retryButton = Make.Btn("Retry", r, "RETRY");
        // Only the Upgrades button is linked to another screen here; Retry and Main Menu get no
        // listener in this method.
        retry.upgradeButton = Link(Make.Btn("Upgrades", r, "UPGRADES"), menu, "ExpCanvas");
        retry.menuButton = Make.Btn("Menu", r, "MAIN MENU");
        retry.buttonColliders = Make.Obj("ButtonColliders", r);

        // The four CanvasGroups are listed in the order score, leaderboard, experience, retry.
        menu.menus = new List<CanvasGroup> { scoreGo.GetComponent<CanvasGroup>(), boardGo.GetComponent<CanvasGroup>(),
            expGo.GetComponent<CanvasGroup>(), retryGo.GetComponent<CanvasGroup>() };
        return root;
    }

    // The unlock screen prefab (inactive, so it wakes only when the results menu shows it).
    static UnlockCanvasScript UnlockCanvas(PlayerSaveData stats)
    {
        // A null parent makes this a root object, and Make.Screen leaves it inactive.
        GameObject go = Make.Screen("UnlockCanvas", null);
        Transform t = go.transform;
        UnlockCanvasScript u = go.AddComponent<UnlockCanvasScript>();
        u.saveData = stats;
        u.shipList = Assets.PartsList;
        u.purchaseProfile = Sounds<AudioProfile>("Purchase");
        u.cameraPrefab = Make.Obj("PartCamera");
        u.cameraPrefab.AddComponent<Camera>();
        Make.Label("Title", t, "PART FOUND!");
        u.partText = Make.Label("PartText", t, "");
        u.scrapText = Make.Label("ScrapText", t, "");
        u.buyButton = Make.Btn("Buy", t, "BUY", u.UnlockPart);
        // Works because Btn adds a child named "Text" whenever the label is not null, and "BUY" is
        // given.
        u.buyButtonText = u.buyButton.transform.Find("Text").GetComponent<Text>();
        u.cancelButton = Make.Btn("Cancel", t, "NOT NOW", u.NextMenu);
        // Three bars in the order speed, turn, roll, each with eight icons named Icon0 to Icon7.
        foreach (string bar in new[] { "SpeedBar", "TurnBar", "RollBar" }) {
            GameObject b = Make.Obj(bar, t);
            for (int i = 0; i < 8; i++) Make.Img("Icon" + i, b.transform);
            u.statBars.Add(b);
        }
        return u;
    }

    /// <summary>
    /// A results button's scene-set target: another screen of the results menu by name, or the
    /// next screen when none is named. A component, so the copy made by Instantiate calls the copy.
    /// </summary>
    public class MenuLink : MonoBehaviour
    {
        public MenuScript menu;
        public string target;
        public void Go()
        {
            // Only null means the next screen; an empty string is not null and is passed to
            // GoToMenu as a name.
            if (target == null) menu.GoToNextMenu(false);
            else menu.GoToMenu(target);
        }
    }

    static Button Link(Button b, MenuScript menu, string target)
    {
        // The target is kept in a component on the button rather than a closure, so a copy of the
        // button carries its own MenuLink.
        MenuLink l = b.gameObject.AddComponent<MenuLink>();
        l.menu = menu;
        l.target = target;
        b.onClick.AddPersistentListener(l.Go);
        // Returns the same button so a call can link it and assign it to a field in one step.
        return b;
    }

    // ---------------------------------------------------------------- spawned prefabs

    static GetPickupQuest GetPickupQuestPrefab()
    {
        GetPickupQuest q = QuestObject("GetPickupQuest").AddComponent<GetPickupQuest>();
        // Reward 5, between 2 and 5 pickups, and a 30 s limit.
        q.reward = 5;
        q.minPickups = 2;
        q.maxPickups = 5;
        q.timeLimit = 30;
        return q;
    }

    static NoBarrelRollQuest NoRollQuestPrefab()
    {
        NoBarrelRollQuest q = QuestObject("NoBarrelRollQuest").AddComponent<NoBarrelRollQuest>();
        // Same reward as the pickup quest, with a shorter 15 s limit.
        q.reward = 5;
        q.timeLimit = 15;
        return q;
    }

    // A quest spawns on the ship; its trigger hands it to the player.
    static GameObject QuestObject(string name)
    {
        GameObject go = Make.Obj(name);
        go.tag = "MiniQuest";
        // A trigger sphere of radius 5 is what the ship touches to take the quest.
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = 5;
        return go;
    }

    /// <summary>
    /// A pickup prefab: PickUp with its value and its popup text prefab (PickupText), a trigger,
    /// and a screen marker.
    /// </summary>
    static GameObject Pickup(string name, PickUp.PickUpType type, float radius, float value, string popup, UIScript.MarkerType marker)
    {
        GameObject go = Make.Obj(name);
        go.tag = "PickUp";
        go.AddComponent<MeshRenderer>();
        SphereCollider c = go.AddComponent<SphereCollider>();
        c.isTrigger = true;
        c.radius = radius;
        PickUp p = go.AddComponent<PickUp>();
        p.pickUp = type;
        p.value = value;
        // The popup text is a separate root object, not a child of the pickup, and the pickup
        // reaches it only through collectedText.
        Text text = Make.Label(name + "Text", null, popup);
        PickupText pt = text.gameObject.AddComponent<PickupText>();
        pt.riseAmount = 100;
        pt.moveTime = 0.5f;
        pt.fadeTime = 0.5f;
        p.collectedText = text;
        // Every pickup shows a marker from the start, of the type passed in.
        MarkerObject m = go.AddComponent<MarkerObject>();
        m.spawnMarkerAtStart = true;
        m.markerType = marker;
        return go;
    }

    static List<PickUp> PowerUps()
    {
        // Six power-ups, all with trigger radius 3; only scrap (10) and multiplier (2) carry a
        // non-zero value.
        return new List<PickUp> {
            Prefab(() => Pickup("BoostPickup", PickUp.PickUpType.Boost, 3, 0, "BOOST", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
            Prefab(() => Pickup("ShieldPickup", PickUp.PickUpType.Shields, 3, 0, "SHIELD", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
            Prefab(() => Pickup("ScrapPickup", PickUp.PickUpType.Scrap, 3, 10, "SCRAP", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
            Prefab(() => Pickup("MultiplierPickup", PickUp.PickUpType.Multiplier, 3, 2, "MULTIPLIER", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
            Prefab(() => Pickup("RepairPickup", PickUp.PickUpType.Repair, 3, 0, "REPAIR", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
            Prefab(() => Pickup("FuelPickup", PickUp.PickUpType.Fuel, 3, 0, "FUEL", UIScript.MarkerType.PowerUp)).GetComponent<PickUp>(),
        };
    }

    static PickUp ObjectivePrefab()
    {
        // The only pickup given the MainObjective marker type.
        return Prefab(() => Pickup("ObjectivePickup", PickUp.PickUpType.Objective, 3, 0, "", UIScript.MarkerType.MainObjective)).GetComponent<PickUp>();
    }

    // ---------------------------------------------------------------- small helpers

    /// <summary>Builds a prefab (an asset: not in the scene, no messages) with BuildingAssets on.</summary>
    static T Prefab<T>(Func<T> build)
    {
        // The previous flag is saved and put back in finally, so nested builds stay on: an outer
        // call sees false and sets true, an inner one sees true and restores true, and only the
        // outer call returns it to false, even when the build throws.
        bool was = Engine.BuildingAssets;
        Engine.BuildingAssets = true;
        try { return build(); } finally { Engine.BuildingAssets = was; }
    }

    /// <summary>An audio profile whose every clip field holds a blank clip named after it.</summary>
    static T Sounds<T>(string name) where T : AudioProfile
    {
        T p = ScriptableObject.CreateInstance<T>();
        // Trimming matters only for names with outer spaces: "Player " gives a profile named
        // "Player".
        p.name = name.Trim();
        // GetFields returns the type's public fields, so every public AudioClip field gets a blank
        // clip whose name comes from its field name.
        foreach (FieldInfo f in typeof(T).GetFields())
            if (f.FieldType == typeof(AudioClip))
                f.SetValue(p, Assets.Clip(f.Name == "defaultSound" ? name.Trim() : name + f.Name));
        return p;
    }

    static Gradient Grad(Color a, Color b)
    {
        Gradient g = new Gradient();
        // Two keys each, at 0 and 1; the alpha keys come from the colours' own alpha, so a colour
        // with alpha 0 makes that end transparent.
        g.SetKeys(new[] { new GradientColorKey(a, 0), new GradientColorKey(b, 1) },
            new[] { new GradientAlphaKey(a.a, 0), new GradientAlphaKey(b.a, 1) });
        return g;
    }

    /// <summary>
    /// Where things are, for steering from typed commands: the ship's position, heading, speed,
    /// fuel and score, then the nearest objects in the ship's own frame (x right, y up, z ahead)
    /// with their distance: the tagged ones (pickups, quests, goal, asteroids, enemies), or the
    /// root objects whose name contains the filter.
    /// </summary>
    public static void Where(int count = 8, string filter = null)
    {
        // Without a ship the method prints one line and stops.
        PlayerScript p = ApplicationManager.player;
        if (p == null) { Engine.Print("! no ship"); return; }
        Transform s = p.transform;
        // Speed is printed as the product of the current move speed, boost amount and damage
        // modifier.
        Engine.Print("ship " + V(s.position) + " heading " + V(s.forward) + " speed " + F(p.currentMoveSpeed * p.boostAmountCurrent * p.damageSpeedModifier)
            + " fuel " + F(p.currentFuel) + " score " + F(p.score) + (p.isDead ? " (run over)" : "")
            + (p.shakeCam.transform.localPosition != Vector3.zero ? " camera shake " + V(p.shakeCam.transform.localPosition) : ""));
        string[] tags = { "PickUp", "MiniQuest", "EndGoal", "Asteroid", "Enemy" };
        // With a filter, only root objects whose name contains it, case-sensitively; without one,
        // roots or PickUp-tagged children whose tag is in the list. Then nearest first, at most
        // count of them, so a count of 0 or less prints none.
        var near = Host.AllActive().Where(g => filter != null ? g.transform.parent == null && g.name.Contains(filter)
                : (g.transform.parent == null || g.tag == "PickUp") && tags.Contains(g.tag))
            .OrderBy(g => Vector3.Distance(g.transform.position, s.position)).Take(count);
        foreach (GameObject g in near) {
            // InverseTransformPoint gives the position in the ship's frame, ship scale included;
            // only the x of lossyScale is printed.
            Engine.Print("  " + g.name + " [" + g.tag + "] at " + V(s.InverseTransformPoint(g.transform.position))
                + " dist " + F(Vector3.Distance(g.transform.position, s.position)) + " world " + V(g.transform.position) + " scale " + F(g.transform.lossyScale.x) + Mesh(g));
            // With a filter, the parts too: orbiting cubes, mines and their lasers, star fields.
            for (int i = 0; filter != null && i < g.transform.childCount && i < 12; i++) {
                Transform c = g.transform.GetChild(i);
                if (c.gameObject.activeInHierarchy)
                    Engine.Print("    " + c.name + " local " + V(c.localPosition) + (c.childCount > 0 ? " children " + c.childCount : "") + Mesh(c.gameObject));
            }
        }
        // The fog line is printed only when a FogBlender exists and its colour list is set.
        FogBlender fog = UnityEngine.Object.FindObjectOfType<FogBlender>();
        if (fog != null && fog.colorList != null)
            Engine.Print("fog preset " + fog.GNumber + " ramp start " + fog.colorList[0].color);
    }

    static string Mesh(GameObject g)
    {
        MeshFilter m = g.GetComponent<MeshFilter>();
        // Prints the vertex count of the shared mesh, or nothing when there is no MeshFilter or no
        // mesh.
        return m != null && m.sharedMesh != null ? " mesh " + m.sharedMesh.vertices.Length + " vertices" : "";
    }

    /// <summary>
    /// At most one decimal place, with a "." decimal point whatever the system culture: 12.34
    /// prints "12.3" and 5.0 prints "5".
    /// </summary>
    static string F(float f) { return f.ToString("0.#", CultureInfo.InvariantCulture); }
    static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")"; }
}
