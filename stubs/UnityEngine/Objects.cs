// Stands in for the Unity engine: objects, components, the transform hierarchy and the behaviours' life cycle.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// A Component passed here throws InvalidCastException, whereas Unity keeps that
        /// component's object.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).persistent = true;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal bool persistent, destroyed;
        readonly List<Component> components = new List<Component>();

        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public bool activeInHierarchy => !destroyed && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => all.Find(o => o.name == name && o.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            if (component is MonoBehaviour behaviour) MonoBehaviour.all.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() where T : Component => (T)components.Find(c => c is T);

        public void SetActive(bool value)
        {
            activeSelf = value;
            Sync(transform);
        }

        // sends OnEnable / OnDisable to the behaviours whose object turned active / inactive
        internal static void Sync(Transform transform)
        {
            foreach (var component in transform.gameObject.components) (component as MonoBehaviour)?.Sync();
            foreach (Transform child in transform) Sync(child);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        /// <summary>
        /// The position is not tied to the parent, so moving a parent leaves its children in place,
        /// whereas in Unity children move with it.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 forward { get; set; } = new Vector3(0, 0, 1);

        public Transform parent
        {
            get => _parent;
            set { _parent?.children.Remove(this); _parent = value; _parent?.children.Add(this); }
        }

        public void Translate(Vector3 translation, Space relativeTo) => position += translation;

        public Transform FindChild(string name) => children.Find(c => c.gameObject.name == name);

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    // Start, Update, OnEnable and OnDisable are the behaviour's own private methods, called by name as Unity does.
    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();
        internal bool started;
        bool enabled;

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);

        internal void Sync()
        {
            if (enabled == gameObject.activeInHierarchy) return;
            enabled = !enabled;
            Call(enabled ? "OnEnable" : "OnDisable");
        }
    }
}
