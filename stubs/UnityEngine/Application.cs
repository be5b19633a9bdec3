// Part of the engine stand-in: stands in for Unity 4's Application, Time, Input, Screen, PlayerPrefs,
// Resources, Debug, SystemInfo and Handheld. Time and Input change only when EngineHost steps a frame.
// PlayerPrefs live in memory, are written to <persistentDataPath>/PlayerPrefs.json on Save and read back
// from there on first use after the start or an EngineHost.Reset (a restart). Resources.Load answers, in order: an asset registered with
// EngineHost.Register; a text asset from the game's Resources folder (env UNITY_RESOURCES_PATH, else the
// nearest src/Resources above the program); else a blank placeholder of the asked type named after the
// path (a GameObject placeholder outside the scene when no type is asked, as for prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Portuguese = 28 }
    public enum FullScreenMovieControlMode { CancelOnInput = 2 }

    public static class Application
    {
        public static string loadedLevelName { get; internal set; } = "";
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static NetworkReachability internetReachability { get { return EngineHost.Reachability; } }
        public static SystemLanguage systemLanguage { get { return EngineHost.Language; } }

        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "CaveCoaster", "persistent");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

        /// <summary>No device: OpenURL and Quit do nothing.</summary>
        public static void OpenURL(string url) { }
        public static void Quit() { }

        /// <summary>Unloads the scene's objects (not DontDestroyOnLoad ones), then sets loadedLevelName and calls
        /// EngineHost.SceneLoader; during a frame this happens at the frame's end, otherwise at once.</summary>
        public static void LoadLevel(string name) { Engine.LoadLevel(name, null); }
        /// <summary>As LoadLevel, at the start of the next frame; the operation is then done.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            var op = new AsyncOperation();
            Engine.LoadLevel(levelName, op);
            return op;
        }
    }

    public static class Time
    {
        internal static float fixedAccum;
        internal static bool inFixed;
        static float _time, _delta, _real;

        public static float time { get { return _time; } }
        public static float deltaTime { get { return inFixed ? fixedDeltaTime : _delta; } }
        public static float realtimeSinceStartup { get { return _real; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            _real += dt;
            _delta = dt * timeScale;
            _time += _delta;
        }
        internal static void Reset()
        {
            _time = _delta = _real = fixedAccum = 0f;
            timeScale = 1f; fixedDeltaTime = 0.02f; frameCount = 0;
        }
    }

    public enum KeyCode { Escape = 27, Space = 32 }

    public enum LocationServiceStatus { Stopped = 0, Initializing = 1, Running = 2, Failed = 3 }
    public struct LocationInfo
    {
        public float latitude { get; set; }
        public float longitude { get; set; }
    }
    /// <summary>No device: Start() finds no location provider, so the status becomes Failed.</summary>
    public class LocationService
    {
        public LocationServiceStatus status { get; internal set; }
        public LocationInfo lastData { get; internal set; }
        public void Start() { status = LocationServiceStatus.Failed; }
    }

    /// <summary>State set by EngineHost (MouseDown/MouseUp/MousePosition/KeyDown) for the next frame.
    /// A press sets "Down" for that one frame; a release sets "Up".</summary>
    public static class Input
    {
        static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
        static readonly HashSet<string> nextDown = new HashSet<string>(), nextUp = new HashSet<string>();
        internal static Vector3 mousePositionField;
        public static readonly LocationService location = new LocationService();

        internal static void Press(string k) { nextDown.Add(k); }
        internal static void Release(string k) { nextUp.Add(k); }
        internal static void BeginFrame()
        {
            foreach (var k in nextDown) down.Add(k);
            foreach (var k in nextUp) up.Add(k);
            nextDown.Clear(); nextUp.Clear();
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset()
        {
            down.Clear(); up.Clear(); nextDown.Clear(); nextUp.Clear();
            mousePositionField = Vector3.zero;
            location.status = LocationServiceStatus.Stopped;
        }

        public static Vector3 mousePosition { get { return mousePositionField; } }
        public static bool GetMouseButtonDown(int button) { return down.Contains("mouse" + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains("mouse" + button); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key.ToString()); }
    }

    public static class Screen
    {
        public static int width { get; } = 960;
        public static int height { get; } = 540;
    }


    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                try
                {
                    if (File.Exists(FilePath))
                        foreach (var p in JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)))
                        {
                            // stored as "i:", "f:" or "s:" + value
                            string s = p.Value.GetString();
                            values[p.Key] = s[0] == 'i' ? int.Parse(s.Substring(2)) : s[0] == 'f' ? float.Parse(s.Substring(2), System.Globalization.CultureInfo.InvariantCulture) : (object)s.Substring(2);
                        }
                }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return values;
            }
        }

        // Forgets the values in memory; the next use reads the saved file again, as a new start does.
        internal static void Clear() { values = null; }

        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void Save()
        {
            var d = Values.ToDictionary(p => p.Key, p => p.Value is int i ? "i:" + i : p.Value is float f ? "f:" + f.ToString("R", System.Globalization.CultureInfo.InvariantCulture) : "s:" + p.Value);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(d));
        }
    }

    public static class Resources
    {
        static string folder;
        static string Folder
        {
            get
            {
                if (folder != null) return folder;
                folder = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
                for (var d = new DirectoryInfo(AppContext.BaseDirectory); string.IsNullOrEmpty(folder) && d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) folder = Path.Combine(d.FullName, "src", "Resources");
                return folder ?? (folder = "");
            }
        }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (Engine.assets.TryGetValue(path, out var a) && !a.destroyed && (systemTypeInstance == null || systemTypeInstance.IsInstanceOfType(a))) return a;
            var type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + type.FullName;
            if (Engine.loaded.TryGetValue(key, out var o) && !o.destroyed) return o;
            string name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)) && Folder.Length > 0)
            {
                var dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
                var file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
                if (file != null) o = new TextAsset { name = name, data = File.ReadAllBytes(file) };
            }
            if (o == null && (type == typeof(GameObject) || type == typeof(Object))) o = EngineHost.Prefab(name);
            if (o == null && !type.IsAbstract && typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
            {
                o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
            }
            if (o != null) Engine.loaded[key] = o;
            return o;
        }
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogException(Exception exception)
        {
            EngineHost.Errors.Add(exception);
            Console.Error.WriteLine("Exception: " + exception);
        }
        /// <summary>Pauses the editor; there is none, so nothing happens.</summary>
        public static void Break() { }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
        /// <summary>Stable per machine: a hex digest of the machine name.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (var sha = System.Security.Cryptography.SHA1.Create())
                    return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
            }
        }
    }

    /// <summary>No device: the movie is only recorded and Vibrate does nothing.</summary>
    public static class Handheld
    {
        public static readonly List<string> MoviesPlayed = new List<string>();
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { MoviesPlayed.Add(path); return true; }
        public static void Vibrate() { }
        internal static void Reset() { MoviesPlayed.Clear(); }
    }
}
