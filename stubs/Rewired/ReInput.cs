// Stand-in for Rewired's ReInput: players 0..3 made on first use, the action list and the
// default keyboard and DualShock 4 mapping of every action the game reads, the last active
// controller and the keyboard keys held (set by the start), and a user data store that saves the
// mapping to "controller-map.txt" in Application.persistentDataPath and loads it from there when
// the input system starts (the mapping's first use after a reset).
using System;
using System.Collections.Generic;
using System.IO;
using Rewired.Interfaces;
using UnityEngine;

namespace Rewired {
    public static class ReInput {
        const int PlayerCount = 4;

        static readonly PlayerHelper playerHelper = new PlayerHelper();
        static readonly MappingHelper mappingHelper = new MappingHelper();
        static readonly IUserDataStore dataStore = new UserDataStore();
        internal static Keyboard keyboard;
        internal static Mouse mouse;
        internal static Joystick joystick;
        internal static Controller lastActive;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        static ReInput() {
            Reset();
            Engine.Resetting += Reset;
        }

        public static PlayerHelper players { get { return playerHelper; } }
        public static MappingHelper mapping { get { return mappingHelper; } }
        public static IUserDataStore userDataStore { get { return dataStore; } }

        /// <summary>Hook for the start: the device used last (Keyboard, Mouse or Joystick; any
        /// other type means none). The DualShock 4 is connected only while it is the last active
        /// controller.</summary>
        public static void SetLastActiveController(ControllerType type) {
            if (type == ControllerType.Keyboard) lastActive = keyboard;
            else if (type == ControllerType.Mouse) lastActive = mouse;
            else if (type == ControllerType.Joystick) lastActive = joystick;
            else lastActive = null;
        }

        /// <summary>Hook for the start: a keyboard key by its KeyCode name held down or released;
        /// a name KeyCode lacks is ignored.</summary>
        public static void SetKey(string keyName, bool held) {
            if (!TryKey(keyName, out KeyCode key)) return;
            if (held) keysHeld.Add(key); else keysHeld.Remove(key);
        }

        // A key by its KeyCode name, in any case.
        internal static bool TryKey(string keyName, out KeyCode key) {
            return Enum.TryParse(keyName, true, out key) && Enum.IsDefined(key) && key != KeyCode.None;
        }

        /// <summary>End of frame: this frame's buttons become the previous state.</summary>
        internal static void EndFrame() {
            foreach (Player p in playerHelper.created) {
                if (p != null) p.EndFrame();
            }
        }

        /// <summary>Forgets the players, their input and the mapping in use, and makes the keyboard
        /// last active.</summary>
        internal static void Reset() {
            Array.Clear(playerHelper.created, 0, PlayerCount);
            keysHeld.Clear();
            mappingHelper.current = null;
            keyboard = new Keyboard();
            mouse = new Mouse();
            joystick = new Joystick();
            lastActive = keyboard;
        }

        public sealed class PlayerHelper {
            internal readonly Player[] created = new Player[PlayerCount];

            public Player GetPlayer(int playerId) {
                if (playerId < 0 || playerId >= PlayerCount) return null;
                if (created[playerId] == null) created[playerId] = new Player(playerId);
                return created[playerId];
            }
        }

        public sealed class MappingHelper {
            internal readonly List<InputAction> actions = new List<InputAction>();
            readonly List<ActionElementMap> defaults = new List<ActionElementMap>();
            internal List<ActionElementMap> current;

            // The mapping in use: the one the user data store saved, else the default one.
            internal List<ActionElementMap> maps {
                get { return current ??= UserDataStore.Load() ?? new List<ActionElementMap>(defaults); }
            }

            internal MappingHelper() {
                // name, descriptive name, axis, keyboard key (+, -), DualShock 4 element (+, -)
                Define("Horizontal Movement", "Yaw", true, "D", "A", 0, -1);
                Define("Vertical Movement", "Pitch", true, "W", "S", 1, -1);
                Define("Roll Movement", "Roll", true, "E", "Q", 5, 4);
                Define("Horizontal Camera", "Look Horizontal", true, "RightArrow", "LeftArrow", 2, -1);
                Define("Vertical Camera", "Look Vertical", true, "UpArrow", "DownArrow", 3, -1);
                Define("Barrel Roll Up", "Barrel Roll Up", false, "I", null, 18, -1);
                Define("Barrel Roll Right", "Barrel Roll Right", false, "L", null, 19, -1);
                Define("Barrel Roll Down", "Barrel Roll Down", false, "K", null, 20, -1);
                Define("Barrel Roll Left", "Barrel Roll Left", false, "J", null, 21, -1);
                Define("Pause", "Pause", false, "Escape", null, 13, -1);
                Define("Menu Submit", "Submit", false, "Return", null, 6, -1);
                Define("Menu Back", "Back", false, "Escape", null, 7, -1);
                Define("Menu Left", "Left", false, "LeftArrow", null, 10, -1);
                Define("Menu Right", "Right", false, "RightArrow", null, 11, -1);
                Define("Horizontal Menu", "Menu Horizontal", true, "RightArrow", "LeftArrow", 0, -1);
                Define("Vertical Menu", "Menu Vertical", true, "UpArrow", "DownArrow", 1, -1);
                Define("Take Photo", "Take Photo", false, "Space", null, 6, -1);
                Define("Close Camera", "Close Camera", false, "Escape", null, 7, -1);
                Define("Camera Resolution Up", "Resolution Up", false, "PageUp", null, 11, -1);
                Define("Camera Resolution Down", "Resolution Down", false, "PageDown", null, 10, -1);
                Define("Camera Rotation X", "Camera Pitch", true, "UpArrow", "DownArrow", 3, -1);
                Define("Camera Rotation Y", "Camera Yaw", true, "RightArrow", "LeftArrow", 2, -1);
                Define("Camera Rotation Z", "Camera Roll", true, "E", "Q", 5, 4);
                Define("Camera Zoom", "Zoom", true, "W", "S", 1, -1);
                Define("Mouse ScrollWheel", "Scroll", true, null, null, -1, -1);
                Define("Mouse Click", "Click", false, null, null, -1, -1);
            }

            void Define(string name, string descriptiveName, bool axis, string keyPositive, string keyNegative, int padPositive, int padNegative) {
                int id = actions.Count;
                actions.Add(new InputAction(id, name, descriptiveName, axis ? InputActionType.Axis : InputActionType.Button));
                if (keyPositive != null) defaults.Add(ActionElementMap.Key(id, keyPositive, Pole.Positive));
                if (keyNegative != null) defaults.Add(ActionElementMap.Key(id, keyNegative, Pole.Negative));
                if (padPositive >= 0) defaults.Add(ActionElementMap.Pad(id, padPositive, Pole.Positive));
                if (padNegative >= 0) defaults.Add(ActionElementMap.Pad(id, padNegative, Pole.Negative));
            }

            // A keyboard action's key (the positive one of an axis) becomes this key.
            internal void BindKey(InputAction action, KeyCode key) {
                ActionElementMap map = ActionElementMap.Key(action.id, key.ToString(), Pole.Positive);
                int i = maps.FindIndex(m => m.actionId == action.id && m.controllerType == ControllerType.Keyboard && m.axisContribution == Pole.Positive);
                if (i >= 0) maps[i] = map; else maps.Add(map);
            }

            public InputAction GetAction(string actionName) {
                return actions.Find(a => a.name == actionName);
            }

            public InputAction GetAction(int actionId) {
                return actionId >= 0 && actionId < actions.Count ? actions[actionId] : null;
            }
        }

        /// <summary>Saves the mapping as lines "Controller\tAction\t+|-\tElement".</summary>
        sealed class UserDataStore : IUserDataStore {
            static string FilePath { get { return Path.Combine(Application.persistentDataPath, "controller-map.txt"); } }

            // The saved mapping, or null when none is saved; lines naming no action are skipped.
            internal static List<ActionElementMap> Load() {
                if (!File.Exists(FilePath)) return null;
                var loaded = new List<ActionElementMap>();
                foreach (string line in File.ReadAllLines(FilePath)) {
                    string[] p = line.Split('\t');
                    InputAction action = p.Length == 4 ? mappingHelper.GetAction(p[1]) : null;
                    if (action == null) continue;
                    Pole pole = p[2] == "-" ? Pole.Negative : Pole.Positive;
                    int element = Array.IndexOf(Joystick.DualShock4Elements, p[3]);
                    if (p[0] == ControllerType.Keyboard.ToString()) loaded.Add(ActionElementMap.Key(action.id, p[3], pole));
                    else if (p[0] == ControllerType.Joystick.ToString() && element >= 0) loaded.Add(ActionElementMap.Pad(action.id, element, pole));
                }
                return loaded;
            }

            public void Save() {
                var lines = new List<string>();
                foreach (ActionElementMap m in mappingHelper.maps) {
                    lines.Add(m.controllerType + "\t" + mappingHelper.GetAction(m.actionId).name + "\t"
                        + (m.axisContribution == Pole.Positive ? "+" : "-") + "\t" + m.elementIdentifierName);
                }
                File.WriteAllLines(FilePath, lines);
                Debug.Log("controller map saved");
            }
        }
    }
}
