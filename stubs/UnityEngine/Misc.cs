// Stand-in for Unity: Camera, LayerMask, Debug, Application, PlayerPrefs (file-backed), the inspector attributes,
// SceneManager (UnityEngine.SceneManagement) and EventSystem (UnityEngine.EventSystems).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates a handful of Unity engine classes: inspector attributes, a camera projection, the
    /// built-in layer names, logging, quit, URL and scene requests that are printed and recorded
    /// instead of acted on, PlayerPrefs kept as JSON, and an event system tracking its current
    /// instance.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    /// <summary>AddComponent adds the named components first when the object lacks them.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type[] types;

        /// <summary>
        /// Only one required type per attribute here, unlike Unity, which also has constructors
        /// taking two or three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineCore.components)
                {
                    if (c is Camera camera && camera.m_Live && !camera.m_Destroyed && camera.gameObject.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        private float halfHeightAt(float distance)
        {
            return orthographic ? orthographicSize : distance * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
        }

        /// <summary>Screen pixels (origin bottom left) and z = distance in front of the camera, to world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = halfHeightAt(position.z);
            Vector3 offset = new Vector3(
                (position.x / Screen.width * 2f - 1f) * halfHeight * aspect,
                (position.y / Screen.height * 2f - 1f) * halfHeight,
                position.z);
            return transform.position + transform.rotation * offset;
        }

        /// <summary>World space to screen pixels; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 offset = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = halfHeightAt(offset.z);
            return new Vector3(
                (offset.x / (halfHeight * aspect) + 1f) / 2f * Screen.width,
                (offset.y / halfHeight + 1f) / 2f * Screen.height,
                offset.z);
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        static LayerMask() { reset(); }

        /// <summary>The layer's index, or -1 for an undefined name.</summary>
        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(names, layerName);
        }

        internal static void reset()
        {
            Array.Clear(names, 0, names.Length);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { EngineHost.Print("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Print("Error: " + message); }
        public static void LogException(Exception exception) { EngineHost.Print("Exception: " + exception); }
    }

    public static class Application
    {
        public static bool quitRequested;
        public static List<string> openedUrls = new List<string>();

        /// <summary>
        /// Only sets quitRequested and prints a line; Unity closes the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            EngineHost.Print("Application.Quit");
        }

        /// <summary>
        /// The URL is recorded and printed but never opened, unlike Unity.
        /// </summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            EngineHost.Print("Application.OpenURL: " + url);
        }
    }

    /// <summary>Ints, floats and strings by key, kept in a file given with Load; every change writes the file.</summary>
    public static class PlayerPrefs
    {
        private static string path;
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        private static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>();

        /// <summary>Sets the backing file and reads it (a missing file means no keys).</summary>
        public static void Load(string filePath)
        {
            path = filePath;
            ints.Clear();
            floats.Clear();
            strings.Clear();
            if (!File.Exists(filePath)) return;
            Dictionary<string, string[]> entries = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(filePath));
            foreach (KeyValuePair<string, string[]> entry in entries)
            {
                string type = entry.Value[0], text = entry.Value[1];
                if (type == "int") ints[entry.Key] = int.Parse(text, CultureInfo.InvariantCulture);
                else if (type == "float") floats[entry.Key] = float.Parse(text, CultureInfo.InvariantCulture);
                else strings[entry.Key] = text;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { string v; return strings.TryGetValue(key, out v) ? v : defaultValue; }

        /// <summary>
        /// Each set rewrites the whole file at once, whereas Unity keeps changes in memory until
        /// Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { remove(key); ints[key] = value; Save(); }
        public static void SetString(string key, string value) { remove(key); strings[key] = value; Save(); }

        public static void Save()
        {
            if (path == null) return;
            Dictionary<string, string[]> entries = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, int> e in ints) entries[e.Key] = new[] { "int", e.Value.ToString(CultureInfo.InvariantCulture) };
            foreach (KeyValuePair<string, float> e in floats) entries[e.Key] = new[] { "float", e.Value.ToString("R", CultureInfo.InvariantCulture) };
            foreach (KeyValuePair<string, string> e in strings) entries[e.Key] = new[] { "string", e.Value };
            string directory = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            File.WriteAllText(path, JsonSerializer.Serialize(entries));
        }

        private static void remove(string key)
        {
            ints.Remove(key);
            floats.Remove(key);
            strings.Remove(key);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Null until LoadScene is called.</summary>
        public static string requestedScene;

        /// <summary>
        /// Only records the name and prints it; no scene is loaded, unlike Unity.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            requestedScene = sceneName;
            EngineHost.Print("SceneManager.LoadScene: " + sceneName);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        [SerializeField] private int m_DragThreshold = 10;

        /// <summary>Set by the first EventSystem to be enabled.</summary>
        public static EventSystem current { get; set; }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

        /// <summary>What the host says through EngineHost.PointerOverUi.</summary>
        public bool IsPointerOverGameObject() { return EngineHost.PointerOverUi; }

        internal override void EngineEnable() { if (current == null) current = this; }

        /// <summary>
        /// Disabling the current system leaves current null even when another is enabled, whereas
        /// Unity falls back to the next enabled EventSystem.
        /// </summary>
        internal override void EngineDisable() { if (ReferenceEquals(current, this)) current = null; }
    }
}
