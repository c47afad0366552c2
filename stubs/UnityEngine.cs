// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): objects and
// components, the frame loop, plain box physics, input, screen and PlayerPrefs, with no rendering.
// Engine is the host's side: it registers scene builders, steps frames and clears the world.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static bool quit;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static string sceneToLoad;
        static bool loading;
        static readonly HashSet<(Rigidbody2D, GameObject)> touching = new HashSet<(Rigidbody2D, GameObject)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        public static void Step(float dt)
        {
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Behaviour[] live = Active<Behaviour>().Where(b => b.enabled).ToArray();
            foreach (Behaviour b in live.Where(b => !b.started))
            {
                b.started = true;
                Send(b, "Start");
            }
            foreach (Behaviour b in live.Where(b => b.enabled && !b.destroyed && b.gameObject.activeInHierarchy))
            {
                Send(b, "Update");
            }
            // Physics runs after every Update of the frame and uses the frame's time; Unity runs
            // physics in fixed steps before Update.
            Simulate();
            DG.Tweening.DOTween.Step();
            Input.wasHeld = Input.mouseHeld;
            Input.keysDown.Clear();
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                foreach (GameObject o in objects.Where(o => !o.kept && o.transform.parent == null).ToArray())
                {
                    o.Kill();
                }
                loading = true;
                scenes[name]();
                loading = false;
                objects.ToList().ForEach(Wake);
            }
        }

        /// <summary>Destroys every object, kept ones too, and clears time, input, tweens and the rewarded video.</summary>
        public static void Reset()
        {
            objects.ToList().ForEach(o => o.Kill());
            DG.Tweening.DOTween.tweens.Clear();
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            touching.Clear();
            Time.timeScale = 1;
            Time.time = 0;
            Input.mouseHeld = Input.wasHeld = quit = false;
            sceneToLoad = null;
        }

        internal static T[] Active<T>() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();

        internal static void Wake(GameObject o)
        {
            if (loading || !o.activeInHierarchy)
            {
                return;
            }
            foreach (Behaviour b in o.components.OfType<Behaviour>().Where(b => !b.awoken).ToArray())
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            o.transform.children.ToList().ForEach(c => Wake(c.gameObject));
        }

        internal static void Send(Component target, string message, object arg = null)
        {
            (Type, string) key = (target.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
            {
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            }
            method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { arg }, null);
        }

        static void Simulate()
        {
            // Only a Rigidbody2D against a collider without one is tested, and a first overlap
            // flips the whole velocity; in Unity, two bodies that both have a Rigidbody2D also
            // collide, and the solver resolves contacts.
            GameObject[] statics = objects.Where(o => o.GetComponent<BoxCollider2D>() != null && o.GetComponent<Rigidbody2D>() == null).ToArray();
            foreach (Rigidbody2D body in Active<Rigidbody2D>())
            {
                body.velocity += new Vector2(0, -9.81f * body.gravityScale * Time.deltaTime);
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                if (body.GetComponent<BoxCollider2D>() == null)
                {
                    continue;
                }
                foreach (GameObject other in statics)
                {
                    Vector3 d = body.transform.position - other.transform.position;
                    Vector3 reach = (body.transform.lossyScale + other.transform.lossyScale) * 0.5f;
                    bool overlap = other.activeInHierarchy && body.gameObject.activeInHierarchy && Math.Abs(d.x) < reach.x && Math.Abs(d.y) < reach.y;
                    if (!overlap)
                    {
                        touching.Remove((body, other));
                    }
                    else if (touching.Add((body, other)))
                    {
                        body.velocity = body.velocity * -1;
                        Collide(other, body.gameObject);
                        Collide(body.gameObject, other);
                    }
                }
            }
        }

        static void Collide(GameObject o, GameObject other)
        {
            foreach (Behaviour b in o.GetComponents<Behaviour>())
            {
                Send(b, "OnCollisionEnter2D", new Collision2D { gameObject = other });
            }
        }
    }

    public class Object
    {
        internal bool destroyed;
        public string name;

        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        public static GameObject Instantiate(GameObject original, Transform parent = null)
        {
            GameObject copy = original.Clone(parent);
            Engine.Wake(copy);
            return copy;
        }

        /// <summary>
        /// The object goes at once and a component passed in is ignored; Unity's Destroy also
        /// removes components and delays destruction until after the current Update loop.
        /// </summary>
        public static void Destroy(Object obj) => (obj as GameObject)?.Kill();

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            includeInactive ? Engine.objects.SelectMany(o => o.components.OfType<T>()).ToArray() : Engine.Active<T>();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, kept;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T c = Attach(new T());
            Engine.Wake(this);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            active = value;
            Engine.Wake(this);
        }

        /// <summary>
        /// A name containing "/" is matched whole here; Unity reads it as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        T Attach<T>(T c) where T : Component
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        internal GameObject Clone(Transform parent)
        {
            // Every copied child is renamed too; Unity adds "(Clone)" to the root's name only.
            GameObject copy = new GameObject(name + "(Clone)") { active = active };
            copy.transform.position = transform.position;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in components.Skip(1))
            {
                copy.Attach(c.Copy());
            }
            transform.children.ForEach(child => child.gameObject.Clone(copy.transform));
            copy.transform.parent = parent;
            return copy;
        }

        internal void Kill()
        {
            if (destroyed)
            {
                return;
            }
            transform.children.ToList().ForEach(c => c.gameObject.Kill());
            foreach (Component c in components)
            {
                if (c is Behaviour b && b.awoken)
                {
                    Engine.Send(c, "OnDestroy");
                }
                c.destroyed = true;
            }
            destroyed = true;
            transform.parent = null;
            Engine.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        /// <summary>
        /// MemberwiseClone copies fields shallowly, so a field that pointed at the original's own
        /// objects still points at them in the copy; Unity's Instantiate points such references at
        /// the copies.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        internal bool awoken, started;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>Position is the world position; children follow their parent's moves and turns about z.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        Vector3 worldPosition, angles;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 delta = value - worldPosition;
                Family().ForEach(t => t.worldPosition += delta);
            }
        }

        public Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);
        public Vector3 forward => Vector3.forward;
        /// <summary>
        /// Only z is kept, and it is never wrapped; Unity's eulerAngles holds all three axes and
        /// reads back between 0 and 360.
        /// </summary>
        public Vector3 eulerAngles { get => angles; set => Rotate(Vector3.forward, value.z - angles.z); }
        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void Rotate(Vector3 axis, float angle)
        {
            // Only the z part of axis counts; Unity turns about any axis.
            float a = axis.z * angle, cos = MathF.Cos(a * MathF.PI / 180), sin = MathF.Sin(a * MathF.PI / 180);
            foreach (Transform t in Family())
            {
                Vector3 d = t.worldPosition - worldPosition;
                t.worldPosition = worldPosition + new Vector3(d.x * cos - d.y * sin, d.x * sin + d.y * cos, d.z);
                t.angles.z += a;
            }
        }

        List<Transform> Family() => children.SelectMany(c => c.Family()).Prepend(this).ToList();
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 down => new Vector2(0, -1);
        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 ClampMagnitude(Vector2 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
        }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        internal static float unscaledDeltaTime, time;
    }

    /// <summary>The host sets the mouse and the keys for the coming frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool wasHeld;

        /// <summary>
        /// The button number is ignored; Unity tells the mouse buttons apart.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => mouseHeld && !wasHeld;
        public static bool GetMouseButton(int button) => mouseHeld;
        public static bool GetMouseButtonUp(int button) => !mouseHeld && wasHeld;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Screen
    {
        public static int width = 1080, height = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Any active camera counts, enabled or not; Unity's Camera.main is the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit, p.z);
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int min, int max) => generator.Next(min, max);
        /// <summary>
        /// max is never returned here; Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    /// <summary>Ints and strings kept in a plain file, one "key TAB value" a line.</summary>
    public static class PlayerPrefs
    {
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "playerprefs.txt");
        static Dictionary<string, string> values;

        public static string path
        {
            get => file;
            set
            {
                file = value;
                values = null;
            }
        }

        static Dictionary<string, string> Values => values ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value.ToString();
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.quit = true;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;

        /// <summary>One default physics step of 0.02 s on a mass of 1.</summary>
        public void AddForce(Vector2 force) => velocity += force * 0.02f;
        public void Sleep() => velocity = Vector2.zero;
    }

    public class BoxCollider2D : Component
    {
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1);
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
        float end;

        public bool isPlaying => Time.time < end;
        /// <summary>
        /// Play reports playing for one second of game time whatever the settings; in Unity the
        /// system's duration and particle lifetimes decide.
        /// </summary>
        public void Play() => end = Time.time + 1;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The scene is built at the end of the frame by the builder registered in Engine.scenes.</summary>
        public static void LoadScene(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
