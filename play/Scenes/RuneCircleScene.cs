using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The rune circle scene.
    /// </summary>
    public static class RuneCircleScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
