// Stand-in for Unity (UnityEngine): objects, components, messages and the frame step.
// A plain replacement written for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_destroyed;

        public virtual string name { get; set; }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, children and components included; Unity's Destroy
            // waits until after the current frame's Update loop.
            DestroyImmediate(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null) return;
            GameObject gameObject = obj as GameObject;
            if (gameObject != null) gameObject.DestroyTree();
            else ((Component)obj).Remove();
        }

        /// <summary>
        /// Does nothing in this stub, which has no scenes to load; Unity keeps the object when a
        /// new scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Searches every live component in the order it was added, including disabled ones and
            // those on inactive objects; Unity's skips inactive objects by default. A GameObject
            // is never found here.
            return Component.s_all.OfType<T>().FirstOrDefault();
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            return IsNull(x) ? IsNull(y) : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Plain reference identity here, so a destroyed object does not Equals null; Unity's
        /// Equals makes the same destroyed-is-null comparison as ==.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.m_destroyed;
        }
    }

    public sealed class GameObject : Object
    {
        readonly List<Component> m_components = new List<Component>();
        readonly Transform m_transform;
        bool m_activeSelf = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every new GameObject gets a RectTransform here, where Unity gives it a plain
            // Transform.
            m_transform = new RectTransform();
            Attach(m_transform);
        }

        public Transform transform { get { return m_transform; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get { return m_activeSelf && !m_destroyed && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return m_transform;
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.type) == null) AddComponent(required.type);
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            component.Refresh();
            return component;
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        public Component GetComponent(Type type)
        {
            return m_components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            RefreshTree();
        }

        void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
            Component.s_all.Add(component);
        }

        void Collect<T>(List<T> found)
        {
            found.AddRange(m_components.OfType<T>());
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf) child.gameObject.Collect(found);
            }
        }

        // Sends Awake, OnEnable and OnDisable where this object's or its children's state changed.
        internal void RefreshTree()
        {
            foreach (Component component in m_components.ToArray()) component.Refresh();
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.RefreshTree();
        }

        internal void DestroyTree()
        {
            if (m_destroyed) return;
            foreach (Transform child in m_transform.m_children.ToArray()) child.gameObject.DestroyTree();
            m_destroyed = true;
            foreach (Component component in m_components.ToArray()) component.Remove();
            m_transform.SetParent(null);
        }

        internal void Detach(Component component)
        {
            m_components.Remove(component);
            Component.s_all.Remove(component);
        }
    }

    public class Component : Object
    {
        internal static readonly List<Component> s_all = new List<Component>();
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }

        public override string name
        {
            get { return m_gameObject.name; }
            set { m_gameObject.name = value; }
        }

        public T GetComponent<T>()
        {
            return m_gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_gameObject.GetComponentsInChildren<T>();
        }

        internal virtual void Refresh() { }

        internal virtual void Remove()
        {
            m_destroyed = true;
            m_gameObject.Detach(this);
        }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                Refresh();
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        bool m_awake, m_active, m_started;

        internal override void Refresh()
        {
            if (m_destroyed) return;
            if (!m_awake && gameObject.activeInHierarchy)
            {
                m_awake = true;
                Send("Awake");
            }
            bool active = !m_destroyed && enabled && gameObject.activeInHierarchy;
            if (active == m_active) return;
            m_active = active;
            Send(active ? "OnEnable" : "OnDisable");
        }

        internal override void Remove()
        {
            if (m_destroyed) return;
            base.Remove();
            if (m_active)
            {
                m_active = false;
                Send("OnDisable");
            }
            if (m_awake) Send("OnDestroy");
        }

        // One frame: Start where it is due, then Update on every enabled behaviour of an active object.
        internal static void Frame()
        {
            MonoBehaviour[] behaviours = Component.s_all.OfType<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_active && !behaviour.m_started)
                {
                    behaviour.m_started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours)
            {
                if (behaviour.m_active && behaviour.m_started) behaviour.Send("Update");
            }
        }

        // A message is the parameterless method of that name on the most derived type that declares one.
        void Send(string message)
        {
            for (Type type = GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
                    return;
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }

        // The host's frame loop: the example, the tests and any run call it.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            MonoBehaviour.Frame();
        }
    }
}
