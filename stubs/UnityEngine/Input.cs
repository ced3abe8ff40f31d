// Stand-in for UnityEngine's legacy Input, driven by the start: SetKey and mousePosition; no
// axis is ever moved and no mouse button pressed. A key is "down" in the frame it went from up
// to held; EndFrame (end of every engine frame) moves on a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>();

        public static Vector3 mousePosition { get; set; }

        static Input() { Engine.Resetting += Reset; }

        static string Key(string name) { return (name ?? "").ToLowerInvariant(); }

        public static void SetKey(string name, bool down)
        {
            if (down) held.Add(Key(name)); else held.Remove(Key(name));
        }

        public static bool GetKeyDown(string name) { return held.Contains(Key(name)) && !wasHeld.Contains(Key(name)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown("mouse " + button); }
        public static float GetAxis(string name) { return 0f; }

        internal static void EndFrame()
        {
            wasHeld.Clear();
            wasHeld.UnionWith(held);
        }

        internal static void Reset()
        {
            held.Clear();
            wasHeld.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
