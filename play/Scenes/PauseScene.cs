using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The pause scene.
    /// </summary>
    public static class PauseScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
