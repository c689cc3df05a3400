// Stand-in for the Unity engine: objects, components and their lifecycle, only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#pragma warning disable 660, 661
namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal virtual bool IsGone => destroyed;
        static bool IsNull(Object o) => o is null || o.IsGone;

        // A destroyed object compares equal to null, as in the engine.
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);

        // Clones the prefab's GameObject and its children, with the components' fields copied and
        // references inside the prefab pointed at the clone.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = source.Clone(null, map);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out object twin))
                            f.SetValue(c, twin);
            // Only the position is applied here. The rotation argument is ignored, while Unity
            // applies it. The clone also keeps the original's name, where Unity appends "(Clone)".
            copy.transform.position = position;
            if (!PlayerLoop.loading && copy.activeInHierarchy) PlayerLoop.Activate(copy);
            return (T)map[original];
        }

        public static void Destroy(Object obj)
        {
            // A Component passed here is ignored in this stub, while Unity removes that component
            // from its GameObject.
            if (obj is GameObject go) PlayerLoop.toDestroy.Add(go);
        }

        /// <summary>
        /// Only a GameObject is accepted here, and a Component throws an InvalidCastException,
        /// while Unity applies the call to the component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            ((GameObject)obj).persistent = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool persistent, prefab;
        internal readonly List<Component> components = new List<Component>();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            PlayerLoop.roots.Add(this);
        }

        // Host side: an object kept out of the scene, to be cloned by Instantiate.
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name) { prefab = true };
            PlayerLoop.roots.Remove(go);
            return go;
        }

        public bool activeInHierarchy => activeSelf && !destroyed &&
            (transform.parent == null ? !prefab : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (PlayerLoop.loading) return;
            if (!was && activeInHierarchy) PlayerLoop.Activate(this);
            else if (was && !activeInHierarchy) PlayerLoop.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (!PlayerLoop.loading && activeInHierarchy) PlayerLoop.Wake(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T c) return c;
            return default;
        }

        public bool CompareTag(string tag) => this.tag == tag;

        internal GameObject Clone(Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            map[this] = go;
            map[transform] = go.transform;
            go.transform.localPosition = transform.localPosition;
            go.transform.localScale = transform.localScale;
            go.transform.parent = parent;
            foreach (Component c in components)
            {
                Component k = c.Copy();
                k.gameObject = go;
                go.components.Add(k);
                map[c] = k;
            }
            foreach (Transform child in transform.children.ToList()) child.gameObject.Clone(go.transform, map);
            return go;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override bool IsGone => gameObject.destroyed;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// MemberwiseClone copies every field, private and non-serialized ones included, and leaves
        /// lists and arrays shared with the original. Unity copies only serialized fields and gives
        /// the clone its own collections.
        /// </summary>
        internal virtual Component Copy() => (Component)MemberwiseClone();
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        // Host side: parenting keeps the local position.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                if (parentTransform != null) parentTransform.children.Remove(this);
                else PlayerLoop.roots.Remove(gameObject);
                parentTransform = value;
                if (value != null) value.children.Add(this);
                else if (!gameObject.prefab) PlayerLoop.roots.Add(gameObject);
            }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        public Vector3 position
        {
            get
            {
                if (parent == null) return localPosition;
                Vector3 p = parent.position, s = parent.lossyScale;
                // Rotation is ignored and z is not scaled by the parent, unlike Unity, where the
                // world position takes in the parent's full rotation and scale.
                return new Vector3(p.x + s.x * localPosition.x, p.y + s.y * localPosition.y, p.z + localPosition.z);
            }
            set
            {
                if (parent == null) { localPosition = value; return; }
                Vector3 p = parent.position, s = parent.lossyScale;
                localPosition = new Vector3((value.x - p.x) / s.x, (value.y - p.y) / s.y, value.z - p.z);
            }
        }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (awoken && gameObject.activeInHierarchy) PlayerLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<IEnumerator> routines = new List<IEnumerator>();
        internal Dictionary<IEnumerator, float> waits = new Dictionary<IEnumerator, float>();

        internal override Component Copy()
        {
            var m = (MonoBehaviour)base.Copy();
            m.awoken = m.started = false;
            m.routines = new List<IEnumerator>();
            m.waits = new Dictionary<IEnumerator, float>();
            return m;
        }

        public void StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = PlayerLoop.Find(GetType(), methodName);
            StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null));
        }

        public void StartCoroutine(IEnumerator routine)
        {
            routines.Add(routine);
            Resume(routine);
        }

        public void Invoke(string methodName, float time) => StartCoroutine(Delayed(methodName, time));

        IEnumerator Delayed(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            PlayerLoop.Send(this, methodName);
        }

        void Resume(IEnumerator routine)
        {
            if (!routine.MoveNext()) routines.Remove(routine);
            else waits[routine] = routine.Current is WaitForSeconds w ? w.seconds : 0;
        }

        // Runs each coroutine on to its next yield once its wait, in scaled time, is over.
        internal void Tick()
        {
            foreach (IEnumerator routine in routines.ToList())
            {
                if (!gameObject.activeInHierarchy) return;
                waits[routine] -= Time.deltaTime;
                if (waits[routine] <= 0 && routines.Contains(routine)) Resume(routine);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Host side: the engine's frame loop, scene building and start afresh.
    public static class PlayerLoop
    {
        public const float step = 0.02f;
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<GameObject> toDestroy = new List<GameObject>();
        internal static bool loading;
        internal static int sceneToLoad = -1;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Reset()
        {
            foreach (GameObject go in All(roots)) go.destroyed = true;
            roots.Clear();
            toDestroy.Clear();
            sceneToLoad = -1;
            Time.timeScale = 1;
            Input.Reset();
            Physics2D.contacts.Clear();
            SceneManagement.SceneManager.Reset();
        }

        public static IEnumerable<GameObject> All() => All(roots.ToList());

        static IEnumerable<GameObject> All(IEnumerable<GameObject> gos) =>
            gos.SelectMany(g => new[] { g }.Concat(All(g.transform.children.Select(t => t.gameObject))));

        // Builds objects as a scene file holds them: fields set first, then Awake and OnEnable.
        public static void Build(Action build)
        {
            var before = new HashSet<GameObject>(roots);
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in roots.Where(g => !before.Contains(g)).ToList())
                if (go.activeInHierarchy) Activate(go);
        }

        public static void Frame()
        {
            Time.deltaTime = step * Time.timeScale;
            List<GameObject> objects = All().Where(g => g.activeInHierarchy).ToList();
            List<MonoBehaviour> scripts = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in scripts)
                if (!b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Send(b, "Start"); }
            foreach (MonoBehaviour b in scripts)
                if (b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, "Update");
            foreach (MonoBehaviour b in scripts) b.Tick();
            foreach (Animator a in objects.SelectMany(g => g.components.OfType<Animator>())) a.Tick();
            Physics2D.Step(objects.Where(g => g.activeInHierarchy).ToList());
            EndOfFrame();
        }

        // Destroys what was destroyed during the frame, then loads a scene that was asked for.
        public static void EndOfFrame()
        {
            foreach (GameObject go in toDestroy.ToList()) Remove(go);
            toDestroy.Clear();
            Input.EndFrame();
            if (sceneToLoad < 0) return;
            int index = sceneToLoad;
            sceneToLoad = -1;
            foreach (GameObject go in roots.Where(g => !g.persistent).ToList()) Remove(go);
            SceneManagement.SceneManager.Load(index);
        }

        /// <summary>
        /// No OnDestroy message is sent to the removed scripts in this stub, while Unity sends it
        /// to the scripts of an object that had been active.
        /// </summary>
        static void Remove(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy) Deactivate(go);
            foreach (GameObject g in All(new[] { go })) g.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            else roots.Remove(go);
        }

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Wake(c);
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }

        internal static void Wake(Component c)
        {
            if (!(c is Behaviour b)) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            foreach (Behaviour b in go.components.OfType<Behaviour>())
            {
                if (b.awoken && b.enabled) Send(b, "OnDisable");
                if (b is MonoBehaviour m) m.routines.Clear();
            }
        }

        internal static MethodInfo Find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        // Calls a message by name, as the engine does, on a script that has it.
        internal static void Send(Component c, string name, object arg = null)
        {
            if (!(c is MonoBehaviour)) return;
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        internal static void Send(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToList()) Send(c, name, arg);
        }
    }
}
