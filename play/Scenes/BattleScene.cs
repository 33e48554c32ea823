using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The battle scene. Its parts (teams, deployment, battle manager) are not built yet, so it
    /// loads empty.
    /// </summary>
    public static class BattleScene
    {
        public static void Create(Scene scene)
        {
        }
    }
}
