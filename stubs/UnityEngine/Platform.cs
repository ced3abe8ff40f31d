// Stand-in for UnityEngine's platform services: Application, Screen, Display, QualitySettings,
// PlayerPrefs (a text file in persistentDataPath), Debug (transcript lines), Resources (assets the
// start registers), ScriptableObject, SceneManager/AsyncOperation (loads at the end of the frame),
// AssetBundle (loads nothing), TextAsset, and the enums and inspector attributes the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
    public static class Application {
        static string persistent;
        public static string persistentDataPath {
            get {
                persistent ??= Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            set => persistent = value;
        }
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Game_Data").Replace('\\', '/');
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        public static bool isEditor { get; set; }
        public static bool isPlaying => true;
        public static bool quitRequested { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static void OpenURL(string url) => Engine.Print("[url] " + url);
        public static void Quit() {
            quitRequested = true;
            Engine.Print("[quit]");
            foreach (var b in Engine.behaviours.ToArray())
                if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Engine.Call(b, "OnApplicationQuit");
        }
        internal static void Reset() { persistent = null; isEditor = false; quitRequested = false; targetFrameRate = -1; }
    }

    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen {
        static readonly int[,] sizes = { { 1280, 720 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 } };
        public static Resolution[] resolutions =>
            Enumerable.Range(0, sizes.GetLength(0)).Select(i => new Resolution { width = sizes[i, 0], height = sizes[i, 1], refreshRate = 60 }).ToArray();
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static float dpi => 96f;
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };
        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen);
        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public class Display {
        public static Display[] displays = { new Display(), new Display() };
        public static Display main => displays[0];
        public int systemWidth => 1920;
        public int systemHeight => 1080;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        public bool active { get; private set; }
        public void Activate() { active = true; }
    }

    public static class QualitySettings {
        static readonly string[] levels = { "Low", "Medium", "High", "Ultra" };
        static int level = 2;
        public static string[] names => (string[])levels.Clone();
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(index, levels.Length - 1)); }
        public static int vSyncCount { get; set; }
        internal static void Reset() { level = 2; vSyncCount = 0; }
    }

    // Kept in "playerprefs.txt" in persistentDataPath, one "key<TAB>type<TAB>value" line per entry.
    public static class PlayerPrefs {
        static string loadedFrom;
        static Dictionary<string, (char kind, string value)> prefs = new Dictionary<string, (char, string)>();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, (char kind, string value)> P {
            get {
                var f = FilePath;
                if (f == loadedFrom) return prefs;
                loadedFrom = f;
                prefs = new Dictionary<string, (char, string)>();
                if (File.Exists(f))
                    foreach (var line in File.ReadAllLines(f)) {
                        var p = line.Split('\t');
                        if (p.Length == 3 && p[1].Length == 1) prefs[Unescape(p[0])] = (p[1][0], Unescape(p[2]));
                    }
                return prefs;
            }
        }
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
        static void Set(string key, char kind, string value) { P[key] = (kind, value); Save(); }
        static bool Get(string key, char kind, out string value) {
            value = null;
            if (!P.TryGetValue(key, out var e) || e.kind != kind) return false;
            value = e.value;
            return true;
        }

        public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, 's', value ?? "");
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, 'i', out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, 'f', out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's', out var v) ? v : defaultValue;
        public static bool HasKey(string key) => P.ContainsKey(key);
        public static void DeleteKey(string key) { if (P.Remove(key)) Save(); }
        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save() {
            var p = P;
            File.WriteAllLines(FilePath, p.Select(kv => Escape(kv.Key) + "\t" + kv.Value.kind + "\t" + Escape(kv.Value.value)));
        }
        internal static void Reset() { loadedFrom = null; prefs = new Dictionary<string, (char, string)>(); }
    }

    public static class Debug {
        static string Text(object m) => m is null ? "Null" : m is Object o && !o ? "null" : m.ToString();
        public static bool isDebugBuild => true;
        public static void Log(object message) => Engine.Print("[log] " + Text(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Log(message);
        public static void LogWarning(object message, Object context) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogError(object message, Object context) => Log(message);
        public static void LogException(Exception exception) => Log(exception.GetType().Name + ": " + exception.Message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarningFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogErrorFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void Assert(bool condition) { if (!condition) Log("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) Log(message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }

    public static class Resources {
        static IEnumerable<Object> In(string path) {
            path = (path ?? "").Trim('/');
            foreach (var (folder, asset) in Engine.resources)
                if (asset && (path.Length == 0 || folder == path || folder.StartsWith(path + "/"))) {
                    (asset as ScriptableObject)?.Wake();
                    yield return asset;
                }
        }
        public static Object[] LoadAll(string path) => In(path).ToArray();
        public static Object[] LoadAll(string path, Type systemTypeInstance) => In(path).Where(systemTypeInstance.IsInstanceOfType).ToArray();
        public static T[] LoadAll<T>(string path) where T : Object => In(path).OfType<T>().ToArray();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type) {
            path = path.Trim('/');
            int i = path.LastIndexOf('/');
            string folder = i < 0 ? "" : path.Substring(0, i), name = path.Substring(i + 1);
            foreach (var (f, a) in Engine.resources)
                if (f == folder && a && a.name == name && type.IsInstanceOfType(a)) { (a as ScriptableObject)?.Wake(); return a; }
            return null;
        }
    }

    // Awake and OnEnable run on creation, or for an asset made while Engine.BuildingAssets, when
    // Resources first hands it out.
    public class ScriptableObject : Object {
        internal bool woke;
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            if (!Engine.BuildingAssets) so.Wake();
            return so;
        }
        internal void Wake() {
            if (woke) return;
            woke = true;
            Engine.Call(this, "Awake");
            Engine.Call(this, "OnEnable");
        }
        internal override void ResetCopy() { base.ResetCopy(); woke = false; }
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone { get; internal set; }
        public float progress => isDone ? 1f : 0f;
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Finish() { isDone = true; completed?.Invoke(this); }
    }

    public class AssetBundle : Object {
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) {
            var r = new AssetBundleCreateRequest { assetBundle = new AssetBundle() };
            r.Finish();
            return r;
        }
        public Object LoadAsset(string name) => null;
        public Object LoadAsset(string name, Type type) => null;
        public T LoadAsset<T>(string name) where T : Object => null;
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class TextAsset : Object {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
        public override string ToString() => text;
    }

    [Flags]
    public enum HideFlags {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : Attribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) { m_Type2 = requiredComponent3; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single, Additive }

    public struct Scene {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded => true;
        public bool IsValid() => name != null;
    }

    // Loads happen at the end of the current frame through Engine.LoadScene; the operation is then done.
    public static class SceneManager {
        public static int sceneCountInBuildSettings => Engine.SceneNames.Count;
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene, buildIndex = Engine.SceneNames.IndexOf(Engine.ActiveScene) };
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) {
            if (Engine.SceneNames.Count > 0 && !Engine.SceneNames.Contains(sceneName)) {
                Engine.Print("[error] Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            Engine.pendingScene = sceneName;
            Engine.pendingLoads.Add(op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.SceneNames.Count) {
                Engine.Print("[error] Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            return LoadSceneAsync(Engine.SceneNames[sceneBuildIndex]);
        }
    }
}
