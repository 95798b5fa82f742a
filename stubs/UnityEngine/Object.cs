// Stand-in for the Unity engine's object model (the engine is not here): objects, components, the
// Awake / OnEnable / Start / Update / OnDisable order, coroutines and the player loop a host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, position, rotation);
        public static Object Instantiate(Object original) => Clone(original, null, null);

        /// <summary>Clones the whole hierarchy of a GameObject (or of a component's object) with every
        /// component's fields; references into the original hierarchy point at the clones. The clone
        /// is placed before it wakes.</summary>
        static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original is Component c) return ((GameObject)Clone(c.gameObject, position, rotation)).GetComponent(c.GetType());
            var source = (GameObject)original;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform)) Engine.CopyFields(pair.Key, pair.Value, map);
            clone.name = source.name + "(Clone)";
            clone.transform.localPosition = position ?? source.transform.position;
            if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            Engine.Activate(clone);
            return clone;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.activeSelf, parent == null);
            go.tag = source.tag; go.layer = source.layer;
            map[source] = go;
            map[source.transform] = go.transform;
            var st = (RectTransform)source.transform; var t = (RectTransform)go.transform;
            t.parent_ = parent;
            parent?.children.Add(t);
            t.localPosition = st.localPosition; t.eulerAngles = st.eulerAngles; t.localScale = st.localScale;
            t.pivot = st.pivot; t.anchorMin = st.anchorMin; t.anchorMax = st.anchorMax;
            t.anchoredPosition = st.anchoredPosition; t.sizeDelta = st.sizeDelta;
            foreach (var comp in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                go.Attach(copy);
                map[comp] = copy;
            }
            foreach (var child in st.children) CloneTree(child.gameObject, t, map);
            return go;
        }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, so the object reads as null right after the call,
            // and OnDestroy is never sent; Unity waits until the end of the frame and sends
            // OnDestroy.
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Engine.Deactivate(go);
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in go.Tree()) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
                Engine.scene.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Behaviour b && b.enabled && b.gameObject.activeInHierarchy && b.awoken) Engine.Call(b, "OnDisable");
                (comp as MonoBehaviour)?.StopAllCoroutines();
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) =>
            Engine.scene.ToList().SelectMany(r => r.Tree()).Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name) : this(name, true, true) { }
        internal GameObject(string name, bool active, bool root)
        {
            this.name = name; this.active = active;
            Attach(new RectTransform());
            inScene = true;
            if (root) Engine.scene.Add(this);
        }

        internal void Attach(Component c) { c.gameObject = this; components.Add(c); }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? inScene && Engine.scene.Contains(this) : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) { active = true; Engine.Deactivate(this); active = false; }
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
                foreach (var g in child.gameObject.Tree()) yield return g;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (activeInHierarchy && c is Behaviour b) Engine.Wake(b);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Tree().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        /// <summary>
        /// The whole name is compared here, so a name containing "/" never matches a child, whereas
        /// Unity reads "/" as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.scene.ToList().SelectMany(r => r.Tree()).FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.scene.ToList().SelectMany(r => r.Tree()).FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool awoken, started;
        bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, null));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { routine = routine, owner = this };
            coroutines.Add(co);
            Engine.Step(co);
            return co;
        }

        public void StopAllCoroutines() => coroutines.Clear();
    }

    /// <summary>
    /// Coroutine is not a YieldInstruction here, so yielding a Coroutine or an IEnumerator just
    /// resumes on the next frame; in Unity it waits until the nested routine ends.
    /// </summary>
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
    }

    public class YieldInstruction { internal virtual bool KeepWaiting => false; }
    public class WaitForSeconds : YieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) { until = Time.time + seconds; }
        internal override bool KeepWaiting => Time.time < until;
    }
    public class WaitUntil : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool KeepWaiting => !predicate();
    }
    public class WaitWhile : YieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        internal override bool KeepWaiting => predicate();
    }

    /// <summary>The host's side of the engine: the scene, the player loop and the folders it reads.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Folder that Resources reads (src/Resources copied beside the build).</summary>
        public static string resourcesRoot = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Run by SceneManager.LoadScene after the scene is destroyed.</summary>
        public static Action<int> sceneLoader;

        /// <summary>Every object of the scene, inactive ones too, parents before children.</summary>
        public static IEnumerable<GameObject> AllObjects() => scene.ToList().SelectMany(r => r.Tree());

        /// <summary>Makes a prefab asset: an object outside the scene, never updated nor found.</summary>
        public static GameObject NewAsset(string name)
        {
            var go = new GameObject(name, true, false);
            go.inScene = false;
            return go;
        }

        /// <summary>Destroys every object of the scene, as loading a new scene does.</summary>
        public static void Clear()
        {
            foreach (var go in scene.ToList()) Object.Destroy(go);
            scene.Clear();
        }

        /// <summary>Runs one frame of the given length: Start, Update, then coroutines.</summary>
        public static void RunFrame(float seconds)
        {
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += seconds;
            var live = Live().ToList();
            foreach (var b in live) if (!b.started && Running(b)) { b.started = true; Call(b, "Start"); }
            Triggers();
            // Only Start and Update are sent each frame here; FixedUpdate and LateUpdate, which
            // Unity's loop also calls, never run.
            foreach (var b in live) if (b.started && Running(b)) Call(b, "Update");
            foreach (var mb in live.OfType<MonoBehaviour>().Where(m => m.gameObject.activeInHierarchy))
                foreach (var co in mb.coroutines.ToList())
                    if (mb.coroutines.Contains(co) && !(co.routine.Current is YieldInstruction y && y.KeepWaiting)) Step(co);
            Input.heldKeys.Clear();
        }

        static HashSet<(Collider2D, Collider2D)> inside = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>The least of 2D physics the scene needs: a trigger's scripts get OnTriggerExit2D(other)
        /// when a collider that was inside its box leaves it, both staying active.</summary>
        static void Triggers()
        {
            var colliders = Live().OfType<Collider2D>().Where(c => c.enabled).ToHashSet();
            var now = new HashSet<(Collider2D, Collider2D)>();
            foreach (var t in colliders.Where(c => c.isTrigger))
                foreach (var c in colliders.Where(c => c.gameObject != t.gameObject && Overlap(t.bounds, c.bounds))) now.Add((t, c));
            // OnTriggerEnter2D and OnTriggerStay2D are never sent here, and no Rigidbody2D is
            // needed for a trigger to fire, unlike Unity's 2D physics.
            foreach (var (t, c) in inside.Where(p => !now.Contains(p) && colliders.Contains(p.Item1) && colliders.Contains(p.Item2)).ToList())
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (Running(mb) && c.gameObject.activeInHierarchy) Call(mb, "OnTriggerExit2D", c);
            inside = now;
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;

        internal static IEnumerable<Behaviour> Live() => scene.ToList().SelectMany(r => r.Tree())
            .Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>().ToList());
        static bool Running(Behaviour b) => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy;

        internal static void Step(Coroutine co)
        {
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Log(e); more = false; }
            if (!more) co.owner.coroutines.Remove(co);
        }

        internal static void Wake(Behaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void Activate(GameObject root)
        {
            if (!root.activeInHierarchy) return;
            foreach (var g in root.Tree().ToList())
                if (g.activeInHierarchy)
                    foreach (var b in g.components.OfType<Behaviour>().ToList()) Wake(b);
        }

        internal static void Deactivate(GameObject root)
        {
            foreach (var g in root.Tree().ToList())
                if (g.activeInHierarchy)
                    foreach (var b in g.components.OfType<Behaviour>().ToList())
                    {
                        if (b.awoken && b.enabled) Call(b, "OnDisable");
                        (b as MonoBehaviour)?.StopAllCoroutines();
                    }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            return methods[(type, name)] = m;
        }

        /// <summary>Sends a message; as Unity does, an exception in it is logged and the caller goes on.</summary>
        internal static void Call(Behaviour b, string method, params object[] args)
        {
            var m = args.Length == 0 ? FindMethod(b.GetType(), method) : b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try { m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Log(e); }
        }

        static void Log(Exception e) => Console.WriteLine(string.Join(Environment.NewLine, (e.GetType().FullName + ": " + e.Message + Environment.NewLine + e.StackTrace)
            .Split(Environment.NewLine).TakeWhile(l => !l.Contains("InvokeStub_") && !l.Contains(" UnityEngine.Engine."))));

        /// <summary>Copies a component's fields to its clone, pointing references into the cloned hierarchy.</summary>
        internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "<gameObject>k__BackingField" || f.Name == "coroutines" || f.Name == "awoken" || f.Name == "started") continue;
                    var v = f.GetValue(from);
                    if (v is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out var mapped)) v = mapped;
                    f.SetValue(to, v);
                }
        }
    }
}
