// Stand-in for the Unity engine (UnityEngine): time, saved preferences, the device and the app, logging.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
    }

    /// <summary>Saved preferences, kept in memory for the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static int GetInt(string key) { return values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static string identifier = "com.example.catgame";
        public static bool isEditor { get { return false; } }
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate;
        internal static bool quitRequested;
        /// <summary>
        /// Only sets a flag for the host to read, whereas Unity closes the running player here.
        /// </summary>
        public static void Quit() { quitRequested = true; }
        /// <summary>
        /// Only logs the text, whereas Unity opens it in the default handler.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Handheld
    {
        public static void Vibrate() { Debug.Log("Vibrate"); }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        /// <summary>
        /// Returns true for as long as the key stays in the set, whereas Unity reports true only in
        /// the frame the key goes down.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key); }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets() { }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Write("ERROR " + message); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

        static void Write(string line)
        {
            lock (EngineHost.Log) EngineHost.Log.Add(line);
            if (EngineHost.Echo) Console.WriteLine(line);
        }
    }
}
