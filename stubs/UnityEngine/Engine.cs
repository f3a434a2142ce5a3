// Stand-in for Unity's player loop (UnityEngine): the frame a host advances (Awake, Start, FixedUpdate with physics,
// Update, tweens, coroutines, LateUpdate, end of frame, destruction), coroutines and their yield instructions, Time,
// Input fed by the host, scenes registered by the host, Resources, Application, Screen and Debug.
// Unity itself is not available on these machines; `Engine` is the host's side of this stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int suspendAwake;
        internal static int assetMode;
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static Scene activeScene = new Scene { name = "", buildIndex = -1 };
        internal static AsyncOperation pendingLoad;
        static float fixedAccumulator;
        static bool inEndOfFrame;

        /// <summary>Seconds of unscaled time in one frame (60 frames per second).</summary>
        public static float frameTime = 1f / 60f;
        public static Action<string> log = Console.WriteLine;

        public static void AddScene(string name, Action build) => scenes.Add((name, build));
        internal static int SceneIndex(string name) => scenes.FindIndex(s => s.name == name);
        internal static Scene ActiveScene => activeScene;

        /// <summary>Objects created inside are assets (prefabs): they never run, and survive scene loads.</summary>
        public static void BuildAssets(Action build)
        {
            assetMode++;
            suspendAwake++;
            try { build(); }
            finally { assetMode--; suspendAwake--; }
        }

        /// <summary>Loads a scene at once (the host's first scene).</summary>
        public static void LoadSceneNow(string name) => LoadScene(SceneIndex(name));

        /// <summary>Forgets every scene object, kept ones too, and the registered scenes; assets stay.</summary>
        public static void Reset()
        {
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.IsAsset) DestroyNow(go);
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            pendingLoad = null;
            activeScene = new Scene { name = "", buildIndex = -1 };
            Time.Reset();
            Input.Reset();
            Physics.Reset();
            DG.Tweening.DOTween.KillAll();
            fixedAccumulator = 0f;
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime));
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance(frameTime);
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                AsyncOperation op = pendingLoad;
                pendingLoad = null;
                LoadScene(op.sceneIndex);
            }

            StartPhase();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.BeginFixed();
                Send("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
                Time.EndFixed();
            }
            Send("Update");
            try { DG.Tweening.DOTween.EngineUpdate(Time.deltaTime, Time.unscaledDeltaTime); }
            catch (Exception e) { Report(e); }
            StepCoroutines(false);
            Send("LateUpdate");
            inEndOfFrame = true;
            StepCoroutines(true);
            inEndOfFrame = false;
            ProcessDestroyQueue();
            Input.EndFrame();
        }

        static void StartPhase()
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.awakened || !mb.enabledFlag || !mb.go.activeInHierarchy) continue;
                mb.started = true;
                Invoke(mb, "Start");
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
            {
                if (mb.destroyed || !mb.started || !mb.enabledFlag || !mb.go.activeInHierarchy) continue;
                Invoke(mb, message);
            }
        }

        internal static void SendTrigger(Component target, string message, Collider other)
        {
            foreach (Component c in target.gameObject.components.ToArray())
            {
                // A disabled MonoBehaviour gets no trigger message here, unlike Unity, which sends
                // OnTrigger messages to disabled MonoBehaviours as well.
                if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.enabledFlag || !mb.awakened) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, 1);
                if (m == null) continue;
                try { m.Invoke(mb, new object[] { other }); }
                catch (TargetInvocationException e) { Report(e.InnerException); }
            }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            if (methodCache.TryGetValue((type, name, parameters), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            return methodCache[(type, name, parameters)] = found;
        }

        static void Invoke(MonoBehaviour mb, string message)
        {
            mb.messages ??= new Dictionary<string, Delegate>();
            if (!mb.messages.TryGetValue(message, out Delegate d))
            {
                MethodInfo m = FindMethod(mb.GetType(), message, 0);
                d = m == null ? null : Delegate.CreateDelegate(typeof(Action), mb, m);
                mb.messages[message] = d;
            }
            if (d == null) return;
            try { ((Action)d)(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        internal static void AwakeComponent(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awakened) return;
            mb.awakened = true;
            Invoke(mb, "Awake");
        }

        /// <summary>Awakes what an activation, a parenting or a clone made active for the first time.</summary>
        internal static void Awaken(GameObject go)
        {
            if (suspendAwake > 0 || go.IsAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (!c.destroyed) AwakeComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) Awaken(child.gameObject);
        }

        internal static void Deactivated(GameObject go)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner.go == go || IsChildOf(c.owner.go, go)) c.stopped = true;
        }

        static bool IsChildOf(GameObject g, GameObject ancestor)
        {
            for (Transform t = g.transform.parent; t != null; t = t.parent) if (t.gameObject == ancestor) return true;
            return false;
        }

        static void LoadScene(int index)
        {
            if (index < 0 || index >= scenes.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded"); return; }
            foreach (GameObject go in gameObjects.ToArray())
                if (!go.destroyed && !go.IsAsset && !go.transform.root.gameObject.keepOnLoad && go.transform.parent == null) DestroyNow(go);
            activeScene = new Scene { name = scenes[index].name, buildIndex = index };
            int first = gameObjects.Count;
            suspendAwake++;
            try { scenes[index].build(); }
            finally { suspendAwake--; }
            foreach (GameObject go in gameObjects.Skip(first).ToArray())
                if (!go.destroyed && go.transform.parent == null) Awaken(go);
        }

        static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch)
                {
                    if (o is GameObject g) DestroyNow(g);
                    else if (o is Component c && !(c is Transform)) DestroyComponent(c);
                    else if (!(o is Transform)) { o.destroyed = true; Object.byId.Remove(o.GetInstanceID()); }
                }
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            go.destroyed = true;
            gameObjects.Remove(go);
            Object.byId.Remove(go.GetInstanceID());
        }

        /// <summary>
        /// Sends no OnDestroy to a destroyed MonoBehaviour, unlike Unity, which calls it; here its
        /// coroutines are only marked stopped.
        /// </summary>
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                foreach (Coroutine co in coroutines) if (co.owner == mb) co.stopped = true;
            }
            if (!(c is Transform)) c.go.components.Remove(c);
            Object.byId.Remove(c.GetInstanceID());
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner) c.stopped = true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.stopped || co.done) continue;
                if (co.owner == null || !co.owner.go.activeInHierarchy) { co.stopped = true; continue; }
                if (Ready(co, endOfFrame)) Step(co);
            }
            coroutines.RemoveAll(c => c.stopped || c.done);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            object w = co.waitFor;
            if (w is WaitForEndOfFrame) return endOfFrame && (co.yieldFrame < Time.frameCount || !co.yieldInEnd);
            if (endOfFrame) return false;
            switch (w)
            {
                case WaitForSeconds s: return Time.time >= co.yieldTime + s.seconds;
                case WaitForSecondsRealtime r: return Time.realtimeSinceStartup >= co.yieldRealtime + r.waitTime;
                case Coroutine other: return other.done || other.stopped;
                default: return Time.frameCount > co.yieldFrame;
            }
        }

        static void Step(Coroutine co)
        {
            while (!co.stopped)
            {
                if (co.stack.Count == 0) { co.done = true; return; }
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Report(e); co.stopped = true; return; }
                if (co.stopped) return;
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitFor = y;
                co.yieldFrame = Time.frameCount;
                co.yieldInEnd = inEndOfFrame;
                co.yieldTime = Time.time;
                co.yieldRealtime = Time.realtimeSinceStartup;
                return;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal int yieldFrame;
        internal bool yieldInEnd;
        internal float yieldTime;
        internal float yieldRealtime;
        internal bool stopped;
        internal bool done;
    }

    /// <summary>
    /// Has only allowSceneActivation, not Unity's isDone or progress; yielding one resumes the
    /// coroutine on the next frame through Ready's default case, while Unity waits until the load
    /// is done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int sceneIndex;
        public bool allowSceneActivation = true;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Advance moves this by the fixed frame time, not by wall-clock time as in Unity, so
        /// WaitForSecondsRealtime also counts frames.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        static float frameDeltaTime;

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            time += deltaTime;
        }

        internal static void BeginFixed() { frameDeltaTime = deltaTime; deltaTime = fixedDeltaTime; }
        internal static void EndFixed() { deltaTime = frameDeltaTime; }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>
    /// Numbered 0, 1, 2 in declaration order, unlike Unity, where for example Backspace is 8 and A
    /// is 97, so casts to int differ.
    /// </summary>
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    /// <summary>Touches and keys, fed by the host before each frame.</summary>
    public static class Input
    {
        static readonly List<Touch> current = new List<Touch>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Touch[] touches => current.ToArray();
        public static Vector3 mousePosition { get; private set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        public static void TouchDown(int fingerId, Vector2 position)
        {
            current.RemoveAll(t => t.fingerId == fingerId);
            current.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
            if (fingerId == 0) mousePosition = position;
        }

        public static void TouchMove(int fingerId, Vector2 position)
        {
            int i = current.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch t = current[i];
            t.position = position;
            if (t.phase != TouchPhase.Began) t.phase = TouchPhase.Moved;
            current[i] = t;
            if (fingerId == 0) mousePosition = position;
        }

        public static void TouchUp(int fingerId)
        {
            int i = current.FindIndex(t => t.fingerId == fingerId);
            if (i < 0) return;
            Touch t = current[i];
            t.phase = TouchPhase.Ended;
            current[i] = t;
        }

        public static void PressKey(KeyCode key) => keysDown.Add(key);

        internal static void EndFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++)
            {
                Touch t = current[i];
                t.phase = TouchPhase.Stationary;
                current[i] = t;
            }
            keysDown.Clear();
        }

        internal static void Reset() { current.Clear(); keysDown.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Application
    {
        /// <summary>
        /// Settable and pointing at a SkewIt folder in the system temp path, unlike Unity, where it
        /// is read-only and set per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SkewIt");
        public static int targetFrameRate { get; set; } = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Settable, with a fixed 1080 by 1920 default, unlike Unity's read-only values taken from
        /// the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        /// <summary>
        /// Load finds only paths the host has registered and gives null for any other, as Unity
        /// does for a missing asset, but Unity reads Resources folders instead.
        /// </summary>
        public static void Register(string path, Object asset) => assets[path] = asset;
        public static Object Load(string path) => assets.TryGetValue(path, out Object o) ? o : null;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.log?.Invoke(message?.ToString() ?? "Null");
        /// <summary>
        /// Warnings and errors go to the same Engine.log sink as plain logs, marked only by a text
        /// prefix, where Unity tags them with a log type.
        /// </summary>
        public static void LogWarning(object message) => Engine.log?.Invoke("Warning: " + message);
        public static void LogError(object message) => Engine.log?.Invoke("Error: " + message);
        /// <summary>
        /// Does nothing, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => Engine.ActiveScene;
        public static void LoadScene(int sceneBuildIndex) => Request(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Request(sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName) => Request(Engine.SceneIndex(sceneName));

        static AsyncOperation Request(int index)
        {
            AsyncOperation op = new AsyncOperation { sceneIndex = index };
            Engine.pendingLoad = op;
            return op;
        }
    }
}

// Named in a using by game files; nothing of them is called.
namespace UnityEngine.Playables { internal static class Marker { } }
namespace UnityEngine.SocialPlatforms { internal static class Marker { } }
