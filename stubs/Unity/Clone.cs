// Stand-in for Unity's Instantiate: a deep copy of a GameObject tree with its components' serialized
// fields. References to objects inside the copied tree point at the copies; all others stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Clone
    {
        internal static Object Copy(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CopyTree(go, parent, position, rotation);
            }
            if (original is Component component)
            {
                GameObject copy = CopyTree(component.gameObject, parent, position, rotation);
                int index = component.gameObject._components.IndexOf(component);
                return copy._components[index];
            }
            Object asset = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, asset, new Dictionary<Object, Object>());
            asset.name = original.name + "(Clone)";
            return asset;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            bool deferred = Life.Deferred;
            Life.Deferred = true;
            GameObject copy;
            try
            {
                copy = CopyObject(original, map);
                copy.name = original.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, map);
                    }
                }
                if (parent != null)
                {
                    copy.transform.SetParent(parent, false);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                }
                if (rotation.HasValue)
                {
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                Life.Deferred = deferred;
            }
            Life.Wake(new[] { copy });
            return copy;
        }

        private static GameObject CopyObject(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name, original.transform is RectTransform, null);
            copy._activeSelf = original._activeSelf;
            copy.layer = original.layer;
            copy.tag = original.tag;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            copy.transform.localScale = original.transform.localScale;
            // Of the RectTransform values only size delta and pivot are carried over here, so
            // anchors and other layout settings of a copy keep the values a new RectTransform
            // starts with; Unity's Instantiate copies the whole RectTransform.
            if (original.transform is RectTransform rect)
            {
                RectTransform copyRect = (RectTransform)copy.transform;
                copyRect.sizeDelta = rect.sizeDelta;
                copyRect.pivot = rect.pivot;
            }
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (Component component in original._components.Skip(1))
            {
                Component componentCopy = (Component)Activator.CreateInstance(component.GetType(), true);
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)componentCopy)._enabled = behaviour._enabled;
                }
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in original.transform._children)
            {
                GameObject childCopy = CopyObject(child.gameObject, map);
                childCopy._scene?.roots.Remove(childCopy);
                childCopy._scene = null;
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static readonly Assembly s_stubs = typeof(Object).Assembly;

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour))
                {
                    continue;
                }
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized || typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    // The stand-ins keep their state in plain fields; the game's own classes
                    // follow Unity's rule: public fields and [SerializeField] private ones.
                    bool stub = t.Assembly == s_stubs;
                    if (!stub && !field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
                    {
                        continue;
                    }
                    // UnityEvent fields are never copied here, so a clone's events hold only what
                    // the new instance's field initializers give, with no listeners; Unity's
                    // Instantiate copies an event's persistent listeners to the clone.
                    if (typeof(Events.UnityEventBase).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    yield return field;
                }
            }
        }

        // Unity's serializer never leaves a serialized string, array, list or [Serializable] object
        // field of a component null.
        internal static void InitializeSerialized(object target, int depth = 0)
        {
            // Nested serializable objects are filled in only down to depth six here, while Unity's
            // serializer goes ten levels deep.
            if (depth > 6)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.DeclaringType.Assembly == s_stubs || field.GetValue(target) != null)
                {
                    continue;
                }
                Type type = field.FieldType;
                object value = null;
                if (type == typeof(string))
                {
                    value = "";
                }
                else if (type.IsArray)
                {
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    value = Activator.CreateInstance(type);
                }
                else if (!typeof(Object).IsAssignableFrom(type) && type.IsClass && type.IsDefined(typeof(SerializableAttribute), false)
                    && !type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    value = Activator.CreateInstance(type);
                    InitializeSerialized(value, depth + 1);
                }
                if (value != null)
                {
                    field.SetValue(target, value);
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo field in SerializedFields(from.GetType()))
            {
                if (TryCopyValue(field.GetValue(from), field.FieldType, map, out object value))
                {
                    field.SetValue(to, value);
                }
            }
        }

        private static bool TryCopyValue(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null || type.IsPrimitive || type.IsEnum || value is string)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            if (type.IsValueType)
            {
                return true;
            }
            if (value is Array array)
            {
                Type elementType = type.GetElementType();
                Array arrayCopy = Array.CreateInstance(elementType, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCopyValue(array.GetValue(i), elementType, map, out object element);
                    arrayCopy.SetValue(element, i);
                }
                copy = arrayCopy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    TryCopyValue(item, elementType, map, out object element);
                    listCopy.Add(element);
                }
                copy = listCopy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object instance = Activator.CreateInstance(type);
                CopyFields(value, instance, map);
                copy = instance;
                return true;
            }
            return false;
        }
    }
}
