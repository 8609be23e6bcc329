// A plain stand-in for the Unity engine: objects, components and the script messages.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public static T[] FindObjectsOfType<T>() where T : class => Engine.Live<T>().ToArray();

        public static T FindObjectOfType<T>() where T : class => Engine.Live<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        public string name;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake isn't called here; this stub calls Awake only on scene load, after the build,
            // while Unity calls it inside AddComponent on an active object.
            var component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();

        /// <summary>Calls the method, private ones too, on each script of this object that has it.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no script has is skipped silently, unlike Unity, which by default logs
            // an error for a message with no receiver.
            foreach (var script in Components.OfType<MonoBehaviour>().ToList())
            {
                script.Call(methodName, value);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) where T : class => (component = GetComponent<T>()) != null;

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? transform.parent?.GetComponentInParent<T>();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.Children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Placement only: a child sits at its local position scaled by its parents, no rotation.</summary>
    public class Transform : Component
    {
        internal readonly List<Transform> Children = new();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);
        public Vector3 eulerAngles;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.Children.Remove(this);
                _parent = value;
                _parent?.Children.Add(this);
            }
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.ToWorld(localPosition);
            set => localPosition = parent == null ? value : parent.ToLocal(value);
        }

        private Vector3 ToWorld(Vector3 local)
        {
            var point = new Vector3(localPosition.x + local.x * localScale.x, localPosition.y + local.y * localScale.y, localPosition.z + local.z * localScale.z);
            return parent == null ? point : parent.ToWorld(point);
        }

        private Vector3 ToLocal(Vector3 world)
        {
            var point = parent == null ? world : parent.ToLocal(world);
            return new Vector3((point.x - localPosition.x) / localScale.x, (point.y - localPosition.y) / localScale.y, (point.z - localPosition.z) / localScale.z);
        }

        /// <summary>
        /// Only direct children by exact name; Unity's Find also takes a path such as a/b.
        /// </summary>
        public Transform Find(string name) => Children.FirstOrDefault(c => c.gameObject.name == name);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Started;

        internal void Call(string method, object value = null)
        {
            var found = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            found?.Invoke(this, found.GetParameters().Length == 0 ? null : new[] { value });
        }

        /// <summary>Runs the routine to its first yield now, the rest in the frames after.</summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Resume(routine);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.Repeats.Add(new Engine.Repeat { Script = this, Method = methodName, At = Time.time + time, Rate = repeatRate });
    }
}
