// Stand-in for Rewired's controllers, actions and element maps: a keyboard, a mouse and one
// DualShock 4 joystick (fixed hardware type Guid) whose light extension records and prints the
// colour set on it ("[light] R G B"); plus the ControlMapper remapping menu, which prints that it
// was opened ("[controls] remap open") and, while it is shown, gives a keyboard action a new key.
using System;
using System.Globalization;
using Rewired.ControllerExtensions;
using Rewired.Interfaces;
using UnityEngine;

namespace Rewired {
    public enum ControllerType { Keyboard, Mouse, Joystick }
    public enum ControllerElementType { Axis, Button }
    public enum InputActionType { Axis, Button }
    public enum AxisRange { Full, Positive, Negative }
    public enum Pole { Positive, Negative }
    public enum ModifierKey { None }

    public abstract class Controller {
        public string name { get; protected set; }
        public ControllerType type { get; protected set; }
        public int id { get; protected set; }
        internal ControllerExtension extension;

        public T GetExtension<T>() where T : IControllerExtensionSource {
            return extension is T found ? found : default(T);
        }
    }

    public sealed class Keyboard : Controller {
        internal Keyboard() { name = "Keyboard"; type = ControllerType.Keyboard; }
    }

    public sealed class Mouse : Controller {
        internal Mouse() { name = "Mouse"; type = ControllerType.Mouse; }
    }

    public sealed class Joystick : Controller {
        /// <summary>The hardware type of the stand-in's only joystick, a DualShock 4.</summary>
        public static readonly Guid DualShock4Guid = new Guid("d5400000-0000-4000-8000-00000000d5d4");

        /// <summary>The DualShock 4's element names by element identifier id; 0 to 5 are axes.</summary>
        public static readonly string[] DualShock4Elements = {
            "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "L2", "R2",
            "Cross", "Circle", "Square", "Triangle", "L1", "R1", "Share", "Options", "PS Button",
            "Touchpad", "L3", "R3", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left" };

        internal Joystick() {
            name = "Sony DualShock 4";
            type = ControllerType.Joystick;
            extension = new DualShock4Extension();
        }

        public Guid hardwareTypeGuid { get { return DualShock4Guid; } }
    }

    public class InputAction {
        internal InputAction(int id, string name, string descriptiveName, InputActionType type) {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName;
            this.type = type;
        }

        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public string positiveDescriptiveName { get { return ""; } }
        public string negativeDescriptiveName { get { return ""; } }
        public InputActionType type { get; }
    }

    /// <summary>One binding of an action to a keyboard key or joystick element.</summary>
    public class ActionElementMap {
        public int actionId { get; private set; }
        public ControllerType controllerType { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public int elementIdentifierId { get; private set; }
        public string elementIdentifierName { get; private set; }
        public KeyCode keyCode { get; private set; }
        public Pole axisContribution { get; private set; }
        public ModifierKey modifierKey1 { get { return ModifierKey.None; } }
        public ModifierKey modifierKey2 { get { return ModifierKey.None; } }
        public ModifierKey modifierKey3 { get { return ModifierKey.None; } }

        // A keyboard key by its KeyCode name; a name KeyCode lacks leaves the key as None.
        internal static ActionElementMap Key(int actionId, string key, Pole pole) {
            KeyCode code = Enum.TryParse(key, out KeyCode parsed) ? parsed : KeyCode.None;
            return new ActionElementMap { actionId = actionId, controllerType = ControllerType.Keyboard, elementType = ControllerElementType.Button,
                elementIdentifierId = (int)code, elementIdentifierName = key, keyCode = code, axisContribution = pole };
        }

        internal static ActionElementMap Pad(int actionId, int element, Pole pole) {
            return new ActionElementMap { actionId = actionId, controllerType = ControllerType.Joystick,
                elementType = element <= 5 ? ControllerElementType.Axis : ControllerElementType.Button,
                elementIdentifierId = element, elementIdentifierName = Joystick.DualShock4Elements[element], keyCode = KeyCode.None, axisContribution = pole };
        }
    }
}

namespace Rewired.Interfaces {
    public interface IControllerExtensionSource { }

    public interface IUserDataStore {
        void Save();
    }
}

namespace Rewired.ControllerExtensions {
    public abstract class ControllerExtension : IControllerExtensionSource { }

    public sealed class DualShock4Extension : ControllerExtension {
        public void SetLightColor(Color color) {
            Engine.Print("[light] " + F(color.r) + " " + F(color.g) + " " + F(color.b));
        }

        static string F(float v) { return v.ToString("0.00", CultureInfo.InvariantCulture); }
    }
}

namespace Rewired.UI.ControlMapper {
    public class ControlMapper : MonoBehaviour {
        public void Open() {
            Engine.Print("[controls] remap open");
        }

        /// <summary>Hook for the start: while the menu is shown, the action's keyboard key (the
        /// positive one of an axis) becomes the named key at once; returns why not, or null.</summary>
        public string BindKey(string actionName, string keyName) {
            if (!isActiveAndEnabled) return "the remapping menu is not open";
            InputAction action = ReInput.mapping.GetAction(actionName);
            if (action == null) return "no action named " + actionName;
            if (!ReInput.TryKey(keyName, out KeyCode key)) return "no key named " + keyName;
            ReInput.mapping.BindKey(action, key);
            Engine.Print("[controls] " + action.name + " bound to " + key);
            return null;
        }
    }
}
