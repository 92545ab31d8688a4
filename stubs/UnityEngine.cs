// Stand-in for the Unity engine (UnityEngine core types): only the members that the game scripts
// and the example call. Objects, components and the hierarchy live in Host's current level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int ids;
        internal readonly int id = ++ids;
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => Host.doomed.Add(obj);
        public static void DestroyImmediate(Object obj) => obj.Kill();
        public static T[] FindObjectsOfType<T>() =>
            Host.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.comps).OfType<T>().ToArray();

        internal virtual void Kill() => destroyed = true;

        // A destroyed object compares equal to null and tests false.
        public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => id;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        bool active = true;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            comps.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (Host.live && was != activeInHierarchy) Switch(transform, value);
        }

        static void Switch(Transform t, bool on)
        {
            foreach (var c in t.gameObject.comps.ToArray()) c.Switched(on);
            foreach (var child in t.children.ToArray())
                if (child.gameObject.active) Switch(child, on);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            comps.Add(c);
            if (Host.live && activeInHierarchy) c.Switched(true);
            return c;
        }

        public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

        /// <summary>This object and its active descendants (or all of them), in hierarchy order.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Walk(GameObject o)
            {
                if (!includeInactive && !o.activeInHierarchy) return;
                found.AddRange(o.comps.OfType<T>());
                foreach (var child in o.transform.children) Walk(child.gameObject);
            }
            Walk(this);
            return found.ToArray();
        }

        /// <summary>
        /// Only an exact name matches here; Unity also reads a name containing '/' as a path
        /// through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Destroying a game object here marks it, its components and its children destroyed and
        /// unlinks them, but sends its scripts no OnDisable or OnDestroy, unlike Unity, which sends
        /// both.
        /// </summary>
        internal override void Kill()
        {
            base.Kill();
            foreach (var c in comps) c.destroyed = true;
            foreach (var child in transform.children.ToArray()) child.gameObject.Kill();
            Host.objects.Remove(this);
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>Called when the object becomes active or inactive in the level.</summary>
        internal virtual void Switched(bool on) { }
        /// <summary>Called once a frame while the object is active.</summary>
        internal virtual void Tick(float dt) { }

        internal override void Kill()
        {
            base.Kill();
            gameObject.comps.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                if (Host.live && gameObject.activeInHierarchy) Toggled(value);
            }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;

        internal override void Switched(bool on) { if (this.on) Toggled(on); }
        internal virtual void Toggled(bool on) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Host.Run(this, routine);
            return new Coroutine { routine = routine };
        }
        public void StopCoroutine(Coroutine routine) => Host.Stop(this, routine.routine);
        public void Invoke(string methodName, float time) => Host.Run(this, Later(methodName, time));

        IEnumerator Later(string methodName, float time)
        {
            yield return new WaitForSeconds(time);
            Host.Send(this, methodName);
        }

        internal override void Switched(bool on)
        {
            if (on && !awakened)
            {
                awakened = true;
                Host.Send(this, "Awake");
            }
            if (!destroyed) base.Switched(on);
        }

        internal override void Toggled(bool on)
        {
            // Turning a script off sends it no OnDisable, unlike Unity. Its coroutines stop here
            // even when only enabled was cleared, whereas Unity stops them only when the game
            // object is deactivated or the script is destroyed.
            if (on) Host.Send(this, "OnEnable");
            else Host.Stop(this);
        }
    }

    /// <summary>Position is kept relative to the parent, so a parent's moves carry its children.
    /// Rotation and scale are the object's own.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 local;

        public Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion rotation { get; set; }
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 position
        {
            // Unity also applies the parent's rotation and scale to a child's position. This stub
            // adds only the parent's position, so local (1, 0) under a parent at (5, 2) turned 90
            // degrees gives (6, 2) here.
            get => parent ? parent.position + local : local;
            set => local = parent ? value - parent.position : value;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform p)
        {
            var world = position;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            position = world;
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator -(Vector2 a) => new Vector2(-a.x, -a.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        /// <summary>
        /// Components must match exactly here, unlike Unity, whose == is also true for vectors a
        /// tiny distance apart.
        /// </summary>
        public static bool operator ==(Vector2 a, Vector2 b) => a.x == b.x && a.y == b.y;
        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override bool Equals(object o) => o is Vector2 v && this == v;
        public override int GetHashCode() => (x, y).GetHashCode();
        public override string ToString() => $"({x:0.00}, {y:0.00})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    /// <summary>Holds the Euler angles it was made from, each in [0, 360).</summary>
    public struct Quaternion
    {
        public Vector3 eulerAngles { get; private set; }
        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { eulerAngles = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };
        static float Wrap(float a) => (a % 360 + 360) % 360;
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color magenta => new Color(1, 0, 1);
    }

    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
    }

    public enum KeyCode { None, LeftArrow, RightArrow, UpArrow, DownArrow, X }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Host.Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Host.Held.Contains(key) && !Host.lastHeld.Contains(key);
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        public static float time => (float)Host.time;
        public static float fixedDeltaTime => Host.FrameTime;
        public static float deltaTime => Host.FrameTime * timeScale;
        public static float timeSinceLevelLoad => (float)Host.levelTime;
    }

    public static class Application
    {
        /// <summary>Set by the host; the working folder by default.</summary>
        public static string dataPath { get; set; } = Environment.CurrentDirectory;
        /// <summary>
        /// Prints the address instead of opening it in a browser as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
        /// <summary>
        /// Only raises a flag that the tests read; a built Unity player would close.
        /// </summary>
        public static void Quit() => Host.Quitted = true;
    }

    /// <summary>Prints to the console; a line that repeats the one before it is collapsed, as in
    /// Unity's console.</summary>
    public static class Debug
    {
        static string last;
        public static void Log(object message) => Print(message?.ToString());
        public static void LogError(object message) => Print("Error: " + message);
        static void Print(string line)
        {
            if (line != last) Console.WriteLine(line);
            last = line;
        }
    }

    /// <summary>There is no editor, so nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawIcon(Vector3 center, string name) { }
    }

    public sealed class WaitForFixedUpdate { }
    public sealed class Coroutine { internal IEnumerator routine; }
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspectorAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
