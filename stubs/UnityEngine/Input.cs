// Stand-in for UnityEngine's legacy Input, driven by the start: SetKey, SetAxis,
// SetMouseButton and mousePosition. A key is "down" in the frame it went from up to held and
// "up" in the frame it was let go; EndFrame (end of every engine frame) moves on a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        static Input() { Engine.Resetting += Reset; }

        static string Key(string name) { return (name ?? "").ToLowerInvariant(); }
        static string Button(int button) { return "mouse " + button; }

        public static void SetKey(string name, bool down)
        {
            if (down) held.Add(Key(name)); else held.Remove(Key(name));
        }

        public static bool GetKey(string name) { return held.Contains(Key(name)); }
        public static bool GetKeyDown(string name) { return held.Contains(Key(name)) && !wasHeld.Contains(Key(name)); }
        public static bool GetKeyUp(string name) { return !held.Contains(Key(name)) && wasHeld.Contains(Key(name)); }

        public static void SetMouseButton(int button, bool down) { SetKey(Button(button), down); }
        public static bool GetMouseButton(int button) { return GetKey(Button(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(Button(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(Button(button)); }

        public static void SetAxis(string name, float value) { axes[name] = value; }
        public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
        public static float GetAxisRaw(string name) { return GetAxis(name); }

        internal static void EndFrame()
        {
            wasHeld.Clear();
            wasHeld.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            wasHeld.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
