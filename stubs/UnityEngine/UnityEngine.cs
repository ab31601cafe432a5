// A plain stand-in for the Unity engine, not the engine: only the members that the scripts in src/
// call, and the engine's loop that runs them (Engine), written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component
    {
        public void Invoke(string methodName, float time)
        {
            Engine.Invoke(this, methodName, time);
        }
    }

    public class GameObject
    {
        public string name;
        public Transform transform;
        public bool activeSelf = true;
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public void SetActive(bool value)
        {
            // Only this object's own flag changes. In Unity, hiding a parent also deactivates its
            // children; here they stay active, and Engine keeps calling their scripts, since it
            // checks only each script's own object.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour script)
            {
                Engine.Add(script);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }
    }

    public class Transform : Component
    {
        private readonly List<Transform> children = new List<Transform>();
        public Transform parent;
        public Vector3 position;
        public Vector3 eulerAngles;
        public int childCount => children.Count;

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            // relativeTo is ignored, and the angles add up without wrapping; Unity rotates through
            // a quaternion and reads eulerAngles back within 0 to 360.
            eulerAngles = eulerAngles + eulers;
        }
    }

    public enum Space { World, Self }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 forward => new Vector3(0, 0, 1);

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public enum RuntimePlatform { LinuxPlayer, Android }

    public static class Application
    {
        private static string persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "colour-puzzle");
        public static string streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistent);
                return persistent;
            }
            // Unity's persistentDataPath is read-only; here it can be set.
            set
            {
                persistent = value;
            }
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json) => string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, options);
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    /// <summary>
    /// Reads a local file at once; a file:/// url is read from the path behind the scheme.
    /// </summary>
    public class WWW : IDisposable
    {
        public string text;
        public string error;
        /// <summary>
        /// Unity's WWW loads over later frames; here the file is read in the constructor and isDone
        /// starts out true.
        /// </summary>
        public bool isDone = true;

        public WWW(string url)
        {
            try
            {
                text = File.ReadAllText(url.StartsWith("file:///") ? url.Substring(8) : url);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose()
        {
        }
    }

    public class AudioClip
    {
        public string name;
    }

    /// <summary>
    /// The speaker is standard output: Play prints the clip's name.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: " + clip?.name);
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    /// <summary>
    /// The engine's loop: Awake on AddComponent, then per frame Start once and Update for the scripts
    /// on active objects, then the Invokes that are due. Errors from a script are logged, as Unity's
    /// console does, and the frame goes on.
    /// </summary>
    public static class Engine
    {
        private static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        private static readonly List<(MonoBehaviour script, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static double now;

        public static void NewScene()
        {
            scripts.Clear();
            started.Clear();
            invokes.Clear();
            now = 0;
        }

        internal static void Add(MonoBehaviour script)
        {
            scripts.Add(script);
            // Awake runs here even when the object is inactive, whereas Unity waits until an
            // inactive object is activated.
            Call(script, "Awake");
        }

        internal static void Invoke(MonoBehaviour script, string method, float time)
        {
            invokes.Add((script, method, now + time));
        }

        public static void Step(float seconds)
        {
            Time.deltaTime = seconds;
            now += seconds;
            List<MonoBehaviour> active = scripts.Where(s => s.gameObject.activeSelf).ToList();
            foreach (MonoBehaviour script in active.Where(started.Add))
            {
                Call(script, "Start");
            }
            foreach (MonoBehaviour script in active)
            {
                Call(script, "Update");
            }
            var due = invokes.Where(i => i.due <= now + 1e-6).ToList();
            invokes.RemoveAll(due.Contains);
            foreach (var i in due)
            {
                Call(i.script, i.method);
            }
        }

        private static void Call(MonoBehaviour script, string method)
        {
            MethodInfo m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }
}
