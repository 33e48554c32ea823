// Stand-in for Unity's player loop: calls the message methods (Awake, OnEnable, Start, FixedUpdate,
// Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit) on live components, in the script
// execution order, and carries out Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Life
    {
        private static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_messages = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly List<Object> s_destroyQueue = new List<Object>();
        private static readonly List<(float time, Object obj)> s_timedDestroys = new List<(float, Object)>();

        // While a scene is being built, components wake only when the whole scene stands.
        internal static bool Deferred;

        private static readonly Dictionary<Type, int> s_orders = new Dictionary<Type, int>();

        internal static int ExecutionOrder(Type type)
        {
            if (!s_orders.TryGetValue(type, out int order))
            {
                // Only the DefaultExecutionOrder attribute sets the order here, with 0 for types
                // without it; in Unity the project's Script Execution Order settings can also set
                // it.
                DefaultExecutionOrder attribute = (DefaultExecutionOrder)type.GetCustomAttributes(typeof(DefaultExecutionOrder), true).FirstOrDefault();
                order = attribute?.order ?? 0;
                s_orders[type] = order;
            }
            return order;
        }

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour behaviour)
            {
                int order = ExecutionOrder(behaviour.GetType());
                int index = s_all.FindLastIndex(b => ExecutionOrder(b.GetType()) <= order);
                s_all.Insert(index + 1, behaviour);
            }
        }

        internal static bool IsLive(GameObject go)
        {
            if (Object.IsNull(go) || !go.activeInHierarchy)
            {
                return false;
            }
            SceneRecord scene = go.transform.root.gameObject._scene;
            return scene != null && scene.isLoaded;
        }

        internal static void ComponentAdded(Component component) => RefreshComponent(component);

        internal static void Refresh(GameObject go)
        {
            if (Deferred)
            {
                return;
            }
            foreach (Component component in Subtree(go).SelectMany(g => g._components).ToList())
            {
                RefreshComponent(component);
            }
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform._children.ToList())
            {
                foreach (GameObject descendant in Subtree(child.gameObject))
                {
                    yield return descendant;
                }
            }
        }

        internal static void RefreshComponent(Component component)
        {
            if (Deferred || !(component is MonoBehaviour behaviour) || behaviour._destroyed)
            {
                return;
            }
            bool live = IsLive(behaviour.gameObject);
            if (live && !behaviour._awoken)
            {
                behaviour._awoken = true;
                Call(behaviour, "Awake");
                live = IsLive(behaviour.gameObject) && !behaviour._destroyed;
            }
            bool wanted = live && behaviour._enabled;
            if (wanted && !behaviour._enableCalled)
            {
                behaviour._enableCalled = true;
                Call(behaviour, "OnEnable");
            }
            else if (!wanted && behaviour._enableCalled)
            {
                behaviour._enableCalled = false;
                Call(behaviour, "OnDisable");
                if (!IsLive(behaviour.gameObject))
                {
                    behaviour.StopAllCoroutines();
                }
            }
        }

        // Wakes every component of the given objects in the script execution order, as a loaded
        // scene or an instantiated tree does.
        internal static void Wake(IEnumerable<GameObject> roots)
        {
            List<Component> components = roots.SelectMany(Subtree).SelectMany(g => g._components).ToList();
            foreach (Component component in components.OrderBy(c => ExecutionOrder(c.GetType())))
            {
                RefreshComponent(component);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int parameterCount)
        {
            if (s_messages.TryGetValue((type, name, parameterCount), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethod);
                if (found != null)
                {
                    break;
                }
            }
            s_messages[(type, name, parameterCount)] = found;
            return found;
        }

        internal static void Call(MonoBehaviour behaviour, string message, params object[] args)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(behaviour, args.Length == 0 ? null : args);
                // Any message method that returns an IEnumerator is run as a coroutine here, Awake
                // and Update included; Unity does this only for some messages such as Start and
                // reports an error for messages like Awake or Update.
                if (result is IEnumerator routine && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static List<MonoBehaviour> LiveBehaviours()
        {
            return s_all.Where(b => !b._destroyed && b._enabled && IsLive(b.gameObject)).ToList();
        }

        internal static List<MonoBehaviour> ActiveBehaviours()
        {
            return s_all.Where(b => !b._destroyed && b._coroutines.Count > 0 && IsLive(b.gameObject)).ToList();
        }

        internal static void RunStarts()
        {
            while (true)
            {
                List<MonoBehaviour> pending = LiveBehaviours().Where(b => !b._started && b._awoken).ToList();
                if (pending.Count == 0)
                {
                    return;
                }
                foreach (MonoBehaviour behaviour in pending)
                {
                    if (!behaviour._started && !behaviour._destroyed && behaviour._enabled && IsLive(behaviour.gameObject))
                    {
                        behaviour._started = true;
                        Call(behaviour, "Start");
                    }
                }
            }
        }

        internal static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                if (behaviour._started && !behaviour._destroyed && behaviour._enabled && IsLive(behaviour.gameObject))
                {
                    Call(behaviour, message);
                }
            }
        }

        internal static void BroadcastAll(string message)
        {
            foreach (MonoBehaviour behaviour in LiveBehaviours())
            {
                Call(behaviour, message);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0f)
            {
                s_timedDestroys.Add((Time.time + delay, obj));
                return;
            }
            if (!obj._destroyQueued)
            {
                obj._destroyQueued = true;
                s_destroyQueue.Add(obj);
            }
        }

        internal static void ProcessDestroys()
        {
            foreach ((float time, Object obj) entry in s_timedDestroys.Where(e => e.time <= Time.time).ToList())
            {
                s_timedDestroys.Remove(entry);
                QueueDestroy(entry.obj, 0f);
            }
            while (s_destroyQueue.Count > 0)
            {
                List<Object> batch = s_destroyQueue.ToList();
                s_destroyQueue.Clear();
                foreach (Object obj in batch)
                {
                    DestroyNow(obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                List<GameObject> tree = Subtree(go).ToList();
                List<MonoBehaviour> behaviours = tree.SelectMany(g => g._components).OfType<MonoBehaviour>().ToList();
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    Disable(behaviour);
                }
                foreach (MonoBehaviour behaviour in behaviours.Where(b => b._awoken))
                {
                    Call(behaviour, "OnDestroy");
                }
                Transform parent = go.transform._parent;
                if (parent != null)
                {
                    parent._children.Remove(go.transform);
                }
                else
                {
                    go._scene?.roots.Remove(go);
                }
                foreach (GameObject g in tree)
                {
                    g._destroyed = true;
                    foreach (Component component in g._components)
                    {
                        component._destroyed = true;
                        if (component is MonoBehaviour behaviour)
                        {
                            s_all.Remove(behaviour);
                        }
                    }
                }
            }
            else if (obj is Component component)
            {
                // Destroying a Transform is silently ignored here; Unity refuses it too but logs
                // an error telling to destroy the game object instead.
                if (component is Transform)
                {
                    return;
                }
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                    if (behaviour._awoken)
                    {
                        Call(behaviour, "OnDestroy");
                    }
                    s_all.Remove(behaviour);
                }
                component.gameObject?._components.Remove(component);
                component._destroyed = true;
            }
            else
            {
                obj._destroyed = true;
            }
        }

        private static void Disable(MonoBehaviour behaviour)
        {
            if (behaviour._enableCalled)
            {
                behaviour._enableCalled = false;
                Call(behaviour, "OnDisable");
            }
            behaviour.StopAllCoroutines();
        }

        internal static void ForgetAll()
        {
            s_all.Clear();
            s_destroyQueue.Clear();
            s_timedDestroys.Clear();
        }
    }
}
