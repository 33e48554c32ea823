using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The forge scene.
    /// </summary>
    public static class ForgeScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
