// The menu scene: MainMenuCanvas (tag MainMenu) with MainMenuScript and its screens (logo, main
// menu, bounty board, ship selection with the colour picker, options, controls) and the Rewired
// ControlMapper with the remapping screen, plus the cameras, the EventSystem, the tagged audio
// sources and the player's save data. Buttons hold the listeners the scene would hold.
using System.Collections.Generic;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class MenuScene
{
    /// <summary>
    /// Builds the whole menu scene from code. The EventSystem comes first so every screen that
    /// takes `es` gets the same instance. `MainMenuCanvas` is made through `Make.Obj` with `false`
    /// and only set active at the end, so every field, list and override below is already assigned
    /// when it becomes active.
    /// </summary>
    public static void Build()
    {
        EventSystem es = Events();

        GameObject camGo = Make.Obj("Main Camera");
        camGo.tag = "MainCamera";
        // This Camera is handed to `MainMenuScript` as `sceneCamera`. The ship selection stage
        // gets its own separate camera later.
        Camera cam = camGo.AddComponent<Camera>();
        // Screen1: logo and main menu, Screen2: bounty board and ship selection, Screen3: options, Screen4: controls.
        GameObject[] camPos = new GameObject[4];
        // Each of the four screens is a root placed 20 units further along x. Its "Camera
        // Position" child sits 10 units back on z, so the world camera targets are (0,0,-10),
        // (20,0,-10), (40,0,-10) and (60,0,-10).
        for (int i = 0; i < 4; i++) {
            GameObject screen = Make.Obj("Screen" + (i + 1));
            screen.transform.position = new Vector3(i * 20, 0, 0);
            camPos[i] = Make.Obj("Camera Position", screen.transform);
            camPos[i].transform.localPosition = new Vector3(0, 0, -10);
        }
        // The quit target is not under any screen root, so its position is set in world space.
        GameObject quitPos = Make.Obj("Quit Camera Position");
        quitPos.transform.position = new Vector3(0, 40, -10);
        // A rotation of 300 degrees about x equals -60. It is the only camera target here given a
        // rotation.
        quitPos.transform.eulerAngles = new Vector3(300, 0, 0);

        BootScene.AudioSources();
        Make.Obj("ControllerGlyphs").AddComponent<ControllerGlyphs>().controllers = Assets.PadGlyphs;

        // `stats` is created before the canvas because the bounty board, ship selection and
        // options builders all take it. It receives the same `Assets.PartsList` that ship
        // selection gets as `partsList`.
        PlayerSaveData stats = Make.Obj("PlayerSaveData").AddComponent<PlayerSaveData>();
        stats.shipParts = Assets.PartsList;

        GameObject canvas = Make.Obj("MainMenuCanvas", null, false);
        canvas.tag = "MainMenu";
        canvas.AddComponent<Canvas>();
        // The canvas's `MainMenuScript` is the object every screen button calls back into, through
        // `GoToMenu` and `QuitGame`.
        MainMenuScript menu = canvas.AddComponent<MainMenuScript>();
        menu.eventSystem = es;
        menu.sceneCamera = cam;
        menu.musicEvent = "event:/Music/Menu";
        menu.camMoveSpeed = 1f;
        menu.quitCameraPos = quitPos;
        menu.audioProfile = Assets.Transition;

        // Logo (title) screen
        GameObject logoGo = Make.Screen("LogoMenu", canvas.transform);
        LogoMenuScript logo = logoGo.AddComponent<LogoMenuScript>();
        logo.cameraPos = camPos[0];
        // `Make.Label` returns a `Text`, so `.gameObject` is taken for the `logoText` field. Its
        // absolute position (960,700,0) is then set on the next line.
        logo.logoText = Make.Label("Logo", logoGo.transform, "LOGO").gameObject;
        logo.logoText.transform.position = new Vector3(960, 700, 0);
        logo.logoYPos = 300;
        logo.audioProfile = Assets.MenuSounds;
        logo.eventSystem = es;
        // `PurchaseText` is stored on the logo script while also staying a child of the logo
        // screen.
        logo.PurchaseText = Make.Label("Purchase Text", logoGo.transform, "AVAILABLE IN THE STORE").gameObject;
        Make.Label("Press", logoGo.transform, "PRESS");
        // This builds a "Submit Prompt" that shows the glyph for "Menu Submit" next to the "PRESS"
        // label.
        Glyph("Submit Prompt", logoGo.transform, "Menu Submit");

        // Main menu
        GameObject mainGo = Make.Screen("MainMenu", canvas.transform);
        MainMenuSelect main = mainGo.AddComponent<MainMenuSelect>();
        // The main menu shares Screen1's camera position with the logo, as the layout comment
        // above describes.
        main.cameraPos = camPos[0];
        // Each button goes through `MenuButton`, which adds menu sound and returns the same
        // button. The strings given to `GoToMenu` match the names later given to `Make.Screen`:
        // "BountyBoard", "OptionsMenu" and "ControlsMenu".
        main.buttons = new List<Button> {
            MenuButton(Make.Btn("Play", mainGo.transform, "PLAY", () => menu.GoToMenu("BountyBoard"))),
            MenuButton(Make.Btn("Options", mainGo.transform, "OPTIONS", () => menu.GoToMenu("OptionsMenu"))),
            MenuButton(Make.Btn("Controls", mainGo.transform, "CONTROLS", () => menu.GoToMenu("ControlsMenu"))),
            MenuButton(Make.Btn("Quit", mainGo.transform, "QUIT", menu.QuitGame)),
        };
        // The link is set here because `main` only exists once the main menu is built.
        logo.nextMenu = main;

        // The board is built before the ship selection, because `BuildShipSelection` takes it as
        // the screen that Back returns to. Both screens use Screen2's camera position.
        BountyBoard board = BuildBountyBoard(canvas.transform, menu, stats, camPos[1]);
        ShipSelectionScript ships = BuildShipSelection(canvas.transform, es, stats, board, camPos[1]);
        MainMenuScreen options = BuildOptions(canvas.transform, menu, es, stats, camPos[2]);

        // Controls: controller and keyboard instruction panels, the remapping menu behind "Remap".
        GameObject mapperGo = Make.Obj("ControlMapper", null, false);
        ControlMapper mapper = mapperGo.AddComponent<ControlMapper>();
        // The remap screen is parented under a "Canvas" child of the mapper, so it is not a child
        // of `MainMenuCanvas` even though it joins `menu.menus`.
        GameObject remapGo = Make.Screen("RemapMenu", Make.Obj("Canvas", mapperGo.transform).transform);
        ControllerRemapperScript remap = remapGo.AddComponent<ControllerRemapperScript>();
        // Remap and controls share Screen4's camera position.
        remap.cameraPos = camPos[3];
        remap.controlMapper = mapper;
        Make.Label("Title", remapGo.transform, "REMAP CONTROLS");
        Make.Btn("Back", remapGo.transform, "BACK", () => menu.GoToMenu("ControlsMenu"));

        // "ControlsMenu" is the name the main menu, the options screen and the remap Back button
        // all pass to `GoToMenu`.
        GameObject ctGo = Make.Screen("ControlsMenu", canvas.transform);
        ControlScreenScript controls = ctGo.AddComponent<ControlScreenScript>();
        controls.cameraPos = camPos[3];
        controls.scrollSpeed = 0.5f;
        controls.audioProfile = Assets.MenuSounds;
        controls.controlMapper = mapper;
        // Both instruction panels get a child label named "Title". They are told apart only by
        // their parents, "Controller Instructions" and "Keyboard Instructions".
        Make.Label("Title", Make.Obj("Controller Instructions", ctGo.transform).transform, "CONTROLLER LAYOUT");
        Make.Label("Title", Make.Obj("Keyboard Instructions", ctGo.transform).transform, "KEYBOARD LAYOUT");
        // The two prompts show the glyphs for the "Menu Left" and "Menu Right" actions beside the
        // instruction panels.
        Glyph("Left Prompt", ctGo.transform, "Menu Left");
        Glyph("Right Prompt", ctGo.transform, "Menu Right");
        Make.Btn("Remap", ctGo.transform, "REMAP CONTROLS", () => menu.GoToMenu("RemapMenu"));
        Make.Btn("Back", ctGo.transform, "BACK", () => menu.GoToMenu("MainMenu"));

        // This list holds all seven screen scripts, including `remap`, whose object lives outside
        // the canvas. It is assigned only after every builder above has returned.
        menu.menus = new List<MainMenuScreen> { logo, main, board, ships, options, controls, remap };
        // Coming back from a run opens the bounty board.
        menu.OverrideScreen = board;
        // Activation is the last step, after `menus` and `OverrideScreen` are set.
        canvas.SetActive(true);
    }

    /// <summary>The scene's EventSystem with EventManagerScript (the menu and the levels).</summary>
    internal static EventSystem Events()
    {
        // The object is created inactive so that both components are attached before it is
        // activated.
        GameObject go = Make.Obj("EventSystem", null, false);
        EventSystem es = go.AddComponent<EventSystem>();
        go.AddComponent<EventManagerScript>();
        go.SetActive(true);
        // `EventSystem.current` is set explicitly. `Host`'s `Select`, `Click`, `Submit` and
        // `Screen` all read `EventSystem.current` rather than searching for the object.
        EventSystem.current = es;
        return es;
    }

    /// <summary>
    /// Adds a `ButtonAudioScript` using the menu sound profile and returns the same Button, so it
    /// can wrap `Make.Btn` calls inline in a list initializer.
    /// </summary>
    static Button MenuButton(Button b)
    {
        ButtonAudioScript audio = b.gameObject.AddComponent<ButtonAudioScript>();
        audio.audioProfile = Assets.MenuSounds;
        return b;
    }

    // A control prompt: ShowControllerGlyphs with a pad glyph image and a keyboard key button.
    static void Glyph(string name, Transform parent, string action)
    {
        // The prompt holds two children: an image for the controller glyph ("ControllerPrompt")
        // and a keyboard key ("KeyboardPrompt") made of an Image with an empty "Key" label.
        GameObject go = Make.Obj(name, parent);
        Make.Img("ControllerPrompt", go.transform);
        GameObject key = Make.Obj("KeyboardPrompt", go.transform);
        key.AddComponent<Image>();
        // The label is 40x30 and its key is 50x30, so the key is 10 units wider than its text.
        Text text = Make.Label("Key", key.transform, "");
        ((RectTransform)text.transform).sizeDelta = new Vector2(40, 30);
        ((RectTransform)key.transform).sizeDelta = new Vector2(50, 30);
        // `KeyboardButtonFitter` is added after both sizes are set.
        key.AddComponent<KeyboardButtonFitter>();
        // `ShowControllerGlyphs` is added last, and only its action name is set here, for example
        // "Menu Submit" or "Menu Back".
        go.AddComponent<ShowControllerGlyphs>().showGlyphHelpForAction = action;
    }

    static BountyBoard BuildBountyBoard(Transform canvas, MainMenuScript menu, PlayerSaveData stats, GameObject camPos)
    {
        GameObject go = Make.Screen("BountyBoard", canvas);
        BountyBoard board = go.AddComponent<BountyBoard>();
        board.cameraPos = camPos;
        board.playerStats = stats;
        Make.Label("Title", go.transform, "BOUNTY BOARD");
        board.buttons = new List<BountyButton>();
        // This creates six buttons named "Bounty 1" to "Bounty 6" with empty captions, in list
        // order.
        for (int i = 1; i <= 6; i++)
            board.buttons.Add(Make.Btn("Bounty " + i, go.transform, "").gameObject.AddComponent<BountyButton>());

        // Shuffle, like Back below, is a `BountyButton` with a fixed `genericDescription` and a
        // link to the board. It is stored in its own field rather than in `buttons`.
        BountyButton shuffle = Make.Btn("Shuffle", go.transform, "SHUFFLE", board.ShuffleMissions).gameObject.AddComponent<BountyButton>();
        shuffle.genericDescription = "SHUFFLE THE MISSIONS FOR 50 SCRAP";
        shuffle.bountyBoard = board;
        board.shuffleButton = shuffle;
        board.backButton = Make.Btn("Back", go.transform, "BACK", () => menu.GoToMenu("MainMenu"));
        BountyButton back = board.backButton.gameObject.AddComponent<BountyButton>();
        back.genericDescription = "RETURN TO THE MAIN MENU";
        back.bountyBoard = board;

        // The description panel groups the preview image with the level, mission, reward and score
        // texts. Reward and score each sit inside a field object that the board also holds.
        Transform info = Make.Obj("Description", go.transform).transform;
        board.previewImage = Make.Img("Preview", info);
        board.levelText = Make.Label("Level Text", info, "");
        board.missionText = Make.Label("Mission Text", info, "");
        board.rewardField = Make.Obj("Reward Field", info);
        board.rewardText = Make.Label("Reward Text", board.rewardField.transform, "");
        board.scoreField = Make.Obj("Score Field", info);
        board.scoreText = Make.Label("Score Text", board.scoreField.transform, "");
        return board;
    }

    static ShipSelectionScript BuildShipSelection(Transform canvas, EventSystem es, PlayerSaveData stats, BountyBoard board, GameObject camPos)
    {
        GameObject go = Make.Screen("ShipSelectMenu", canvas);
        Transform t = go.transform;
        ShipSelectionScript ss = go.AddComponent<ShipSelectionScript>();
        ss.cameraPos = camPos;
        ss.previousMenu = board;
        ss.eventSystem = es;
        ss.playerStats = stats;
        ss.partsList = Assets.PartsList;
        ss.shipRotationSpeed = 30;
        ss.PartDistance = 3;
        ss.PartSnapDistance = 40;
        ss.engineMenuHeight = 2;
        ss.wingMenuHeight = 0;
        ss.shipMenuHeight = -2;
        // The three heights repeat `engineMenuHeight`, `wingMenuHeight` and `shipMenuHeight` in
        // the same engine, wing, ship order. This is also the order of `partContainers` and of the
        // row indices 0, 1 and 2 given to `RowButton`.
        ss.partContainerHeights = new List<float> { 2, 0, -2 };
        ss.audioProfile = Assets.MenuSounds;
        ss.selectProfile = Assets.Select;
        ss.partChangeProfile = Assets.PartChange;
        ss.purchaseProfile = Assets.Purchase;
        ss.cantPurchaseProfile = Assets.CantPurchase;
        ss.forSaleSprite = Assets.ForSale;

        // The 3D stage the parts are shown on, seen by the ship selection camera.
        Transform stage = Make.Obj("ShipSelectStage").transform;
        ss.cam = Make.Obj("ShipSelectCamera", stage).AddComponent<Camera>();
        ss.shipModelContainer = Make.Obj("ShipModelContainer", stage);
        ss.partContainers = new List<GameObject> {
            Make.Obj("EngineContainer", stage), Make.Obj("WingContainer", stage), Make.Obj("ShipContainer", stage)
        };
        ss.SelectionCursor = Make.Obj("Selection Cursor", stage);
        // The selection cursor has a left and a right `SpriteRenderer` child. No sprites are
        // assigned to them here.
        Make.Obj("Left", ss.SelectionCursor.transform).AddComponent<SpriteRenderer>();
        Make.Obj("Right", ss.SelectionCursor.transform).AddComponent<SpriteRenderer>();

        ss.engineButton = RowButton("Engines", t, "ENGINES", ss, 0);
        ss.wingButton = RowButton("Wings", t, "WINGS", ss, 1);
        ss.shipButton = RowButton("Ship", t, "SHIP", ss, 2);
        ss.enginePartName = Make.Label("Engine Name", t, "");
        ss.wingPartName = Make.Label("Wing Name", t, "");
        ss.shipPartName = Make.Label("Ship Name", t, "");
        ss.statBars = new List<GameObject>();
        // Each stat gets a caption ("SPEED", "TURN", "ROLL") and a bar holding 16 "Icon" images.
        // All 16 share one sprite from `Assets.Blank` named after the stat, for example "Speed
        // Icon".
        foreach (string stat in new[] { "Speed", "Turn", "Roll" }) {
            Make.Label(stat + " Label", t, stat.ToUpper());
            GameObject bar = Make.Obj(stat + " Bar", t);
            Sprite icon = Assets.Blank(stat + " Icon");
            for (int i = 0; i < 16; i++) Make.Img("Icon", bar.transform).sprite = icon;
            ss.statBars.Add(bar);
        }
        ss.priceText = Make.Label("Price Text", t, "");
        ss.scrapText = Make.Label("Scrap Text", t, "");
        // The four action buttons call straight into the ship selection script. The colour
        // button's Button is also handed to the picker below as `colourButton`.
        ss.purchaseButton = Make.Btn("Purchase", t, "PURCHASE", ss.HitPurchaseButton);
        ss.colourToggle = Make.Btn("Colour", t, "COLOUR", ss.ShowPicker);
        ss.nextButton = Make.Btn("Next", t, "NEXT", ss.HitNextButton);
        ss.backButton = Make.Btn("Back", t, "BACK", ss.GoBack);
        // This "Back Prompt" shows the glyph for the "Menu Back" action.
        Glyph("Back Prompt", t, "Menu Back");

        // The colour picker: the gradient image on an overlay canvas (a world position is a pixel).
        GameObject pick = Make.Obj("ColourPicker", t);
        ((RectTransform)pick.transform).sizeDelta = new Vector2(200, 200);
        // The picker is 200x200 and centred on the pixel position (1500,540). `cursorDistance` 100
        // is half that width.
        pick.transform.position = new Vector3(1500, 540, 0);
        pick.AddComponent<Image>().sprite = Assets.ColourSprite;
        ColourPicker cp = pick.AddComponent<ColourPicker>();
        cp.menuPicker = true;
        cp.cursorDistance = 100;
        cp.hueChangeAmount = 0.2f;
        cp.LightDim = 0.1f;
        cp.cursor = Make.Img("Cursor", pick.transform);
        cp.controlText = Make.Label("Control Text", pick.transform, "MOVE TO PICK A COLOUR");
        // The picker and the ship selection reference each other: `cp.selectScript` and
        // `cp.colourButton` point at `ss`, and `ss.colourPicker` points back at `cp`.
        cp.colourButton = ss.colourToggle;
        cp.eventSystem = es;
        cp.selectScript = ss;
        ss.colourPicker = cp;
        return ss;
    }

    /// <summary>
    /// `rowindex` is the row this button stands for: 0 engines, 1 wings, 2 ship. It matches the
    /// order of `partContainers`.
    /// </summary>
    static Button RowButton(string name, Transform parent, string label, ShipSelectionScript ss, int row)
    {
        Button b = Make.Btn(name, parent, label);
        ShipSelectButton s = b.gameObject.AddComponent<ShipSelectButton>();
        s.shipSelect = ss;
        s.rowindex = row;
        return b;
    }

    // A selector button: a caption "Label" and the value text the options script looks up by name.
    static Button Selector(string name, Transform parent, string caption, string valueName)
    {
        // The button is made with a null label so that its only texts are the two added here.
        Button b = Make.Btn(name, parent, null);
        Make.Label("Label", b.transform, caption);
        // The three volume selectors all name their value text "Volume Text", so each one can only
        // be found within its own button.
        Make.Label(valueName, b.transform, "");
        return b;
    }

    /// <summary>
    /// The hitbox pairs a `BoxCollider` with a `ScreenMenuHitbox` that points at the given button
    /// and event system.
    /// </summary>
    static ScreenMenuHitbox Hitbox(string name, Transform parent, GameObject button, EventSystem es)
    {
        GameObject go = Make.Obj(name, parent);
        go.AddComponent<BoxCollider>();
        ScreenMenuHitbox h = go.AddComponent<ScreenMenuHitbox>();
        h.button = button;
        h.eventSystem = es;
        return h;
    }

    static MainMenuScreen BuildOptions(Transform canvas, MainMenuScript menu, EventSystem es, PlayerSaveData stats, GameObject camPos)
    {
        // `Options` already added a `MainMenuScreen` to the same object, which is why
        // `GetComponent` finds it here.
        OptionsMenuScript op = Options(canvas, menu, stats);
        MainMenuScreen screen = op.GetComponent<MainMenuScreen>();
        screen.cameraPos = camPos;
        // Mouse hitboxes of each page (the options script switches them with the page).
        op.monitorMenuLCollider = Hitbox("Monitor Left Hitbox", op.graphicsCollider.transform, op.monitorMenuL.gameObject, es).gameObject;
        op.monitorMenuRCollider = Hitbox("Monitor Right Hitbox", op.graphicsCollider.transform, op.monitorMenuR.gameObject, es).gameObject;
        // The two monitor fields store the hitbox's `GameObject`, while these two fields store the
        // `ScreenMenuHitbox` component itself.
        op.scoreNotifCollider = Hitbox("Notifications Hitbox", op.gameplayCollider.transform, op.notifToggle.gameObject, es);
        op.deleteCollider = Hitbox("Delete Hitbox", op.gameplayCollider.transform, op.deleteButton.gameObject, es);
        return screen;
    }

    // The options screen of the menu scene and of the pause menu. The pause menu's (menu and stats
    // null) lacks the controls and save deletion that only the menu offers: its controls button,
    // which the gameplay page links its navigation through, is there but hidden, and its delete
    // button does nothing.
    internal static OptionsMenuScript Options(Transform canvas, MainMenuScript menu, PlayerSaveData stats)
    {
        GameObject go = Make.Screen("OptionsMenu", canvas);
        Transform t = go.transform;
        // `MainMenuScreen` is added here as well as in `BuildOptions`' lookup. The pause menu's
        // copy therefore has one too.
        go.AddComponent<MainMenuScreen>();
        OptionsMenuScript op = go.AddComponent<OptionsMenuScript>();
        op.audioProfile = Assets.MenuSounds;
        op.effectChangeSound = Assets.Blip;
        op.deleteText = "SAVE DATA DELETED";

        // The graphics tab passes `false` to `ShowGraphics`, while the other two tabs call their
        // page methods with no argument.
        op.graphicsButton = Make.Btn("Graphics", t, "GRAPHICS", () => op.ShowGraphics(false));
        op.soundButton = Make.Btn("Sound", t, "SOUND", op.ShowSound);
        op.gameplayButton = Make.Btn("Gameplay", t, "GAMEPLAY", op.ShowGameplay);

        // The pages side by side; the container slides to show one.
        op.menuContainer = Make.Obj("Menu Container", t);
        Transform graphics = Make.Obj("Graphics Page", op.menuContainer.transform).transform;
        Transform sound = Make.Obj("Sound Page", op.menuContainer.transform).transform;
        // The pages are 800 units apart along x: graphics at 0, sound at 800, gameplay at 1600.
        sound.localPosition = new Vector3(800, 0, 0);
        Transform gameplay = Make.Obj("Gameplay Page", op.menuContainer.transform).transform;
        gameplay.localPosition = new Vector3(1600, 0, 0);

        op.resolutionMenu = Selector("Resolution", graphics, "RESOLUTION", "Resolution Text");
        op.fullscreenToggle = Make.Tog("Fullscreen", graphics, "FULLSCREEN");
        op.monitorMenu = Selector("Monitor", graphics, "MONITOR", "Monitor Text");
        // The left arrow passes `false` and the right arrow passes `true` to `ChangeMonitorText`.
        op.monitorMenuL = Make.Btn("Monitor Left", graphics, "<", () => op.ChangeMonitorText(false));
        op.monitorMenuR = Make.Btn("Monitor Right", graphics, ">", () => op.ChangeMonitorText(true));
        op.qualityMenu = Selector("Quality", graphics, "QUALITY", "Quality Text");

        op.masterVolumeButton = Selector("Master Volume", sound, "MASTER VOLUME", "Volume Text");
        op.musicVolumeButton = Selector("Music Volume", sound, "MUSIC VOLUME", "Volume Text");
        op.effectVolumeButton = Selector("Effect Volume", sound, "EFFECT VOLUME", "Volume Text");

        op.invertYToggle = Make.Tog("Invert Y", gameplay, "INVERT Y");
        op.scoreToggle = Make.Tog("Hide Score", gameplay, "HIDE SCORE");
        op.notifToggle = Make.Tog("Score Notifications", gameplay, "SCORE NOTIFICATIONS");
        if (menu != null) {
            // Here the controls button gets two listeners, `LeaveMenu` and a jump to
            // "ControlsMenu". This is unlike Back, which gets only `LeaveMenu`.
            op.controlsButton = Make.Btn("Edit Controls", gameplay, "CONTROLS", op.LeaveMenu, () => menu.GoToMenu("ControlsMenu"));
        } else {
            op.controlsButton = Make.Btn("Edit Controls", gameplay, "CONTROLS");
            op.controlsButton.gameObject.SetActive(false);
        }
        // The delete button's listener captures this `stats` instance and passes it to
        // `DeleteSaveData`.
        op.deleteButton = stats != null ? Make.Btn("Delete Save", gameplay, "DELETE SAVE DATA", () => op.DeleteSaveData(stats))
            : Make.Btn("Delete Save", gameplay, "DELETE SAVE DATA");

        op.applyButton = Make.Btn("Apply", t, "APPLY", op.ApplyOptions);
        op.defaultButton = Make.Btn("Default", t, "DEFAULT", op.ResetToDefault);
        // Back reverts what was not applied; the options script adds the return to its menu.
        op.backButton = Make.Btn("Back", t, "BACK", op.LeaveMenu);

        // The three hitbox containers are made last. `BuildOptions` fills the graphics and
        // gameplay ones after this method returns.
        op.graphicsCollider = Make.Obj("Graphics Hitboxes", t);
        op.soundCollider = Make.Obj("Sound Hitboxes", t);
        op.gameplayCollider = Make.Obj("Gameplay Hitboxes", t);
        return op;
    }
}
