// Stand-in for the Unity engine, which can't be had here: the scene objects, components, frame loop,
// coroutines, input, camera, resources and prefs that the game's scripts and the player call. The host
// (player and tests) drives it through Engine, Input and PlayerPrefs.Open.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the running scene, prefab assets and the frame loop.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// Runs the scene on a fixed clock of sixty frames a second. Each Frame calls Start on
        /// behaviours that have not started, then Update on those of active objects, then steps the
        /// coroutines that are due. Destroyed objects are dropped from the scene at the end of the
        /// frame. Objects join the scene when they are built, Asset takes prefabs out of it, and
        /// Instantiate clones them back in and calls Awake.
        /// </summary>
        public const float FrameTime = 1f / 60f;

        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static long frameCount;

        /// <summary>
        /// Takes the object and its children out of the running scene, as a prefab asset.
        /// </summary>
        public static GameObject Asset(GameObject go)
        {
            scene.Remove(go);
            for (int i = 0; i < go.transform.childCount; i++)
            {
                Asset(go.transform.GetChild(i).gameObject);
            }
            return go;
        }

        /// <summary>
        /// Unloads the scene: every object in it is destroyed and its coroutines stop.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject go in scene)
            {
                go.destroyed = true;
            }
            scene.Clear();
            routines.Clear();
        }

        /// <summary>
        /// Advances one frame of game time: Start, Update, then the coroutines that are due.
        /// </summary>
        public static void Frame()
        {
            frameCount++;
            Time.time = frameCount * FrameTime;
            Time.deltaTime = FrameTime;
            Input.NextFrame();

            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && b.gameObject != null)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.gameObject != null && b.gameObject.activeInHierarchy)
                {
                    Call(b, "Update");
                }
            }
            foreach (Routine r in routines.ToArray())
            {
                // A coroutine here stops only when its owner is destroyed, so it keeps running
                // while its object is inactive; Unity stops all of an object's coroutines when
                // that object is deactivated.
                if (r.owner == null)
                {
                    routines.Remove(r);
                }
                else if (r.wakeAt <= Time.time + 1e-4f && !r.Step())
                {
                    routines.Remove(r);
                }
            }
            scene.RemoveAll(go => go.destroyed);
        }

        static List<MonoBehaviour> Behaviours()
        {
            return scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        internal static void Call(MonoBehaviour b, string method)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                m?.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Start(MonoBehaviour owner, IEnumerator it)
        {
            Routine r = new Routine { owner = owner, it = it };
            if (r.Step())
            {
                routines.Add(r);
            }
        }

        class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator it;
            public float wakeAt;

            // Runs to the next yield; false once the coroutine has ended.
            public bool Step()
            {
                if (!it.MoveNext())
                {
                    return false;
                }
                // Any yielded value other than WaitForSeconds waits one frame, so a nested
                // coroutine or WaitForEndOfFrame is not waited for, as it would be in Unity.
                wakeAt = Time.time + (it.Current is WaitForSeconds w ? w.seconds : FrameTime);
                return true;
            }
        }
    }

    public class Object
    {
        internal bool destroyed;

        internal virtual bool Alive => !destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive;
            bool bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object o) => o is Object other && this == other;

        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject go = Clone(original);
            go.name = original.name + "(Clone)";
            go.transform.position = position;
            go.transform.rotation = rotation;
            foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>())
            {
                Engine.Call(b, "Awake");
            }
            return go;
        }

        static GameObject Clone(GameObject src)
        {
            GameObject go = new GameObject(src.name);
            go.active = src.active;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    Component copy = (Component)c.MemberwiseClone();
                    copy.gameObject = go;
                    if (copy is MonoBehaviour b)
                    {
                        b.started = false;
                    }
                    go.components.Add(copy);
                }
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                Transform child = Clone(src.transform.GetChild(i).gameObject).transform;
                Vector3 local = child.localPosition;
                child.SetParent(go.transform);
                child.localPosition = local;
            }
            return go;
        }

        /// <summary>
        /// The object reads as null at once, and a component passed in is ignored; Unity destroys
        /// an object only after the current Update loop, and it also removes a component passed to
        /// it.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.destroyed = true;
                for (int i = 0; i < go.transform.childCount; i++)
                {
                    Destroy(go.transform.GetChild(i).gameObject);
                }
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.scene.Where(go => go.Alive && go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        public string name;
        internal bool active = true;
        internal readonly List<Component> components = new List<Component>();

        public Transform transform { get; private set; }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.scene.Add(this);
        }

        /// <summary>
        /// Adds the component and calls its Awake. A Transform type, such as RectTransform, takes
        /// the place of the object's transform.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            if (c is Transform t)
            {
                components.Remove(transform);
                t.localPosition = transform.localPosition;
                transform = t;
            }
            components.Add(c);
            if (c is MonoBehaviour b && Engine.scene.Contains(this))
            {
                Engine.Call(b, "Awake");
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        internal IEnumerable<T> GetComponentsInChildren<T>()
        {
            IEnumerable<T> all = components.OfType<T>();
            for (int i = 0; i < transform.childCount; i++)
            {
                all = all.Concat(transform.GetChild(i).gameObject.GetComponentsInChildren<T>());
            }
            return all.ToList();
        }

        public void SetActive(bool value)
        {
            active = value;
        }

        public static GameObject Find(string name)
        {
            return Engine.scene.FirstOrDefault(go => go.Alive && go.activeInHierarchy && go.name == name);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override bool Alive => gameObject != null && gameObject.Alive;

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localScale = new Vector3(1, 1, 1);

        public Quaternion rotation;

        public Vector3 position
        {
            // Only offsets add up here, so parent rotation and scale are ignored, unlike Unity's
            // Transform.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Moves the transform under the parent, keeping its world position.
        /// </summary>
        public void SetParent(Transform p)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.Start(this, routine);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        internal static float time;
    }

    public static class Input
    {
        static bool down, up, pendingDown, pendingUp;

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// Only button 0 exists here; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        /// <summary>The host presses the button at a screen point; it is down in the next frame.</summary>
        public static void Press(Vector2 point)
        {
            mousePosition = point;
            pendingDown = true;
        }

        public static void Move(Vector2 point)
        {
            mousePosition = point;
        }

        /// <summary>The host releases the button; it is up in the next frame.</summary>
        public static void Release()
        {
            pendingUp = true;
        }

        internal static void NextFrame()
        {
            down = pendingDown;
            up = pendingUp;
            pendingDown = pendingUp = false;
        }
    }

    public static class Screen
    {
        public static int width;
        public static int height;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }
    }

    /// <summary>
    /// An orthographic camera: one world unit is Screen.height / (2 * orthographicSize) pixels, and
    /// the screen centre looks at the camera's x and y.
    /// </summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Returns the first active camera in the scene, whatever its tag; Unity's Camera.main
        /// needs the MainCamera tag.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }
    }

    public class Sprite
    {
        public Rect rect { get; }

        /// <summary>A blank placeholder sprite of the given size in pixels.</summary>
        public Sprite(float width, float height)
        {
            rect = new Rect(0, 0, width, height);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
        public int sortingOrder;
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth;
        public float endWidth;
        public int sortingOrder;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }

        public TextAsset(string text)
        {
            this.text = text;
        }
    }

    public static class Resources
    {
        /// <summary>Resources/&lt;path&gt;.txt beside the build output, as a TextAsset; null when missing.</summary>
        public static Object Load(string path)
        {
            // Only text files load here, and only as TextAssets; Unity loads any asset type from a
            // Resources folder.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    /// <summary>
    /// Keeps the prefs in one file, as a device keeps them between runs. Unset keys read 0 and "".
    /// </summary>
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>The host names the file the prefs live in; what it holds is read.</summary>
        public static void Open(string path)
        {
            file = path;
            values = new Dictionary<string, string>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] kv = line.Split('\t');
                    values[kv[0]] = kv[1];
                }
            }
        }

        public static int GetInt(string key) => values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());

        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value)
        {
            values[key] = value;
            if (file != null)
            {
                // Every set rewrites the whole file at once; Unity writes prefs to disk only on
                // PlayerPrefs.Save or on quit.
                File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Random
    {
        static readonly System.Random rnd = new System.Random();

        /// <summary>An int from min to max, max excluded.</summary>
        public static int Range(int min, int max) => rnd.Next(min, max);
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);

        public static float Cos(float f) => (float)Math.Cos(f);
    }
}
