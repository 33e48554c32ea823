/*
 * Ties each scene's build index and name to the static method that builds its objects, by handing
 * all three to Runtime.RegisterScene. The game's scenes take their indices from
 * SceneControlManager's constants, which are also the indices the scene code loads, such as
 * RESULT_ID from BattleManager. The example scene brings its own index and name.
 */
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
            // The event scene's builder is named Build rather than Create, but it has the same
            // Scene-taking shape and fills the same slot.
            Runtime.RegisterScene(SceneControlManager.EVENT_ID, "EventScene", EventScene.Build);
            Runtime.RegisterScene(SceneControlManager.BATTLE_ID, "BattleScene", BattleScene.Create);
            Runtime.RegisterScene(SceneControlManager.RESULT_ID, "ResultScene", ResultScene.Create);
            Runtime.RegisterScene(SceneControlManager.INVENTORY_ID, "InventoryScene", InventoryScene.Create);
            Runtime.RegisterScene(SceneControlManager.FORGE_ID, "ForgeScene", ForgeScene.Create);
            Runtime.RegisterScene(SceneControlManager.STORAGE_ID, "StorageScene", StorageScene.Create);
            Runtime.RegisterScene(SceneControlManager.TAVERN_ID, "TavernScene", TavernScene.Create);
            Runtime.RegisterScene(SceneControlManager.FORMATION_ID, "FormationScene", FormationScene.Create);
            Runtime.RegisterScene(SceneControlManager.RUNECIRCLE_ID, "RuneCircleScene", RuneCircleScene.Create);
            Runtime.RegisterScene(SceneControlManager.SKILLS_ID, "SkillsScene", SkillsScene.Create);
            Runtime.RegisterScene(SceneControlManager.CLAN_ID, "ClanScene", ClanScene.Create);
            Runtime.RegisterScene(SceneControlManager.PAUSE_ID, "PauseScene", PauseScene.Create);
            // The example scene takes index 90 and its name from its own class, not from
            // SceneControlManager.
            Runtime.RegisterScene(SaveGameExampleScene.BUILD_INDEX, SaveGameExampleScene.NAME, SaveGameExampleScene.Create);
        }
    }
}
