// Stand-in for the game engine's (Unity's) object model and frame loop: objects with fake null,
// game objects and components, MonoBehaviour messages, coroutines, Invoke, Instantiate, scenes and
// the application. Only what the project's scripts call, plus the hooks the host (example/) uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class Object
    {
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>Takes effect at the end of the frame, children included.</summary>
        public static void Destroy(Object obj) { EngineLoop.Destroy(obj); }

        public static void DestroyObject(Object obj) { Destroy(obj); }

        /// <summary>
        /// A component passed here fails the cast with InvalidCastException in this stub, while
        /// Unity accepts a component and keeps its game object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).keptOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }

        /// <summary>Active components of type T in every live object.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        string _name;
        internal bool active = true;
        internal bool keptOnLoad;
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        /// <summary>With typeof(RectTransform) among the types the object gets a RectTransform.</summary>
        public GameObject(string name, params Type[] componentTypes)
        {
            _name = name;
            transform = componentTypes.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineLoop.objects.Add(this);
            foreach (Type t in componentTypes.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
                AddComponent(t);
        }

        public override string name { get { return _name; } set { _name = value; } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            // Neither OnEnable nor OnDisable is ever sent in this stub, while Unity sends them
            // when an object or behaviour is switched on or off; here only Awake and the stopping
            // of coroutines follow.
            if (value)
                EngineLoop.AwakeTree(this);
            else
                foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>(true))
                    mb.StopAllCoroutines();
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Awake(mb);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>(false).FirstOrDefault(); }

        /// <summary>The active object with that name, or null.</summary>
        public static GameObject Find(string name)
        {
            // A name with slashes is compared whole in this stub, while Unity reads it as a path
            // through the hierarchy.
            return EngineLoop.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } }
        public override string name { get { return go.name; } set { go.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
    }

    /// <summary>Position, rotation (Euler angles) and scale; the world position adds up the
    /// local positions of the parents (rotation and scale are kept but not applied).</summary>
    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent { get { return _parent; } }

        /// <summary>
        /// The local position is kept, so the world position moves with the new parent; Unity's
        /// SetParent(parent) instead keeps the world position and changes the local one.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        public Vector3 position { get { return _parent == null ? localPosition : _parent.position + localPosition; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        public void Rotate(Vector3 eulers) { localEulerAngles = localEulerAngles + eulers; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : YieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal object waitingFor;
        internal float resumeAt;
        internal int yieldedInFrame;
        internal bool done;
    }

    class PendingInvoke
    {
        internal string method;
        internal float due;
        internal float rate = -1;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        /// <summary>Runs the body at once up to its first yield.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // The body runs even on an inactive game object in this stub, while Unity refuses to
            // start a coroutine there and logs an error.
            Coroutine c = new Coroutine { routine = routine };
            coroutines.Add(c);
            EngineLoop.Step(this, c);
            return c;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines) c.done = true;
            coroutines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new PendingInvoke { method = methodName, due = Time.time + time });
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new PendingInvoke { method = methodName, due = Time.time + time, rate = repeatRate });
        }

        public void CancelInvoke() { invokes.Clear(); }

        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }

        public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer }

    public static class Application
    {
        /// <summary>Every URL opened, in order.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static RuntimePlatform platform
        {
            get
            {
                if (Environment.OSVersion.Platform == PlatformID.Win32NT) return RuntimePlatform.WindowsPlayer;
                return Environment.OSVersion.Platform == PlatformID.MacOSX ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
            }
        }

        /// <summary>
        /// Nothing is opened in this stub: the URL is printed and recorded, where Unity hands it to
        /// the system's browser or app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open URL: " + url);
            OpenedURLs.Add(url);
        }

        /// <summary>At the end of the frame OnApplicationQuit is sent and the host's loop ends.</summary>
        public static void Quit() { EngineLoop.quitRequested = true; }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Values live only in memory for the life of the process, while Unity's PlayerPrefs
        /// persist on the device between runs.
        /// </summary>
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue)
        {
            string v;
            return values.TryGetValue(key, out v) ? v : defaultValue;
        }

        public static void SetString(string key, string value) { values[key] = value; }

        public static void DeleteAll() { values.Clear(); }
    }

    /// <summary>The host's side of the engine: runs frames, sends the application messages and
    /// resets the world between tests.</summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame = -1;
        static int loading;
        internal static bool quitRequested;

        internal static int frameCount { get; private set; }
        public static bool HasQuit { get; private set; }

        /// <summary>Runs one frame: Start, Update, invokes, coroutines, tweens, then the
        /// destructions, scene load and quit asked for during the frame.</summary>
        public static void Frame()
        {
            double now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = lastFrame < 0 ? 1f / 60 : (float)(now - lastFrame);
            lastFrame = now;
            Time.time += Time.deltaTime;
            frameCount++;
            Input.BeginFrame();

            foreach (MonoBehaviour mb in Running().Where(m => !m.started).ToList())
            {
                if (!Runs(mb)) continue;
                mb.started = true;
                Send(mb, "Start");
            }
            foreach (MonoBehaviour mb in Running().Where(m => m.started).ToList())
                if (Runs(mb)) Send(mb, "Update");
            foreach (MonoBehaviour mb in objects.SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.invokes.Count > 0).ToList())
                foreach (PendingInvoke i in mb.invokes.Where(i => i.due <= Time.time).ToList())
                {
                    if (i.rate < 0) mb.invokes.Remove(i); else i.due += i.rate;
                    Send(mb, i.method);
                }
            foreach (MonoBehaviour mb in Running().Where(m => m.coroutines.Count > 0).ToList())
                foreach (Coroutine c in mb.coroutines.ToList())
                    if (!c.done && Ready(c)) Step(mb, c);
            DG.Tweening.Tweener.Advance(Time.deltaTime);
            Input.EndFrame();

            while (toDestroy.Count > 0)
            {
                Object o = toDestroy[0];
                toDestroy.RemoveAt(0);
                DestroyNow(o);
            }
            SceneManagement.SceneManager.LoadPending();
            if (quitRequested)
            {
                quitRequested = false;
                SendToAll("OnApplicationQuit");
                HasQuit = true;
            }
        }

        /// <summary>Runs frames for about that many seconds at 60 a second, or until the app quits.</summary>
        public static void Run(float seconds)
        {
            double end = clock.Elapsed.TotalSeconds + seconds;
            do
            {
                double start = clock.Elapsed.TotalSeconds;
                Frame();
                int rest = (int)((1.0 / 60 - (clock.Elapsed.TotalSeconds - start)) * 1000);
                if (rest > 0) Thread.Sleep(rest);
            } while (!HasQuit && clock.Elapsed.TotalSeconds < end);
        }

        /// <summary>Sends a message such as OnApplicationPause(true) to every active script.</summary>
        public static void SendToAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mb in Running().ToList()) Send(mb, message, args);
        }

        /// <summary>Destroys every object, kept ones too, and forgets what the last run left.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            toDestroy.Clear();
            quitRequested = HasQuit = false;
            DG.Tweening.Tweener.KillAll();
            Application.OpenedURLs.Clear();
            Analytics.Analytics.Sent.Clear();
            PlayerPrefs.DeleteAll();
            SceneManagement.SceneManager.Clear();
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.enabled && m.awoken);
        }

        static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy; }

        static bool Ready(Coroutine c)
        {
            if (c.waitingFor is WaitForSeconds) return Time.time >= c.resumeAt;
            if (c.waitingFor is CustomYieldInstruction y) return !y.keepWaiting;
            return c.yieldedInFrame < frameCount;
        }

        internal static void Step(MonoBehaviour owner, Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                owner.coroutines.Remove(c);
                return;
            }
            c.waitingFor = c.routine.Current;
            c.yieldedInFrame = frameCount;
            if (c.waitingFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        /// <summary>Calls the script's method of that name, whatever its access; an exception is
        /// printed and the frame goes on, as in the engine.</summary>
        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = Message(mb.GetType(), message, args.Length);
            if (m == null) return;
            // A message declared to return IEnumerator, such as a coroutine Start, is called but
            // its body never runs, because the returned iterator is dropped; Unity runs it as a
            // coroutine.
            try { m.Invoke(mb, args); }
            catch (Exception e) { Report(e); }
        }

        static MethodInfo Message(Type type, string name, int arity)
        {
            string key = type.FullName + "." + name + "/" + arity;
            lock (messages)
            {
                MethodInfo found;
                if (messages.TryGetValue(key, out found)) return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == arity);
                messages[key] = found;
                return found;
            }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            if (loading > 0 || mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            if (loading > 0 || !root.activeInHierarchy) return;
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(false)) Awake(mb);
        }

        /// <summary>Builds objects without waking them, then wakes the active ones in the order
        /// they were made.</summary>
        internal static void Build(Action build)
        {
            int before = objects.Count;
            loading++;
            try { build(); }
            finally { loading--; }
            foreach (GameObject go in objects.Skip(before).ToList())
                if (go.activeInHierarchy)
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) Awake(mb);
        }

        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            // Only game objects can pass through here: a component given to Destroy fails this
            // cast with InvalidCastException at the end of the frame, where Unity removes just
            // that component.
            GameObject go = (GameObject)obj;
            foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>()) Finish(mb);
            go.transform.SetParent(null);
            objects.Remove(go);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
        }

        static void Finish(MonoBehaviour mb)
        {
            mb.StopAllCoroutines();
            mb.CancelInvoke();
            if (mb.awoken) Send(mb, "OnDestroy");
        }
    }

    /// <summary>Copies a game object tree with its components, as Instantiate does: serialized
    /// fields (public or [SerializeField], and the engine's own) are copied, references to objects
    /// inside the copied tree point at the copies, lists and arrays are copied, events keep their
    /// listeners, and delegates are left out.</summary>
    static class Cloner
    {
        internal static Object Instantiate(Object original)
        {
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = null;
            EngineLoop.Build(() =>
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            });
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.active = source.active;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localEulerAngles = source.transform.localEulerAngles;
            if (copy.transform is RectTransform rect) rect.sizeDelta = ((RectTransform)source.transform).sizeDelta;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Any public field is copied whatever its type, while Unity skips types it
                    // cannot serialize, such as Dictionary. A clone here shares such a field's
                    // instance with the original, where Unity leaves the clone's own initial
                    // value.
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly;
                    if (!serialized || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            if (value is Events.UnityEventBase e) return e.Copy();
            if (value is Array a)
            {
                Array copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }

        /// <summary>Every live root object, the ones kept across loads too.</summary>
        public GameObject[] GetRootGameObjects()
        {
            // Kept objects are listed with the scene's own roots in this stub, while Unity moves
            // them to a separate DontDestroyOnLoad scene and leaves them out.
            return EngineLoop.objects.Where(g => g.transform.parent == null).ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        static int active = -1;
        static int pending = -1;

        /// <summary>The host adds the scenes in build order, each with the code that builds it.</summary>
        public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active < 0 ? "" : scenes[active].Key, buildIndex = active };
        }

        /// <summary>At the end of the frame: destroys the root objects not kept, then builds the scene.</summary>
        public static void LoadScene(int sceneBuildIndex) { pending = sceneBuildIndex; }

        internal static void LoadPending()
        {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            foreach (GameObject go in EngineLoop.objects.Where(g => g.transform.parent == null && !g.keptOnLoad).ToList())
                EngineLoop.DestroyNow(go);
            active = index;
            EngineLoop.Build(scenes[index].Value);
        }

        internal static void Clear()
        {
            scenes.Clear();
            active = pending = -1;
        }
    }
}

namespace UnityEngine.Networking
{
    // The scripts import this namespace and use none of its types.
    static class Unused { }
}
