// Stand-in for Unity's engine services (application, time, input, prefs, logging, resources)
// and its asset types: called members only, kept on this machine's disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string productName { get { return "Sanguo"; } }

        /// <summary>The folder named by PERSISTENT_DATA_PATH, else one under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".sanguo");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            Console.WriteLine(condition);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Log(message?.ToString(), "", LogType.Log); }
        public static void LogError(object message) { Application.Log(message?.ToString(), "", LogType.Error); }
        public static void LogException(Exception e) { Application.Log(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }
    }

    public static class Time
    {
        /// <summary>
        /// Starts at one sixtieth of a second and changes only through the internal setter, while
        /// Unity measures how long each frame really took.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 60;
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is a fixed 1280 by 720, while Unity reports the real window or display size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    /// <summary>Keys are held for one frame by the player's "key" command.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
    }

    /// <summary>Preferences kept in a file in the persistent data folder.</summary>
    public static class PlayerPrefs
    {
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Read()
        {
            if (!File.Exists(FilePath)) return new Dictionary<string, string>();
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath));
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Read().TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Read();
            prefs[key] = value;
            // The file is rewritten at once on every set, while Unity keeps prefs in memory and
            // writes them on PlayerPrefs.Save or when the application quits.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    public static class SystemInfo
    {
        /// <summary>An id made once and kept in the persistent data folder: one per data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string file = Path.Combine(Application.persistentDataPath, "device_id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Resources
    {
        /// <summary>
        /// The type argument is ignored: a GameObject prefab or null comes back, while Unity
        /// returns only an asset of the asked type.
        /// </summary>
        public static Object Load(string path, Type type) { return Prefab.Load(path); }
    }

    public class Camera : Behaviour
    {
        [SerializeField] public float orthographicSize = 5;
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField] public Camera worldCamera { get; set; }
    }

    /// <summary>Art is a blank placeholder carrying its name.</summary>
    public class Sprite : Object
    {
        internal Sprite(string name) { this.name = name; }
        /// <summary>
        /// Rect and pivot are ignored and the sprite carries only the texture's name, while Unity
        /// cuts the sprite from that rect of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture.name); }
    }

    public class Texture : Object
    {
        public Texture(string name) { this.name = name; }
    }

    public class Texture2D : Texture
    {
        public static readonly Texture2D whiteTexture = new Texture2D("white");
        Texture2D(string name) : base(name) { }
    }

    public class AnimationCurve { }
}
