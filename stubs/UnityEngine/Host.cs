// Stand-in for the Unity engine: the player loop (EngineHost: life-cycle messages, coroutines,
// end-of-frame destroys and scene loads, input, pause), and Time, Input, KeyCode, Screen,
// Application, PlayerPrefs, SceneManager, RuntimePlatform, Handheld.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysHeld = new HashSet<KeyCode>();
        internal static string pendingScene, activeScene = "";
        static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<string> output = new List<string>();

        public static List<string> Output => output;
        public static bool QuitRequested { get; internal set; }
        public static int RequestsInFlight => inFlight.Count;

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void Print(string line)
        {
            lock (output) output.Add(line);
            Console.Out.WriteLine(line);
        }

        // One frame: Start of pending behaviours, Update, coroutine steps, then the end of the frame
        // (WaitForEndOfFrame, destroys, a pending scene load).
        public static void Frame()
        {
            if (appPaused) return; // a paused player runs no frames until it resumes
            // Destroys queued between frames (by a command) belong to the frame that ended before it.
            DestroyPending();
            Time.frameCount++;
            keysDown.Clear();
            keysDown.UnionWith(keysPressed);
            keysPressed.Clear();
            RunStarts();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            // A request counts as in flight until a frame has run its coroutines after it ended.
            foreach (UnityWebRequest r in inFlight) r.delivered = r.isDone;
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && !(c.wait is WaitForEndOfFrame) && Ready(c)) Step(c);
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.wait is WaitForEndOfFrame) Step(c);
            Time.time += FrameTime;
            DestroyPending();
            inFlight.RemoveAll(r => r.delivered);
            keysDown.Clear();
            if (pendingScene != null) LoadPendingScene();
        }

        // At least one frame; then frames while a request is in flight (waiting on it rather than
        // spinning, so game time does not run on), a scene load is pending, or a newly active
        // behaviour still waits for its Start.
        public static void RunUntilIdle(int maxFrames = 5000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                Task[] waiting = inFlight.Where(r => !r.isDone && r.task != null).Select(r => r.task).ToArray();
                if (waiting.Length > 0) Task.WaitAny(waiting, TimeSpan.FromSeconds(30));
                Frame();
                if (inFlight.Count == 0 && pendingScene == null && !pendingStart.Exists(b => b.isActiveAndEnabled)) return;
            }
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void PressKey(KeyCode key)
        {
            HoldKey(key);
            Frame();
            ReleaseKey(key);
        }

        public static void HoldKey(KeyCode key) { if (keysHeld.Add(key)) keysPressed.Add(key); }
        public static void ReleaseKey(KeyCode key) => keysHeld.Remove(key);

        static bool appPaused;

        public static void Pause(bool paused)
        {
            appPaused = paused;
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.awakened && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
        }

        public static IEnumerable<GameObject> AllGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in roots.ToArray()) Walk(root, list);
            return list;
        }

        static void Walk(GameObject go, List<GameObject> list)
        {
            if (go.destroyed) return;
            list.Add(go);
            foreach (Transform child in go.transform.children) Walk(child.gameObject, list);
        }

        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray()) DestroyTree(root);
            roots.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            inFlight.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = "";
            keysDown.Clear(); keysHeld.Clear(); keysPressed.Clear();
            Time.time = 0;
            Time.frameCount = 0;
            lock (output) output.Clear();
            QuitRequested = false;
            appPaused = false;
            PlayerPrefs.Forget();
            AssetBundle.UnloadAll();
        }

        // ---- life cycle ----

        internal static void Awaken(MonoBehaviour b)
        {
            if (b.awakened) return;
            b.awakened = true;
            pendingStart.Add(b);
            Send(b, "Awake");
        }

        // Awake for every behaviour not yet awake in an object that is active in the hierarchy, and below it.
        internal static void Activate(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Awaken(mb);
            foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
        }

        internal static void ActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (!wasActive && now) Activate(go);
            else if (wasActive && !now)
                foreach (Coroutine c in coroutines)
                    if (c.owner.owner != null && !c.owner.owner.activeInHierarchy) c.done = true;
        }

        static void RunStarts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour b in pendingStart.ToArray())
                {
                    if (b.destroyed) pendingStart.Remove(b);
                    else if (b.isActiveAndEnabled)
                    {
                        pendingStart.Remove(b);
                        b.started = true;
                        Send(b, "Start");
                        again = true;
                    }
                }
            }
        }

        // Calls a message by name (private or public, inherited too); exceptions are logged.
        internal static void Send(MonoBehaviour b, string name, params object[] args)
        {
            Type type = b.GetType();
            if (!messages.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
                messages[(type, name)] = method;
            }
            if (method == null) return;
            try
            {
                if (method.Invoke(b, args) is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.destroyed || (owner.owner != null && !owner.owner.activeInHierarchy))
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner)) c.done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs as a sub-coroutine.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; ResumeWaiting(c); }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = yielded;
                c.yieldFrame = Time.frameCount;
                if (yielded is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        // As in Unity, a coroutine that yielded another one resumes as soon as that one ends.
        static void ResumeWaiting(Coroutine ended)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ReferenceEquals(c.wait, ended)) Step(c);
        }

        static bool Ready(Coroutine c)
        {
            switch (c.wait)
            {
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                case WaitForSeconds _: return Time.time >= c.waitUntil;
                default: return c.yieldFrame < Time.frameCount; // null or a plain value: the next frame
            }
        }

        // ---- destroy and scenes ----

        internal static void QueueDestroy(Object o)
        {
            if (o == null || pendingDestroy.Exists(x => ReferenceEquals(x, o))) return;
            pendingDestroy.Add(o);
        }

        static void DestroyPending()
        {
            List<Object> doomed = new List<Object>(pendingDestroy);
            pendingDestroy.Clear();
            foreach (Object o in doomed) DestroyNow(o);
            Cleanup();
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                Transform p = go.transform.parentTransform;
                if (ReferenceEquals(p, null)) roots.Remove(go); else p.children.Remove(go.transform);
                DestroyTree(go);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                c.owner?.components.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) DestroyTree(child.gameObject);
        }

        // Drops destroyed behaviours and stops their coroutines.
        static void Cleanup()
        {
            behaviours.RemoveAll(b => b.destroyed);
            pendingStart.RemoveAll(b => b.destroyed);
            foreach (Coroutine c in coroutines)
                if (c.owner.destroyed) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        static void LoadPendingScene()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject root in roots.ToArray())
                if (!root.keepOnLoad) { roots.Remove(root); DestroyTree(root); }
            Cleanup();
            activeScene = name;
            Print("[scene] " + name);
            if (scenes.TryGetValue(name, out Action build)) build();
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is always the fixed FrameTime of 0.02 s in this stub, whereas Unity gives the
        /// measured duration of the last frame.
        /// </summary>
        public static float deltaTime => EngineHost.FrameTime;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Menu = 319,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => EngineHost.keysDown.Contains(key);
        public static bool GetKey(KeyCode key) => EngineHost.keysHeld.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1080 by 1920 here; Unity reports the actual screen or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        // UNITY_PERSISTENT_DATA_PATH, read each time; else where Unity keeps it on Linux.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "Ralravia");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always Android in this stub, whereas Unity gives the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// A fixed "1.0" here; Unity returns the version set in the Player Settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Only prints "[url] &lt;url&gt;"; Unity opens the address in the system's browser.
        /// </summary>
        public static void OpenURL(string url) => EngineHost.Print("[url] " + url);
        /// <summary>
        /// Only sets QuitRequested and prints "[quit]"; Unity shuts the running player down (and
        /// ignores the call in the Editor).
        /// </summary>
        public static void Quit() { EngineHost.QuitRequested = true; EngineHost.Print("[quit]"); }
    }

    public static class Handheld
    {
        /// <summary>
        /// Prints "[movie] &lt;path&gt;" and returns true without playing anything; Unity plays the
        /// movie full screen on handheld devices.
        /// </summary>
        public static bool PlayFullScreenMovie(string path) { EngineHost.Print("[movie] " + path); return true; }
    }

    // Kept as JSON in persistentDataPath/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string file;

        static Dictionary<string, string> Data
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (data == null || path != file)
                {
                    file = path;
                    try { data = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : null; }
                    catch (JsonException) { data = null; }
                    data ??= new Dictionary<string, string>();
                }
                return data;
            }
        }

        internal static void Forget() => data = null;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.TryGetValue(key, out string v) ? v : defaultValue;
        /// <summary>
        /// SetString, DeleteKey and DeleteAll each write the file at once here, whereas Unity keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save() { var d = Data; File.WriteAllText(file, JsonSerializer.Serialize(d)); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        // Loads at the end of the frame: roots not kept by DontDestroyOnLoad go, the registered builder runs.
        public static void LoadScene(string sceneName) => EngineHost.pendingScene = sceneName;
        /// <summary>
        /// This Scene carries only a name, the last scene loaded ("" before any load); Unity's
        /// Scene also has members such as path and buildIndex.
        /// </summary>
        public static Scene GetActiveScene() => new Scene { name = EngineHost.activeScene };
    }
}
