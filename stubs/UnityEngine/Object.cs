// Stand-in for the Unity engine, which is not rebuilt: the object model and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models objects, game objects and components with a destroyed flag read through the bool
    /// conversion; Instantiate clones the whole hierarchy first and copies fields after, so
    /// references within the copied hierarchy point to the clones. Unlike Unity, no Awake, OnEnable
    /// or OnDisable is sent on AddComponent, Instantiate, SetActive or a change of enabled.
    /// </summary>
    public class Object
    {
        // Set when Destroy takes effect at the end of the frame.
        internal bool destroyed;

        public virtual string name { get; set; } = "";

        internal virtual bool IsDestroyed => destroyed;

        public static implicit operator bool(Object o) => (object)o != null && !o.IsDestroyed;

        public static void Destroy(Object obj) => Engine.QueueDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<Component>();
            var root = CloneTree(source, map, pairs);
            foreach (var component in pairs)
            {
                CopyFields(component, map[component], map);
            }
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            return (T)map[original];
        }

        // Copies a GameObject and its children; components come fresh, fields are copied later.
        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<Component> pairs)
        {
            var kind = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var copy = new GameObject(source.name, kind);
            copy.active = source.activeSelf;
            map[source] = copy;
            foreach (var component in source.Components)
            {
                var fresh = component is Transform ? copy.transform : copy.Attach((Component)Activator.CreateInstance(component.GetType()));
                map[component] = fresh;
                pairs.Add(component);
            }
            foreach (Transform child in source.transform)
            {
                CloneTree(child.gameObject, map, pairs).transform.AttachKeepLocal(copy.transform);
            }
            return copy;
        }

        // Copies public instance fields like Unity's serializer.
        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            // Only public fields are copied, while Unity also copies private fields marked
            // SerializeField.
            foreach (var field in source.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsNotSerialized && !field.IsInitOnly)
                {
                    field.SetValue(target, Copy(field.GetValue(source), map, field.GetValue(target)));
                }
            }
        }

        // The copy of a serialized value; the fallback when the type is not serialized.
        static object Copy(object value, Dictionary<Object, Object> map, object fallback)
        {
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            var type = value.GetType();
            Object mapped;
            if (value is Object)
            {
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            if (value is Array || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var list = value is Array ? (IList)((Array)value).Clone() : (IList)Activator.CreateInstance(type, value);
                for (int i = 0; i < list.Count; i++)
                {
                    list[i] = Copy(list[i], map, list[i]);
                }
                return list;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                var copy = Activator.CreateInstance(type);
                CopyFields(value, copy, map);
                return copy;
            }
            return fallback;
        }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new List<Component>();
        internal bool active = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            transform = rect ? new RectTransform() : new Transform();
            Attach(transform);
            foreach (var type in components)
            {
                if (type != typeof(RectTransform))
                {
                    AddComponent(type);
                }
            }
            Engine.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public IEnumerable<Component> Components => components.ToArray();

        public void SetActive(bool value) => active = value;

        public T GetComponent<T>()
        {
            foreach (var component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }

        // Depth-first over itself and descendants, skipping inactive objects.
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy)
            {
                return default(T);
            }
            var found = GetComponent<T>();
            if (found != null)
            {
                return found;
            }
            foreach (Transform child in transform)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        internal void Detach(Component component) => components.Remove(component);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool IsDestroyed => destroyed || (gameObject != null && gameObject.destroyed);

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Whether the engine has called Start.
        internal bool started;

        // Runs to the first yield now, then resumes at each end of frame.
        public void StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }
}
