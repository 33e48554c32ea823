using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The skills scene.
    /// </summary>
    public static class SkillsScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
