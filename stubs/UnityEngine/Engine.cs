// Stands in for Unity's engine: the player loop (frames, messages, coroutines, main-thread work, triggers, scenes) that a host drives
// through Engine, and Time, Input, Screen, Debug, Resources, SceneManager, GUIUtility.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    // The host's handle on the stand-in engine (not a Unity API).
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static string pendingScene;
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static List<string[]> posted = new List<string[]>();
        static List<Action> input = new List<Action>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static MainThread mainThread = new MainThread();

        public static List<string> log = new List<string>();
        public static string sceneName = "";
        public static bool quit;
        public static string storageRoots = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components) c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            prefabs.Clear();
            scenes.Clear();
            posted.Clear();
            input.Clear();
            touching.Clear();
            pendingScene = null;
            sceneName = "";
            quit = false;
            log.Clear();
            Time.Reset();
            Input.Reset();
            mainThread = new MainThread();
            SynchronizationContext.SetSynchronizationContext(mainThread);
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keep && !go.asset) go.Kill();
            sceneName = name;
            build();
        }

        public static GameObject NewPrefab(string path)
        {
            var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1)) { asset = true };
            prefabs[path] = go;
            return go;
        }

        public static void Press(float x, float y) => input.Add(() => { Input.mousePosition = new Vector3(x, y, 0); Input.held = Input.down = true; });
        public static void Move(float x, float y) => input.Add(() => Input.mousePosition = new Vector3(x, y, 0));
        public static void Release() => input.Add(() => { Input.held = false; Input.up = true; });
        public static void Key(KeyCode k) => input.Add(() => Input.keys.Add(k));

        public static void UnitySendMessage(string objectName, string method, string arg) => posted.Add(new[] { objectName, method, arg });

        public static void Pause(bool paused) => SendAll("OnApplicationPause", paused);

        public static void Quit()
        {
            SendAll("OnApplicationQuit", null);
            PlayerPrefs.Save();
            quit = true;
        }

        public static void Frame(float dt = 1f / 60)
        {
            Time.Advance(dt);
            mainThread.Run();
            var messages = posted.ToArray();
            posted.Clear();
            foreach (var m in messages)
            {
                var go = GameObject.Find(m[0]);
                if (go == null) Debug.LogError("UnitySendMessage: object " + m[0] + " not found");
                else go.SendMessage(m[1], m[2]);
            }
            Input.keys.Clear();
            Input.down = Input.up = false;
            foreach (var a in input) a();
            input.Clear();
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in behaviours.ToArray())
                    if (mb.awake && !mb.started && mb.on && mb.go.live)
                    {
                        mb.started = again = true;
                        Send(mb, "Start", null);
                    }
            }
            Tick("Update");
            foreach (var co in coroutines.ToArray())
                if (co.Ready) co.Step();
            Tick("LateUpdate");
            Triggers();
            foreach (var co in coroutines.ToArray())
                if (!co.done && co.endOfFrame && !co.owner.destroyed && co.owner.go.live) co.Step();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
            if (pendingScene != null)
            {
                var s = pendingScene;
                pendingScene = null;
                LoadScene(s);
            }
        }

        // Unity's main-thread context: work posted to it from other threads (task continuations) runs in the next frame
        class MainThread : SynchronizationContext
        {
            readonly List<(SendOrPostCallback, object)> work = new List<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (work) work.Add((d, state));
            }

            public void Run()
            {
                (SendOrPostCallback, object)[] now;
                lock (work) { now = work.ToArray(); work.Clear(); }
                foreach (var (d, state) in now) d(state);
            }
        }

        static void Tick(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.on && mb.go.live) Send(mb, message, null);
        }

        static void SendAll(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.go.live) Send(mb, message, arg);
        }

        // after Update: colliders that start to overlap (world boxes, rotation ignored) get OnTriggerEnter
        static void Triggers()
        {
            var cols = Object.FindObjectsOfType<Collider>();
            var boxes = Array.ConvertAll(cols, c => c.Box());
            var now = new HashSet<(Collider, Collider)>();
            var enter = new List<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Vector3 a = boxes[i].Item1, ha = boxes[i].Item2, b = boxes[j].Item1, hb = boxes[j].Item2;
                    if (Math.Abs(a.x - b.x) < ha.x + hb.x && Math.Abs(a.y - b.y) < ha.y + hb.y && Math.Abs(a.z - b.z) < ha.z + hb.z)
                    {
                        now.Add((cols[i], cols[j]));
                        if (!touching.Contains((cols[i], cols[j]))) enter.Add((cols[i], cols[j]));
                    }
                }
            touching = now;
            // Pairs that stop overlapping just drop out of touching. No OnTriggerExit or
            // OnTriggerStay is ever sent, unlike Unity, which sends both.
            foreach (var (a, b) in enter)
            {
                Touch(a, b);
                Touch(b, a);
            }
        }

        static void Touch(Collider c, Collider other)
        {
            foreach (var comp in c.go.components.ToArray())
                if (comp is MonoBehaviour mb && !mb.destroyed && c.go.live) Send(mb, "OnTriggerEnter", other);
        }

        // activation or deactivation of go's subtree: Awake/OnEnable or OnDisable, as Unity does
        internal static void LiveChanged(GameObject go, bool was) => LiveChanged(go, was, go.live);

        internal static void LiveChanged(GameObject go, bool was, bool now)
        {
            if (was == now) return;
            go.Walk(g =>
            {
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        if (now && g.live) Wake(mb);
                        else if (!now)
                        {
                            Disable(mb);
                            mb.StopAllCoroutines();
                        }
                    }
            });
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awake)
            {
                mb.awake = true;
                Send(mb, "Awake", null);
            }
            if (mb.on && !mb.enabledCalled && !mb.destroyed && mb.go.live)
            {
                mb.enabledCalled = true;
                Send(mb, "OnEnable", null);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Send(mb, "OnDisable", null);
        }

        // calls a message by name (private methods and base classes included); false if there is none
        internal static bool Send(MonoBehaviour mb, string name, object arg)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (mi.Name == name && mi.GetParameters().Length <= 1) { m = mi; break; }
                methods[(type, name)] = m;
            }
            if (m == null) return false;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogError(type.Name + "." + name + ": " + e.Message); }
            return true;
        }
    }

    public static class Time
    {
        static double t, ut;

        public static float time => (float)t;
        public static float unscaledTime => (float)ut;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            t += deltaTime;
            ut += dt;
        }

        internal static void Reset()
        {
            t = ut = 0;
            deltaTime = unscaledDeltaTime = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// Only Escape is defined, unlike Unity's KeyCode, which has a member for every key.
        /// </summary>
        Escape = 27
    }

    // One finger (mouse button 0) and keys, set by the host between frames.
    public static class Input
    {
        internal static bool held, down, up;
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;

        /// <summary>
        /// Only button 0 is modelled, so any other button always reads false here, unlike Unity,
        /// which also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        // a key press is down and up within its frame
        public static bool GetKeyUp(KeyCode key) => keys.Contains(key);

        internal static void Reset()
        {
            held = down = up = false;
            keys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920 portrait whatever the display, unlike Unity, which
        /// reports the current screen or window.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Debug
    {
        static void Write(string line)
        {
            Console.WriteLine(line);
            Engine.log.Add(line);
        }

        public static void Log(object message) => Write(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Write("Warning: " + message);
        public static void LogError(object message) => Write("Error: " + message);
        public static void LogException(Exception exception) => Write("Exception: " + exception);
    }

    public static class Resources
    {
        // a registered prefab, else a TextAsset from Application.dataPath/Resources/path.*
        public static Object Load(string path)
        {
            if (Engine.prefabs.TryGetValue(path, out var prefab)) return prefab;
            var dir = Path.GetDirectoryName(Path.Combine(Application.dataPath, "Resources", path));
            if (!Directory.Exists(dir)) return null;
            // The first file with that name and any extension comes back as a TextAsset of its
            // text. Unity instead loads the asset from the built Resources as its own type, such
            // as a texture or audio clip.
            foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
                return new TextAsset(File.ReadAllText(f));
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class GUIUtility
    {
        /// <summary>
        /// This is a plain string that never reaches the operating system's clipboard, unlike
        /// Unity, where it reads and writes the system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // loads at the end of the frame, as Unity does
        public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
    }
}
