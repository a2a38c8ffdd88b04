// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement, UnityEngine.UI, UnityEngine.Events).
// Not Unity: only the members that src/ and player/ call. Engine.Frame runs one frame of the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public static class Engine
    {
        public static List<GameObject> scene = new List<GameObject>();
        public static bool quit;

        static bool Live(Behaviour b) => b.enabled && b.gameObject.activeSelf && scene.Contains(b.gameObject);

        // Start once before the first Update; a behaviour made during this frame starts at the next.
        public static void Frame(float dt, ICollection<KeyCode> keys)
        {
            Time.deltaTime = dt * Time.timeScale;
            Input.down = new HashSet<KeyCode>(keys.Except(Input.held));
            Input.held = new HashSet<KeyCode>(keys);
            var behaviours = scene.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.started))
                if (Live(b)) { b.started = true; b.Call("Start"); }
            foreach (var b in behaviours)
                if (b.started && Live(b)) b.Call("Update");
        }
    }

    public class Object
    {
        // Copies the object and the public and [SerializeField] fields of its components into the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            // Unlike Unity, the copy keeps the original's name with no "(Clone)" suffix, and the
            // rotation and parent are ignored.
            var copy = new GameObject(original.name) { active = original.active };
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
            foreach (var c in original.components)
            {
                var n = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
                if (n != copy.transform) { n.gameObject = copy; copy.components.Add(n); }
                map[c] = n;
            }
            foreach (var c in original.components)
                for (var t = c.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        {
                            var v = f.GetValue(c);
                            f.SetValue(map[c], v != null && map.TryGetValue(v, out var m) ? m : v);
                        }
            copy.transform.position = position;
            return copy;
        }
        /// <summary>
        /// Unity destroys at the end of the current frame; this removes a GameObject from the scene
        /// at once and leaves any other object, such as a component, untouched.
        /// </summary>
        public static void Destroy(Object obj) { if (obj is GameObject g) Engine.scene.Remove(g); }
        public static T FindFirstObjectByType<T>() where T : Object =>
            Engine.scene.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string name;
        internal bool active = true;
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public GameObject(string name) { this.name = name; transform = AddComponent<Transform>(); Engine.scene.Add(this); }
        public bool activeSelf => active;
        public void SetActive(bool value) => active = value;
        public T AddComponent<T>() where T : Component, new() { var c = new T { gameObject = this }; components.Add(c); return c; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }
    public class Transform : Component { public Vector3 position; }
    public class SpriteRenderer : Component { public Color color; }
    public class Behaviour : Component { public bool enabled = true; }
    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }
    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public static Vector2Int operator +(Vector2Int a, Vector2Int b) => new Vector2Int(a.x + b.x, a.y + b.y);
    }
    public struct Vector3Int
    {
        public int x, y;
        public Vector3Int(int x, int y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, 0);
    }
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }
    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public enum KeyCode { None, Backspace, Tab, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }
    public static class Time
    {
        public static float deltaTime;
        public static float timeScale = 1;
    }
    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// Returns values from 0 up to but not including 1, whereas Unity's Random.value can also
        /// return 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
    }
    public static class Application
    {
        /// <summary>
        /// Only sets a flag that the player loop and the tests read, where Unity closes the
        /// application.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }
    public static class Debug
    {
        public static void Log(object message) =>
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(PlayerPrefs.path), "Player.log"), message + "\n");
    }

    // Kept in a file outside the source tree; tests point path at a temporary one.
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "falling-blocks", "PlayerPrefs.txt");
        static Dictionary<string, string> values;
        public static string path
        {
            get => file;
            set { file = value; values = null; }
        }
        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// A missing key throws here, where Unity returns an empty string.
        /// </summary>
        public static string GetString(string key) => Values[key];
        public static int GetInt(string key, int defaultValue) => HasKey(key) ? int.Parse(Values[key]) : defaultValue;
        public static float GetFloat(string key) => HasKey(key) ? float.Parse(Values[key], CultureInfo.InvariantCulture) : 0;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static void SetFloat(string key, float value) => Values[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static void LoadScene(string name)
        {
            // Unity loads the scene at the next frame; here the old objects go and the new ones
            // are built within the call.
            Engine.scene.Clear();
            scenes[name]();
        }
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        Action calls;
        public void AddListener(Action call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : Component { public Events.UnityEvent onClick = new Events.UnityEvent(); }
}
