using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The tavern hall: the navigation panel and the halls map.
    /// </summary>
    public static class TavernScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Build.Add<Canvas>("TavernCanvas").transform;
            Halls.Navigation(scene, canvas);
            Halls.Map(canvas);
        }
    }
}
