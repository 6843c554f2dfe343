// Stand-in for the Unity engine's player loop and its Time, Input, coroutine and Debug classes:
// simulated frames of 1/60 s with one fixed step each, lifecycle messages found by name,
// coroutines, end-of-frame destruction, 2D physics steps and the clone that Instantiate makes.
// The start (example/) builds the scene, calls Frame and feeds Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> doomed = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>False while the scene is being built: Awake waits for the first frame.</summary>
        static bool running;

        /// <summary>Makes the object a template: it never runs and is never found.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            return go;
        }

        public static IEnumerable<T> Live<T>() =>
            objects.Where(go => InScene(go) && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToList();

        static List<GameObject> Roots() => objects.Where(go => go.transform.parent == null).ToList();

        static bool InScene(GameObject go) => go && !go.transform.root.gameObject.prefab;

        public static void Frame()
        {
            if (!running)
            {
                running = true;
                Roots().ForEach(Activate);
            }
            Time.frame++;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            Run("FixedUpdate");
            foreach (Rigidbody2D body in Live<Rigidbody2D>())
            {
                body.Step();
            }
            Resume(c => c.wait is WaitForFixedUpdate);
            Run("Update");
            Resume(c => c.frame < Time.frame && (c.wait == null || c.wait is WaitForSeconds w && Time.time + 1e-4 >= c.start + w.seconds));
            Run("LateUpdate");
            Run("OnGUI");
            Resume(c => c.wait is WaitForEndOfFrame);
            while (doomed.Count > 0)
            {
                GameObject go = doomed[0];
                doomed.RemoveAt(0);
                if (go) Kill(go, InScene(go) && go.activeInHierarchy);
            }
            Input.EndFrame();
            GUI.click = null;
        }

        /// <summary>Destroys the whole scene, prefabs included, and rewinds time and input.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Roots())
            {
                Kill(go, InScene(go) && go.activeInHierarchy);
            }
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            running = false;
            Time.frame = 0;
            Input.Reset();
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            Live<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

        static void Run(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started))
            {
                if (b && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
            }
        }

        internal static void Send(MonoBehaviour b, string message)
        {
            if (!messages.TryGetValue((b.GetType(), message), out MethodInfo method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(b.GetType(), message)] = method;
            }
            try
            {
                method?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!running || !InScene(b.gameObject) || !b.gameObject.activeInHierarchy) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled) Send(b, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject o in go.Tree().Where(o => o.activeInHierarchy).ToList())
            {
                o.components.OfType<MonoBehaviour>().ToList().ForEach(Wake);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            if (!running || !InScene(go)) return;
            foreach (GameObject o in go.Tree().Where(o => o == go || o.activeSelf))
            {
                foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => b.awoken && b.enabled))
                {
                    Send(b, "OnDisable");
                }
            }
        }

        internal static void Destroy(GameObject go) => doomed.Add(go);

        static void Kill(GameObject go, bool active)
        {
            foreach (Transform child in go.transform)
            {
                Kill(child.gameObject, active && child.gameObject.activeSelf);
            }
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => b.awoken))
            {
                if (active && b.enabled) Send(b, "OnDisable");
                Send(b, "OnDestroy");
            }
            go.components.ForEach(c => c.destroyed = true);
            go.destroyed = true;
            go.transform.SetParent(null);
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) c.done = true;
                if (!c.done && due(c)) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Step(Coroutine c)
        {
            try
            {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                c.done = true;
            }
            c.wait = c.done ? null : c.routine.Current;
            c.frame = Time.frame;
            c.start = Time.time;
        }

        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(original, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                for (Type t = pair.Key.GetType(); t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                        object value = f.GetValue(pair.Key);
                        f.SetValue(pair.Value, value is Object o && map.TryGetValue(o, out Object inside) ? inside : value);
                    }
                }
            }
            copy.transform.SetParent(parent);
            if (position.HasValue)
            {
                // Position and rotation are set as local values under parent, whereas Unity's
                // Instantiate with a parent takes them in world space; the two agree only under a
                // parent at the origin that is unrotated and unscaled.
                copy.transform.localPosition = position.Value;
                copy.transform.localRotation = rotation.Value;
            }
            Activate(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
            {
                tag = original.tag,
                activeSelf = original.activeSelf
            };
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localRotation = original.transform.localRotation;
            go.transform.localScale = original.transform.localScale;
            if (go.transform is RectTransform rect) rect.sizeDelta = ((RectTransform)original.transform).sizeDelta;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                map[c] = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
            }
            foreach (Transform child in original.transform)
            {
                CopyTree(child.gameObject, map).transform.SetParent(go.transform);
            }
            return go;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float start;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForEndOfFrame { }

    public static class Time
    {
        internal static int frame;
        /// <summary>
        /// Time comes from the frame count alone, so frame 90 gives 1.5 s and deltaTime never
        /// varies, while Unity measures elapsed real time.
        /// </summary>
        public static float time => frame / 60f;
        public static float deltaTime => 1 / 60f;
        public static float fixedDeltaTime => 1 / 60f;
    }

    public enum KeyCode
    {
        None, Return, Space, A, D, E, I, S, W, UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }

        /// <summary>Set by the start: a press shows in GetKeyDown or GetMouseButtonDown, a release in GetMouseButtonUp, for one frame.</summary>
        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key)) (pressed ? down : up).Add(key);
        }

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);

        /// <summary>
        /// Any axis name other than Horizontal reads the vertical keys, where Unity throws for an
        /// axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis == "Horizontal"
            ? Axis(KeyCode.D, KeyCode.RightArrow) - Axis(KeyCode.A, KeyCode.LeftArrow)
            : Axis(KeyCode.W, KeyCode.UpArrow) - Axis(KeyCode.S, KeyCode.DownArrow);

        static float Axis(KeyCode key, KeyCode arrow) => held.Contains(key) || held.Contains(arrow) ? 1 : 0;

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine(e);
    }
}
