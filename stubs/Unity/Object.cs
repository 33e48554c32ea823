// Stand-in for UnityEngine.Object: names, the engine's null semantics after Destroy, Instantiate as
// a deep copy, Destroy at the end of the frame, DontDestroyOnLoad and the Find helpers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId = 1;

        internal readonly int _id = s_nextId++;
        internal bool _destroyed;
        internal bool _destroyQueued;
        private string _name;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => _id;
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone.Copy(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone.Copy(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Clone.Copy(original, null, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            Life.QueueDestroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go))
            {
                return;
            }
            // For a child object this stub moves its whole root hierarchy, whereas Unity accepts
            // only root objects and leaves a child in place with a warning.
            SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
        }

        public static T FindAnyObjectByType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in SceneManagement.SceneManager.AllLiveObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T asT)
                {
                    found.Add(asT);
                }
                foreach (Component c in go._components)
                {
                    if (c is T t && !c._destroyed)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }
    }

}
