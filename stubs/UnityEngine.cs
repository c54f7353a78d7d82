// Plain stand-in for the Unity engine (not served here, not rebuilt): only the members that the
// project's code and the start program call, with the object lifecycle, frames and coroutines
// as the code relies on them. Engine and Input.PressKey are the start program's handles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null reference is false here; in Unity a destroyed object is false as well.
        /// </summary>
        public static implicit operator bool(Object o)
        {
            return o != null;
        }
    }

    public class GameObject : Object
    {
        public GameObject parent { get; }
        public List<GameObject> children { get; } = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject(string name, GameObject parent = null)
        {
            this.name = name;
            this.parent = parent;
            parent?.children.Add(this);
        }

        public bool activeInHierarchy => active && (parent == null || parent.activeInHierarchy);
        public IEnumerable<Component> Components => components;

        /// <summary>
        /// Objects that become active in the hierarchy get Awake (the first time) and OnEnable,
        /// those that stop being active get OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
                Changed(activeInHierarchy);
        }

        private void Changed(bool nowActive)
        {
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                behaviour.Activate(nowActive);
            foreach (GameObject child in children.Where(c => c.active).ToList())
                child.Changed(nowActive);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
                if (activeInHierarchy)
                    behaviour.Activate(true);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too, unlike Unity, whose default
            // GetComponentInChildren returns only components on active objects.
            return components.OfType<T>().Concat(children.Select(c => c.GetComponentInChildren<T>())).FirstOrDefault(c => c != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        private bool awoken;
        internal bool started;

        internal void Activate(bool nowActive)
        {
            if (nowActive && !awoken)
            {
                awoken = true;
                Call("Awake");
            }
            Call(nowActive ? "OnEnable" : "OnDisable");
        }

        /// <summary>
        /// Runs a lifecycle method if the script has one; an exception is logged, as the engine does.
        /// </summary>
        internal void Call(string method)
        {
            MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            try
            {
                info?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// The frame loop: Start before the first Update, then coroutines resumed once a frame.
    /// Each frame is 0.05 s of game time.
    /// </summary>
    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static float time;

        public static bool Pending => coroutines.Count > 0;

        public static void Reset()
        {
            behaviours.Clear();
            coroutines.Clear();
            PlayerPrefs.prefs.Clear();
            AudioListener.volume = 1;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
                Debug.LogError("no coroutine starts on the inactive " + owner.gameObject.name);
            else if (Step(routine))
                coroutines.Add((owner, routine));
        }

        public static void RunFrame()
        {
            // Game time grows by a fixed 0.05 s each frame, unlike Unity, which measures real
            // frame time.
            time += 0.05f;
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Call("Start");
                }
                behaviour.Call("Update");
            }
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner.gameObject.activeInHierarchy || !Step(coroutine.routine))
                    coroutines.Remove(coroutine);
            }
            Input.keys.Clear();
            Thread.Sleep(5);
        }

        /// <returns>Whether the coroutine still has work to do.</returns>
        private static bool Step(IEnumerator routine)
        {
            if (routine.Current is WaitForSeconds wait && time < wait.until)
                return true;
            try
            {
                return routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float until;

        public WaitForSeconds(float seconds)
        {
            until = Engine.time + seconds;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("ERROR " + message);
        }
    }

    public static class Application
    {
        public static void OpenURL(string url)
        {
            // Only prints the address, unlike Unity, which opens it in the browser.
            Console.WriteLine("OpenURL " + url);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only and cleared by Engine.Reset, unlike Unity, whose PlayerPrefs are
        /// saved between runs.
        /// </summary>
        internal static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue)
        {
            return prefs.TryGetValue(key, out object value) ? (int)value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            prefs[key] = value;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return prefs.TryGetValue(key, out object value) ? (float)value : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            prefs[key] = value;
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            keys.Add(key);
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
    }

    public static class ColorUtility
    {
        /// <summary>Reads "#RRGGBB".</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Only "#" followed by hex is read, so a colour name such as "red" fails here, unlike
            // Unity, which accepts it. Alpha is always 1, whereas Unity reads it from #RRGGBBAA.
            if (htmlString == null || !htmlString.StartsWith("#") || !int.TryParse(htmlString.Substring(1), NumberStyles.HexNumber, null, out int rgb))
                return false;
            color = new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
            return true;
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

        public override string ToString()
        {
            return $"({x}, {y})";
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    /// <summary>Blank placeholder: a sprite is only its name here.</summary>
    public class Sprite : Object
    {
    }

    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
    }
}
