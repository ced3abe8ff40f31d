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
    /// <summary>
    /// Imitates Unity's platform services with process-wide static state, which each class's Reset
    /// restores to its defaults. persistentDataPath defaults to a folder under the system temp
    /// directory. Unlike in Unity, both it and dataPath can be assigned.
    /// </summary>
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
        static string data;
        // Its parent is the working directory, unless set (a player started from another folder).
        public static string dataPath {
            get => data ?? Path.Combine(Directory.GetCurrentDirectory(), "Game_Data").Replace('\\', '/');
            set => data = value;
        }
        public static bool isEditor { get; set; }
        /// <summary>
        /// Only prints the address, where Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("[url] " + url);
        internal static void Reset() { persistent = null; data = null; isEditor = false; }
    }

    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen {
        /// <summary>
        /// A fixed list of four sizes, where Unity reports the modes the monitor supports.
        /// </summary>
        static readonly int[,] sizes = { { 1280, 720 }, { 1600, 900 }, { 1920, 1080 }, { 2560, 1440 } };
        public static Resolution[] resolutions =>
            Enumerable.Range(0, sizes.GetLength(0)).Select(i => new Resolution { width = sizes[i, 0], height = sizes[i, 1] }).ToArray();
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        /// <summary>
        /// Always the game's own size; in windowed mode Unity reports the desktop's resolution
        /// instead.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        /// <summary>
        /// Takes effect at once, while Unity switches resolution only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width; Screen.height = height; fullScreen = fullscreen;
        }

        internal static void Reset() { width = 1920; height = 1080; fullScreen = true; }
    }

    public class Display {
        /// <summary>
        /// Always two displays, whatever is attached.
        /// </summary>
        public static Display[] displays = { new Display(), new Display() };

    }

    public static class QualitySettings {
        /// <summary>
        /// Fixed level names with High as the starting level, rather than the project's quality
        /// settings.
        /// </summary>
        static readonly string[] levels = { "Low", "Medium", "High", "Ultra" };
        static int level = 2;
        public static string[] names => (string[])levels.Clone();
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(index, levels.Length - 1)); }
        internal static void Reset() { level = 2; }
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
        /// <summary>
        /// Every Set and DeleteAll rewrites the whole file at once, where Unity writes to disk on
        /// Save or on quitting.
        /// </summary>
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

        public static void DeleteAll() { P.Clear(); Save(); }
        public static void Save() {
            var p = P;
            File.WriteAllLines(FilePath, p.Select(kv => Escape(kv.Key) + "\t" + kv.Value.kind + "\t" + Escape(kv.Value.value)));
        }
        internal static void Reset() { loadedFrom = null; prefs = new Dictionary<string, (char, string)>(); }
    }

    public static class Debug {
        static string Text(object m) => m is null ? "Null" : m is Object o && !o ? "null" : m.ToString();

        public static void Log(object message) => Engine.Print("[log] " + Text(message));
        public static void Log(object message, Object context) => Log(message);
        /// <summary>
        /// Warnings and errors come out as ordinary [log] lines, where Unity keeps them apart by
        /// type.
        /// </summary>
        public static void LogWarning(object message) => Log(message);
        public static void LogWarning(object message, Object context) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogError(object message, Object context) => Log(message);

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
        internal void Finish() { isDone = true; }
    }

    public class AssetBundle : Object {
        /// <summary>
        /// Ignores the bytes and returns an operation that is already done; the bundle's LoadAsset
        /// always gives null.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) {
            var r = new AssetBundleCreateRequest { assetBundle = new AssetBundle() };
            r.Finish();
            return r;
        }
        public Object LoadAsset(string name) => null;

    }

    public class AssetBundleCreateRequest : AsyncOperation {
        public AssetBundle assetBundle { get; internal set; }
    }

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInInspector = 2 }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    // The keys of the default keyboard map (Rewired's MappingHelper) and the letters a key can be
    // rebound to, by Unity's numbers.
    public enum KeyCode {
        None = 0, Return = 13, Escape = 27, Space = 32,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

    }

    // Loads happen at the end of the current frame through Engine.LoadScene; the operation is then done.
    public static class SceneManager {

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene, buildIndex = Engine.SceneNames.IndexOf(Engine.ActiveScene) };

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
