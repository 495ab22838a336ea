// Stand-in for the Unity engine, the host program: a plain object tree, a frame clock and the few
// engine services the game's code calls, so that code runs without the engine. Not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static void Destroy(Object obj)
        {
            // Unlike Unity, which destroys the object at the end of the frame, this stub destroys
            // it at once, the same as DestroyImmediate.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyImmediate(child.gameObject);
                go.transform.parent = null;
                GameObject.all.Remove(go);
            }
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
            if (obj != null)
                obj.destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal static List<GameObject> all = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public bool activeSelf = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only the flag changes: Unity also calls OnEnable or OnDisable on the components,
            // which this stub never does.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            c.Call("Awake");
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /* As UnitySendMessage does: calls the method, of any visibility, on every component. */
        public void SendMessage(string method, object value = null)
        {
            // If no component has the method, nothing happens here. Unity's SendMessage, by
            // default, logs an error for a message that has no receiver.
            foreach (Component c in components.ToArray())
                c.Call(method, value);
        }

        public static GameObject Find(string name)
        {
            return all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        /* What the host's screen print shows of this component, or null. */
        public virtual string State
        {
            get { return null; }
        }

        /* As the engine does, an exception is logged and the frame goes on. */
        internal void Call(string method, object value = null)
        {
            MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                if (m != null)
                    m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

        public void Invoke(string method, float seconds)
        {
            invokes.Add(new KeyValuePair<float, string>(Time.time + seconds, method));
        }
    }

    public class Transform : Component
    {
        private Transform mParent;
        public List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return mParent; }
            set
            {
                if (mParent != null) mParent.children.Remove(this);
                mParent = value;
                if (value != null) value.children.Add(this);
            }
        }

        /// <summary>
        /// Only the parent's position is added. Unlike Unity, the parent's rotation and scale are
        /// ignored.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 forward
        {
            get
            {
                double x = localEulerAngles.x * Math.PI / 180, y = localEulerAngles.y * Math.PI / 180;
                return new Vector3((float)(Math.Sin(y) * Math.Cos(x)), (float)-Math.Sin(x), (float)(Math.Cos(y) * Math.Cos(x)));
            }
        }

        /// <summary>
        /// Unity applies all three angles, but this leaves out the x angle, so it matches the
        /// engine only when x is 0.
        /// </summary>
        public Vector3 right
        {
            get
            {
                double y = localEulerAngles.y * Math.PI / 180, z = localEulerAngles.z * Math.PI / 180;
                return new Vector3((float)(Math.Cos(y) * Math.Cos(z)), (float)Math.Sin(z), (float)(-Math.Sin(y) * Math.Cos(z)));
            }
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public static readonly Vector3 zero = new Vector3(0, 0, 0);

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public static class Mathf
    {
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
    }

    public static class Time
    {
        public static float time;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public static class Application
    {
        public static bool isQuit;

        public static void Quit()
        {
            // Unity ends the player here; this stub only sets isQuit.
            isQuit = true;
        }
    }

    /* Kept in a file beside the binary, read and written on each call, so a restart remembers. */
    public static class PlayerPrefs
    {
        public static readonly string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

        private static Dictionary<string, string> Load()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
        }

        public static string GetString(string key)
        {
            string value;
            return Load().TryGetValue(key, out value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            prefs[key] = value;
            File.WriteAllText(path, JsonSerializer.Serialize(prefs));
        }

        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
        public static bool HasKey(string key) { return Load().ContainsKey(key); }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        /// <summary>
        /// Unlike Unity, the type argument is ignored: the first file with that name and any
        /// extension is read as text into a TextAsset.
        /// </summary>
        public static Object Load(string name, Type type)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string file = Directory.GetFiles(dir, name + ".*").FirstOrDefault();
            return file == null ? null : new TextAsset { name = name, text = File.ReadAllText(file) };
        }
    }

    public class BoxCollider : Behaviour
    {
        public Vector3 size;

        public override string State
        {
            get { return enabled ? null : "collider off"; }
        }
    }

    public class Camera : Behaviour
    {
    }

    /* The host's part: the engine's frame loop and the screen, printed as the object tree. */
    public static class Engine
    {
        public static void Frame(float seconds = 1f / 30)
        {
            Time.time += seconds;
            foreach (GameObject go in GameObject.all.ToArray())
            {
                foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (b.destroyed || !b.enabled || !go.activeInHierarchy) continue;
                    if (!b.started)
                    {
                        b.started = true;
                        b.Call("Start");
                    }
                    b.Call("Update");
                    foreach (var due in b.invokes.Where(i => i.Key <= Time.time).ToList())
                    {
                        b.invokes.Remove(due);
                        if (b.GetType().GetMethod(due.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
                            Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + due.Value + " couldn't be called.");
                        b.Call(due.Value);
                    }
                }
            }
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null))
                Print(go.transform, 0, sb);
            return sb.ToString();
        }

        private static void Print(Transform t, int depth, StringBuilder sb)
        {
            var states = t.gameObject.components.Select(c => c.State).Where(s => s != null);
            sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name);
            if (!t.gameObject.activeSelf) sb.Append(" (hidden)");
            foreach (string s in states) sb.Append(" [").Append(s).Append(']');
            sb.AppendLine();
            foreach (Transform child in t.children)
                Print(child, depth + 1, sb);
        }
    }
}
