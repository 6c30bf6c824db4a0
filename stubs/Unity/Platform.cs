// Stand-ins for Unity's platform services: Application, Debug, PlayerPrefs (kept in memory, written
// to a file by Save and on quit), Screen, QualitySettings, Cursor and Input (keys and mouse buttons,
// set by the host).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType
    {
        Error, Assert, Warning, Log, Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The product version of the Player settings.</summary>
        public static string version { get; set; } = "0.1.0";

        /// <summary>Host side: true once Quit has run; the host then ends the program.</summary>
        public static bool hasQuit { get; internal set; }

        /// <summary>Like a player build, quitting writes PlayerPrefs to disk.</summary>
        public static void Quit()
        {
            if (hasQuit) return;
            hasQuit = true;
            PlayerPrefs.Save();
        }

        /// <summary>
        /// The stack trace passed to logMessageReceived is always empty here, while Unity fills it
        /// in for errors and exceptions.
        /// </summary>
        internal static void Log(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);
    }

    /// <summary>Writes to standard error, so that standard output stays the host's screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void Log(object message, Object context) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogWarning(object message, Object context) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception exception) => Write(exception, LogType.Exception);

        static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.Error.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.Log(text, type);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "polymorphic", "prefs.json");

        /// <summary>Host side: the file that Save writes and the next run reads.</summary>
        public static string FilePath
        {
            get => filePath;
            set
            {
                filePath = value;
                values = null;
            }
        }

        static Dictionary<string, object> Values => values ??= Read();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
            var entries = Values.ToDictionary(kv => kv.Key, kv => new[] { kv.Value switch { int => "int", float => "float", _ => "string" }, Convert.ToString(kv.Value, CultureInfo.InvariantCulture) });
            File.WriteAllText(filePath, JsonSerializer.Serialize(entries));
        }

        static Dictionary<string, object> Read()
        {
            var read = new Dictionary<string, object>();
            if (!File.Exists(filePath)) return read;
            foreach (var (key, entry) in JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath)))
                read[key] = entry[0] switch
                {
                    "int" => int.Parse(entry[1], CultureInfo.InvariantCulture),
                    "float" => float.Parse(entry[1], CultureInfo.InvariantCulture),
                    _ => entry[1],
                };
            return read;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed
    }

    /// <summary>One display with a few modes; two share a size at different refresh rates.</summary>
    public static class Screen
    {
        static readonly Resolution[] modes =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 144 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };

        public static Resolution[] resolutions => modes.ToArray();
        /// <summary>
        /// Unlike Unity, where in windowed mode currentResolution reports the desktop's resolution,
        /// this always reports the size last applied by EndOfFrame, whatever the mode.
        /// </summary>
        public static Resolution currentResolution { get; private set; } = modes[2];
        static FullScreenMode mode = FullScreenMode.FullScreenWindow;
        static Resolution? pendingResolution;
        static FullScreenMode? pendingMode;

        /// <summary>As in Unity, a switch of mode or resolution happens when the frame is finished.</summary>
        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set => pendingMode = value;
        }

        public static bool fullScreen
        {
            get => fullScreenMode != FullScreenMode.Windowed;
            set => fullScreenMode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, bool fullscreen) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        public static void SetResolution(int width, int height, FullScreenMode mode)
        {
            pendingResolution = new Resolution { width = width, height = height, refreshRate = currentResolution.refreshRate };
            pendingMode = mode;
        }

        /// <summary>Applies the switches asked for this frame; like Unity, the player keeps the window's
        /// size and mode in PlayerPrefs, so the next run starts with them.</summary>
        internal static void EndOfFrame()
        {
            if (pendingResolution == null && pendingMode == null) return;
            currentResolution = pendingResolution ?? currentResolution;
            mode = pendingMode ?? mode;
            pendingResolution = null;
            pendingMode = null;
            PlayerPrefs.SetInt("Screenmanager Resolution Width", currentResolution.width);
            PlayerPrefs.SetInt("Screenmanager Resolution Height", currentResolution.height);
            PlayerPrefs.SetInt("Screenmanager Fullscreen mode", (int)mode);
        }

        internal static void Reset()
        {
            currentResolution = new Resolution
            {
                width = PlayerPrefs.GetInt("Screenmanager Resolution Width", modes[2].width),
                height = PlayerPrefs.GetInt("Screenmanager Resolution Height", modes[2].height),
                refreshRate = modes[2].refreshRate,
            };
            mode = (FullScreenMode)PlayerPrefs.GetInt("Screenmanager Fullscreen mode", (int)FullScreenMode.FullScreenWindow);
            pendingResolution = null;
            pendingMode = null;
        }
    }

    public static class QualitySettings
    {
        static int level = 3;

        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored here; in Unity it decides whether changes that can
        /// stall, such as anti-aliasing, are applied at once.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        internal static void Reset() => level = 3;
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    /// <summary>Host side: SetKey and SetMouseButton hold the state that GetKey and GetMouseButton
    /// read. Keys are named as InControl names them.</summary>
    public static class Input
    {
        static readonly HashSet<string> keys = new HashSet<string>();
        /// <summary>
        /// Only buttons 0 and 1 exist here, so GetMouseButton(2) throws IndexOutOfRangeException,
        /// while Unity reads the middle button for 2.
        /// </summary>
        static readonly bool[] mouseButtons = new bool[2];

        public static bool GetKey(KeyCode key) => GetKey(key.ToString());
        public static bool GetKey(string name) => keys.Contains(name);
        public static bool GetMouseButton(int button) => mouseButtons[button];

        public static void SetKey(string name, bool down)
        {
            if (down) keys.Add(name);
            else keys.Remove(name);
        }

        public static void SetMouseButton(int button, bool down) => mouseButtons[button] = down;

        internal static void Reset()
        {
            keys.Clear();
            Array.Clear(mouseButtons);
        }
    }

    public enum KeyCode
    {
        None, Escape
    }

    /// <summary>
    /// Empty in this stub, so none of Unity's Random members, such as Range or value, exists here.
    /// </summary>
    public static class Random
    {
    }
}
