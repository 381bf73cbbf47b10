// A stand-in for the Unity engine, not Unity itself: only what the scripts in src/ call, what a
// start needs to build a scene in code, and a player loop (Player) that calls the scripts as
// Unity's player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        /// <summary>
        /// Compares exactly, unlike Unity, whose == treats nearly equal vectors as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float distance = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
            if (distance <= maxDistanceDelta)
            {
                return target;
            }
            return current + d * (maxDistanceDelta / distance);
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public bool Intersects(Bounds b)
        {
            Vector3 d = center - b.center;
            return Math.Abs(d.x) * 2 <= size.x + b.size.x && Math.Abs(d.y) * 2 <= size.y + b.size.y && Math.Abs(d.z) * 2 <= size.z + b.size.z;
        }
    }

    public class Object
    {
        static int lastId;
        int id = ++lastId;
        internal bool destroyed;
        public string name;

        public int GetInstanceID() => id;

        public static implicit operator bool(Object o) => o is not null && !(o is Component c ? c.gameObject : o).destroyed;

        public static GameObject Instantiate(GameObject original) => Instantiate(original, original.transform.position, Quaternion.identity);

        /// <summary>
        /// A new root object with a copy of each of the original's components and their fields.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // Unlike Unity, this ignores the rotation and copies no children. Copied fields keep
            // pointing at the original's objects rather than at clones.
            GameObject go = new GameObject(original.name + "(Clone)");
            go.SetActive(original.activeSelf);
            go.transform.position = position;
            go.transform.localScale = original.transform.localScale;
            foreach (Component c in original.components)
            {
                Component copy = (Component)c.MemberwiseClone();
                copy.id = ++lastId;
                copy.gameObject = go;
                go.components.Add(copy);
            }
            return go;
        }

        /// <summary>
        /// The object goes at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unlike Unity, destroying a GameObject leaves its children. Destroying a component
            // only flags it: its bool test reads its GameObject, and it stays among its object's
            // components.
            obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Player.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // No OnEnable or OnDisable is sent here, unlike Unity.
            active = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        /// <summary>
        /// The Transform is not in the list, so GetComponent&lt;Transform&gt;() gives null here,
        /// unlike Unity.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            T c = GetComponent<T>();
            return c != null || transform.parent == null ? c : transform.parent.gameObject.GetComponentInParent<T>();
        }

        /// <summary>
        /// Calls the method of that name, whatever its access, on each behaviour of the object.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                // A message that no behaviour takes is dropped silently, where Unity by default
                // logs an error.
                Player.Call(b, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        /// <summary>
        /// Position is not relative to the parent: moving a parent leaves its children in place,
        /// unlike Unity.
        /// </summary>
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        /// <summary>
        /// Angles add up past 360 here, unlike Unity, which returns them within 0 to 360.
        /// </summary>
        public Vector3 eulerAngles;
        public Transform parent;

        public void Rotate(Vector3 eulers)
        {
            eulerAngles = eulerAngles + eulers;
        }
    }

    public class Collider : Component
    {
        public Vector3 size = new Vector3(1, 1, 1);

        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.localScale;
                return new Bounds { center = transform.position, size = new Vector3(size.x * s.x, size.y * s.y, size.z * s.z) };
            }
        }
    }

    public class LineRenderer : Component
    {
        Vector3 start;
        Vector3 end;

        public void SetPosition(int index, Vector3 position)
        {
            if (index == 0)
            {
                start = position;
            }
            else
            {
                end = position;
            }
        }

        public Vector3 GetPosition(int index) => index == 0 ? start : end;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            InvokeRepeating(methodName, time, 0);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Player.Schedule(this, time, repeatRate, () => Player.Call(this, methodName, null));
        }

        /// <summary>
        /// Runs the routine up to its first wait, and each later part once its wait is over.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                // Only WaitForSeconds yields work: yield return null throws a cast exception here,
                // where Unity waits a frame.
                Player.Schedule(this, ((WaitForSeconds)routine.Current).seconds, 0, () => StartCoroutine(routine));
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => button == 0 && Player.mouseDown;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Time
    {
        public static float deltaTime => Player.frameTime;
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>
    /// The player loop, one a process as in Unity: it builds the scene registered for a build index,
    /// plays frames of a fixed length and clicks an object.
    /// </summary>
    public static class Player
    {
        public static float frameTime = 0.02f;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static bool mouseDown;
        internal static int activeScene;
        internal static int sceneToLoad = -1;
        static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static List<(double due, float rate, MonoBehaviour owner, Action run)> timers = new List<(double, float, MonoBehaviour, Action)>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        static double now;

        public static void RegisterScene(int buildIndex, Action build)
        {
            scenes[buildIndex] = build;
        }

        /// <summary>
        /// Clears the scene and builds the one registered for the build index.
        /// </summary>
        public static void Load(int buildIndex)
        {
            objects.Clear();
            timers.Clear();
            touching.Clear();
            activeScene = buildIndex;
            sceneToLoad = -1;
            scenes[buildIndex]();
        }

        /// <summary>
        /// One frame with the mouse over the object and the left button down.
        /// </summary>
        public static void Click(GameObject target)
        {
            Frame(target, true);
        }

        /// <summary>
        /// One frame with the mouse over the object and no button down.
        /// </summary>
        public static void Hover(GameObject target)
        {
            Frame(target, false);
        }

        public static void Play(float seconds)
        {
            for (int i = (int)Math.Round(seconds / frameTime); i > 0; i--)
            {
                Frame(null, false);
            }
        }

        public static GameObject Find(string name) => objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static List<T> FindAll<T>() => objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<T>()).Where(c => c != null).ToList();

        internal static void Schedule(MonoBehaviour owner, float time, float rate, Action run)
        {
            timers.Add((now + time, rate, owner, run));
        }

        internal static void Call(MonoBehaviour b, string methodName, object value)
        {
            MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                // As in Unity, a script's exception is logged and the frame goes on.
                Console.Error.WriteLine(e.InnerException);
            }
        }

        static void Frame(GameObject mouseOver, bool buttonDown)
        {
            now += frameTime;
            // Awake is never called here, unlike Unity.
            List<MonoBehaviour> behaviours = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start", null);
            }

            List<Collider> colliders = FindAll<Collider>();
            HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders)
            {
                foreach (Collider b in colliders.Where(b => a.GetInstanceID() < b.GetInstanceID() && a.bounds.Intersects(b.bounds)))
                {
                    overlaps.Add((a, b));
                    if (!touching.Contains((a, b)))
                    {
                        // Any two overlapping colliders get OnTriggerEnter here; Unity needs a
                        // trigger and a Rigidbody.
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                }
            }
            touching = overlaps;

            mouseDown = buttonDown;
            if (mouseOver != null && mouseOver.activeInHierarchy)
            {
                mouseOver.SendMessage("OnMouseOver");
            }

            foreach (MonoBehaviour b in behaviours.Where(b => b.gameObject.activeInHierarchy))
            {
                Call(b, "Update", null);
            }

            while (true)
            {
                var due = timers.Where(t => t.due <= now + 1e-6).OrderBy(t => t.due).FirstOrDefault();
                if (due.run == null)
                {
                    break;
                }
                timers.Remove(due);
                if (due.rate > 0)
                {
                    timers.Add((due.due + due.rate, due.rate, due.owner, due.run));
                }
                due.run();
            }

            objects.RemoveAll(o => o.destroyed);
            timers.RemoveAll(t => t.owner.gameObject.destroyed);
            mouseDown = false;
            if (sceneToLoad >= 0)
            {
                Load(sceneToLoad);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Player.sceneToLoad = sceneBuildIndex;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = Player.activeScene };
    }
}
