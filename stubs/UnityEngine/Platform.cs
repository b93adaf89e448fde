// Stand-in for the engine's platform services: Time, Debug, Application, PlayerPrefs, SystemInfo and
// Screen. Not the engine: values that a device would give are settings (environment variables or
// assignments from the host and tests), and PlayerPrefs is a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unlike Unity, where this is wall-clock time since start, it equals unscaledTime and only
        /// moves when Advance is called.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }
        internal static void Reset() { time = unscaledTime = deltaTime = unscaledDeltaTime = 0f; timeScale = 1f; frameCount = 0; }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; } = true;
        /// <summary>Every line logged, for whoever reads the log (the host prints it as it comes).</summary>
        public static event Action<string> Logged;

        static void Write(string level, object message)
        {
            var line = level + message;
            Console.WriteLine(line);
            Logged?.Invoke(line);
        }
        public static void Log(object message) { Write("", message); }
        public static void LogWarning(object message) { Write("[warning] ", message); }
        public static void LogError(object message) { Write("[error] ", message); }
        public static void LogException(Exception exception) { Write("[exception] ", exception); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42 }

    public static class Application
    {
        static string dataPath;
        /// <summary>GAME_DATA_PATH, or a folder "gamedata" under the working directory.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null) dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "gamedata");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity has no setter here; setting it drops the loaded PlayerPrefs, so the next read
            // loads the file in the new folder.
            set { dataPath = value; PlayerPrefs.Unload(); }
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("GAME_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.Android;
        public static string version { get; set; } = Environment.GetEnvironmentVariable("GAME_VERSION") ?? "1.0.0";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static int targetFrameRate { get; set; } = 30;
        /// <summary>
        /// Unlike Unity, which opens the URL, this only logs it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
        /// <summary>
        /// Unity quits the player here; this only logs, and the process keeps running.
        /// </summary>
        public static void Quit() { Debug.Log("Application.Quit"); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                return values;
            }
        }
        internal static void Unload() { values = null; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = (long)value; }
        public static void SetFloat(string key, float value) { Values[key] = (double)value; }
        public static void SetString(string key, string value) { Values[key] = value; }
        /// <summary>
        /// Unity gives the default when a key holds another type; here a value stored with SetFloat
        /// also reads through GetInt, and an int also reads through GetFloat.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && (v is long || v is double) ? Convert.ToInt32(v) : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && (v is long || v is double) ? Convert.ToSingle(v) : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        /// <summary>
        /// Only this writes the file; unlike Unity, nothing is saved on quit, so unsaved changes
        /// are lost when the process ends.
        /// </summary>
        public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented)); }
    }

    public static class SystemInfo
    {
        /// <summary>A generated id, kept in PlayerPrefs so that it stays the same across starts.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = PlayerPrefs.GetString("__deviceUniqueIdentifier", null);
                if (string.IsNullOrEmpty(id))
                {
                    id = Guid.NewGuid().ToString("N");
                    PlayerPrefs.SetString("__deviceUniqueIdentifier", id);
                    PlayerPrefs.Save();
                }
                return id;
            }
        }
        public static bool supportsGyroscope { get; set; }
        public static string deviceModel { get; set; } = "host";
        public static string operatingSystem { get; set; } = Environment.OSVersion.ToString();
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's width and height are read-only; here the host or a test sets them.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type type) { types = new[] { type }; }
        public RequireComponent(Type a, Type b) { types = new[] { a, b }; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The engine's scene manager: nothing calls it; the save folder code imports its namespace.</summary>
    public static class SceneManager
    {
    }
}
