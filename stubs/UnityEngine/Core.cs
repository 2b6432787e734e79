// Stand-in for Unity's runtime services (UnityEngine.CoreModule): Time, Input (driven by the
// console), Application as the Android player, Screen, Debug (to standard output), Resources,
// SystemInfo's battery, Cursor, AudioListener, ScreenCapture (a blank PNG) and WWW over files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is always the fixed 1/60 second times timeScale, even when real frames run late.
        /// Unity measures each frame's real duration, capped by Time.maximumDeltaTime, and returns
        /// fixedDeltaTime inside FixedUpdate.
        /// </summary>
        public static float deltaTime => Engine.FrameDelta * Engine.s_TimeScale;
        public static float time => Engine.s_Time;
        public static float unscaledTime => Engine.s_UnscaledTime;
        public static float timeScale
        {
            get { return Engine.s_TimeScale; }
            set { Engine.s_TimeScale = value < 0 ? 0 : value; }
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Keys and the mouse as the console presses them; no joystick, no touch screen.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, float> s_Until = new Dictionary<KeyCode, float>();
        static readonly List<KeyValuePair<KeyCode, float>> s_Presses = new List<KeyValuePair<KeyCode, float>>();
        static readonly List<Vector2> s_Clicks = new List<Vector2>();
        static bool s_MouseDown, s_MouseUp, s_MouseHeld;
        static Vector3 s_Mouse;

        /// <summary>Presses a key at the next frame, held for that many seconds, else for one frame.</summary>
        public static void Press(KeyCode key, float seconds = 0f)
        {
            lock (s_Presses) s_Presses.Add(new KeyValuePair<KeyCode, float>(key, seconds));
        }

        /// <summary>Mouse button 0 goes down at the next frame at that screen point, and up at the one after.</summary>
        public static void Click(float x, float y)
        {
            lock (s_Presses) s_Clicks.Add(new Vector2(x, y));
        }

        internal static void Reset()
        {
            s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Until.Clear();
            s_MouseDown = s_MouseUp = s_MouseHeld = false;
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            float now = Engine.s_UnscaledTime;
            foreach (KeyCode k in s_Held.ToArray())
            {
                if (s_Until[k] > now - Engine.FrameDelta / 2) continue;
                s_Held.Remove(k);
                s_Up.Add(k);
            }
            s_MouseDown = false;
            s_MouseUp = s_MouseHeld;
            s_MouseHeld = false;
            lock (s_Presses)
            {
                foreach (var p in s_Presses)
                {
                    if (s_Held.Contains(p.Key)) s_Up.Remove(p.Key);
                    else s_Down.Add(p.Key);
                    s_Held.Add(p.Key);
                    s_Until[p.Key] = now + Math.Max(0f, p.Value - Engine.FrameDelta);
                }
                s_Presses.Clear();
                if (s_Clicks.Count > 0 && !s_MouseUp)
                {
                    s_Mouse = new Vector3(s_Clicks[0].x, s_Clicks[0].y, 0);
                    s_Clicks.RemoveAt(0);
                    s_MouseDown = s_MouseHeld = true;
                }
            }
        }

        /// <summary>This frame's key events, in the order OnGUI gets them.</summary>
        internal static IEnumerable<Event> KeyEvents() =>
            s_Down.Select(k => new Event(EventType.KeyDown, k)).Concat(s_Up.Select(k => new Event(EventType.KeyUp, k))).ToArray();

        public static bool GetKey(KeyCode key) => s_Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);
        /// <summary>Axes come from a joystick, and the cabinet stand-in has none.</summary>
        public static float GetAxis(string axisName) => 0f;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_MouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_MouseUp;
        public static Vector3 mousePosition => s_Mouse;
        public static Touch[] touches => new Touch[0];
        public static int touchCount => 0;
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// This is Android whatever the host, so code that branches on the platform always takes
        /// its Android path here. Unity reports the platform it actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        /// <summary>
        /// The value is only stored, and frames always run at 60 a second (Engine.FrameDelta).
        /// Unity's player paces its frames by this value.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        static string s_Root;
        /// <summary>The repository: the nearest folder above the program that holds StreamingAssets.</summary>
        internal static string Root
        {
            get
            {
                if (s_Root != null) return s_Root;
                for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "StreamingAssets"))) return s_Root = d.FullName;
                return s_Root = Directory.GetCurrentDirectory();
            }
        }
        public static string streamingAssetsPath => Path.Combine(Root, "StreamingAssets");
        public static string dataPath => Path.Combine(Root, "Data");
        /// <summary>As on Android: the package's folder on external storage, made at first use.</summary>
        public static string persistentDataPath => Directory.CreateDirectory("/mnt/sdcard/Android/data/" + AndroidSide.AndroidSystem.PackageName + "/files").FullName;

        public static void Quit() => Engine.RequestQuit();

        internal static void Log(LogType type, string condition, string stackTrace)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ";
            Engine.Print(prefix + condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Application.Log(LogType.Log, Text(message), Environment.StackTrace);
        public static void LogWarning(object message) => Application.Log(LogType.Warning, Text(message), Environment.StackTrace);
        public static void LogError(object message) => Application.Log(LogType.Error, Text(message), Environment.StackTrace);
        /// <summary>The exception on standard output; its stack trace goes to standard error.</summary>
        public static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
            Application.Log(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace ?? "");
        }
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class Screen
    {
        public static int width { get; private set; } = 832;
        public static int height { get; private set; } = 520;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public enum BatteryStatus { Unknown, Charging, Discharging, NotCharging, Full }

    /// <summary>The battery from /sys/class/power_supply where present, else unknown, until the console sets it.</summary>
    public static class SystemInfo
    {
        static float? s_Level;
        static BatteryStatus? s_Status;

        public static void SetBattery(float level, BatteryStatus status)
        {
            s_Level = level;
            s_Status = status;
        }

        static string Battery(string file)
        {
            try
            {
                foreach (string dir in Directory.GetDirectories("/sys/class/power_supply"))
                    if (File.Exists(Path.Combine(dir, "capacity")) && File.Exists(Path.Combine(dir, file)))
                        return File.ReadAllText(Path.Combine(dir, file)).Trim();
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return null;
        }

        public static float batteryLevel
        {
            get
            {
                if (s_Level.HasValue) return s_Level.Value;
                return int.TryParse(Battery("capacity"), out int c) ? c / 100f : -1f;
            }
        }

        public static BatteryStatus batteryStatus
        {
            get
            {
                if (s_Status.HasValue) return s_Status.Value;
                switch (Battery("status"))
                {
                    case "Charging": return BatteryStatus.Charging;
                    case "Discharging": return BatteryStatus.Discharging;
                    case "Not charging": return BatteryStatus.NotCharging;
                    case "Full": return BatteryStatus.Full;
                    default: return BatteryStatus.Unknown;
                }
            }
        }

    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank PNG of the screen's size; a relative name is taken from persistentDataPath, as on Android.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var tex = new Texture2D(Screen.width, Screen.height);
            string path = Path.GetFullPath(Path.Combine(Application.persistentDataPath, filename));
            // The file exists as soon as the call returns, and a log line is printed. Unity takes
            // the capture later in the frame and writes the file afterwards without logging.
            File.WriteAllBytes(path, tex.EncodeToPNG());
            Debug.Log("Screenshot written: " + path);
        }
    }

    /// <summary>Reads a local file or file:// URL at once; done from the next frame.</summary>
    public class WWW
    {
        readonly byte[] m_Bytes;
        public WWW(string url)
        {
            this.url = url;
            // Only files are read, and any other URL is taken as a path on disk. Unity's WWW
            // fetches such a URL over the network.
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            try { m_Bytes = File.ReadAllBytes(path); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = e.Message;
                m_Bytes = new byte[0];
            }
        }
        public string url { get; }
        public string error { get; }
        public bool isDone => true;
        public byte[] bytes => m_Bytes;
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
    }

    /// <summary>Assets by path: those the host registers (prefabs, objects), then files under Resources/.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static void Register(string path, Object asset) => s_Assets[path] = asset;

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (s_Assets.TryGetValue(path, out Object registered) && type.IsInstanceOfType(registered)) return registered;
            string key = path + "|" + type.Name;
            if (s_Loaded.TryGetValue(key, out Object cached)) return cached;
            Object loaded = FromFile(path, type);
            if (loaded != null) s_Loaded[key] = loaded;
            return loaded;
        }

        /// <summary>
        /// Only registered assets are listed, not files under Resources/. Unity's LoadAll also
        /// loads the asset files in that folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object =>
            s_Assets.Where(a => a.Key.StartsWith(path.TrimEnd('/') + "/") && a.Value is T).OrderBy(a => a.Key).Select(a => (T)a.Value).ToArray();

        /// <summary>
        /// The operation is done at once and frees nothing, where Unity unloads unreferenced
        /// assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Done = true };

        static Object FromFile(string path, Type type)
        {
            string dir = Path.Combine(Application.Root, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*").OrderBy(f => f))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                if (ext == ".wav" && type.IsAssignableFrom(typeof(AudioClip))) return AudioClip.FromWav(name, File.ReadAllBytes(file));
                if (ext == ".png" && type.IsAssignableFrom(typeof(Texture2D)))
                {
                    var t = new Texture2D(2, 2) { name = name };
                    t.LoadImage(File.ReadAllBytes(file));
                    return t;
                }
                if (ext == ".png" && type == typeof(Sprite))
                {
                    var t = new Texture2D(2, 2) { name = name };
                    t.LoadImage(File.ReadAllBytes(file));
                    return Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0.5f, 0.5f));
                }
                if ((ext == ".txt" || ext == ".json" || ext == ".bytes") && type.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            return null;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        RightCommand = 309, LeftCommand = 310, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }
}
