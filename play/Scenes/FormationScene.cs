using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The formation scene.
    /// </summary>
    public static class FormationScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
