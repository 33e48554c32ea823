using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The storage hall: the navigation panel and the halls map.
    /// </summary>
    public static class StorageScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Build.Add<Canvas>("StorageCanvas").transform;
            Halls.Navigation(scene, canvas);
            Halls.Map(canvas);
        }
    }
}
