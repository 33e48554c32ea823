using UnityEngine;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The formation hall: the navigation panel and the halls map.
    /// </summary>
    public static class FormationScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Build.Add<Canvas>("FormationCanvas").transform;
            Halls.Navigation(scene, canvas);
            Halls.Map(canvas);
        }
    }
}
