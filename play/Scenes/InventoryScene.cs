using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The inventory scene.
    /// </summary>
    public static class InventoryScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
