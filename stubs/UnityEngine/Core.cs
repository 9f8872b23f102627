// Stand-in for the Unity engine, not the engine: objects, components, the scene and its frame loop,
// written from what src/ and example/ call so that the game's scripts run without Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Clones the whole hierarchy; fields pointing into the original's hierarchy point into the clone's.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            Copy(original, map);
            foreach (var o in map.Values)
                for (var t = o.GetType(); t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(o) is Object r && map.TryGetValue(r, out var n)) f.SetValue(o, n);
            var clone = (GameObject)map[original];
            clone.transform.parent = null;
            foreach (var g in map.Values.OfType<GameObject>())
            {
                Engine.scene.Add(g);
                g.transform.parent?.children.Add(g.transform);
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            return clone;
        }

        static void Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var go = (GameObject)original.MemberwiseClone();
            map[original] = go;
            go.components = original.components.Select(c =>
            {
                var copy = (Component)c.MemberwiseClone();
                if (copy is MonoBehaviour b) b.started = false;
                return (Component)(map[c] = copy);
            }).ToList();
            go.transform.children = new List<Transform>();
            foreach (var child in original.transform.children) Copy(child.gameObject, map);
        }

        /// <summary>
        /// Removes the object and its children at the end of the frame.
        /// </summary>
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();
        public void SetActive(bool value) => activeSelf = value;
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.scene.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
    }

    public class Component : Object
    {
        // A field, not a property, so that Instantiate points a clone's components at the clone.
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    /// <summary>
    /// World position; children follow when it moves.
    /// </summary>
    public class Transform : Component
    {
        Vector3 pos;
        Transform par;
        internal List<Transform> children = new List<Transform>();
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get => pos;
            set
            {
                var delta = value - pos;
                pos = value;
                foreach (var child in children) child.position += delta;
            }
        }

        public Transform parent
        {
            get => par;
            set
            {
                par?.children.Remove(this);
                par = value;
                value?.children.Add(this);
            }
        }

        public void Translate(Vector3 translation) => position += translation;
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, 0);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Call { target = this, method = methodName, due = Time.time + time, rate = repeatRate });
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(c => c.target == this && c.method == methodName);
    }

    /// <summary>
    /// The frame loop the host drives: Start, physics, Update, due invokes, then destroys.
    /// </summary>
    public static class Engine
    {
        internal class Call { public MonoBehaviour target; public string method; public float due, rate; }

        internal static List<GameObject> scene = new List<GameObject>();
        internal static List<Call> invokes = new List<Call>();
        internal static List<GameObject> doomed = new List<GameObject>();

        /// <summary>
        /// Runs frames of 0.02 s × timeScale.
        /// </summary>
        public static void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Time.deltaTime = 0.02f * Time.timeScale;
                Time.time += Time.deltaTime;
                foreach (var b in All<MonoBehaviour>().Where(b => !b.started).ToList())
                {
                    b.started = true;
                    Send(b, "Start");
                }
                if (Time.deltaTime > 0) Physics2D.Step(Time.deltaTime);
                foreach (var b in All<MonoBehaviour>().ToList()) Send(b, "Update");
                foreach (var c in invokes.Where(c => c.due <= Time.time).ToList())
                {
                    if (!invokes.Contains(c)) continue;
                    if (c.rate > 0) c.due += c.rate; else invokes.Remove(c);
                    Send(c.target, c.method);
                }
                foreach (var g in doomed)
                {
                    Remove(g);
                    g.transform.parent = null;
                }
                doomed.Clear();
                Input.EndFrame();
            }
        }

        static void Remove(GameObject g)
        {
            scene.Remove(g);
            invokes.RemoveAll(c => c.target.gameObject == g);
            foreach (var child in g.transform.children) Remove(child.gameObject);
        }

        /// <summary>
        /// Takes an object and its children out of the scene, to be used with Instantiate.
        /// </summary>
        public static void Prefab(GameObject g) => Remove(g);

        public static void DrawGizmos()
        {
            foreach (var b in All<MonoBehaviour>().ToList()) Send(b, "OnDrawGizmos");
        }

        /// <summary>
        /// Empties the scene and resets time, input and physics settings.
        /// </summary>
        public static void Clear()
        {
            scene.Clear();
            invokes.Clear();
            doomed.Clear();
            Time.time = 0;
            Time.timeScale = 1;
            Input.Reset();
            Physics2D.Reset();
        }

        /// <summary>
        /// Components of type T on the active objects of the scene.
        /// </summary>
        public static IEnumerable<T> All<T>() where T : class =>
            scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        internal static void Send(GameObject g, string message, object arg)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) Send(b, message, arg);
        }

        /// <summary>
        /// Calls a message by name, private ones included; an exception is logged and the frame goes on.
        /// </summary>
        static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.Log($"{e.GetType().Name} in {b.GetType().Name}.{message}: {e.Message}");
            }
        }
    }
}
