// Stand-in for the Unity engine: only the members that the scripts in src/ and the start call.
// It draws nothing and simulates no physics; Engine.Step runs one frame as Unity would, and the host
// reports contacts with GameObject.SendMessage.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<GameObject> doomed = new List<GameObject>();
        internal static readonly List<Routine> coroutines = new List<Routine>(), tweens = new List<Routine>();

        // Empties the scene and restarts the clock, for a new scene in the same process.
        public static void Clear()
        {
            scene.Clear(); doomed.Clear(); coroutines.Clear(); tweens.Clear();
            Time.time = 0; Time.frameCount = 0;
        }

        // One frame: Start for behaviours not yet started, Update, due coroutines, tweens, destroys.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime; Time.time += deltaTime; Time.frameCount++;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started)) Call(b, "Update");
            Pass(coroutines);
            Pass(tweens);
            foreach (GameObject g in doomed)
            {
                scene.Remove(g);
                coroutines.RemoveAll(r => r.owner == g);
                tweens.RemoveAll(r => r.owner == g);
            }
            doomed.Clear();
            Input.buttonDown = Input.buttonUp = false;
        }

        static MonoBehaviour[] Behaviours() =>
            scene.Where(g => g.activeSelf).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        internal static void Call(MonoBehaviour b, string message, params object[] args) =>
            b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);

        internal static void Run(List<Routine> list, GameObject owner, IEnumerator body)
        {
            Routine r = new Routine { owner = owner, body = body };
            if (Advance(r)) list.Add(r);
        }

        // Runs a routine to its next yield; false when it has ended.
        static bool Advance(Routine r)
        {
            if (!r.body.MoveNext()) return false;
            r.wake = Time.time + (r.body.Current is WaitForSeconds w ? w.seconds : 0);
            r.frame = Time.frameCount;
            return true;
        }

        static void Pass(List<Routine> list)
        {
            foreach (Routine r in list.ToArray())
                if (list.Contains(r) && r.frame < Time.frameCount && r.wake <= Time.time && !Advance(r)) list.Remove(r);
        }
    }

    internal class Routine
    {
        public GameObject owner;
        public IEnumerator body;
        public float wake;
        public int frame;
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only a GameObject original works here, and the clone gets no Awake or OnEnable call;
        /// Unity also clones components and assets, copies child objects and calls Awake on the new
        /// behaviours.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject copy = new GameObject(source.name + "(Clone)") { tag = source.tag };
            copy.SetActive(source.activeSelf);
            copy.components.Clear();
            foreach (Component c in source.components) copy.components.Add((Component)c.MemberwiseClone());
            // Fields that pointed at the original or at one of its components point at the copy's.
            foreach (Component c in copy.components)
            {
                for (System.Type t = c.GetType(); t != null; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = f.GetValue(c);
                        if (value == source) f.SetValue(c, copy);
                        else if (value is Component k && k.gameObject == source)
                            f.SetValue(c, copy.components[source.components.IndexOf(k)]);
                    }
                if (c is MonoBehaviour b) b.started = false;
                // A body's velocity is physics state, which a copy does not take over.
                if (c is Rigidbody2D body) body.velocity = default;
            }
            return copy as T;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag is set that is not defined in its
        /// tag list.
        /// </summary>
        public string tag = "Untagged";
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        /// <summary>
        /// Only flips the flag; Unity also calls OnEnable or OnDisable on the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// No Awake or OnEnable is called on the new component, unlike Unity, which calls them at
        /// once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            // Unity's TextMesh needs a renderer beside it.
            if (c is TextMesh) AddComponent<Renderer>();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.scene.Where(g => g.activeSelf && g.tag == tag).ToArray();

        // Calls the named method on every behaviour of this object, as Unity delivers its messages.
        public void SendMessage(string methodName, object value)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(b, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(Engine.coroutines, gameObject, routine);
        public void StopCoroutine(IEnumerator routine) => Engine.coroutines.RemoveAll(r => r.body == routine);
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Time
    {
        public static float deltaTime, time;
        public static int frameCount;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        public static float Range(float min, float max) => min + (float)random.NextDouble() * (max - min);
    }

    // The host sets the pointer; a press or release holds for the next frame only.
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool buttonDown, buttonUp;
        /// <summary>
        /// The button number is ignored, so every button reads the same; Unity reports each button
        /// separately.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => buttonDown;
        public static bool GetMouseButtonUp(int button) => buttonUp;
    }

    // Saved values, one `key=value` line each in the file at path.
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";

        static Dictionary<string, int> Load() => File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Load().TryGetValue(key, out int v) ? v : defaultValue;

        /// <summary>
        /// Writes the file on every call; Unity keeps changes in memory until Save or quit.
        /// </summary>
        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> values = Load();
            values[key] = value;
            File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
        }
    }

    // Physics as plain data: AddForce acts for one 0.02 s physics step on a body of mass 1.
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
        public Vector2 velocity;
        public void AddForce(Vector2 force) => velocity = new Vector2(velocity.x + force.x * 0.02f, velocity.y + force.y * 0.02f);
    }

    public class Collider2D : Component { }

    public class Collision2D
    {
        public GameObject gameObject;
        public ContactPoint2D[] contacts;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Sprite : Object { }

    public class Material : Object { }

    public class Font : Object
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public enum TextAnchor { MiddleCenter }

    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color32 color;
    }
}
