// Stand-in for the Unity engine (not here, not rebuilt): math, time, input, camera, resources, files and sound,
// only the members the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var delta = target - current;
            var distance = delta.magnitude;
            return distance <= maxDistanceDelta || distance == 0 ? target : current + delta * (maxDistanceDelta / distance);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>A rotation kept as its Euler angles; it is stored, not applied to positions.</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        /// <summary>
        /// The angles are stored as given, so -90 reads back as -90; Unity's eulerAngles reads back
        /// within 0 to 360 (270).
        /// </summary>
        public static Quaternion Euler(Vector3 euler) => new Quaternion { eulerAngles = euler };
        public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Rad2Deg = 57.29578f;
        public static float Abs(float f) => Math.Abs(f);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// Logs go to standard error rather than to Unity's console and log file.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    /// <summary>Game time: the host steps frames of 0.02 s; there is no wall clock.</summary>
    public static class Time
    {
        /// <summary>
        /// Time comes from the frame count (frame 50 gives 1 s), not from elapsed time; deltaTime
        /// is fixed, while Unity's varies per frame.
        /// </summary>
        public static float time => StandIn.frame * 0.02f;
        public static float deltaTime => 0.02f;
    }

    public static class Input
    {
        public static Vector3 mousePosition => StandIn.mouse;
        /// <summary>
        /// Only the left button can ever read as pressed; Unity reports the other buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && StandIn.pressed;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Unity's Camera.main gives null when no camera is tagged MainCamera; here one is always
        /// made.
        /// </summary>
        static Camera main_;
        /// <summary>One camera object, made on first use.</summary>
        public static Camera main => main_ ? main_ : main_ = new GameObject("Main Camera").AddComponent<Camera>();
        /// <summary>Screen point = world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        internal static void Forget() => main_ = null;
    }

    public static class Application
    {
        /// <summary>Set by the host.</summary>
        public static string persistentDataPath { get; set; } = ".";
    }

    /// <summary>Strings kept in a file in persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Load() => System.IO.File.Exists(File)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(System.IO.File.ReadAllText(File))
            : new Dictionary<string, string>();

        public static string GetString(string key) => Load().TryGetValue(key, out var value) ? value : "";

        /// <summary>
        /// Each SetString writes the file at once; Unity writes PlayerPrefs to disk on quit or on
        /// PlayerPrefs.Save.
        /// </summary>
        public static void SetString(string key, string value)
        {
            var prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonSerializer.Serialize(prefs));
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
        public override string ToString() => text;
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    /// <summary>Plays nothing: no sound ships.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    /// <summary>Files under Resources/ in the output folder; only text ships, as TextAsset.</summary>
    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            if (!type.IsAssignableFrom(typeof(TextAsset)) || !Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = Path.GetFileName(full), text = System.IO.File.ReadAllText(file) };
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}
