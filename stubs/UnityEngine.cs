// Stand-in for the Unity engine (with its UI and TextMeshPro parts): only the members that the
// game and the start call, with a frame loop that the start drives at a fixed step. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        // As in the engine, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// The rotation is ignored and the original must be a GameObject, whereas Unity applies the
        /// rotation and can also clone a component with its object.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Engine.Copy((GameObject)(Object)original, null, map);
            copy.transform.position = position;
            foreach (var c in map.Values.OfType<MonoBehaviour>())
                foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out var n))
                        f.SetValue(c, n);
            Engine.Refresh(copy);
            return (T)(Object)copy;
        }

        /// <summary>
        /// Only GameObjects can be destroyed here; Unity also accepts a component, which it removes
        /// from its object.
        /// </summary>
        public static void Destroy(Object obj) => Engine.destroyQueue.Add((GameObject)obj);

        public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Component
            => Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool inScene = true;
        internal bool active = true;
        public string tag = "Untagged";
        public int layer;
        public Transform transform;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        /// <summary>
        /// Awake and OnEnable are not called here but wait for Engine.Refresh at scene load,
        /// SetActive or Instantiate, whereas Unity calls them at once on an active object.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string t) => tag == t;
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        internal Component Clone() => (Component)MemberwiseClone();

        public T GetComponentInParent<T>() where T : Component
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<T>() is T found)
                    return found;
            return null;
        }
    }

    public class Transform : Component
    {
        internal Transform p;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get => p;
            // The local position is kept, so the world position moves with the new parent, whereas
            // Unity keeps the world position by default.
            set { p?.children.Remove(this); p = value; value?.children.Add(this); }
        }

        public Transform GetChild(int index) => children[index];

        // Parents' rotation and scale do not carry to children.
        public Vector3 position
        {
            get => p == null ? localPosition : p.position + localPosition;
            set => localPosition = p == null ? value : value - p.position;
        }

        public Vector3 eulerAngles { get => localEulerAngles; set => localEulerAngles = value; }

        public void Translate(Vector3 v) => position += v;
        /// <summary>
        /// The space is ignored and the angles are added to the local Euler angles, unlike Unity,
        /// which rotates in the given space.
        /// </summary>
        public void Rotate(Vector3 euler, Space space) => localEulerAngles += euler;

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            float a = angle * MathF.PI / 180, c = MathF.Cos(a), s = MathF.Sin(a);
            Vector3 k = axis * (1 / MathF.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z)), v = position - point;
            var cross = new Vector3(k.y * v.z - k.z * v.y, k.z * v.x - k.x * v.z, k.x * v.y - k.y * v.x);
            float dot = k.x * v.x + k.y * v.y + k.z * v.z;
            position = point + v * c + cross * s + k * (dot * (1 - c));
            localEulerAngles += axis * angle;
        }

        public void LookAt(Transform target, Vector3 worldUp)
        {
            var d = target.position - position;
            // worldUp is ignored and roll is always 0, unlike Unity, which orients the up vector
            // by worldUp.
            localEulerAngles = new Vector3(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)), MathF.Atan2(d.x, d.z), 0) * (180 / MathF.PI);
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float wake;
        internal int frame;
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, live, started;
        internal List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(string methodName)
            => StartCoroutine((IEnumerator)Engine.Method(GetType(), methodName).Invoke(this, null));

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine { routine = routine };
            routines.Add(c);
            Step(c);
            return c;
        }

        public void StopCoroutine(IEnumerator routine) => routines.RemoveAll(c => c.routine == routine);

        internal void Tick()
        {
            foreach (var c in routines.ToArray())
                if (routines.Contains(c) && c.frame != Engine.frame && Time.time >= c.wake)
                    Step(c);
        }

        void Step(Coroutine c)
        {
            c.frame = Engine.frame;
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.Log(e); }
            if (!more)
                routines.Remove(c);
            else
                c.wake = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// The engine's own loop, which the start drives: it builds scenes through buildScene and runs
    /// one fixed frame a call to Frame.
    /// </summary>
    public static class Engine
    {
        public static Action<int> buildScene;
        public static bool quit;
        internal static int frame, scene = -1, pendingScene = -1;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<GameObject> destroyQueue = new List<GameObject>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static bool loading;
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Takes an object and its children out of the scene, as an asset to instantiate.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var t in Tree(go.transform))
            {
                t.gameObject.inScene = false;
                objects.Remove(t.gameObject);
            }
            return go;
        }

        public static void Load(int index)
        {
            foreach (var go in objects)
                Kill(go);
            objects.Clear();
            contacts.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            scene = index;
            loading = true;
            buildScene(index);
            loading = false;
            foreach (var go in objects.ToArray())
                Refresh(go);
        }

        public static void Frame()
        {
            frame++;
            Time.unscaledDeltaTime = 1 / 60f;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            var behaviours = objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>()).Where(b => b.live).ToArray();
            foreach (var b in behaviours)
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            Physics();
            foreach (var b in behaviours)
                if (b.live)
                    Send(b, "Update");
            foreach (var b in behaviours)
                if (b.live)
                    b.Tick();
            DG.Tweening.DOTween.Step(Time.deltaTime);
            GUI.boxes.Clear();
            foreach (var b in behaviours)
                if (b.live)
                    Send(b, "OnGUI");
            foreach (var go in destroyQueue.ToArray())
            {
                foreach (var t in Tree(go.transform))
                {
                    Kill(t.gameObject);
                    objects.Remove(t.gameObject);
                }
                go.transform.parent = null;
            }
            destroyQueue.Clear();
            Input.buttonsDown.Clear();
            if (pendingScene >= 0)
            {
                int index = pendingScene;
                pendingScene = -1;
                Load(index);
            }
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (var b in go.components.OfType<MonoBehaviour>())
            {
                b.live = false;
                b.routines.Clear();
            }
        }

        internal static IEnumerable<Transform> Tree(Transform t) => t.children.ToArray().SelectMany(Tree).Prepend(t);

        /// <summary>Awake and OnEnable for what became active, and coroutines stopped for what did not stay.</summary>
        internal static void Refresh(GameObject root)
        {
            if (loading || !root.inScene)
                return;
            foreach (var t in Tree(root.transform))
                foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    bool on = !t.gameObject.destroyed && t.gameObject.activeInHierarchy;
                    if (on && !b.live)
                    {
                        b.live = true;
                        if (!b.awoken)
                        {
                            b.awoken = true;
                            Send(b, "Awake");
                        }
                        Send(b, "OnEnable");
                    }
                    else if (!on && b.live)
                    {
                        b.live = false;
                        b.routines.Clear();
                    }
                }
        }

        internal static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer, active = original.active };
            go.components.Clear();
            map[original] = go;
            foreach (var c in original.components)
            {
                var copy = c.Clone();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
                if (copy is Transform t)
                {
                    go.transform = t;
                    t.p = null;
                    t.children = new List<Transform>();
                    t.parent = parent;
                }
                if (copy is MonoBehaviour b)
                    b.routines = new List<Coroutine>();
            }
            foreach (var child in original.transform.children)
                Copy(child.gameObject, go.transform, map);
            return go;
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var m))
                methods[(type, name)] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return m;
        }

        /// <summary>Calls a message by name; an exception is logged and the frame goes on.</summary>
        internal static void Send(MonoBehaviour b, string message, object arg = null)
        {
            var m = Method(b.GetType(), message);
            try { m?.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.Log(e.InnerException); }
        }

        internal static void SendAll(GameObject go, string message, object arg)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                if (b.live)
                    Send(b, message, arg);
        }

        internal static bool Live(Collider c) => c.enabled && !c.gameObject.destroyed && c.gameObject.activeInHierarchy;

        internal static IEnumerable<Collider> Colliders() => objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);

        internal static void Physics()
        {
            var cols = Colliders().ToArray();
            var bodies = cols.Select(c => c.GetComponentInParent<Rigidbody>()).ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if ((bodies[i] == null && bodies[j] == null) || bodies[i] == bodies[j] || !Live(a) || !Live(b) || !a.Overlaps(b))
                        continue;
                    now.Add((a, b));
                    bool trigger = a.isTrigger || b.isTrigger;
                    // No OnTriggerStay or OnCollisionExit is sent, unlike Unity, which sends both.
                    string message = contacts.Contains((a, b)) ? (trigger ? null : "OnCollisionStay") : trigger ? "OnTriggerEnter" : "OnCollisionEnter";
                    if (message != null)
                    {
                        SendAll(a.gameObject, message, trigger ? b : new Collision { gameObject = b.gameObject });
                        SendAll(b.gameObject, message, trigger ? a : new Collision { gameObject = a.gameObject });
                    }
                }
            foreach (var (a, b) in contacts.Except(now).ToArray())
                if ((a.isTrigger || b.isTrigger) && Live(a) && Live(b))
                {
                    SendAll(a.gameObject, "OnTriggerExit", b);
                    SendAll(b.gameObject, "OnTriggerExit", a);
                }
            contacts = now;
        }
    }

    public record struct Vector3(float x, float y, float z = 0)
    {
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int i]
        {
            get => i == 0 ? x : i == 1 ? y : z;
            set { if (i == 0) x = value; else if (i == 1) y = value; else z = value; }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public record struct Vector2(float x, float y);

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public record struct Color(float r, float g, float b, float a = 1)
    {
        public static Color white => new Color(1, 1, 1);
        public static Color red => new Color(1, 0, 0);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f);
        public static Color gray => grey;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public enum Space { World, Self }

    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class ExecuteInEditMode : Attribute { }
    public class Header : Attribute { public Header(string header) { } }
    public class HideInInspector : Attribute { }

    public static class Time
    {
        public static float deltaTime, unscaledDeltaTime, time, timeScale = 1;
    }

    public static class Input
    {
        /// <summary>Set by the start: axes it holds, and buttons pressed this frame.</summary>
        public static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static HashSet<string> buttonsDown = new HashSet<string>();
        public static int touchCount;

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
    }

    public static class Application
    {
        public static string persistentDataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ForwardDungeon");
        public static string version = "";

        public static void Quit() => Engine.quit = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal abstract Vector3 Center { get; }
        internal abstract Vector3 Extents { get; }

        /// <summary>Overlap of world-aligned boxes; a sphere counts as its bounding box.</summary>
        internal bool Overlaps(Collider o)
        {
            Vector3 d = Center - o.Center, e = Extents + o.Extents;
            return Math.Abs(d.x) < e.x && Math.Abs(d.y) < e.y && Math.Abs(d.z) < e.z;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 Center => transform.position + center;
        /// <summary>
        /// Extents ignore the transform's scale, unlike Unity, whose colliders scale with their
        /// object.
        /// </summary>
        internal override Vector3 Extents => size * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        internal override Vector3 Center => transform.position;
        internal override Vector3 Extents => Vector3.one * radius;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of an active object on a layer of the mask that the ray meets.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var c in Engine.Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                Vector3 lo = c.Center - c.Extents, hi = c.Center + c.Extents;
                // A collider that contains the origin is hit at distance 0, and distances count in
                // lengths of direction, whereas Unity misses colliders the ray starts inside and
                // normalises the direction.
                float enter = 0, exit = maxDistance;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (direction[i] == 0)
                    {
                        if (origin[i] <= lo[i] || origin[i] >= hi[i])
                            exit = -1;
                        continue;
                    }
                    float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && enter < nearest)
                {
                    nearest = enter;
                    hitInfo.collider = c;
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Component
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
    }

    public class Light : Component
    {
        public float intensity = 1;
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class MeshRenderer : Component
    {
        public Material material = new Material();
    }

    /// <summary>Plays for its duration from when it is enabled.</summary>
    public class ParticleSystem : MonoBehaviour
    {
        public float duration = 1;
        float startTime;

        void OnEnable()
        {
            startTime = Time.time;
        }

        public bool IsAlive(bool withChildren) => Time.time - startTime < duration;
        public bool isStopped => !IsAlive(true);
    }

    public enum TextAnchor { UpperLeft }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>What was drawn this frame, for the start to print.</summary>
        public static List<string> boxes = new List<string>();
        public static Color backgroundColor;

        public static void Box(Rect position, string text, GUIStyle style) => boxes.Add(text);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.scene };
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Button : Component
    {
        public bool interactable = true;
        /// <summary>Set by the start to the handler the button is wired to.</summary>
        public Action onClick;

        /// <summary>A click reaches the handler only while the button is active and interactable.</summary>
        public void Click()
        {
            if (gameObject.activeInHierarchy && interactable)
                onClick();
        }
    }
}

namespace TMPro
{
    using UnityEngine;

    public class TextMeshProUGUI : Component
    {
        public string text = "";
    }

    public class TMP_InputField : Component
    {
        public string text = "";
    }
}
