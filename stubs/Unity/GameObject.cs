// Stand-in for UnityEngine.GameObject: a named holder of components in a Transform hierarchy, with
// active state, tags, layers, component lookup, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal SceneRecord _scene;
        private Transform _transform;

        /// <summary>
        /// Any string is taken as a tag here; Unity throws when a tag is set that is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here; Unity accepts only layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer;

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, components != null && components.Contains(typeof(RectTransform)), null)
        {
            if (components != null)
            {
                foreach (Type type in components.Where(t => t != typeof(RectTransform)))
                {
                    AddComponent(type);
                }
            }
        }

        internal GameObject(string name, bool rect, SceneRecord scene)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            _scene = scene ?? SceneManager.SceneForNewObjects();
            _scene?.roots.Add(this);
        }

        public Transform transform => _transform;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Scene scene => new Scene(_transform.root.gameObject._scene);

        public GameObject gameObject => this;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            _activeSelf = value;
            Life.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
            {
                RectTransform rect = new RectTransform();
                rect._gameObject = this;
                rect.CopyFrom(_transform);
                foreach (Transform child in rect._children)
                {
                    child._parent = rect;
                }
                if (rect._parent != null)
                {
                    rect._parent._children[rect._parent._children.IndexOf(_transform)] = rect;
                }
                _components[0] = rect;
                _transform = rect;
                return rect;
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Clone.InitializeSerialized(component);
            Attach(component);
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            Life.ComponentAdded(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component._gameObject = this;
            _components.Add(component);
            Life.Register(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            return _components.FirstOrDefault(c => type.IsInstanceOfType(c));
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                return;
            }
            found.AddRange(go._components.OfType<T>());
            foreach (Transform child in go._transform._children.ToList())
            {
                Collect(child._gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = _transform; t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = t._gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in _components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = Life.FindMessage(behaviour.GetType(), methodName, value == null ? 0 : 1);
                if (method == null)
                {
                    continue;
                }
                received = true;
                method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError($"SendMessage {methodName} has no receiver!");
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in SceneManager.AllLiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                // A path is matched as a suffix of the object's path, with any leading slash
                // dropped; in Unity a leading slash ties the path to a root object.
                if (name.Contains('/'))
                {
                    if (go.transform.GetPath().EndsWith(name.TrimStart('/')))
                    {
                        return go;
                    }
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

    }
}
