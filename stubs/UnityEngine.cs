// Stand-in for the Unity engine, which cannot run here: only the members of UnityEngine and its
// UI, SceneManagement and Events parts that the game's scripts call. Nothing is drawn and no
// physics runs. Engine plays the host: it runs the frames, the keys, the pauses and the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>
    /// The host's side: frames, pauses, a fresh scene, and what the stand-ins print.
    /// </summary>
    public static class Engine {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly List<string> log = new List<string>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Action> later = new List<Action>();

        public static void Print(string line) {
            log.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>
        /// One frame: pending Starts, Updates, due coroutines, then what the services answered.
        /// </summary>
        public static void Frame(float deltaTime, KeyCode keyUp = KeyCode.None) {
            Time.deltaTime = deltaTime;
            Input.keyUp = keyUp;
            foreach (Behaviour b in Behaviours()) {
                if (Live(b) && !b.started) {
                    b.started = true;
                    Call(b, "Start");
                }
            }
            foreach (Behaviour b in Behaviours()) {
                if (Live(b)) {
                    Call(b, "Update");
                }
            }
            foreach (Coroutine c in routines.ToArray()) {
                if (!c.done && (c.wait -= deltaTime) <= 0.0001f) {
                    c.Step();
                }
            }
            Action[] answers = later.ToArray();
            later.Clear();
            foreach (Action answer in answers) {
                answer();
            }
            routines.RemoveAll(c => c.done);
            Input.keyUp = KeyCode.None;
        }

        public static void Pause(bool paused) {
            foreach (Behaviour b in Behaviours().Where(Live)) {
                Call(b, "OnApplicationPause", paused);
            }
        }

        /// <summary>
        /// Unloads the scene as a scene load does: OnDisable, then OnDestroy, runs. PlayerPrefs and
        /// the services stay.
        /// </summary>
        public static void Unload() {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToArray()) {
                o.SetActive(false);
            }
            foreach (Behaviour b in Behaviours().Where(b => b.awoken)) {
                Call(b, "OnDestroy");
            }
            objects.Clear();
            routines.Clear();
        }

        /// <summary>
        /// Unloads the scene, and forgets PlayerPrefs and the services' state.
        /// </summary>
        public static void Reset() {
            Unload();
            later.Clear();
            log.Clear();
            PlayerPrefs.values.Clear();
            GoogleMobileAds.Api.RewardBasedVideoAd.instance = null;
            Purchasing.UnityPurchasing.answerPaid = false;
        }

        static Behaviour[] Behaviours() {
            return objects.SelectMany(o => o.components).OfType<Behaviour>().ToArray();
        }

        static bool Live(Behaviour b) {
            return b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Lifecycle methods are found by name, public or not, as Unity does.
        /// </summary>
        internal static void Call(Component c, string method, params object[] args) {
            c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Object {
        public string name;

        /// <summary>
        /// Copies the object, its children and components. Fields that pointed inside the original
        /// point at the matching copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original) {
            var copies = new Dictionary<Object, Object>();
            GameObject copy = original.Copy(copies);
            copy.name = original.name + "(Clone)";
            foreach (Component c in copies.Values.OfType<Component>()) {
                for (Type t = c.GetType(); t != null; t = t.BaseType) {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public
                            | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                        if (f.GetValue(c) is Object o && copies.TryGetValue(o, out Object mapped)) {
                            f.SetValue(c, mapped);
                        }
                    }
                }
            }
            copy.active = false;
            copy.SetActive(original.active);
            return copy;
        }

        internal Object Clone() {
            // Copies every field, private ones included, and the copy shares any list or array
            // with its original. Unity's Instantiate copies only serialized fields and gives the
            // copy its own lists.
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object {
        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name) {
            this.name = name;
            // Every object here gets a RectTransform as its first component, where Unity gives a
            // new GameObject a plain Transform.
            components.Add(new RectTransform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Hiding calls OnDisable and stops coroutines in the live part of the tree; showing runs
        /// Awake (the first time) and OnEnable there.
        /// </summary>
        public void SetActive(bool value) {
            if (value == active) {
                return;
            }
            if (!value) {
                Notify(false);
            }
            active = value;
            if (value) {
                Notify(true);
            }
        }

        void Notify(bool on) {
            if (!activeInHierarchy) {
                return;
            }
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray()) {
                if (on) {
                    b.Wake();
                } else {
                    b.Sleep();
                }
            }
            foreach (Transform child in transform.children.ToArray()) {
                child.gameObject.Notify(on);
            }
        }

        public T GetComponent<T>() {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component, new() {
            T c = new T { gameObject = this };
            components.Add(c);
            if (activeInHierarchy && c is Behaviour b) {
                b.Wake();
            }
            return c;
        }

        internal GameObject Copy(Dictionary<Object, Object> copies) {
            var copy = new GameObject(name) { active = active };
            copy.components.Clear();
            copies[this] = copy;
            foreach (Component c in components) {
                Component cc = (Component)c.Clone();
                cc.gameObject = copy;
                if (cc is Transform t) {
                    t.parent = null;
                    t.children = new List<Transform>();
                }
                if (cc is Behaviour b) {
                    b.awoken = b.started = false;
                }
                copy.components.Add(cc);
                copies[c] = cc;
            }
            foreach (Transform child in transform.children) {
                child.gameObject.Copy(copies).transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component {
        bool on = true;
        internal bool awoken, started;

        public bool enabled {
            get => on;
            set {
                bool live = awoken && on != value && gameObject.activeInHierarchy;
                on = value;
                if (live) {
                    Engine.Call(this, value ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal void Wake() {
            if (!awoken) {
                awoken = true;
                Engine.Call(this, "Awake");
            }
            if (on) {
                Engine.Call(this, "OnEnable");
            }
        }

        internal void Sleep() {
            if (on && awoken) {
                Engine.Call(this, "OnDisable");
            }
            foreach (Coroutine c in Engine.routines.Where(c => c.owner == this)) {
                c.done = true;
            }
        }
    }

    public class MonoBehaviour : Behaviour {
        /// <summary>
        /// Runs the routine up to its first yield now; the frames run the rest.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            var c = new Coroutine { owner = this, routine = routine };
            Engine.routines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(Coroutine routine) {
            routine.done = true;
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wait;
        internal bool done;

        internal void Step() {
            if (!routine.MoveNext()) {
                done = true;
            }
            // Only WaitForSeconds and WaitForSecondsRealtime delay here. Yielding another
            // coroutine or enumerator resumes next frame without waiting for it, where Unity waits
            // until that one ends.
            wait = routine.Current is YieldInstruction y ? y.seconds : 0f;
        }
    }

    public class YieldInstruction {
        internal float seconds;
    }

    public class WaitForSeconds : YieldInstruction {
        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// Time is never scaled here, so it waits as WaitForSeconds does.
    /// </summary>
    public class WaitForSecondsRealtime : YieldInstruction {
        public WaitForSecondsRealtime(float seconds) {
            this.seconds = seconds;
        }
    }

    public class Transform : Component {
        internal Transform parent;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation;

        public int childCount => children.Count;

        public Transform GetChild(int index) {
            return children[index];
        }

        public void SetParent(Transform parent) {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays) {
            // worldPositionStays is ignored and local position, rotation and scale are kept as
            // they are. Unity, given true, changes them so the world placement stays.
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
        }
    }

    /// <summary>
    /// Every object here has one. The anchored position is the local position's x and y.
    /// </summary>
    public class RectTransform : Transform {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// The size is always sizeDelta, while in Unity that holds only when the anchors meet at
        /// one point.
        /// </summary>
        public Rect rect => new Rect { size = sizeDelta };
    }

    public struct Rect {
        public Vector2 size;
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 0f ? this / magnitude : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", x, y);
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * Mathf.Clamp01(t);
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
    }

    public struct Quaternion {
        /// <summary>
        /// Stores the angles as given, so a z that keeps growing passes 360. Unity's eulerAngles
        /// reads each angle back within 0 to 360.
        /// </summary>
        public Vector3 eulerAngles;

        public static Quaternion Euler(float x, float y, float z) {
            return new Quaternion { eulerAngles = new Vector3(x, y, z) };
        }
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf {
        public const float Rad2Deg = (float)(180.0 / Math.PI);

        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
        public static float Clamp01(float value) => Math.Max(0f, Math.Min(1f, value));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public static class Screen {
        /// <summary>
        /// Fixed at 720 and settable by the host, while Unity's Screen.width is read-only and
        /// reports the real screen.
        /// </summary>
        public static int width { get; set; } = 720;
    }

    public enum SystemLanguage { English, Portuguese, Turkish }

    public static class Application {
        /// <summary>
        /// Follows the process's UI culture (LANG): tr is Turkish, pt Portuguese, all else English.
        /// </summary>
        public static SystemLanguage systemLanguage {
            get {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
                    case "tr": return SystemLanguage.Turkish;
                    case "pt": return SystemLanguage.Portuguese;
                    default: return SystemLanguage.English;
                }
            }
        }

        /// <summary>
        /// A game-data folder under the system temp folder, created on each read and shared by
        /// every run on the machine.
        /// </summary>
        public static string persistentDataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-data")).FullName;

        public static void OpenURL(string url) {
            Engine.Print("[url] " + url);
        }
    }

    /// <summary>
    /// Kept in memory for the process.
    /// </summary>
    public static class PlayerPrefs {
        internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) ? (int)v : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out object v) ? (string)v : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
    }

    public static class Debug {
        public static void Log(object message) {
            Engine.Print("[log] " + message);
        }
    }

    public enum KeyCode { None, Escape }

    public static class Input {
        internal static KeyCode keyUp;

        /// <summary>
        /// Only one key can be released per frame here: the one given to Engine.Frame.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => key == keyUp;
    }

    public class Sprite : Object {
    }

    public class AudioClip : Object {
    }

    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) {
            Engine.Print("[audio] " + clip.name);
        }
    }

    public class SpriteRenderer : Component {
        public Sprite sprite;
    }

    public class ScriptableObject : Object {
    }

    public class CreateAssetMenuAttribute : Attribute {
        public string fileName;
        public string menuName;
        public int order;
    }

    public class EdgeCollider2D : Component {
        public Vector2[] points;
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component {
        public bool isKinematic;
        public Vector2 velocity;
        public float mass = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode) {
            if (mode == ForceMode2D.Impulse) {
                // Only an impulse changes velocity here, by force divided by mass. A plain Force
                // is ignored, where Unity applies it over the physics step, and velocity never
                // moves the body.
                velocity += force / mass;
            }
        }
    }

    /// <summary>
    /// The leaderboard needs a sign-in service; here it only says what it would show.
    /// </summary>
    public static class Social {
        public static void ShowLeaderboardUI() {
            Engine.Print("[leaderboard] shown");
        }
    }

    /// <summary>
    /// Nothing is rendered, so a screenshot is a blank placeholder file.
    /// </summary>
    public static class ScreenCapture {
        public static void CaptureScreenshot(string filename) {
            // The file is written at once, where Unity writes it at the end of the frame.
            File.WriteAllBytes(filename, new byte[0]);
            Engine.Print("[screen] captured " + filename);
        }
    }
}

namespace UnityEngine.UI {
    public class Graphic : Behaviour {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic {
        public string text = "";
    }

    public class Image : Graphic {
        public Sprite sprite;
        public bool preserveAspect;
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        public static void LoadScene(string sceneName) {
            // Only prints and loads no scene; Scene.Build with reload plays that part.
            Engine.Print("[scene] load " + sceneName);
        }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();
}
