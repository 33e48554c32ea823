using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The tavern scene.
    /// </summary>
    public static class TavernScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
