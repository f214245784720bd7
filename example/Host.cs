/*
 * Drives the game without a player. Start resets the game's static fields and the engine, points
 * Application's paths at the data folder and at a src folder beside this file's folder, seeds the
 * random generator, registers scene builders and prefabs, and loads Init. Command parses one text
 * command into engine input followed by one or more frames, a reflective button click, or a text
 * report from Show. Click finds a public method by name, picks a live component to call it on,
 * invokes it and then runs one frame. Show reads scene objects and the game's singletons to report
 * panels, popups, visible texts and game, song, loading and notification state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

// Does what the Unity player does for the game: builds the scenes, runs the frames, delivers touches, keys and
// button clicks, and shows the screen as text.
public static class Host
{
    /// <summary>
    /// Values of every mutable static field, recorded at the first Start; null before it.
    /// </summary>
    static Dictionary<FieldInfo, object> statics;

    // A launch of the app: a new process (the game's statics as they start), the engine emptied, the Init scene.
    public static void Start(string dataDir, int seed = 0)
    {
        // Statics are restored before the engine is reset and scenes are built, so a second Start
        // begins as a fresh process would.
        RestoreStatics();
        Engine.Reset();
        Directory.CreateDirectory(dataDir);
        Application.persistentDataPath = dataDir;
        Application.dataPath = SrcFolder();
        Application.temporaryCachePath = Path.Combine(dataDir, "cache");
        Directory.CreateDirectory(Application.temporaryCachePath);
        // The same seed gives the same UnityEngine.Random sequence on every launch; the default is
        // 0.
        UnityEngine.Random.InitState(seed);
        // Build runs after Engine.Reset so scene and prefab registrations are made again into the
        // emptied engine, and Init is loaded only once they exist.
        Build();
        Engine.LoadScene("Init");
    }

    public static void Build()
    {
        Engine.RegisterScene("Init", InitScene.Build);
        Engine.RegisterScene("Home", HomeScene.Build);
        Engine.RegisterScene("GamePlay", GamePlayScene.Build);
        Popups.Register();
        GamePlayScene.RegisterPrefabs();
    }

    static string SrcFolder([CallerFilePath] string here = "")
    {
        // here is filled through CallerFilePath with this source file's path, so example/Host.cs
        // resolves to the src folder beside the example folder.
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "src"));
    }

    // Static fields of the game and the SDK stand-ins keep their first values from one launch to the next.
    static void RestoreStatics()
    {
        // The game's assembly, found through Configuration, and the one holding
        // UTNotifications.Manager.
        Assembly[] assemblies = { typeof(Configuration).Assembly, typeof(UTNotifications.Manager).Assembly };
        // The first call only records the values, which are still the start-up ones; later calls
        // write them back.
        if (statics == null)
        {
            statics = new Dictionary<FieldInfo, object>();
            foreach (Assembly assembly in assemblies)
                foreach (Type type in assembly.GetTypes())
                    if (!type.ContainsGenericParameters)
                        foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (!f.IsLiteral && !f.IsInitOnly)
                                statics[f] = Fresh(f.GetValue(null));
            return;
        }
        foreach (var s in statics)
            s.Key.SetValue(null, Fresh(s.Value));
    }

    // a static list or dictionary starts as it was at the first launch, not as the last run left it
    static object Fresh(object value)
    {
        // Non-array collections are rebuilt through the constructor of their runtime type that
        // accepts the collection, e.g. a List<int> holding 2 items becomes a new List<int> with
        // the same 2; arrays, other values and null are returned as they are.
        return value is System.Collections.ICollection c && !(value is Array) ? Activator.CreateInstance(value.GetType(), c) : value;
    }

    public static string Command(string line)
    {
        // A null separator array splits on whitespace and RemoveEmptyEntries drops runs of it, so
        // a blank line gives no words and an empty result.
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0)
            return "";
        switch (w[0])
        {
            case "frames":
                Frames(int.Parse(w[1]));
                return "";
            case "seconds":
                // One second is 60 frames, rounded: "seconds 1.5" runs 90 frames.
                Frames((int)Math.Round(float.Parse(w[1], CultureInfo.InvariantCulture) * 60));
                return "";
            case "tap":
                // Press and release each get their own frame, so the game sees the touch go down
                // and come up in separate frames.
                Engine.Press(Num(w[1]), Num(w[2]));
                Engine.Frame();
                Engine.Release();
                Engine.Frame();
                return "";
            case "press":
                // The touch stays down until a release command.
                Engine.Press(Num(w[1]), Num(w[2]));
                Engine.Frame();
                return "";
            case "move":
                Engine.Move(Num(w[1]), Num(w[2]));
                Engine.Frame();
                return "";
            case "release":
                Engine.Release();
                Engine.Frame();
                return "";
            case "key":
                Engine.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1]));
                Engine.Frame();
                return "";
            case "click":
                // Every word after the target is joined back with single spaces into one argument:
                // "click Type.Method two words" passes "two words".
                return Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null);
            case "pause":
                Engine.Pause(true);
                return "";
            case "resume":
                Engine.Pause(false);
                return "";
            case "quit":
                Engine.Quit();
                return "";
            case "show":
                return Show();
        }
        return "unknown command: " + line + "\n";
    }

    static float Num(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
            Engine.Frame();
    }

    // What a scene button wired to Type.Method does, in a frame as a touch is: the method on the active component
    // of that type (or the static method), with an int, bool or string argument. A method that takes no argument
    // is given one to pick the component among several (the rows of a list): the one showing that text.
    static string Click(string target, string arg)
    {
        // Splitting at the last dot keeps dots inside the type name: "A.B.Close" gives type "A.B"
        // and method "Close".
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        Type type = typeof(Configuration).Assembly.GetType(typeName);
        if (type == null)
            return "no type " + typeName + "\n";
        MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == methodName).ToArray();
        // With an argument, the first choice is a method whose parameters after the first are all
        // optional; without one, a method whose parameters are all optional. The fallback, a
        // method with only optional parameters, lets an argument reach a method that takes none,
        // where it picks the row.
        MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length >= (arg == null ? 0 : 1) && m.GetParameters().Skip(arg == null ? 0 : 1).All(p => p.IsOptional))
            ?? methods.FirstOrDefault(m => m.GetParameters().All(p => p.IsOptional));
        if (method == null)
            return "no method " + target + "\n";
        ParameterInfo[] ps = method.GetParameters();
        // rowName: the argument does not go to the method but selects the component whose subtree
        // shows that text.
        bool rowName = arg != null && ps.Length == 0;
        object obj = null;
        if (!method.IsStatic)
        {
            // The first found component of the type, or a subclass, that for a row click shows the
            // text somewhere in itself or its descendants.
            obj = UnityEngine.Object.FindObjectsOfType<Component>()
                .FirstOrDefault(c => type.IsInstanceOfType(c) && (!rowName || Shows(c.transform, arg)));
            if (obj == null)
                return "no active " + typeName + (rowName ? " showing " + arg : "") + "\n";
        }
        object[] args = new object[ps.Length];
        for (int i = 0; i < ps.Length; i++)
            args[i] = i == 0 && arg != null ? Arg(ps[i].ParameterType, arg) : ps[i].DefaultValue;
        string result = "";
        try
        {
            object value = method.Invoke(obj, args);
            if (method.ReturnType != typeof(void))
                result = value + "\n";
        }
        catch (TargetInvocationException e)
        {
            // Invoke wraps the method's own exception, so the inner one is logged and reported as
            // "TypeName: message".
            Debug.LogException(e.InnerException);
            result = e.InnerException.GetType().Name + ": " + e.InnerException.Message + "\n";
        }
        // One frame runs after the call, also after an exception, as it would after a touch on the
        // button.
        Engine.Frame();
        return result;
    }

    static bool Shows(Transform t, string text)
    {
        // Depth-first: t itself, then each child in order, active or not, matching the whole text
        // exactly.
        Text label = t.GetComponent<Text>();
        if (label != null && label.text == text)
            return true;
        for (int i = 0; i < t.childCount; i++)
            if (Shows(t.GetChild(i), text))
                return true;
        return false;
    }

    static object Arg(Type type, string arg)
    {
        if (type == typeof(int))
            return int.Parse(arg);
        if (type == typeof(bool))
            return bool.Parse(arg);
        if (type == typeof(float))
            return Num(arg);
        // int, bool and float are parsed, float with invariant culture; any other parameter type
        // receives the raw string.
        return arg;
    }

    static string PathOf(Transform t)
    {
        // Names from the root down joined by slashes, e.g. "Canvas/Home/SongList".
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    public static string Show()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("scene: " + Engine.sceneName);
        List<string> panels = new List<string>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent != null && t.parent.parent == null && (t.parent.name == "Canvas" || t.parent.GetComponent<SceneFader>() != null))
                panels.Add(t.name);
        sb.AppendLine("panels: " + string.Join(", ", panels));
        // Popups are listed by their component's type name, e.g. MessagePopup.
        sb.AppendLine("popups: " + string.Join(", ", UnityEngine.Object.FindObjectsOfType<PopupUI>().Select(p => p.GetType().Name)));
        sb.AppendLine("texts:");
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            if (text.enabled)
                sb.AppendLine("  " + PathOf(text.transform) + ": " + Regex.Replace(text.text, "<[^>]*>", "").Replace("\n", " | "));

        // The game line appears only while a GameController exists; "waiting for a touch" is added
        // in the DIE state while the game UI object is active.
        if (GameController.controller != null)
            sb.AppendLine("game: " + GameController.controller.game + ", score " + GameController.controller.score
                + ", stars " + GameController.controller.stars + (Configuration.instance.isTutorial ? ", tutorial" : "")
                + (GameController.controller.game == GameStatus.DIE && UIController.ui.gameui.activeSelf ? ", waiting for a touch" : ""));
        // Song details need a CoreData instance and at least one song in the remote list.
        if (CoreData.instance != null && RemoteFilesData.instance.songList.Count > 0)
        {
            Item song = CoreData.instance.GetCurrentSong();
            // Ball 0 is always printed first; the stored string has doubled commas collapsed and
            // its trailing comma trimmed, so ",3,5," prints as "0,3,5".
            sb.AppendLine("diamonds: " + CoreData.instance.GetDiamonds() + ", balls open: 0" + PlayerPrefs.GetString("balls").Replace(",,", ",").TrimEnd(',')
                + ", ball " + CoreData.GetSelectedBall());
            sb.AppendLine("song: " + song.name + " (" + song.path + ", " + CoreData.GetSongType(song.path, song.type) + ", " + song.bmp.ToString(CultureInfo.InvariantCulture) + " BPM), music "
                + SuperpoweredSDK.instance.musicLength.ToString("0.0", CultureInfo.InvariantCulture) + " s, notes " + RemoteFilesData.instance.noteDatas.Count);
        }
        if (SceneFader.instance != null)
            sb.AppendLine("loading: " + (SceneFader.instance.isAnimated ? "busy" : "idle")
                + (SceneFader.instance.loadingBar.activeSelf ? ", downloading " + SceneFader.instance.loadingText.text : "")
                + ", file " + RemoteFilesData.instance.currentFileStatus + (RemoteFilesData.instance.GetError() != null ? ", error " + RemoteFilesData.instance.GetError() : ""));
        // triggerInSeconds is divided by 86400, the seconds in a day, for the "in Nd" figure.
        sb.AppendLine("notifications: " + string.Join("; ", UTNotifications.Manager.Instance.scheduled.Select(n => n.id + " in " + n.triggerInSeconds / 86400 + "d: " + n.text)));
        if (Engine.sceneName == "GamePlay")
            GamePlayScene.Show(sb);
        return sb.ToString();
    }
}
