// Stand-in for Rewired's Player: buttons and axes by action name, set by the start through
// SetButton/SetAxis, or by the keyboard keys held (ReInput.SetKey) through the mapping; a button
// is down in the frame it becomes held and up in the frame it is released, and moves the axes that
// share its keyboard key. Its controllers give the keyboard,
// the connected joysticks, the last active controller and the element maps of the default mapping.
using System.Collections.Generic;

namespace Rewired {
    public class Player {
        readonly Dictionary<string, bool> held = new Dictionary<string, bool>();
        readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        readonly HashSet<string> previous = new HashSet<string>();
        readonly ControllerHelper controllerHelper = new ControllerHelper();

        internal Player(int playerId) {
            id = playerId;
            name = "Player" + playerId;
        }

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get { return controllerHelper; } }

        /// <summary>Hook for the start: holds or releases an action's button.</summary>
        public void SetButton(string actionName, bool held) { this.held[actionName] = held; }

        /// <summary>Hook for the start: an axis value that stays until set again.</summary>
        public void SetAxis(string actionName, float value) { axes[actionName] = value; }

        // An action is active while its button is held or its axis is off zero.
        bool Active(string actionName) {
            return (held.TryGetValue(actionName, out bool h) && h) || GetAxis(actionName) != 0f;
        }

        public bool GetButton(string actionName) { return Active(actionName); }
        public bool GetButtonDown(string actionName) { return Active(actionName) && !previous.Contains(actionName); }
        public bool GetButtonUp(string actionName) { return !Active(actionName) && previous.Contains(actionName); }

        public float GetAxis(string actionName) {
            if (axes.TryGetValue(actionName, out float v) && v != 0f) return v;
            if (held.TryGetValue(actionName, out bool h) && h) return 1f;
            return SharedKeys(actionName);
        }

        // A held keyboard key moves every action bound to it; a held button moves every axis bound
        // to the same keyboard key, as one key press would (Menu Left gives Horizontal Menu -1).
        float SharedKeys(string actionName) {
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null) return 0f;
            float value = 0f;
            foreach (ActionElementMap key in ReInput.mapping.maps) {
                if (key.actionId != action.id || key.controllerType != ControllerType.Keyboard) continue;
                if (ReInput.keysHeld.Contains(key.keyCode)) value += key.axisContribution == Pole.Positive ? 1f : -1f;
                if (action.type != InputActionType.Axis) continue;
                foreach (ActionElementMap other in ReInput.mapping.maps) {
                    InputAction button = ReInput.mapping.GetAction(other.actionId);
                    if (other.controllerType == ControllerType.Keyboard && other.keyCode == key.keyCode && button.type == InputActionType.Button
                        && held.TryGetValue(button.name, out bool down) && down)
                        value += key.axisContribution == Pole.Positive ? 1f : -1f;
                }
            }
            return value;
        }

        public float GetAxisRaw(string actionName) { return GetAxis(actionName); }

        internal void EndFrame() {
            previous.Clear();
            foreach (string a in held.Keys) if (Active(a)) previous.Add(a);
            foreach (string a in axes.Keys) if (Active(a)) previous.Add(a);
            foreach (InputAction a in ReInput.mapping.actions) if (Active(a.name)) previous.Add(a.name);
        }

        public sealed class ControllerHelper {
            readonly MapHelper mapHelper = new MapHelper();

            internal ControllerHelper() { }

            public Keyboard Keyboard { get { return ReInput.keyboard; } }

            public IList<Joystick> Joysticks {
                get { return ReInput.lastActive is Joystick ? new[] { ReInput.joystick } : new Joystick[0]; }
            }

            public int joystickCount { get { return Joysticks.Count; } }
            public MapHelper maps { get { return mapHelper; } }

            public Controller GetLastActiveController() { return ReInput.lastActive; }

            public sealed class MapHelper {
                internal MapHelper() { }

                public IEnumerable<ActionElementMap> ButtonMapsWithAction(ControllerType controllerType, string actionName, bool skipDisabledMaps) {
                    InputAction action = ReInput.mapping.GetAction(actionName);
                    var found = new List<ActionElementMap>();
                    if (action == null) return found;
                    foreach (ActionElementMap m in ReInput.mapping.maps) {
                        if (m.controllerType == controllerType && m.actionId == action.id && m.elementType == ControllerElementType.Button) found.Add(m);
                    }
                    return found;
                }

                public ActionElementMap GetFirstAxisMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) {
                    return First(controller, actionId, true);
                }

                public ActionElementMap GetFirstElementMapWithAction(Controller controller, int actionId, bool skipDisabledMaps) {
                    return First(controller, actionId, false);
                }

                static ActionElementMap First(Controller controller, int actionId, bool axisOnly) {
                    if (controller == null) return null;
                    return ReInput.mapping.maps.Find(m => m.controllerType == controller.type && m.actionId == actionId
                        && (!axisOnly || m.elementType == ControllerElementType.Axis));
                }
            }
        }
    }
}
