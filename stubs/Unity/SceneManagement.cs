// Stand-in for UnityEngine.SceneManagement: scenes are built by builders that the start program
// registers by build index and name; LoadScene takes effect at the start of the next frame, as in
// Unity, and a single load destroys every object outside DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scene builders registered by build index take the place of scene files. LoadScene only
    /// queues a request, and an unregistered index logs an error and queues nothing.
    /// ProcessPendingLoads drains the queue in order: a Single load first unloads every loaded
    /// scene, then a fresh SceneRecord is built with object wake-up deferred, its roots are woken
    /// and sceneLoaded is raised. While a builder runs, new objects go to the scene being built
    /// rather than the active one.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneRecord
    {
        private static int s_nextHandle = 1;

        internal readonly int handle = s_nextHandle++;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal string name;
        internal int buildIndex;
        internal bool isLoaded;
    }

    public struct Scene
    {
        internal readonly SceneRecord record;

        internal Scene(SceneRecord record)
        {
            this.record = record;
        }

        public string name => record?.name;
        public int buildIndex => record?.buildIndex ?? -1;
        public bool isLoaded => record != null && record.isLoaded;
        public GameObject[] GetRootGameObjects() => record == null ? new GameObject[0] : record.roots.ToArray();

        public static bool operator ==(Scene a, Scene b) => a.record == b.record;
        public static bool operator !=(Scene a, Scene b) => a.record != b.record;
        public override bool Equals(object other) => other is Scene s && s.record == record;
        public override int GetHashCode() => record?.handle ?? 0;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, (string name, Action<Scene> build)> s_builders = new Dictionary<int, (string, Action<Scene>)>();
        private static readonly List<SceneRecord> s_loaded = new List<SceneRecord>();
        private static readonly List<(int buildIndex, LoadSceneMode mode)> s_pending = new List<(int, LoadSceneMode)>();
        private static SceneRecord s_dontDestroyOnLoad;
        private static SceneRecord s_active;
        private static SceneRecord s_building;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCount => s_loaded.Count;

        internal static void Register(int buildIndex, string name, Action<Scene> build)
        {
            s_builders[buildIndex] = (name, build);
        }

        internal static void Reset()
        {
            s_builders.Clear();
            s_loaded.Clear();
            s_pending.Clear();
            s_dontDestroyOnLoad = null;
            s_active = null;
            s_building = null;
            sceneLoaded = null;
        }

        internal static SceneRecord SceneForNewObjects() => s_building ?? s_active;

        internal static IEnumerable<SceneRecord> LoadedRecords()
        {
            return s_dontDestroyOnLoad == null ? s_loaded : s_loaded.Append(s_dontDestroyOnLoad);
        }

        internal static IEnumerable<GameObject> AllLiveObjects()
        {
            return LoadedRecords().SelectMany(s => s.roots.ToList()).SelectMany(Life.Subtree).Where(go => !go._destroyed);
        }

        internal static void MoveToDontDestroyOnLoad(GameObject root)
        {
            if (s_dontDestroyOnLoad == null)
            {
                s_dontDestroyOnLoad = new SceneRecord { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            }
            if (root._scene == s_dontDestroyOnLoad || root._scene == null)
            {
                return;
            }
            root._scene.roots.Remove(root);
            root._scene = s_dontDestroyOnLoad;
            s_dontDestroyOnLoad.roots.Add(root);
        }

        public static Scene GetActiveScene() => new Scene(s_active);

        public static Scene GetSceneAt(int index) => new Scene(s_loaded[index]);

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(s_loaded.FirstOrDefault(s => s.buildIndex == buildIndex));
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(s_loaded.FirstOrDefault(s => s.name == name));
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!s_builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_pending.Add((sceneBuildIndex, mode));
        }

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadScene(IndexOf(sceneName), mode);
        }

        /// <summary>
        /// This stub unloads the scene within the call, not over later frames as Unity does, and
        /// returns a new empty AsyncOperation even when no loaded scene has that index.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            SceneRecord record = s_loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex);
            if (record != null)
            {
                Unload(record);
            }
            return new AsyncOperation();
        }

        private static int IndexOf(string sceneName)
        {
            foreach (KeyValuePair<int, (string name, Action<Scene> build)> pair in s_builders)
            {
                if (pair.Value.name == sceneName)
                {
                    return pair.Key;
                }
            }
            return -1;
        }

        private static void Unload(SceneRecord record)
        {
            foreach (GameObject root in record.roots.ToList())
            {
                Life.DestroyNow(root);
            }
            record.isLoaded = false;
            s_loaded.Remove(record);
            if (s_active == record)
            {
                s_active = s_loaded.LastOrDefault();
            }
        }

        // Carries out the loads asked for since the last frame.
        internal static void ProcessPendingLoads()
        {
            while (s_pending.Count > 0)
            {
                (int buildIndex, LoadSceneMode mode) = s_pending[0];
                s_pending.RemoveAt(0);
                if (mode == LoadSceneMode.Single)
                {
                    foreach (SceneRecord loaded in s_loaded.ToList())
                    {
                        Unload(loaded);
                    }
                }
                (string name, Action<Scene> build) = s_builders[buildIndex];
                SceneRecord record = new SceneRecord { name = name, buildIndex = buildIndex, isLoaded = true };
                s_loaded.Add(record);
                if (mode == LoadSceneMode.Single || s_active == null)
                {
                    s_active = record;
                }
                s_building = record;
                Life.Deferred = true;
                try
                {
                    build(new Scene(record));
                }
                finally
                {
                    Life.Deferred = false;
                    s_building = null;
                }
                Life.Wake(record.roots.ToList());
                sceneLoaded?.Invoke(new Scene(record), mode);
            }
        }
    }

}

namespace UnityEngine
{
    /// <summary>
    /// This stub's AsyncOperation is empty, whereas Unity's reports progress and isDone and raises
    /// completed.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }
}
