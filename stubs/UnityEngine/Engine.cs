// Stand-in for the Unity player loop, driven by the start program: Step() runs one frame of 1/60 s
// (Start, physics, Update, Invoke and coroutines, tweens, LateUpdate, end of frame), LoadScene
// rebuilds a scene through SceneBuilder, and messages are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// Engine keeps the scene's objects, behaviours, coroutines, pending Invokes and delayed
    /// Destroys in static lists. Step walks these lists in a fixed order each frame, and Compact
    /// prunes destroyed or finished entries at its end. RunDestroys and a scene change requested
    /// during the frame run only after the end-of-frame coroutines, so an object destroyed in
    /// Update still gets that frame's LateUpdate. Messages reach behaviours by name: FindMethod
    /// caches one MethodInfo per type, name and argument count. Call reports any exception as a
    /// single error line and can start a returned enumerator as a coroutine.
    /// </summary>
    public static class Engine {
        public static TextWriter Out = Console.Out;
        public static Action<string> SceneBuilder;
        public static List<string> SceneNames = new List<string>();
        public static bool BuildingAssets;
        // raised by Reset so that other stand-ins can clear their static state
        internal static event Action Resetting;
        internal static string ActiveScene { get; set; } = "";

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static readonly List<(string folder, Object asset)> resources = new List<(string, Object)>();
        internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static string pendingScene;
        internal static bool deferWake;

        internal sealed class Invocation {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public float time;
            public readonly float repeat;
            public bool cancelled;
            public Invocation(MonoBehaviour owner, string method, float time, float repeat) {
                this.owner = owner; this.method = method; this.time = time; this.repeat = repeat;
            }
        }

        public static void Print(string line) => Out.WriteLine(line);

        public static void AddResource(string folder, Object asset) => resources.Add((folder.Trim('/'), asset));

        public static void Run(float seconds) {
            int n = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < n; i++) Step();
        }

        /// <summary>
        /// Unlike Unity's player loop, this sends no FixedUpdate or OnGUI message, and physics
        /// advances once per frame by that frame's deltaTime instead of in fixed steps.
        /// </summary>
        public static void Step() {
            Time.Advance();
            for (int i = 0; i < behaviours.Count; i++) {
                var b = behaviours[i];
                if (b.live && !b.started && !b.destroyed) { b.started = true; Call(b, "Start"); }
            }
            if (Time.deltaTime > 0) Guard("Physics.Simulate", () => Physics.Simulate(Time.deltaTime));
            CallAll("Update");
            RunInvokes();
            RunCoroutines(false);
            Guard("DOTween.ManualUpdate", () => DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime));
            CallAll("LateUpdate");
            Guard("Camera.RenderFrame", () => Camera.RenderFrame());
            RunCoroutines(true);
            RunDestroys();
            if (pendingScene != null) {
                var name = pendingScene;
                pendingScene = null;
                LoadScene(name);
                foreach (var op in pendingLoads) op.Finish();
                pendingLoads.Clear();
            }
            Guard("Input.EndFrame", () => Input.EndFrame());
            Guard("ReInput.EndFrame", () => Rewired.ReInput.EndFrame());
            Compact();
        }

        public static void LoadScene(string name) {
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent_ == null && !go.keep) DestroyNow(go);
            destroys.RemoveAll(d => d.obj.destroyed);
            ActiveScene = name;
            Print("[scene] " + name);
            // as in a scene load, every object of the scene exists before the first Awake
            deferWake = true;
            try { SceneBuilder?.Invoke(name); }
            catch (Exception ex) { Report("SceneBuilder", ex); }
            finally { deferWake = false; }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent_ == null) Refresh(go);
            Compact();
        }

        // Clears every static state: objects, time, prefs cache, resources, platform settings.
        public static void Reset() {
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear();
            destroys.Clear(); resources.Clear(); pendingLoads.Clear();
            pendingScene = null; deferWake = false; BuildingAssets = false;
            ActiveScene = "";
            SceneBuilder = null;
            SceneNames = new List<string>();
            Time.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Resetting?.Invoke();
        }

        // ---- activation and destruction ----

        internal static void Refresh(GameObject go) {
            if (deferWake || go.isAsset || go.destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour b && !b.destroyed) {
                    b.Sync();
                    if (!active) b.StopAllCoroutines();
                }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject_);
        }

        internal static void DestroyNow(Object o) {
            if (o is null || o.destroyed) return;
            if (o is GameObject go) {
                var all = new List<GameObject>();
                GameObject.Subtree(go.transform, all);
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b) {
                            b.StopAllCoroutines();
                            if (b.live) { b.live = false; Call(b, "OnDisable"); }
                        }
                foreach (var g in all)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                go.transform.Attach(null);
                foreach (var g in all) {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                }
            } else if (o is Transform) {
                Print("[error] Destroying the transform component is not allowed.");
            } else if (o is Component comp) {
                if (comp is MonoBehaviour b) {
                    b.StopAllCoroutines();
                    if (b.live) { b.live = false; Call(b, "OnDisable"); }
                    if (b.awoken) Call(b, "OnDestroy");
                }
                comp.gameObject_?.components.Remove(comp);
                comp.destroyed = true;
            } else {
                o.destroyed = true;
            }
        }

        static void RunDestroys() {
            for (int i = 0; i < destroys.Count; i++) {
                var (o, t) = destroys[i];
                if (t > Time.time + 1E-05f) continue;
                destroys.RemoveAt(i--);
                DestroyNow(o);
            }
        }

        static void Compact() {
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
            invokes.RemoveAll(i => i.cancelled);
        }

        // ---- per-frame calls ----

        static void CallAll(string message) {
            int n = behaviours.Count;
            for (int i = 0; i < n; i++) {
                var b = behaviours[i];
                if (!b.live || !b.started || b.destroyed) continue;
                var m = FindMethod(b.GetType(), message, 0);
                if (m != null) Call(b, m, null);
            }
        }

        static void RunInvokes() {
            int n = invokes.Count;
            for (int i = 0; i < n; i++) {
                var inv = invokes[i];
                if (inv.cancelled) continue;
                if (inv.owner.destroyed) { inv.cancelled = true; continue; }
                if (inv.time > Time.time + 1E-05f) continue;
                if (inv.repeat > 0) inv.time += inv.repeat; else inv.cancelled = true;
                var m = FindMethod(inv.owner.GetType(), inv.method, 0);
                if (m == null) Print("[error] Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Call(inv.owner, m, null);
            }
        }

        static void RunCoroutines(bool endOfFrame) {
            int n = coroutines.Count;
            for (int i = 0; i < n; i++) {
                var c = coroutines[i];
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                if (endOfFrame ? c.wait is WaitForEndOfFrame : c.frame != Time.frameCount && c.Ready()) c.Advance();
            }
        }

        static void Guard(string where, Action a) {
            try { a(); } catch (Exception ex) { Report(where, ex); }
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        // A method by name, public or not, in the class or a base class; args 1 also accepts a method without parameters.
        internal static MethodInfo FindMethod(Type type, string name, int args) {
            var key = (type, name, args);
            if (methodCache.TryGetValue(key, out var found)) return found;
            MethodInfo none = null;
            for (var t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == args) { found = m; break; }
                    if (n == 0 && none == null) none = m;
                }
            return methodCache[key] = found ?? none;
        }

        internal static bool Call(Object target, string message) {
            var m = FindMethod(target.GetType(), message, 0);
            if (m == null) return false;
            Call(target, m, null);
            return true;
        }

        internal static object Call(Object target, MethodInfo m, object arg, bool startCoroutine = true) {
            try {
                var r = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (startCoroutine && r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
                return r;
            } catch (TargetInvocationException ex) {
                Report(target.GetType().Name + "." + m.Name, ex.InnerException ?? ex);
            } catch (Exception ex) {
                Report(target.GetType().Name + "." + m.Name, ex);
            }
            return null;
        }

        // SendMessage to every MonoBehaviour of one object (enabled or not); true when one had the method
        internal static bool Send(GameObject go, string method, object arg) {
            bool any = false;
            foreach (var c in go.components.ToArray()) {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                var m = FindMethod(c.GetType(), method, 1);
                if (m == null) continue;
                any = true;
                Call(c, m, arg);
            }
            return any;
        }

        // true when Send would call a method of the object
        internal static bool Receives(GameObject go, string method) {
            foreach (var c in go.components)
                if (c is MonoBehaviour && !c.destroyed && FindMethod(c.GetType(), method, 1) != null) return true;
            return false;
        }

        // "[error] Type.Method: message (at first stack line)"
        internal static void Report(string where, Exception ex) {
            string at = "";
            foreach (var line in (ex.StackTrace ?? "").Split('\n')) {
                at = line.Trim();
                if (at.Length > 0) break;
            }
            int i = at.IndexOf(" in ");
            if (i >= 0) at = at.Substring(0, i + 4) + Path.GetFileName(at.Substring(i + 4));
            Print("[error] " + where + ": " + ex.Message + (at.Length > 0 ? " (" + at + ")" : ""));
        }
    }
}
