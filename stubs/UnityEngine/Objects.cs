// Stand-in for the game engine's object model (UnityEngine): objects, components, transforms and
// the lifecycle messages the engine sends to scripts. The host drives it through Engine.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in the engine.
    /// </summary>
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o && this == o;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Destroys the object with its children and components, sending OnDisable to the
        /// scripts that were running and then OnDestroy to those that had woken.
        /// </summary>
        public static void Destroy(GameObject obj) => obj.Destroy();

        public static void DestroyObject(GameObject obj) => obj.Destroy();

        /// <summary>
        /// There is one scene and no scene loads, so every object already lives until the unload.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        /// <summary>
        /// Copies the object with its children, active flags, tags and component field values.
        /// </summary>
        public static GameObject Instantiate(GameObject original) => original.Clone(null);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = Attach(new Transform());
            Engine.objects.Add(this);
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Objects that become active in the hierarchy get Awake (once) and OnEnable; those that
        /// stop being active get OnDisable.
        /// </summary>
        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Propagate(!was);
            }
        }

        void Propagate(bool on)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToArray())
            {
                if (on)
                {
                    m.Wake();
                }
                else if (m.enabled)
                {
                    Engine.Send(m, "OnDisable");
                }
            }
            foreach (var child in transform.children.ToArray())
            {
                if (child.gameObject.active)
                {
                    child.gameObject.Propagate(on);
                }
            }
        }

        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        /// <summary>
        /// Fills null UnityEvent fields, as the engine's serializer does, then wakes a script on an
        /// active object at once.
        /// </summary>
        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            Engine.components.Add(component);
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && field.GetValue(component) == null)
                {
                    field.SetValue(component, System.Activator.CreateInstance(field.FieldType));
                }
            }
            if (component is MonoBehaviour m)
            {
                m.awake = m.started = false;
                if (activeInHierarchy)
                {
                    m.Wake();
                }
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Calls the method, public or private, on every component that has it.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.ToArray())
            {
                Engine.Send(c, methodName, value);
            }
        }

        internal void Destroy()
        {
            if (destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                Propagate(false);
            }
            transform.parent?.children.Remove(transform);
            MarkDestroyed();
        }

        void MarkDestroyed()
        {
            foreach (var m in components.OfType<MonoBehaviour>().Where(m => m.awake))
            {
                Engine.Send(m, "OnDestroy");
            }
            destroyed = true;
            components.ForEach(c => c.destroyed = true);
            transform.children.ForEach(c => c.gameObject.MarkDestroyed());
        }

        internal GameObject Clone(Transform parent)
        {
            var copy = new GameObject(name) { tag = tag, active = active };
            copy.transform.SetParent(parent);
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            copy.transform.localEulerAngles = transform.localEulerAngles;
            foreach (var c in components.Skip(1))
            {
                copy.Attach((Component)c.MemberwiseCopy());
            }
            foreach (var child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        internal object MemberwiseCopy() => MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started;

        internal bool Running => !destroyed && enabled && gameObject.activeInHierarchy;

        internal void Wake()
        {
            if (!awake)
            {
                awake = true;
                Engine.Send(this, "Awake");
            }
            if (enabled && !destroyed)
            {
                Engine.Send(this, "OnEnable");
            }
        }

        /// <summary>
        /// Runs the routine to its first yield; the engine resumes it on later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine) => Engine.Step(this, routine);
    }

    /// <summary>
    /// Position is the local position plus the parents' positions; the parents' rotation and scale
    /// are left out, so rotation and eulerAngles are the local ones.
    /// </summary>
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 localEulerAngles;

        /// <summary>
        /// Setting the parent keeps the world position, as the engine does.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                var p = position;
                SetParent(value);
                position = p;
            }
        }

        internal void SetParent(Transform value)
        {
            _parent?.children.Remove(this);
            _parent = value;
            value?.children.Add(this);
        }

        public Vector3 position
        {
            get => _parent is null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent is null ? value : value - _parent.position;
        }

        public Vector3 eulerAngles
        {
            get => localEulerAngles;
            set => localEulerAngles = value;
        }

        public Quaternion rotation
        {
            get => Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z);
            set => localEulerAngles = value.eulerAngles;
        }

        public Transform Find(string n) => children.FirstOrDefault(c => c.gameObject.name == n);

        public Transform GetChild(int index) => children[index];

        public int childCount => children.Count;

        /// <summary>
        /// Moves along the object's own axes.
        /// </summary>
        public void Translate(float x, float y, float z) => localPosition += rotation * new Vector3(x, y, z);
    }
}
