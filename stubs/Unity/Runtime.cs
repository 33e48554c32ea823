// Not part of Unity: the handle through which the start program (play/) does the engine's part:
// it registers scene builders and prefabs, runs frames on the fixed clock, presses keys and
// collects what the game logs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Runtime
    {
        private static readonly List<string> s_log = new List<string>();

        public static bool QuitRequested { get; private set; }

        private static bool s_quitDone;

        public static List<string> Exceptions { get; } = new List<string>();

        // Forgets every object, scene, registration and the clock, for a fresh start in this
        // process. The game's assemblies get their static state back to how it was at load, as
        // Unity's domain reload does when play starts.
        public static void Reset(params Assembly[] gameAssemblies)
        {
            foreach (Assembly assembly in gameAssemblies)
            {
                ReloadStatics(assembly);
            }
            foreach (GameObject go in SceneManager.AllLiveObjects().ToList())
            {
                go._destroyed = true;
                foreach (Component component in go._components)
                {
                    component._destroyed = true;
                }
            }
            Life.ForgetAll();
            SceneManager.Reset();
            Resources.Reset();
            Cursor.s_texture = null;
            PointAt(null, null);
            UnityEngine.Time.Reset();
            Input.s_down.Clear();
            Input.s_held.Clear();
            Input.s_up.Clear();
            DG.Tweening.DOTween.KillAll();
            Rewired.ReInput.Reset();
            Canvas.ClearListeners();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.SetResolution(1920, 1080, true);
            UnityEngine.EventSystems.EventSystem.current = null;
            UnityEngine.UI.Selectable.ForgetAll();
            Steamworks.SteamAPI.Reset();
            OPS.AntiCheat.Detector.FieldCheatDetector.Reset();
            Debug.ClearListeners();
            Debug.Logged += Collect;
            Application.ClearListeners();
            Application.QuitRequested -= OnQuitRequested;
            Application.QuitRequested += OnQuitRequested;
            s_quitDone = false;
            s_log.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            RunInitializeOnLoadMethods();
        }

        private static void OnQuitRequested() => QuitRequested = true;

        private static readonly Dictionary<FieldInfo, object> s_staticSnapshot = new Dictionary<FieldInfo, object>();
        private static readonly HashSet<Assembly> s_snapshotted = new HashSet<Assembly>();

        // The first time, every type is initialized and its static state kept; later, that state
        // is put back (a fresh copy of it), so each start begins as a fresh process would.
        private static void ReloadStatics(Assembly assembly)
        {
            List<FieldInfo> fields = assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsLiteral)
                .ToList();
            if (s_snapshotted.Add(assembly))
            {
                foreach (FieldInfo field in fields)
                {
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(field.DeclaringType.TypeHandle);
                    s_staticSnapshot[field] = DeepCopy(field.GetValue(null), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                }
                return;
            }
            foreach (FieldInfo field in fields)
            {
                object fresh = DeepCopy(s_staticSnapshot[field], new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                if (!field.IsInitOnly)
                {
                    field.SetValue(null, fresh);
                }
                else if (field.GetValue(null) is Array array)
                {
                    Array.Copy((Array)fresh, array, array.Length);
                }
                else if (field.GetValue(null) is System.Collections.IList list && fresh is System.Collections.IList freshList)
                {
                    list.Clear();
                    foreach (object item in freshList)
                    {
                        list.Add(item);
                    }
                }
                else if (field.GetValue(null) is System.Collections.IDictionary dictionary && fresh is System.Collections.IDictionary freshDictionary)
                {
                    dictionary.Clear();
                    foreach (System.Collections.DictionaryEntry entry in freshDictionary)
                    {
                        dictionary.Add(entry.Key, entry.Value);
                    }
                }
            }
        }

        private static object DeepCopy(object value, Dictionary<object, object> copies)
        {
            if (value == null || value is string || value is Delegate || value is UnityEngine.Object || value is MemberInfo || value is Assembly)
            {
                return value;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum)
            {
                return value;
            }
            if (copies.TryGetValue(value, out object existing))
            {
                return existing;
            }
            if (value is Array array)
            {
                Array arrayCopy = (Array)array.Clone();
                copies[value] = arrayCopy;
                if (!type.GetElementType().IsPrimitive)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(DeepCopy(array.GetValue(i), copies), i);
                    }
                }
                return arrayCopy;
            }
            object copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            copies[value] = copy;
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    field.SetValue(copy, DeepCopy(field.GetValue(value), copies));
                }
            }
            return copy;
        }

        private static void Collect(LogType type, string message)
        {
            s_log.Add(type == LogType.Log ? message : type + ": " + message);
            if (type == LogType.Exception)
            {
                Exceptions.Add(message);
            }
        }

        // What the game logged since the last call.
        public static List<string> TakeLog()
        {
            List<string> lines = s_log.ToList();
            s_log.Clear();
            return lines;
        }

        // Unity calls these once as play starts.
        private static void RunInitializeOnLoadMethods()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic || assembly.FullName.StartsWith("System") || assembly.FullName.StartsWith("Microsoft"))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException)
                {
                    continue;
                }
                foreach (Type type in types)
                {
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false) && method.GetParameters().Length == 0)
                        {
                            method.Invoke(null, null);
                        }
                    }
                }
            }
        }

        public static void RegisterScene(int buildIndex, string name, Action<Scene> builder) => SceneManager.Register(buildIndex, name, builder);

        public static void RegisterResource(string path, UnityEngine.Object asset) => Resources.Register(path, asset);

        // A prefab asset: an object tree outside every scene, woken only in its copies.
        public static GameObject CreatePrefab(string name, bool rect = false) => new GameObject(name, rect, null).DetachFromScene();

        private static GameObject DetachFromScene(this GameObject go)
        {
            go._scene?.roots.Remove(go);
            go._scene = null;
            return go;
        }

        // A new object under the given parent (or at the root of the scene being built).
        public static GameObject CreateObject(string name, Transform parent = null, bool rect = true)
        {
            GameObject go = new GameObject(name, rect, null);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static void Frame()
        {
            UnityEngine.Time.Advance();
            SceneManager.ProcessPendingLoads();
            Life.RunStarts();
            if (UnityEngine.Time.timeScale > 0f)
            {
                Life.Broadcast("FixedUpdate");
                Physics2D.Step(UnityEngine.Time.deltaTime);
                Coroutines.Step(Coroutines.Phase.Fixed);
            }
            Rewired.ReInput.BeginFrame();
            Life.Broadcast("Update");
            Coroutines.Step(Coroutines.Phase.Update);
            DG.Tweening.DOTween.Step();
            Life.Broadcast("LateUpdate");
            Canvas.RaiseWillRenderCanvases();
            Coroutines.Step(Coroutines.Phase.EndOfFrame);
            Life.ProcessDestroys();
            Input.EndFrame();
            Rewired.ReInput.EndFrame();
        }

        // The scene loads and Starts still pending, run before typed input is delivered, as Unity
        // runs them before its EventSystem handles the frame's input.
        public static void RunPendingStarts()
        {
            SceneManager.ProcessPendingLoads();
            Life.RunStarts();
        }

        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / UnityEngine.Time.FrameLength));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
            Rewired.ReInput.KeyboardPressed();
        }

        // A Rewired action pressed on the joystick for one frame; an axis action reads value.
        public static void PressAction(int actionId, string actionName, float value = 1f) => Rewired.ReInput.PressAction(actionId, actionName, value);

        // The device the game runs on, as Application.platform and the screen report it; a reset
        // goes back to a Linux desktop at 1920x1080.
        public static void SetPlatform(RuntimePlatform platform, int width, int height)
        {
            Application.platform = platform;
            Screen.SetResolution(width, height, true);
        }

        // The player closes the game: the quit is asked for (unless the game already did), then
        // every live component gets OnApplicationQuit, as Unity does.
        public static void Quit()
        {
            if (!QuitRequested)
            {
                Application.Quit();
            }
            if (QuitRequested && !s_quitDone)
            {
                s_quitDone = true;
                Life.BroadcastAll("OnApplicationQuit");
            }
        }

        // Places the pointer over an object, and over the link of that id in its text (null: none),
        // until it is placed elsewhere; a null target takes it off every object.
        // Pointing at an object (and clicking it) is the mouse's input for Rewired.
        public static void PointAt(GameObject target, string linkId, bool click = false)
        {
            if (target != null)
            {
                Rewired.ReInput.MouseUsed(click);
            }
            TMPro.TMP_TextUtilities.s_pointed = target;
            TMPro.TMP_TextUtilities.s_pointedLink = linkId;
        }

        // The cursor as the screen would show it: the texture the game set last.
        public static Texture2D CursorTexture => Cursor.s_texture;

        public static IEnumerable<GameObject> LiveObjects() => SceneManager.AllLiveObjects();

        public static IEnumerable<Scene> LoadedScenes() => SceneManager.LoadedRecords().Select(r => new Scene(r));
    }
}
