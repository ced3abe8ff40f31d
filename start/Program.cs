// The start program: plays the engine's part. It builds the scene that is loaded in code, runs
// frames at 60 per simulated second and reads typed commands (see README.md), printing a
// transcript through UnityEngine.Engine.Print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string data = null, scene = null;
        int seed = Environment.TickCount;
        for (int i = 0; i + 1 < args.Length; i += 2) {
            if (args[i] == "--data") data = args[i + 1];
            else if (args[i] == "--seed") seed = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            else if (args[i] == "--scene") scene = args[i + 1];
            else { Console.Error.WriteLine("usage: Start [--data DIR] [--seed N] [--scene NAME]"); return 2; }
        }
        Engine.Out = Console.Out;
        Host.Boot(data, seed, scene);
        string line;
        while ((line = Console.In.ReadLine()) != null) {
            if (!Host.Execute(line)) break;
        }
        Console.Out.Flush();
        return 0;
    }
}

/// <summary>
/// The host's logic, usable in-process by tests: Boot a scene, then Execute typed commands; the
/// transcript goes to UnityEngine.Engine.Out.
/// </summary>
public static class Host
{
    public static readonly string[] Scenes = { "Boot", "MenuScene", "AsteroidField", "ShipGraveyard", "CrystalCaves", "AlienSpace" };

    static Dictionary<FieldInfo, object> gameStatics;

    /// <summary>
    /// Starts afresh: clears the engine and the game's static state, sets the data folder and the
    /// random seed, makes the assets and loads the boot scene (or the named scene, after loading
    /// the options as the boot would have).
    /// </summary>
    public static void Boot(string dataDir, int seed, string scene = null)
    {
        TextWriter output = Engine.Out;
        Engine.Reset();
        if (output != null) Engine.Out = output;
        ResetGameStatics();
        if (dataDir != null) {
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = Path.GetFullPath(dataDir);
        }
        UnityEngine.Random.InitState(seed);
        Assets.Build();
        Engine.SceneNames = Scenes.ToList();
        Engine.SceneBuilder = BuildScene;
        if (string.IsNullOrEmpty(scene) || scene == "Boot") {
            Engine.LoadScene("Boot");
        } else {
            SaveLoadManager.LoadOptions();
            // A level needs a mission, chosen as the bounty board would: the first of that scene
            // when none stored is one.
            Mission[] missions = Resources.LoadAll("Missions").Cast<Mission>().Where(m => m.sceneName == scene).ToArray();
            if (missions.Length > 0 && !missions.Any(m => m.name == PlayerPrefs.GetString("Mission")))
                PlayerPrefs.SetString("Mission", missions[0].name);
            Engine.LoadScene(scene);
        }
    }

    static void BuildScene(string name)
    {
        switch (name) {
            case "Boot": BootScene.Build(); break;
            case "MenuScene": MenuScene.Build(); break;
            case "AsteroidField":
            case "ShipGraveyard":
            case "CrystalCaves":
            case "AlienSpace": LevelScenes.Build(name); break;
            default: Engine.Print("! no scene named " + name); break;
        }
    }

    // The game's static fields hold state across scenes (save folder, music bus, singletons). A
    // new Boot in the same process puts back the values they had before any game code ran, as a
    // new process would; fields that start out holding an object are left alone.
    static void ResetGameStatics()
    {
        if (gameStatics == null) {
            gameStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(GameStartScript).Assembly.GetTypes()) {
                if (type.IsGenericTypeDefinition) continue;
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsLiteral || f.IsInitOnly) continue;
                    object v = f.GetValue(null);
                    if (v == null || v is string || f.FieldType.IsValueType) gameStatics[f] = v;
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> kv in gameStatics) kv.Key.SetValue(null, kv.Value);
    }

    /// <summary>Runs one typed command; returns false after quit.</summary>
    public static bool Execute(string commandLine)
    {
        string line = commandLine ?? "";
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        line = line.Trim();
        if (line.Length == 0) return true;
        Engine.Print("> " + line);
        int space = line.IndexOf(' ');
        string cmd = space < 0 ? line : line.Substring(0, space);
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        try {
            switch (cmd) {
                case "quit": return false;
                case "wait": Engine.Run(Number(rest)); break;
                case "press": Press(rest); break;
                case "hold": {
                    string action = Head(rest, out float seconds);
                    ButtonDown(action);
                    Engine.Run(seconds);
                    ReInput.players.GetPlayer(0).SetButton(action, false);
                    Engine.Step();
                    break;
                }
                case "axis": {
                    string action = Head(rest, out float value);
                    ReInput.players.GetPlayer(0).SetAxis(action, value);
                    break;
                }
                case "key":
                    Key(rest, true);
                    Engine.Step();
                    Key(rest, false);
                    Engine.Step();
                    break;
                case "bind": Bind(rest); break;
                case "device":
                    if (rest == "keyboard") ReInput.SetLastActiveController(ControllerType.Keyboard);
                    else if (rest == "joystick") ReInput.SetLastActiveController(ControllerType.Joystick);
                    else Engine.Print("! device must be keyboard or joystick");
                    break;
                case "select": Select(rest); break;
                case "click": Click(rest); break;
                case "screen": Screen(); break;
                case "where": { string[] w = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries); LevelScenes.Where(w.Length > 0 ? int.Parse(w[0]) : 8, w.Length > 1 ? w[1] : null); break; }
                default: Engine.Print("! unknown command: " + cmd); break;
            }
        } catch (Exception e) {
            Engine.Print("! error: " + e.GetType().Name + ": " + e.Message);
        }
        return true;
    }

    // A Rewired button held for one frame, then released for one frame (so a second press is new).
    static void Press(string action)
    {
        ButtonDown(action);
        Engine.Step();
        ReInput.players.GetPlayer(0).SetButton(action, false);
        Engine.Step();
    }

    static void ButtonDown(string action)
    {
        ReInput.players.GetPlayer(0).SetButton(action, true);
        Submit();
    }

    // A keyboard key reaches the legacy Input (the debug keys) and Rewired, whose actions bound to
    // it move as their buttons would.
    static void Key(string name, bool down)
    {
        Input.SetKey(name.ToLowerInvariant(), down);
        ReInput.SetKey(name, down);
        if (down) Submit();
    }

    // The input module reads "Menu Submit" too: when it goes down it submits the selected UI
    // object (before the scripts' Update of that frame).
    static void Submit()
    {
        if (ReInput.players.GetPlayer(0).GetButtonDown("Menu Submit") && EventSystem.current != null) EventSystem.current.Submit();
    }

    // "Menu Submit Space": the open remapping menu gives the action that key.
    static void Bind(string rest)
    {
        int last = rest.LastIndexOf(' ');
        ControlMapper mapper = UnityEngine.Object.FindObjectOfType<ControlMapper>();
        string refused = last < 0 ? "expected ACTION KEY" : mapper == null ? "the remapping menu is not open"
            : mapper.BindKey(rest.Substring(0, last).Trim(), rest.Substring(last + 1));
        if (refused != null) Engine.Print("! " + refused);
    }

    static float Number(string s)
    {
        return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    // "Menu Submit 2" -> action "Menu Submit", value 2.
    static string Head(string rest, out float value)
    {
        int last = rest.LastIndexOf(' ');
        if (last < 0) throw new FormatException("expected ACTION VALUE");
        value = Number(rest.Substring(last + 1));
        return rest.Substring(0, last).Trim();
    }

    // The UI takes no pointer or navigation input while the EventSystem is off (the menus turn
    // it off during their transitions).
    static bool UiOff()
    {
        EventSystem es = EventSystem.current;
        if (es != null && es.isActiveAndEnabled) return false;
        Engine.Print("! the EventSystem is disabled");
        return true;
    }

    static void Select(string name)
    {
        if (UiOff()) return;
        GameObject go = FindActive(name);
        if (go == null) { Engine.Print("! no active object named " + name); return; }
        EventSystem.current.SetSelectedGameObject(go);
    }

    static void Click(string name)
    {
        if (UiOff()) return;
        foreach (GameObject go in AllActive().Where(g => Matches(g, name))) {
            Selectable s = (Selectable)go.GetComponent<Button>() ?? go.GetComponent<Toggle>();
            if (s == null || !s.enabled) continue;
            if (!s.IsInteractable()) { Engine.Print("! " + name + " is not interactable"); return; }
            if (s is Button b) b.onClick.Invoke();
            else ((Toggle)s).isOn = !((Toggle)s).isOn;
            return;
        }
        Engine.Print("! no active button or toggle named " + name);
    }

    // Prints every visible Text as "path: text" (line breaks shown as " | "), every visible Toggle
    // as "path: [x]" or "[ ]", Image with a sprite as "path: [sprite NAME]" and Image filled below
    // 1 as "path: [fill N.NN]", the OnGUI labels as "gui: text", then the selection.
    static void Screen()
    {
        foreach (GameObject go in AllActive()) {
            Toggle tog = go.GetComponent<Toggle>();
            if (tog != null && tog.enabled && !Hidden(go.transform))
                Engine.Print(PathOf(go.transform) + ": " + (tog.isOn ? "[x]" : "[ ]"));
            Image img = go.GetComponent<Image>();
            if (img != null && img.enabled && img.color.a > 0f && !Hidden(go.transform)) {
                if (img.sprite != null) Engine.Print(PathOf(go.transform) + ": [sprite " + img.sprite.name + "]");
                if (img.fillAmount < 1f) Engine.Print(PathOf(go.transform) + ": [fill " + img.fillAmount.ToString("0.00", CultureInfo.InvariantCulture) + "]");
            }
            Text t = go.GetComponent<Text>();
            if (t == null || !t.enabled || string.IsNullOrEmpty(t.text) || t.color.a <= 0f || Hidden(go.transform)) continue;
            Engine.Print(PathOf(go.transform) + ": " + t.text.Replace("\r", "").Replace("\n", " | "));
        }
        // Immediate-mode GUI labels: the start plays the engine's OnGUI pass here.
        GUI.labels.Clear();
        foreach (MonoBehaviour b in Engine.behaviours.ToArray())
            if (b != null && b.isActiveAndEnabled) Engine.Call(b, "OnGUI");
        foreach (string label in GUI.labels) Engine.Print("gui: " + label);
        EventSystem es = EventSystem.current;
        GameObject sel = es == null ? null : es.currentSelectedGameObject;
        Engine.Print("selected: " + (sel == null ? "none" : sel.name));
    }

    static bool Hidden(Transform t)
    {
        for (; t != null; t = t.parent) {
            CanvasGroup g = t.GetComponent<CanvasGroup>();
            if (g != null && g.enabled && g.alpha <= 0f) return true;
        }
        return false;
    }

    public static string PathOf(Transform t)
    {
        StringBuilder sb = new StringBuilder(t.name);
        for (t = t.parent; t != null; t = t.parent) sb.Insert(0, t.name + "/");
        return sb.ToString();
    }

    static bool Matches(GameObject go, string name)
    {
        return go.name == name || name.Contains('/') && GameObject.PathMatches(go.transform, name);
    }

    /// <summary>The first active object with this name (or ending in this path a/b), in hierarchy order.</summary>
    public static GameObject FindActive(string name)
    {
        return AllActive().FirstOrDefault(g => Matches(g, name));
    }

    /// <summary>Every active object of the loaded scenes, roots first, each followed by its children in order.</summary>
    public static IEnumerable<GameObject> AllActive()
    {
        List<GameObject> result = new List<GameObject>();
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList())
            Walk(root, result);
        return result;
    }

    static void Walk(Transform t, List<GameObject> result)
    {
        if (!t.gameObject.activeInHierarchy) return;
        result.Add(t.gameObject);
        for (int i = 0; i < t.childCount; i++) Walk(t.GetChild(i), result);
    }
}
