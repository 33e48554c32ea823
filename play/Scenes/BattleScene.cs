using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The battle scene.
    /// </summary>
    public static class BattleScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
