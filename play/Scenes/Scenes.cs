using StandIn;
using UnityEngine.SceneManagement;

namespace Play
{
    /// <summary>
    /// The scenes of the build, by build index and name, as Unity's build settings list them.
    /// </summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            Runtime.RegisterScene(SceneControlManager.TITLESCENE_ID, "TitleScene", TitleScene.Create);
            Runtime.RegisterScene(SceneControlManager.EVENT_ID, "EventScene", EventScene.Build);
            Runtime.RegisterScene(SceneControlManager.BATTLE_ID, "BattleScene", BattleScene.Create);
        }
    }
}
