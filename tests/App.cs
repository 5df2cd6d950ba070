/*
 * Each test runs the app from a clean start. Launch resets statics that outlive a scene, such as
 * scene flags, mutes, ad state, owned purchases, scheduled notifications and the random seed, then
 * hands an optional remote-config path to Host.Launch. Run feeds script lines to Host.Execute in
 * order. The getters then search EngineHost's live objects by component and name to read back what
 * the app shows. Because all of this is static and shared, the assembly attribute turns off
 * parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the app as a new process would and reads what it shows.</summary>
public static class App
{
    /// <summary>
    /// Launch must come before Run or any getter. The fixed default seed makes enemy counts and
    /// names repeat from run to run. A null remoteConfig is passed on to Host.Launch unchanged.
    /// </summary>
    public static void Launch(int seed = 1, string remoteConfig = null)
    {
        // These statics keep the last test's values across launches, so each one is put back to
        // its starting value here. Reflection reaches fields that may not be public.
        SetStatic(typeof(SceneController), "isReset", false);
        SceneController.isMuteMusic = false;
        SceneController.isMuteSound = false;
        SetStatic(typeof(FacebookLoadAds), "ntry", 0);
        // A fresh ad object, so state left on the previous test's instance isn't carried over.
        SetStatic(typeof(RewardBasedVideoAd), "instance", new RewardBasedVideoAd());
        // By default a video is ready and is watched to the end. Tests that need another outcome
        // overwrite these after Launch.
        Advertisement.ready = true;
        Advertisement.result = ShowResult.Finished;
        UnityPurchasing.Owned.Clear();
        NotificationManager.Scheduled.Clear();
        UnityEngine.Random.InitState(seed);
        EngineHost.Echo = false;
        Host.Launch(remoteConfig);
    }

    static void SetStatic(Type type, string field, object value)
    {
        // GetField returns null for a name it can't find, so a renamed field makes Launch throw a
        // NullReferenceException here.
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    public static void Run(params string[] lines)
    {
        // The bool that Execute returns is dropped. Tests that need it, such as the back-button
        // test, call Host.Execute themselves.
        foreach (string line in lines) Host.Execute(line);
    }

    public static T Get<T>(string objectName = null) where T : Component
    {
        // Returns the first match in the order Objects yields them. With no name, that is the
        // first object carrying T at all. Returns null when nothing matches.
        foreach (GameObject g in EngineHost.Objects())
        {
            T c = g.GetComponent<T>();
            if (c != null && (objectName == null || g.name == objectName)) return c;
        }
        return null;
    }

    public static T Field<T>(object target, string name)
    {
        // Reads an instance field even if it is private. The cast throws InvalidCastException if T
        // doesn't match the field's type.
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    public static string Text(string objectName) { return Get<Text>(objectName).text; }
    public static SceneController Scene { get { return Get<SceneController>(); } }
    public static GameManager Manager { get { return Get<GameManager>(); } }
    /// <summary>
    /// The pool's own list, not a copy, so a later read of Count sees enemies removed since.
    /// </summary>
    public static List<GameObject> Enemies { get { return Manager.enemyPool.listUsed; } }
    public static List<string> NameTags
    {
        get
        {
            // The tag text comes from the first child of each active object with EnemyName. An
            // object like that without a Text child there makes this throw.
            return EngineHost.Objects().Where(g => g.activeInHierarchy && g.GetComponent<EnemyName>() != null)
                .Select(g => g.transform.GetChild(0).GetComponent<Text>().text).ToList();
        }
    }

    /// <summary>Starts with the remote config serving the example's values changed by edit.</summary>
    public static void LaunchWithConfig(Func<string, string> edit, int seed = 1)
    {
        // The file is read from beside the test binaries, edited, and written to one fixed temp
        // name that each call overwrites. The wait lets the config reach the app before the test
        // goes on.
        string served = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "remote_config.json"));
        string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "remote_config_test.json");
        System.IO.File.WriteAllText(file, edit(served));
        Launch(seed, file);
        Run("wait 1");
    }

    public static void LaunchWithEnemies(int min, int max)
    {
        // Replace matches exact text, so if the spacing in the JSON changes the edit silently does
        // nothing and the served counts stay. For example, (1, 2) serves min 1 and max 2.
        LaunchWithConfig(c => c.Replace("\"max_enemy\": 16", "\"max_enemy\": " + max).Replace("\"min_enemy\": 8", "\"min_enemy\": " + min));
    }

    /// <summary>Half the width of the arena's floor now.</summary>
    public static float ArenaHalfWidth
    {
        get
        {
            // First throws if no active object is named Ground.
            GameObject floor = EngineHost.Objects().First(g => g.name == "Ground" && g.activeInHierarchy);
            // Combines the parent's x scale, the floor's x scale and the collider width, then
            // halves it. For example, 2 × 5 × 1 / 2 = 5 units from the centre to an edge.
            return floor.transform.parent.localScale.x * floor.transform.localScale.x * floor.GetComponent<BoxCollider>().size.x / 2;
        }
    }

    public static void Place(GameObject ball, float x, float z)
    {
        // Zeroing the velocity keeps a moved ball from carrying on with its old motion.
        ball.transform.position = new Vector3(x, 0.5f, z);
        ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }

    public static GameObject Player { get { return Scene.Player; } }

    /// <summary>The player's heading in degrees from +z toward +x.</summary>
    public static float Heading { get { return Yaw(Player.transform); } }
    /// <summary>Where t faces, in degrees from +z toward +x.</summary>
    public static float Yaw(Transform t) { Vector3 f = t.forward; return (float)(Math.Atan2(f.x, f.z) * 180 / Math.PI); }
    public static Infomation Info(GameObject ball) { return ball.GetComponent<Infomation>(); }

    /// <summary>
    /// Searches only direct children and returns the first whose name matches, or null.
    /// </summary>
    public static Transform Find(this Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
            if (parent.GetChild(i).name == name) return parent.GetChild(i);
        return null;
    }

    /// <summary>
    /// A substring match against every log line. Errors keeps only lines that begin with "ERROR".
    /// </summary>
    public static bool Logged(string part) { return EngineHost.Log.Any(l => l.Contains(part)); }
    public static IEnumerable<string> Errors { get { return EngineHost.Log.Where(l => l.StartsWith("ERROR")); } }
}
