// The host's part: starts the game on the stand-in engine and turns typed lines into the user's input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Firebase.RemoteConfig;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the app from a console. Launch clears the engine host, sets the remote-config file,
/// registers both scene builders and loads scene 0 and then scene 1. Main echoes each typed line
/// into Execute until input ends or Execute returns false. Execute acts on the first word and moves
/// the engine on a frame after taps, drags, typing and resume, so their effect is visible. Tap
/// turns "Type.Method" into a reflected call on a component chosen by Find. ScreenText walks every
/// active object to print what is on screen.
/// </summary>
public static class Host
{
    public const string Help = "commands: wait S | tap Type.Method [args] | drag DX DY | type NAME | back | pause | resume | screen | quit";

    /// <summary>A fresh start of the app: scene 0 (services), then scene 1 (the game) additively.</summary>
    public static void Launch(string remoteConfigFile = null)
    {
        EngineHost.Reset();
        // The served file is set before either scene is built or loaded; with no argument it is
        // remote_config.json next to the executable.
        FirebaseRemoteConfig.ServedFile = remoteConfigFile ?? Path.Combine(AppContext.BaseDirectory, "remote_config.json");
        EngineHost.Scene(0, Scenes.BuildServices);
        EngineHost.Scene(1, Scenes.BuildGame);
        EngineHost.Load(0);
        EngineHost.Load(1);
    }

    public static void Main()
    {
        Launch();
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            // Execute returns false for "quit" and once EngineHost.Quit is set, so the loop stops
            // before reading another line.
            if (!Execute(line)) break;
        }
        Console.WriteLine("bye");
    }

    /// <summary>Runs one typed line; false once the app quits.</summary>
    public static bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        // rest keeps everything after the first word with its inner spaces, so "type Tom Cat" puts
        // "Tom Cat" in the field.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            // A missing second word makes Number return 0.
            case "wait": EngineHost.Run(Number(words, 1)); break;
            case "tap": Tap(words); EngineHost.Frame(); break;
            case "drag":
                // Integer division: a width of 1081 gives a centre x of 540. "drag 100 0" drags
                // from the centre to 100 pixels to its right.
                Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
                EasyTouch.Drag(center, center + new Vector2(Number(words, 1), Number(words, 2)));
                EngineHost.Frame();
                break;
            case "type":
                // The predicate accepts every InputField, so this takes the first active one, or
                // else the first inactive one; with none, only the frame runs.
                InputField field = Find<InputField>(c => true);
                if (field != null) field.text = rest;
                EngineHost.Frame();
                break;
            // back and pause do not add a frame of their own; resume does.
            case "back": EngineHost.Press(KeyCode.Escape); break;
            case "pause": EngineHost.Pause(true); break;
            case "resume": EngineHost.Pause(false); EngineHost.Frame(); break;
            case "screen": Console.Write(ScreenText()); break;
            case "quit": return false;
            default: Console.WriteLine(Help); break;
        }
        return !EngineHost.Quit;
    }

    static float Number(string[] words, int i)
    {
        // A word that is not a number makes float.Parse throw a FormatException out of Execute.
        return words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : 0;
    }

    static T Find<T>(Func<T, bool> which) where T : Component
    {
        // The first match on an object active in the hierarchy wins. Failing that, the first match
        // seen at all is returned, or null. Order follows EngineHost.Objects, then
        // EngineHost.Components.
        T any = null;
        foreach (GameObject g in EngineHost.Objects())
            foreach (Component found in EngineHost.Components(g))
            {
                if (!(found is T c) || !which(c)) continue;
                if (g.activeInHierarchy) return c;
                any = any ?? c;
            }
        return any;
    }

    /// <summary>
    /// A button wired to Type.Method; for a shop item the group and slot pick the item. A static method or
    /// property (no button reaches it) is called as it is, and what it returns is printed.
    /// </summary>
    static void Tap(string[] words)
    {
        string[] handler = words.Length > 1 ? words[1].Split('.') : new string[0];
        // A name with more or fewer than one dot leaves type null, which ends in "no handler". The
        // type is looked up in the assembly that holds SceneController.
        Type type = handler.Length == 2 ? typeof(SceneController).Assembly.GetType(handler[0]) : null;
        // Public methods, instance or static, are tried first. After that, the getter of a public
        // static property, so "tap Type.Property" prints its value.
        MethodInfo method = type?.GetMethod(handler[1], BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            ?? type?.GetProperty(handler[1], BindingFlags.Static | BindingFlags.Public)?.GetMethod;
        if (method == null)
        {
            Console.WriteLine("no handler " + (words.Length > 1 ? words[1] : ""));
            return;
        }
        string[] args = words.Skip(2).ToArray();
        Component target;
        // For a shop item, words 2 and 3 pick the active item whose index is (group, slot). "tap
        // ItemController.M 1 2" taps the item at (1, 2), and M then gets only default arguments.
        if (type == typeof(ItemController))
        {
            Vector2 slot = new Vector2(Number(words, 2), Number(words, 3));
            target = Find<ItemController>(i => i.gameObject.activeInHierarchy && i.index.x == slot.x && i.index.y == slot.y);
            args = new string[0];
        }
        else target = method.IsStatic ? null : Find<Component>(c => type.IsInstanceOfType(c));
        // A static method runs with a null target; an instance method needs a component found
        // above.
        if (target == null && !method.IsStatic)
        {
            Console.WriteLine("nothing to tap for " + words[1]);
            return;
        }
        ParameterInfo[] ps = method.GetParameters();
        object[] values = new object[ps.Length];
        // Missing arguments get their type's default (0, false or null). A TimeSpan is read with
        // TimeSpan.Parse, and anything else goes through Convert.ChangeType in the invariant
        // culture. For M(int a, float b), "tap T.M 3" passes a = 3, b = 0.
        for (int i = 0; i < ps.Length; i++)
            values[i] = i >= args.Length ? (ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null)
                : ps[i].ParameterType == typeof(TimeSpan) ? TimeSpan.Parse(args[i], CultureInfo.InvariantCulture)
                : Convert.ChangeType(args[i], ps[i].ParameterType, CultureInfo.InvariantCulture);
        object result = EngineHost.Call(target, method, values);
        if (method.ReturnType != typeof(void)) Console.WriteLine(words[1] + " = " + result);
    }

    /// <summary>
    /// Every active Text (with its screen position when it follows a ball), fill, sprite, field, last animator
    /// trigger and GUI label, the cats' and worn accessories' materials, the main camera's field of view and the balls.
    /// </summary>
    public static string ScreenText()
    {
        StringBuilder sb = new StringBuilder("== screen ==\n");
        foreach (GameObject g in EngineHost.Objects())
        {
            if (!g.activeInHierarchy) continue;
            // The path shows only the direct parent, as in "Panel/Rank".
            string path = (g.transform.parent != null ? g.transform.parent.gameObject.name + "/" : "") + g.name;
            Text text = g.GetComponent<Text>();
            if (text != null && text.text != "")
            {
                Vector3 p = g.transform.position;
                // A Text whose parent has EnemyName is a name tag that follows a ball. Its
                // position is added in whole units, as in " @(3, -2)".
                string at = g.transform.parent.GetComponent<EnemyName>() != null ? string.Format(" @({0:0}, {1:0})", p.x, p.y) : "";
                sb.AppendLine("text " + path + ": " + text.text + at);
            }
            Image image = g.GetComponent<Image>();
            // Only objects whose names end in "Fill" report a fill amount, with two decimals.
            if (image != null && g.name.EndsWith("Fill")) sb.AppendLine(string.Format("fill {0}: {1:0.00}", path, image.fillAmount));
            if (image != null && image.sprite != null) sb.AppendLine("image " + path + ": " + image.sprite.name);
            InputField field = g.GetComponent<InputField>();
            if (field != null) sb.AppendLine("field " + path + ": " + field.text);
            Animator animator = g.GetComponent<Animator>();
            if (animator != null && animator.triggers.Count > 0) sb.AppendLine("animator " + path + ": " + animator.triggers[animator.triggers.Count - 1]);
            MeshRenderer mesh = g.GetComponent<MeshRenderer>();
            // Meshes are printed for objects whose names start with "Cat" and for children of an
            // object whose name starts with "Skin", such as "Skins/Hat".
            if (mesh != null && mesh.sharedMaterial != null && (g.name.StartsWith("Cat") || path.StartsWith("Skin")))
                sb.AppendLine("mesh " + path + ": " + mesh.sharedMaterial.name);
            if (g.CompareTag("MainCamera")) sb.AppendLine(string.Format("camera {0}: field of view {1:0.00}", g.name, g.GetComponent<Camera>().fieldOfView));
            // A ball is any active object with both Infomation and Rigidbody. The enemy prefab
            // sits under an inactive holder, so only its clones are listed.
            if (g.GetComponent<Infomation>() != null && g.GetComponent<Rigidbody>() != null)
                sb.AppendLine("ball " + g.name + " at " + g.transform.position + " scale " + g.transform.localScale.x.ToString("0.00"));
        }
        foreach (string label in GUI.labels) sb.AppendLine("gui " + label);
        return sb.ToString();
    }
}
