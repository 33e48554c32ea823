using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The storage scene.
    /// </summary>
    public static class StorageScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
