// Stand-in for Unity's engine (UnityEngine): the player loop that the host drives, plus Time,
// Input, Screen, Application, Debug, PlayerPrefs, coroutines and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's handle on the engine: scenes, prefabs, frames and keys.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        internal static string activeScene = "", pendingScene;
        internal static float fixedTime;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>Starts clean: no objects, scenes or prefabs, time 0, keys up, prefs in a fresh folder.</summary>
        public static void Reset(string persistentDataPath = null)
        {
            roots.Clear(); destroyQueue.Clear(); coroutines.Clear(); behaviours.Clear();
            scenes.Clear(); prefabs.Clear(); Resources.cache.Clear();
            activeScene = ""; pendingScene = null; QuitRequested = false;
            Time.Reset(); fixedTime = 0; Input.Reset(); GUI.Reset(); Physics.gravity = new Vector3(0, -9.81f, 0);
            AudioListener.volume = 1f;
            if (persistentDataPath != null) Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Reload();
        }

        public static void RegisterScene(string name, Action builder) => scenes[name] = builder;
        /// <summary>Keeps a GameObject out of the scene as a prefab found by Resources under path.</summary>
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            foreach (GameObject g in prefab.transform.Descendants(true)) { g.inScene = false; roots.Remove(g); }
            prefab.name = path.Substring(path.LastIndexOf('/') + 1);
            prefabs[path] = prefab;
        }
        public static void LoadScene(string name)
        {
            pendingScene = name;
            SwitchScene();
        }

        internal static IEnumerable<GameObject> SceneObjects() => roots.ToArray().SelectMany(r => r.transform.Descendants(true)).Where(Object.Alive);

        internal static MethodInfo FindMethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo m)) return m;
            for (Type k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(t, name)] = m;
        }
        internal static void Send(Component c, string name, object arg = null)
        {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Awaken(Component c)
        {
            if (c is MonoBehaviour mb && !mb.awoken && c.gameObject.activeInHierarchy && c.gameObject.inScene)
            {
                mb.awoken = true;
                behaviours.Add(mb);
                Send(mb, "Awake");
            }
        }

        static bool Runs(MonoBehaviour b) => Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy;

        /// <summary>One frame: Start, FixedUpdate every 0.02 s of scaled time, Update, coroutines, OnGUI, destroys, scene switch.</summary>
        public static void Step()
        {
            Time.deltaTime = Time.frameDelta * Time.timeScale;
            Time.time += Time.deltaTime;
            StartPending();
            float frameDeltaTime = Time.deltaTime;
            while (fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Physics.Simulate(Time.fixedDeltaTime);
                foreach (MonoBehaviour b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "FixedUpdate");
            }
            Time.deltaTime = frameDeltaTime;
            foreach (MonoBehaviour b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "Update");
            RunCoroutines(false);
            foreach (MonoBehaviour b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "LateUpdate");
            GUI.BeginFrame();
            foreach (MonoBehaviour b in behaviours.ToArray()) if (Runs(b) && b.started) Send(b, "OnGUI");
            GUI.EndFrame();
            RunCoroutines(true);
            Input.EndFrame();
            ProcessDestroys();
            SwitchScene();
        }

        static void StartPending()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Runs(b) && !b.started) { b.started = true; Send(b, "Start"); }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void ProcessDestroys()
        {
            var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
            destroyQueue.RemoveAll(d => d.at <= Time.time);
            foreach (var (obj, _) in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (GameObject g in go.transform.Descendants(true).Reverse())
                {
                    foreach (Component c in g.components) { if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy"); c.destroyed = true; }
                    g.destroyed = true;
                }
                Transform p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform); else roots.Remove(go);
            }
            else if (obj is Component comp && !(obj is Transform))
            {
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else obj.destroyed = true;
            behaviours.RemoveAll(b => !Object.Alive(b));
        }

        static void SwitchScene()
        {
            if (pendingScene == null) return;
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action builder)) { Debug.Log("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (GameObject r in roots.ToArray()) if (!r.keep) DestroyNow(r);
            activeScene = name;
            builder();
        }

        /// <summary>Copies a GameObject with its children and components, fields member by member.</summary>
        internal static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<object, object>();
            GameObject copy = CopyTree(original, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            copy.name = original.name + "(Clone)";
            Transform t = copy.transform;
            if (parent != null) t.SetParent(parent, false);
            else Engine.roots.Add(copy);
            foreach (GameObject g in t.Descendants(true))
                foreach (Component c in g.components.ToArray()) { c.OnAdded(); Awaken(c); }
            return copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, activeSelf_ = src.activeSelf_, inScene = true };
            if (src.transform is RectTransform sr)
            {
                go.transform.BecomeRect();
                var r = (RectTransform)go.transform;
                r.sizeDelta = sr.sizeDelta;
            }
            Transform t = go.transform, st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[src] = go; map[st] = t;
            foreach (Component c in src.components.Skip(1))
            {
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in st.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.parent_ = t;
                t.children.Add(cg.transform);
            }
            return go;
        }

        static readonly HashSet<string> skipFields = new HashSet<string> { "<gameObject>k__BackingField", "id", "destroyed", "awoken", "started" };
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != typeof(Object) && t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (skipFields.Contains(f.Name)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object m)) return m;
            if (v is IFreshOnInstantiate) return Activator.CreateInstance(v.GetType());
            if (v is Array a && !(v is byte[]))
            {
                var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Remap(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object o in l) nl.Add(Remap(o, map));
                return nl;
            }
            return v;
        }
    }

    /// <summary>A field value that a clone gets a fresh one of (a UI event's listeners are not copied).</summary>
    internal interface IFreshOnInstantiate { }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class YieldInstruction { }
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitingOn;

        internal bool Ready(bool endOfFrame)
        {
            object w = waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds ws) return Time.time >= ws.until;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation op) return op.isDone;
            if (w is WWW www) return www.isDone;
            return true;
        }

        internal void Step()
        {
            try
            {
                if (waitingOn is IEnumerator nested && nested.MoveNext()) return;
                if (!routine.MoveNext()) { done = true; return; }
                waitingOn = routine.Current;
                if (waitingOn is WaitForSeconds ws) ws.until = Time.time + ws.seconds;
            }
            catch (Exception e) { done = true; Debug.LogException(e); }
        }
    }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds, until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public static class Time
    {
        /// <summary>
        /// Every frame advances time by this fixed 1/60 s, scaled by timeScale, however long the
        /// frame really took, unlike Unity, where deltaTime is the measured frame time.
        /// </summary>
        internal const float frameDelta = 1f / 60f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale = 1f;
        internal static float fixedDeltaTime = 0.02f;
        internal static void Reset() { time = 0; deltaTime = 0; timeScale = 1; fixedDeltaTime = 0.02f; }
    }

    /// <summary>
    /// Only six keys are defined here, while Unity's KeyCode covers the whole keyboard, the mouse
    /// buttons and joystick buttons.
    /// </summary>
    public enum KeyCode { Return = 13, Space = 32, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276 }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        /// <summary>
        /// Always zero here, unlike Unity, which reports the device's accelerometer reading.
        /// </summary>
        public static Vector3 acceleration => Vector3.zero;
        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);
        /// <summary>The host presses or releases a key between frames; GetKeyDown/GetKeyUp answer true in the next frame.</summary>
        public static void SetKey(KeyCode k, bool pressed)
        {
            if (pressed && held.Add(k)) down.Add(k);
            if (!pressed && held.Remove(k)) up.Add(k);
        }
        internal static void EndFrame() { down.Clear(); up.Clear(); }
        internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1280 by 720 here, unlike Unity, which reports the actual screen or window size.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
    }

    public enum RuntimePlatform { OSXPlayer, IPhonePlayer, Android, WSAPlayerX86 }

    public static class Application
    {
        static string dataPath;
        /// <summary>
        /// Unity's property is read-only and chosen by the platform, while this stub lets the host
        /// set it (creating the folder) and otherwise falls back to a folder under the user's home.
        /// </summary>
        public static string persistentDataPath
        {
            get { return dataPath ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "train-game"); }
            set { dataPath = value; Directory.CreateDirectory(value); }
        }
        /// <summary>
        /// Always Android here, whatever machine runs the code, unlike Unity, which reports the
        /// platform the player is running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Only raises a flag for the host to read, whereas Unity closes the player.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        internal static void LogException(Exception e) => Console.WriteLine(e);
    }

    /// <summary>Strings kept in a file under Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        internal static void Reload()
        {
            values = new Dictionary<string, string>();
            if (!File.Exists(FilePath)) return;
            foreach (string line in File.ReadAllLines(FilePath))
            {
                int i = line.IndexOf('=');
                if (i > 0) values[Uri.UnescapeDataString(line.Substring(0, i))] = Uri.UnescapeDataString(line.Substring(i + 1));
            }
        }
        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
        static Dictionary<string, string> Values { get { if (values == null) Reload(); return values; } }
        public static string GetString(string key) => Values.TryGetValue(key, out string v) ? v : "";
        /// <summary>
        /// Each change is written to the file at once, whereas Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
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
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static void LoadScene(string name) => Engine.pendingScene = name;
        public static AsyncOperation LoadSceneAsync(string name)
        {
            Engine.pendingScene = name;
            // The returned operation is already done and the scene switches at the end of the
            // current or next Engine.Step, unlike Unity, where isDone stays false until loading
            // has finished.
            return new AsyncOperation { isDone = true };
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
