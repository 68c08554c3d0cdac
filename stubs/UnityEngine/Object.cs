// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour): only what the scripts and the example call. It is not the engine; PlayerLoop.cs runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // As in Unity, a destroyed object tests as null.
        public static implicit operator bool(Object obj)
        {
            return (object)obj != null && !obj.destroyed;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        readonly List<Component> components = new List<Component>();
        bool active = true;

        /// <summary>
        /// Any string is accepted here; Unity throws for a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            all.Add(this);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            if (value)
            {
                PlayerLoop.AwakeTree(transform);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            T component = Activator.CreateInstance<T>();
            component.gameObject = this;
            components.Add(component);
            // Unity's serializer leaves no UnityEvent field null.
            foreach (var field in typeof(T).GetFields())
            {
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.GetValue(component) == null)
                {
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
                }
            }
            PlayerLoop.Awake(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        /// <summary>
        /// Calls the method on every MonoBehaviour of this object, with the value when it takes one.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var behaviour in GetComponents<MonoBehaviour>())
            {
                received |= PlayerLoop.Send(behaviour, methodName, value);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform node, bool includeInactive, List<T> found)
        {
            if (includeInactive || node.gameObject.activeInHierarchy)
            {
                found.AddRange(node.gameObject.GetComponents<T>());
                foreach (Transform child in node)
                {
                    Collect(child, includeInactive, found);
                }
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awakened;
        internal bool started;
    }

    /// <summary>
    /// Position and rotation, local to the parent (no scale). Setting the parent keeps the local values.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return parentTransform; }
            // Unity instead keeps the world position and rotation and changes the local ones.
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value); }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = localRotation * Quaternion.AngleAxis(angle, axis);
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }
    }
}
