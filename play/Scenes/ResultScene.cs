using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The result scene.
    /// </summary>
    public static class ResultScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
