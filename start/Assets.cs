// Assets that the inspector would hold, made in code from plain values: the missions in the
// Resources folders, the ship parts list with its part prefabs, audio profiles with blank clips,
// the colour picker's gradient image; and small helpers that make scene objects (UI and 3D).
// Shared by the boot, the menu and the level scenes.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Assets
{
    public static ShipPartsList PartsList;
    public static DLCObstacleList ObstacleList;
    /// <summary>The for-sale marker prefab the ship selection puts over parts still to buy.</summary>
    public static GameObject ForSale;
    /// <summary>Menu buttons: highlight, select and default sounds.</summary>
    public static MenuButtonAudioProfile MenuSounds;
    /// <summary>Basic profiles with one default sound each, named for what they play.</summary>
    public static AudioProfile Transition, PartChange, Purchase, CantPurchase, Select;
    public static AudioClip Blip;
    /// <summary>The colour picker's image: hue left to right, brightness bottom to top.</summary>
    public static Sprite ColourSprite;
    /// <summary>The DualShock 4's glyph sprites by element, for the scene's ControllerGlyphs object.</summary>
    public static ControllerGlyphs.ControllerEntry[] PadGlyphs;

    // Level keyword, difficulty and type in the name, as Mission.SetDefaultValues reads them.
    static readonly string[] missions = {
        "AsteroidEasyGoal", "AsteroidNormalCollect", "AsteroidHardSurvive",
        "GraveyardEasySurvive", "GraveyardNormalGoal", "GraveyardHardCheckpoint",
        "CrystalEasyCollect", "CrystalNormalGoal", "CrystalHardCheckpoint",
        "AlienEasyCheckpoint", "AlienNormalSurvive", "AlienHardCollect",
    };

    /// <summary>Makes every asset afresh (after Engine.Reset) and registers the Resources folders.</summary>
    public static void Build()
    {
        Engine.BuildingAssets = true;
        try {
            Blip = Clip("Blip");
            MenuSounds = ScriptableObject.CreateInstance<MenuButtonAudioProfile>();
            MenuSounds.name = "MenuButtonAudioProfile";
            MenuSounds.defaultSound = Blip;
            MenuSounds.highlightSound = Clip("Highlight");
            MenuSounds.selectSound = Clip("Select");
            Transition = Profile("Transition");
            PartChange = Profile("PartChange");
            Purchase = Profile("Purchase");
            CantPurchase = Profile("CantPurchase");
            Select = Profile("Select");

            foreach (string n in missions) Engine.AddResource("Missions", NewMission(n));
            Engine.AddResource("DLCMissions", NewMission("BlockadeNormalGoal"));

            ObstacleList = ScriptableObject.CreateInstance<DLCObstacleList>();
            ObstacleList.name = "DLCObstacleList";

            PartsList = ScriptableObject.CreateInstance<ShipPartsList>();
            PartsList.name = "ShipPartsList";
            PartsList.Engines.Add(EnginePart("Ion Engine", "engine_ion", 0, 1, 1, 1));
            PartsList.Engines.Add(EnginePart("Twin Thrusters", "engine_twin", 150, 3, 0, 1));
            PartsList.Engines.Add(EnginePart("Fusion Drive", "engine_fusion", 400, 4, 2, 2));
            PartsList.Wings.Add(WingPart("Scrap Wings", "wing_scrap", 0, 1, 1, 1));
            PartsList.Wings.Add(WingPart("Delta Wings", "wing_delta", 120, 0, 3, 2));
            PartsList.Wings.Add(WingPart("Blade Wings", "wing_blade", 350, 2, 3, 3));
            PartsList.Ships.Add(ShipHull("Scout", "ship_scout", 0, 1, 1, 1));
            PartsList.Ships.Add(ShipHull("Hauler", "ship_hauler", 200, 0, 2, 0));
            PartsList.Ships.Add(ShipHull("Interceptor", "ship_interceptor", 500, 3, 2, 3));

            ForSale = new GameObject("ForSale");
            ForSale.AddComponent<SpriteRenderer>();

            Texture2D tex = new Texture2D(64, 64);
            for (int x = 0; x < 64; x++)
                for (int y = 0; y < 64; y++)
                    tex.SetPixel(x, y, Color.HSVToRGB(x / 64f, 1f, 0.4f + 0.6f * y / 63f));
            tex.Apply();
            ColourSprite = Sprite.Create(tex, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

            string[] elements = Rewired.Joystick.DualShock4Elements;
            ControllerGlyphs.Glyph[] glyphs = new ControllerGlyphs.Glyph[elements.Length];
            for (int i = 0; i < elements.Length; i++)
                glyphs[i] = new ControllerGlyphs.Glyph { elementIdentifierId = i, sprite = Glyph(elements[i]),
                    spritePositive = Glyph(elements[i] + " +"), spriteNegative = Glyph(elements[i] + " -") };
            PadGlyphs = new[] { new ControllerGlyphs.ControllerEntry {
                hardwareTypeGuid = Rewired.Joystick.DualShock4Guid.ToString(), glyphs = glyphs } };
        } finally {
            Engine.BuildingAssets = false;
        }
    }

    /// <summary>A blank clip: only its name reaches the transcript.</summary>
    public static AudioClip Clip(string name)
    {
        return AudioClip.Create(name, 441, 1, 44100, false);
    }

    public static AudioProfile Profile(string clip)
    {
        AudioProfile p = ScriptableObject.CreateInstance<AudioProfile>();
        p.name = clip + "Profile";
        p.defaultSound = Clip(clip);
        return p;
    }

    static Sprite Glyph(string name)
    {
        return Blank("DS4 " + name);
    }

    /// <summary>A blank placeholder sprite, for art a scene would hold.</summary>
    public static Sprite Blank(string name)
    {
        Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        s.name = name;
        return s;
    }

    // The asset's name carries its settings; its OnEnable (when Resources hands it out) derives the rest.
    static Mission NewMission(string name)
    {
        Mission m = ScriptableObject.CreateInstance<Mission>();
        m.name = name;
        m.sceneName = m.levelName = m.difficultyName = m.missionName = m.missionDescription = string.Empty;
        m.levelDescription = name.StartsWith("Asteroid") ? "Drifting rock and mine squadsNEWLINEin open space"
            : name.StartsWith("Graveyard") ? "The wrecks of a lost fleetNEWLINEstill guarded by frigates"
            : name.StartsWith("Crystal") ? "Narrow tunnels of glowing crystalNEWLINEwith little fuel"
            : name.StartsWith("Alien") ? "Cubes that pulse and orbitNEWLINEon a shared beat"
            : "A blockade to run";
        return m;
    }

    static ShipPart Part(string display, string internalName, ShipPart.PartType type, int price, int speed, int turn, int roll)
    {
        GameObject go = new GameObject(display);
        ShipPart p = go.AddComponent<ShipPart>();
        p.type = type;
        p.displayName = display;
        p.unlockPrice = price;
        p.speedStat = speed;
        p.turnStat = turn;
        p.rollStat = roll;
        // The first part of each list is free and owned; the others are bought with scrap.
        p.partStatus = new PartStatus { internalName = internalName, unlocked = price == 0, findable = price != 0 };
        return p;
    }

    // Engine pieces Engine_L/Engine_R (one per hull slot "Engine Slot L/R"), each with its emitters.
    static ShipPart EnginePart(string display, string id, int price, int speed, int turn, int roll)
    {
        ShipPart p = Part(display, id, ShipPart.PartType.Engine, price, speed, turn, roll);
        foreach (string side in new[] { "L", "R" }) {
            GameObject piece = Make.Obj("Engine_" + side, p.transform);
            piece.AddComponent<MeshRenderer>();
            Make.Obj("EngineParticles", piece.transform).AddComponent<ParticleSystem>();
            Make.Obj("EngineRingBoost", piece.transform).AddComponent<ParticleSystem>();
        }
        return p;
    }

    // Wing pieces Wing_L/Wing_R; each breaks off on its own (WingCollisionScript, Rigidbody).
    static ShipPart WingPart(string display, string id, int price, int speed, int turn, int roll)
    {
        ShipPart p = Part(display, id, ShipPart.PartType.Wing, price, speed, turn, roll);
        foreach (string side in new[] { "L", "R" }) {
            GameObject piece = Make.Obj("Wing_" + side, p.transform);
            piece.AddComponent<MeshRenderer>();
            piece.AddComponent<BoxCollider>();
            Rigidbody rb = piece.AddComponent<Rigidbody>();
            rb.useGravity = false;
            rb.constraints = RigidbodyConstraints.FreezeAll;
            piece.AddComponent<WingCollisionScript>();
            Make.Obj("WingTrail", piece.transform).AddComponent<ParticleSystem>();
        }
        return p;
    }

    // Hull: Body, Shields (child 1, hidden in the carousel), the four slots and the wing damage smoke.
    static ShipPart ShipHull(string display, string id, int price, int speed, int turn, int roll)
    {
        ShipPart p = Part(display, id, ShipPart.PartType.Ship, price, speed, turn, roll);
        p.gameObject.AddComponent<MeshRenderer>();
        p.gameObject.AddComponent<BoxCollider>();
        Make.Obj("Body", p.transform).AddComponent<MeshRenderer>();
        Make.Obj("Shields", p.transform).AddComponent<MeshRenderer>();
        Make.Obj("Wing Slot L", p.transform).transform.localPosition = new Vector3(-3.2f, 0, 0);
        Make.Obj("Wing Slot R", p.transform).transform.localPosition = new Vector3(3.2f, 0, 0);
        Make.Obj("Engine Slot L", p.transform).transform.localPosition = new Vector3(-0.5f, 0, -1);
        Make.Obj("Engine Slot R", p.transform).transform.localPosition = new Vector3(0.5f, 0, -1);
        Make.Obj("Smoke", Make.Obj("WingDamageLeft", p.transform).transform).AddComponent<ParticleSystem>();
        Make.Obj("Smoke", Make.Obj("WingDamageRight", p.transform).transform).AddComponent<ParticleSystem>();
        return p;
    }
}

/// <summary>Helpers that make scene objects: plain, UI text, image, button, toggle.</summary>
public static class Make
{
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (!active) go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static Text Label(string name, Transform parent, string text)
    {
        Text t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Img(string name, Transform parent)
    {
        return Obj(name, parent).AddComponent<Image>();
    }

    /// <summary>A button with an Image and a child Text "Text"; the listeners are the scene's own.</summary>
    public static Button Btn(string name, Transform parent, string label, params UnityAction[] onClick)
    {
        GameObject go = Obj(name, parent);
        Image img = go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        b.targetGraphic = img;
        if (label != null) Label("Text", go.transform, label);
        foreach (UnityAction a in onClick) b.onClick.AddPersistentListener(a);
        return b;
    }

    public static Toggle Tog(string name, Transform parent, string label)
    {
        GameObject go = Obj(name, parent);
        Image img = go.AddComponent<Image>();
        Toggle t = go.AddComponent<Toggle>();
        t.targetGraphic = img;
        Label("Label", go.transform, label);
        return t;
    }

    /// <summary>An object with a CanvasGroup, made inactive so nothing wakes before it is wired.</summary>
    public static GameObject Screen(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, false);
        go.AddComponent<CanvasGroup>();
        return go;
    }
}
