// Stand-in for Unity's engine core (UnityEngine): Unity's null, game objects and components, the
// MonoBehaviour life cycle, Instantiate, coroutines, scenes and the frame loop. No renderer.
// As in Unity, a plain task continuation runs on the thread pool, and objects refuse calls from
// any thread but the main one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] internal int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string objName;
        public virtual string name { get => objName; set => objName = value; }
        public int GetInstanceID() => id;
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && Dead(this);
        public override int GetHashCode() => id;
        /// <summary>
        /// Gives only the name, where Unity's ToString adds the type in parentheses, as in "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);
        /// <summary>
        /// The delay t is ignored: the object goes when the current Run ends, where Unity waits t
        /// seconds first.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) { Engine.MainThreadOnly("Destroy"); if (obj) Engine.destroyQueue.Add(obj); }
        /// <summary>
        /// Keeps the whole hierarchy of a child's root here; Unity accepts only root objects or
        /// components on them and logs a warning for any other.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => (obj as GameObject ?? ((Component)obj).gameObject).transform.root.gameObject.keep = true;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal bool self = true, asset, keep;
        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform here, where Unity gives a plain Transform to
            // objects made with this constructor.
            comps.Add(new RectTransform { gameObject = this });
            Engine.roots.Add(this);
        }
        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy => !destroyed && self && (transform.parentT == null ? !asset : transform.parentT.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            Engine.MainThreadOnly("SetActive");
            if (self == value) return;
            self = value;
            Engine.Refresh(this);
        }
        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault(c => !((Component)(object)c).destroyed);
        public Component GetComponent(Type type) => comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            Engine.FillSerialized(c);
            comps.Add(c);
            Engine.Refresh(this);
            return c;
        }
        public static GameObject Find(string path)
        {
            foreach (var go in Engine.All(Engine.roots.ToList(), true))
            {
                string p = go.transform.Path();
                if (p == path || p.EndsWith("/" + path)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectRef;
        public GameObject gameObject { get => gameObjectRef; internal set => gameObjectRef = value; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        [NonSerialized] internal bool awoken, live, started;
        public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; if (gameObject != null) Engine.Refresh(gameObject); } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (gameObject == null || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + gameObject?.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = this };
            c.stack.Push(routine);
            Engine.coroutines.Add(c);
            Engine.Advance(c);
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in Engine.coroutines) if (c.owner == (object)this) c.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Transform parent { get => parentT; set => SetParent(value); }
        public Transform root => parentT == null ? this : parentT.root;
        public Vector3 position
        {
            // Adds up local positions only; Unity's world position also applies the parents'
            // rotation and scale.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// A root object stays where it is, where Unity would move it among the scene's root
        /// objects; SetAsLastSibling does the same.
        /// </summary>
        public void SetAsFirstSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Insert(0, this); } }
        public void SetAsLastSibling() { if (parentT != null) { parentT.children.Remove(this); parentT.children.Add(this); } }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 world = position;
            Attach(p);
            if (worldPositionStays) position = world;
            Engine.Refresh(gameObject);
        }
        internal void Attach(Transform p)
        {
            if (parentT != null) parentT.children.Remove(this); else Engine.roots.Remove(gameObject);
            parentT = p;
            if (p != null) p.children.Add(this); else if (!gameObject.destroyed && !gameObject.asset) Engine.roots.Add(gameObject);
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.gameObject.name == part);
                if (t == null) return null;
            }
            return t;
        }
        internal string Path() => parentT == null ? gameObject.name : parentT.Path() + "/" + gameObject.name;
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 offsetMin, sizeDelta;
        public Vector2 anchoredPosition
        {
            // Read straight from localPosition; Unity measures anchoredPosition from the anchor
            // reference point, so the two match only when that point lies on the parent's pivot.
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            // Sets sizeDelta to the size outright; in Unity that holds only when both anchors on
            // the axis coincide, since sizeDelta is the size less the anchors' span.
            if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal float until;
        internal int frame = -1;
        internal bool done;
    }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }

    /// <summary>The engine's own state and the frame loop the player drives.</summary>
    public static class Engine
    {
        public static TextWriter Out = Console.Out;
        public const float FrameTime = 1f / 30f;
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<Behaviour> liveList = new List<Behaviour>();
        internal static List<Behaviour> pendingStart = new List<Behaviour>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static List<AsyncOperation> loads = new List<AsyncOperation>();
        internal static List<Action> tweens = new List<Action>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int building;
        static MainScheduler scheduler;
        static Thread mainThread;

        /// <summary>The main thread's queue, run at the start of each frame (Firebase's ContinueWithOnMainThread).</summary>
        internal static MainScheduler MainThreadScheduler => scheduler ??= new MainScheduler();

        internal static void MainThreadOnly(string call)
        {
            // Throws InvalidOperationException, where Unity throws UnityException; before the
            // first Run no main thread is recorded, so every thread passes.
            if (mainThread != null && Thread.CurrentThread != mainThread)
                throw new InvalidOperationException(call + " can only be called from the main thread.");
        }

        /// <summary>Runs a command's work on the main thread, the one that started the engine.</summary>
        public static void Run(Action action)
        {
            mainThread ??= Thread.CurrentThread;
            action();
            FlushDestroy();
        }

        /// <summary>One frame: tasks, scene activation, Start, Update, coroutines, fades, destroys.</summary>
        public static void Step() => Run(() =>
        {
            Time.NextFrame();
            MainThreadScheduler.Pump();
            var load = loads.FirstOrDefault();
            if (load != null && load.allowSceneActivation) { loads.Remove(load); LoadNow(load.scene); load.isDone = true; }
            while (pendingStart.Count > 0)
            {
                var batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (var b in batch)
                    if (b.live && !b.started) { b.started = true; Send(b, "Start"); }
            }
            // Only Update is sent each frame; Unity also sends FixedUpdate and LateUpdate, which
            // no script gets here.
            foreach (var b in liveList.ToList()) if (b.live && b.started) Send(b, "Update");
            foreach (var c in coroutines.ToList()) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var t in tweens.ToList()) t();
        });

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        public static void LoadNow(string name)
        {
            foreach (var go in roots.Where(r => !r.keep).ToList()) DestroyNow(go);
            SceneManager.active = name;
            var before = new HashSet<GameObject>(roots);
            building++;
            try { scenes[name](); } finally { building--; }
            foreach (var go in roots.Where(r => !before.Contains(r)).ToList()) Refresh(go);
            SceneManager.RaiseLoaded(name);
        }

        /// <summary>Builds a prefab: an object kept out of every scene that only Instantiate brings to life.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            building++;
            try
            {
                var go = build();
                go.asset = true;
                roots.Remove(go);
                return go;
            }
            finally { building--; }
        }

        internal static IEnumerable<GameObject> All(IEnumerable<GameObject> from, bool activeOnly)
        {
            foreach (var go in from)
            {
                if (go.destroyed || (activeOnly && !go.activeInHierarchy)) continue;
                yield return go;
                foreach (var c in All(go.transform.children.Select(t => t.gameObject).ToList(), activeOnly)) yield return c;
            }
        }

        public static IEnumerable<GameObject> ActiveObjects(GameObject under = null) =>
            All(under == null ? roots.ToList() : new List<GameObject> { under }, true);

        /// <summary>Brings the life cycle of a hierarchy in line with its active state.</summary>
        internal static void Refresh(GameObject root)
        {
            if (building > 0 || root == null) return;
            foreach (var go in All(new[] { root }, false).ToList())
                foreach (var b in go.comps.OfType<Behaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (go.activeInHierarchy && !b.awoken) { b.awoken = true; Send(b, "Awake"); }
                    bool want = go.activeInHierarchy && b.enabled && b.awoken && !b.destroyed;
                    if (want && !b.live)
                    {
                        b.live = true;
                        liveList.Add(b);
                        Send(b, "OnEnable");
                        if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
                    }
                    else if (!want && b.live)
                    {
                        b.live = false;
                        liveList.Remove(b);
                        Send(b, "OnDisable");
                        if (!go.activeInHierarchy) foreach (var c in coroutines) if (c.owner == (object)b) c.done = true;
                    }
                }
        }

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo FindMethod(Type type, string name, int args, bool publicOnly = false)
        {
            if (methods.TryGetValue((type, name, args + (publicOnly ? 100 : 0)), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && (x.IsPublic || !publicOnly));
            return methods[(type, name, args + (publicOnly ? 100 : 0))] = m;
        }

        /// <summary>Calls a message on a script as Unity does: an exception is logged and the game goes on.</summary>
        public static void Send(Component b, string message, params object[] args)
        {
            var m = FindMethod(b.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, args);
                // A message that returns an enumerator runs as a coroutine whatever its name;
                // Unity does this for Start and some event messages, but not for Awake or Update.
                if (r is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
        }

        public static void LogException(Exception ex) =>
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + " " + ex.StackTrace?.Split('\n').FirstOrDefault()?.Trim());

        public static void SendToAll(string message, params object[] args)
        {
            foreach (var b in liveList.ToList()) if (b.live) Send(b, message, args);
        }

        internal static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
                if (c.frame >= 0)
                {
                    if (Time.frameCount <= c.frame) return;
                    bool ready = c.wait switch
                    {
                        null => true,
                        WaitForSeconds _ => Time.time >= c.until,
                        IEnumerator e => !e.MoveNext(),
                        AsyncOperation op => op.isDone,
                        Coroutine co => co.done,
                        _ => true,
                    };
                    if (!ready) return;
                }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { LogException(ex); c.done = true; return; }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    c.frame = -1;
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); c.frame = -1; continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) c.frame = -1;
                else return;
            }
        }

        internal static void FlushDestroy()
        {
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToList();
                destroyQueue.Clear();
                foreach (var o in list)
                {
                    if (o.destroyed) continue;
                    // A Transform given to Destroy is skipped without a word, where Unity logs an
                    // error and keeps it.
                    if (o is GameObject go) DestroyNow(go);
                    else if (o is Component c && !(c is Transform))
                    {
                        DestroyComponent(c);
                        c.gameObject.comps.Remove(c);
                    }
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.live) { b.live = false; liveList.Remove(b); Send(b, "OnDisable"); }
                if (b.awoken) Send(b, "OnDestroy");
                foreach (var co in coroutines) if (co.owner == (object)b) co.done = true;
            }
            c.destroyed = true;
        }

        internal static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var g in All(new[] { go }, false).ToList())
                foreach (var c in g.comps.ToList()) DestroyComponent(c);
            foreach (var g in All(new[] { go }, false).ToList()) g.destroyed = true;
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            roots.Remove(go);
        }

        // ---- Instantiate: a deep copy whose references into the original point at the copy ----

        internal static Object Clone(Object original, Transform parent)
        {
            MainThreadOnly("Instantiate");
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var src = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            building++;
            GameObject copy;
            try
            {
                copy = CopyTree(src, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, map);
                copy.name = src.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, false);
            }
            finally { building--; }
            Refresh(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name) { self = src.self };
            map[src] = dst;
            map[src.transform] = dst.transform;
            var st = (RectTransform)src.transform;
            var dt = (RectTransform)dst.transform;
            dt.localPosition = st.localPosition; dt.localScale = st.localScale;
            dt.offsetMin = st.offsetMin; dt.sizeDelta = st.sizeDelta;
            foreach (var c in src.comps.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = dst;
                dst.comps.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
                CopyTree(child.gameObject, map).transform.Attach(dt);
            return dst;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Jagged arrays and lists of lists count as serializable here, though Unity's
            // serializer skips nested collections.
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            return !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType())) f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
        }

        static object CopyValue(object v, Type type, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(type.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), type.GetElementType(), map), i);
                    return arr;
                case IList l:
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (var x in l) list.Add(CopyValue(x, type.GetGenericArguments()[0], map));
                    return list;
            }
            if (type.IsPrimitive || type.IsEnum) return v;
            var copy = Activator.CreateInstance(v.GetType(), true);
            CopyFields(v, copy, map);
            return copy;
        }

        /// <summary>As Unity's serializer does, a new script's serialized classes and lists are never null.</summary>
        internal static void FillSerialized(object c)
        {
            foreach (var f in SerializedFields(c.GetType()))
                if (f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(string))
                    f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType, true));
        }

        internal sealed class MainScheduler : TaskScheduler
        {
            readonly Queue<Task> queue = new Queue<Task>();
            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => !taskWasPreviouslyQueued && TryExecuteTask(task);
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }
            internal void Pump()
            {
                for (int n = 0; n < 1000; n++)
                {
                    Task t;
                    lock (queue) { if (queue.Count == 0) return; t = queue.Dequeue(); }
                    TryExecuteTask(t);
                }
            }
        }
    }
}
