// Stand-in for the Unity engine and its UI, Analytics and Ads modules: only the members that the
// scripts and the host call. Engine.Frame runs one frame the way the Unity player does, and
// Application.loader is the host's scene builder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    public class GameObject
    {
        public string name, tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        /// <summary>
        /// This only sets the flag. Unity also sends OnEnable or OnDisable to the object's
        /// behaviours, which this stub never does.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            // A new behaviour is queued and gets Awake and OnEnable on the next Engine.Frame.
            // Unity runs them inside AddComponent when the object is active.
            if (c is MonoBehaviour b) Engine.added.Add(b);
            return c;
        }
    }

    public class Component
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// This is a plain field here: switching it sends no OnDisable or OnEnable, as Unity would.
    /// </summary>
    public class Behaviour : Component { public bool enabled = true; }

    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time) => Engine.invokes.Add((Engine.now + time, this, methodName));
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 position, localScale = new Vector3(1, 1, 1);
        readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; value?.children.Add(this); }
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Engine.objects.FirstOrDefault(o => o.tag == "MainCamera")?.GetComponent<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2 * orthographicSize * Screen.width / Screen.height,
                c.y + (p.y / Screen.height - 0.5f) * 2 * orthographicSize, p.z);
        }
    }

    public static class Screen { public static int width = 480, height = 800; }

    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class SpriteRenderer : Component { public bool flipX; }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
    }

    public class AudioClip { public string name; }
    public static class AudioListener { public static bool pause; }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!AudioListener.pause) Console.WriteLine("sound: " + clip.name);
        }
    }

    public class Texture2D
    {
        public int width, height;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static int Range(int min, int max) => rng.Next(min, max);
    }

    public static class Time { public static float timeScale = 1, deltaTime; }

    public static class Input
    {
        internal static bool tap;
        public static bool GetMouseButtonDown(int button) => tap && button == 0;
    }

    /// <summary>Stored in a text file in the working folder, so values last between runs.</summary>
    public static class PlayerPrefs
    {
        const string file = "playerprefs.txt";

        static Dictionary<string, int> Load() => !File.Exists(file) ? new Dictionary<string, int>()
            : File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));

        public static int GetInt(string key) => Load().TryGetValue(key, out int v) ? v : 0;
        public static void DeleteAll() => File.WriteAllText(file, "");

        public static void SetInt(string key, int value)
        {
            var all = Load();
            all[key] = value;
            File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("log: " + message);
        public static void LogError(object message) => Console.WriteLine("error: " + message);
    }

    public static class Application
    {
        public static Action<string> loader;
        public static string loadedLevelName;

        public static void LoadLevel(string name)
        {
            // Only OnDisable reaches the old scene's behaviours; Unity also calls OnDestroy on
            // them, which this stub never sends.
            foreach (var b in Engine.behaviours.ToList()) Engine.Send(b, "OnDisable");
            Engine.objects.Clear(); Engine.added.Clear(); Engine.behaviours.Clear();
            Engine.invokes.Clear(); Engine.tweens.Clear();
            loadedLevelName = name;
            loader(name);
        }
    }

    /// <summary>The Play Games sign-in service's stand-in: sign-in works once Play Games is activated.</summary>
    public class LocalUser
    {
        public bool authenticated;

        public void Authenticate(Action<bool> callback)
        {
            authenticated = Social.activated;
            Console.WriteLine(authenticated ? "play games: signed in" : "play games: sign-in refused");
            callback(authenticated);
        }
    }

    public static class Social
    {
        internal static bool activated;
        internal static readonly Dictionary<string, long> boards = new Dictionary<string, long>();
        public static LocalUser localUser = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool known = !string.IsNullOrEmpty(board);
            if (known) boards[board] = score;
            callback(known);
        }
    }

    /// <summary>The Unity player's loop, for the host and tests: one scene at a time.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> added = new List<MonoBehaviour>(), behaviours = new List<MonoBehaviour>();
        internal static readonly List<(double due, MonoBehaviour target, string method)> invokes = new List<(double, MonoBehaviour, string)>();
        internal static readonly List<DG.Tweening.Tweener> tweens = new List<DG.Tweening.Tweener>();
        internal static double now;

        public static IEnumerable<MonoBehaviour> Behaviours => behaviours.Concat(added);

        /// <summary>Calls a method by name, private ones too; an exception in it is logged, as Unity does.</summary>
        public static void Send(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            try { m?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.Message); }
        }

        public static void Frame(float seconds, bool tap = false)
        {
            Input.tap = tap;
            var woken = added.ToList();
            // Awake, OnEnable and Start go to every queued behaviour, even on an inactive object
            // or with enabled off. Unity holds Awake until the object is active, and OnEnable and
            // Start until the behaviour is enabled as well.
            foreach (var b in woken)
            {
                added.Remove(b);
                behaviours.Add(b);
                Send(b, "Awake");
                Send(b, "OnEnable");
            }
            foreach (var b in woken) Send(b, "Start");
            Time.deltaTime = seconds * Time.timeScale;
            now += Time.deltaTime;
            foreach (var i in invokes.Where(i => i.due <= now + 1e-4).OrderBy(i => i.due).ToList())
            {
                invokes.Remove(i);
                Send(i.target, i.method);
            }
            foreach (var t in tweens.ToList()) t.Step(Time.deltaTime);
            foreach (var b in behaviours.Where(b => b.enabled && b.gameObject.activeSelf).ToList()) Send(b, "Update");
            Input.tap = false;
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour { public string text = ""; }
    public class Button : Behaviour { }

    public class Image : Behaviour
    {
        float fill = 1;
        public float fillAmount { get => fill; set => fill = Math.Clamp(value, 0f, 1f); }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string name) => CustomEvent(name, new Dictionary<string, object>());

        public static void CustomEvent(string name, IDictionary<string, object> data) =>
            Console.WriteLine("analytics: " + name + string.Concat(data.Select(p => " " + p.Key + "=" + p.Value)));
    }
}

// The ad service's stand-in: an ad is ready unless a test has said otherwise, and a shown one finishes.
namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
    public class ShowOptions { public Action<ShowResult> resultCallback; }

    public static class Advertisement
    {
        public static bool ready = true;
        public static bool IsReady() => ready;
        public static bool IsReady(string placementId) => ready;
        public static void Show() => Show("video", null);

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("ad: unity " + placementId);
            options?.resultCallback(ShowResult.Finished);
        }
    }
}
