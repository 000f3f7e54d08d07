// Stand-in for the Unity engine: console log, device id, saved preferences, pointer input, camera
// and 2D hit tests. No rendering and no physics simulation: only what the game's code reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

        public static void LogException(Exception exception) { Console.Error.WriteLine(exception); }
    }

    public static class SystemInfo
    {
        private static string id;

        /// <summary>A stable id of this machine: a hash of its machine id, or of its name where there is none.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (id == null)
                {
                    string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                    using (SHA1 sha = SHA1.Create())
                        id = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
                }
                return id;
            }
        }
    }

    /// <summary>Preferences kept in a JSON file beside the build, written on every change, so a save outlives the run.</summary>
    public static class PlayerPrefs
    {
        public static string FilePath = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return values;
            }
        }

        private static string Get(string key, char kind)
        {
            string v;
            return Values.TryGetValue(key, out v) && v.Length > 0 && v[0] == kind ? v.Substring(2) : null;
        }

        private static void Set(string key, char kind, string value)
        {
            Values[key] = kind + ":" + value;
            Save();
        }

        public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }

        public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }

        public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }

        public static void SetString(string key, string value) { Set(key, 's', value); }

        public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }

        public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) { Values.Remove(key); Save(); }

        public static void DeleteAll() { Values.Clear(); Save(); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    /// <summary>The pointer: set by the host (or a test) with SetMouse, read by the game.</summary>
    public static class Input
    {
        private static readonly bool[] buttons = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static void SetMouse(Vector3 position, bool leftDown)
        {
            mousePosition = position;
            buttons[0] = leftDown;
        }

        public static bool GetMouseButton(int button) { return buttons[button]; }
    }

    /// <summary>An orthographic camera: world units per pixel are 2 * orthographicSize / pixelHeight.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1080;
        public int pixelHeight = 1920;

        public static Camera main { get { return GameObject.All.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Camera>()).FirstOrDefault(c => c.enabled); } }

        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        private float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - pixelWidth / 2f) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + pixelWidth / 2f, (p.y - c.y) / UnitsPerPixel + pixelHeight / 2f, p.z - c.z);
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = Vector2.one;

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position + (Vector3)offset, new Vector3(size.x * s.x, size.y * s.y, 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>With a zero direction: every enabled collider whose box holds the point, the front-most (lowest z) first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            return GameObject.All.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<Collider2D>())
                .Where(c => c.enabled && c.bounds.Contains(origin))
                .OrderBy(c => c.transform.position.z)
                .Select(c => new RaycastHit2D { collider = c }).ToArray();
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
    }

    /// <summary>No network here: every request ends at once with an error.</summary>
    public class WWW : IDisposable
    {
        public readonly string url;

        public WWW(string url) { this.url = url; }

        public bool isDone { get { return true; } }

        public string error { get { return "Cannot connect to " + url + ": no network here"; } }

        public string text { get { return ""; } }

        public void Dispose() { }
    }
}
