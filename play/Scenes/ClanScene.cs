using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The clan scene.
    /// </summary>
    public static class ClanScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
