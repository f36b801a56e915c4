// Stand-in for the Unity engine's scene objects, which can't run here: Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform and the engine services src/ calls. Only the called members; the
// lifecycle messages and the frames are driven by Host (Host.cs), which plays the engine's loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        internal Object copy() { return (Object)MemberwiseClone(); }

        static bool alive(Object o) { return !(o is null) && !o.destroyed; }
        // As in Unity, a destroyed object equals null and converts to false.
        public static implicit operator bool(Object o) { return alive(o); }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!alive(a) && !alive(b)); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// Unlike Unity, which only marks the object and destroys it after the current frame's
        /// update loop, this stub destroys at once: children, then components (OnDisable, then
        /// OnDestroy for awakened ones), then detaches the object. So any comparison with null
        /// right after the call already gives true.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!alive(obj))
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    Destroy(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    Destroy(c);
                go.transform.parent = null;
                Host.roots.Remove(go);
            }
            else
            {
                Component c = (Component)obj;
                c.gameObject.components.Remove(c);
                Behaviour b = c as Behaviour;
                if (b != null)
                    b.setRunning(false);
                if (c.awakened)
                    Host.send(c, "OnDestroy");
            }
            obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // Unity only honours this for a root object or a component on a root object, and warns
            // otherwise. Here the target's root is marked instead, so passing a child keeps its
            // whole hierarchy.
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.persistent = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, since a component throws an
            // InvalidCastException, whereas Unity copies the component's whole object and returns
            // the copied component. Components are copied member by member, so references among
            // the copies still point into the original, where Unity would remap them to the copy.
            return (T)(Object)((GameObject)(Object)original).clone(null);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Host.allObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }

        public override string ToString() { return name; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool persistent;
        bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; private set; }

        /// <summary>A new object at the root of the scene; a RectTransform among the types replaces its Transform.</summary>
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            transform = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.bind(this);
            components.Add(transform);
            Host.roots.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform)))
                AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public GameObject gameObject { get { return this; } }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Host.refresh(this);
        }

        public bool CompareTag(string t) { return tag == t; }
        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (!components.Any(c => req.type.IsInstanceOfType(c)))
                    AddComponent(req.type);
            Component comp = (Component)Activator.CreateInstance(type);
            comp.bind(this);
            components.Add(comp);
            Host.added(comp);
            return comp;
        }

        /// <summary>Calls the method of that name on every script of this object, enabled or not, as Unity does.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
                Host.send(m, methodName, value);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Host.allObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        internal GameObject clone(Transform parent)
        {
            GameObject go = new GameObject(name) { tag = tag, layer = layer, active = active };
            go.transform.parent = parent;
            go.transform.localPosition = transform.localPosition;
            go.transform.localRotation = transform.localRotation;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)c.copy();
                copy.bind(go);
                go.components.Add(copy);
                Host.added(copy);
            }
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.clone(go.transform);
            return go;
        }
    }

    public class Component : Object
    {
        internal bool awakened, started, running;
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }

        internal void bind(GameObject go)
        {
            gameObject = go;
            name = go.name;
            awakened = started = running = destroyed = false;
        }

        public string tag { get { return gameObject.tag; } }
        public bool CompareTag(string t) { return gameObject.CompareTag(t); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set { isEnabled = value; sync(); }
        }

        internal void sync() { setRunning(isEnabled && awakened && !destroyed && gameObject.activeInHierarchy); }

        /// <summary>Sends OnEnable or OnDisable when the behaviour starts or stops taking part in the loop.</summary>
        internal void setRunning(bool on)
        {
            if (running == on)
                return;
            running = on;
            Host.send(this, on ? "OnEnable" : "OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, routine = routine };
            Host.coroutines.Add(co);
            co.step();
            return co;
        }

        public void StopCoroutine(Coroutine co) { co.done = true; }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal float resumeAt;

        internal object wait { get { return routine.Current; } }

        internal void step()
        {
            try { done = done || !routine.MoveNext(); }
            catch (Exception e) { done = true; Debug.LogException(e); }
            if (wait is WaitForSeconds)
                resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForFixedUpdate { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTrans;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parentTrans; }
            set
            {
                Vector3 pos = position;
                Quaternion rot = rotation;
                if (parentTrans != null)
                    parentTrans.children.Remove(this);
                else
                    Host.roots.Remove(gameObject);
                parentTrans = value;
                if (value != null)
                    value.children.Add(this);
                else if (!gameObject.destroyed)
                    Host.roots.Add(gameObject);
                position = pos;
                rotation = rot;
                Host.refresh(gameObject);
            }
        }

        public Transform root { get { return parentTrans == null ? this : parentTrans.root; } }

        public Vector3 position
        {
            get { return parentTrans == null ? localPosition : parentTrans.TransformPoint(localPosition); }
            set { localPosition = parentTrans == null ? value : parentTrans.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTrans == null ? localRotation : parentTrans.rotation * localRotation; }
            set { localRotation = parentTrans == null ? value : Quaternion.Inverse(parentTrans.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        /// <summary>
        /// There is no scale in this stub: a point is only rotated and moved, where Unity also
        /// applies the parent's scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + rotation * p; }
        public Vector3 InverseTransformPoint(Vector3 p) { return Quaternion.Inverse(rotation) * (p - position); }
        public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position); }

        /// <summary>The descendant at a path of child names such as "a/b", or null.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }
    }

    public class RectTransform : Transform { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity, angularVelocity;
    }

    public struct ContactPoint
    {
        public Vector3 normal;
    }

    /// <summary>What the physics hands a script on contact; whoever plays the physics builds it.</summary>
    public class Collision
    {
        public GameObject gameObject;
        public Vector3 relativeVelocity;
        public ContactPoint[] contacts;

        public Collision(GameObject other, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            gameObject = other; this.relativeVelocity = relativeVelocity; this.contacts = contacts;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        float tanHalf { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
        float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>Perspective projection to pixels; z is the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            return new Vector3((l.x / (l.z * tanHalf * aspect) + 1) * 0.5f * Screen.width, (l.y / (l.z * tanHalf) + 1) * 0.5f * Screen.height, l.z);
        }

        internal Vector3 screenRayDirection(Vector2 s)
        {
            return transform.rotation * new Vector3((2 * s.x / Screen.width - 1) * tanHalf * aspect, (2 * s.y / Screen.height - 1) * tanHalf, 1);
        }
    }

    public class Canvas : Behaviour { }

    public class LineRenderer : Component
    {
        readonly Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 p) { positions[index] = p; }
        public Vector3 GetPosition(int index) { return positions[index]; }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return cam.WorldToScreenPoint(worldPoint); }

        /// <summary>Where the camera's ray through the screen point meets the rectangle's plane, in its local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2();
            Vector3 dir = cam.screenRayDirection(screenPoint), normal = rect.forward, origin = cam.transform.position;
            float along = Vector3.Dot(dir, normal);
            if (Mathf.Abs(along) < 1e-6f)
                return false;
            localPoint = rect.InverseTransformPoint(origin + dir * (Vector3.Dot(rect.position - origin, normal) / along));
            return true;
        }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    /// <summary>Plays nothing: it prints the clip's name, so a run shows which sounds played.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1, minDistance = 1;

        public void Play() { PlayOneShot(clip); }
        public void PlayOneShot(AudioClip c) { Debug.Log("Sound: " + c.name); }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
    }

    public static class Application
    {
        public static string loadedLevelName = "";
        public static int targetFrameRate = -1;

        /// <summary>The level is built by its registered builder on the next frame.</summary>
        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Host.loads.Add(Tuple.Create(name, op));
            return op;
        }
    }

    /// <summary>Assets by path: those a builder stored with add, else a text file under Resources/ beside the program.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static void add(string path, GameObject asset)
        {
            Host.roots.Remove(asset);
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            if (!assets.TryGetValue(path, out asset) && typeof(T) == typeof(TextAsset))
            {
                // Only a text asset can be read from disk, and only from a file with a .json
                // extension. Unity loads any asset type from the project's Resources folders.
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
                if (File.Exists(file))
                    asset = new TextAsset { name = path, text = File.ReadAllText(file) };
            }
            return asset as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return System.Text.Json.JsonSerializer.Deserialize<T>(json, new System.Text.Json.JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>Key-value data kept in memory; Save writes it to a file that a later start reads.</summary>
    public static class PlayerPrefs
    {
        public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static Dictionary<string, int> data;

        static Dictionary<string, int> values
        {
            get
            {
                if (data == null)
                    data = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();
                return data;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { int v; return values.TryGetValue(key, out v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static void DeleteAll() { data = new Dictionary<string, int>(); }
        public static void Save() { File.WriteAllLines(path, values.Select(p => p.Key + "\t" + p.Value)); }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;

        /// <summary>
        /// The fullScreen argument is ignored here, while Unity switches the display mode with it.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullScreen)
        {
            width = w;
            height = h;
        }
    }

    public static class QualitySettings
    {
        public static int antiAliasing = 2;
    }

    public static class Time
    {
        public static float deltaTime = 0.02f, time;
        public static int frameCount;
    }

    /// <summary>Prints to the console and keeps what it printed in history.</summary>
    public static class Debug
    {
        public static readonly List<string> history = new List<string>();

        public static void Log(object message)
        {
            history.Add(message.ToString());
            Console.WriteLine(message);
        }

        public static void LogWarning(object message) { Log("Warning: " + message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception e) { Log("Exception: " + e); }
    }

    public static class Random
    {
        /// <summary>
        /// The generator always starts from seed 1, so every run repeats the same sequence, whereas
        /// Unity seeds it differently at each start.
        /// </summary>
        static System.Random rng = new System.Random(1);
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }
}
