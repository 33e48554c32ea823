using Platforms.Ui;
using Rewired.Integration.UnityUI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The battle scene: the battle manager, the camera, the object pool, the two teams with their
    /// deployers (each unit spawns under its team), the portraits, the DPS bars and the alive
    /// counters.
    /// </summary>
    public static class BattleScene
    {
        public static void Create(Scene scene)
        {
            // Combat resources are registered before any unit or effect prefab below is built.
            Units.RegisterCombatResources();

            // The input module is Rewired's, so UI input in this scene goes through Rewired.
            Make.Add<EventSystem>("EventSystem").gameObject.AddComponent<RewiredStandaloneInputModule>();
            GameObject camera = Make.Obj("Main Camera");
            // The tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            CameraRunner cameraRunner = camera.AddComponent<CameraRunner>();
            cameraRunner.signpostPrefab = SignpostPrefab();
            Make.Add<ObjectPoolingManager>("ObjectPoolingManager");

            BattleManager battleManager = Make.Add<BattleManager>("BattleManager");
            GameObject announcement = Runtime.CreatePrefab("Announcement");
            announcement.AddComponent<TextMeshPro>();
            announcement.AddComponent<BattleAnnouncement>();
            battleManager.announcementPrefab = announcement;

            Transform canvas = Make.Add<Canvas>("BattleCanvas").transform;
            battleManager.battleIncreaseButton = Make.Button("BattleIncreaseButton", canvas, battleManager.IncreaseBattle).gameObject;
            // The increase button starts hidden.
            battleManager.battleIncreaseButton.SetActive(false);

            // The portraits: child 0 is the template each dwarf's portrait is copied from.
            DwarfPortraitCreator portraitCreator = Make.Add<DwarfPortraitCreator>("Portraits", canvas);
            // The template is added inactive, so only its copies are ever shown or clicked.
            GameObject portrait = Make.Add<Button>("Portrait", portraitCreator.transform, false).gameObject;
            // There is one image per outfit part, named after the part, in DwarfOutfitter.PARTS
            // order.
            foreach (string part in DwarfOutfitter.PARTS)
            {
                Make.Image(part, portrait.transform);
            }
            Make.Image("Health", portrait.transform);
            Make.Image("Mana", portrait.transform);
            Make.Text("PortraitName", portrait.transform);

            DPSMeter dpsMeter = Make.Add<DPSMeter>("DPSMeter", canvas);
            dpsMeter.playerColumn = Make.Obj("PlayerDPS", dpsMeter.transform).transform;
            dpsMeter.enemyColumn = Make.Obj("EnemyDPS", dpsMeter.transform).transform;
            dpsMeter.dpsBarPrefab = Make.Prefab("DPSBar");
            Make.Image("Fill", dpsMeter.dpsBarPrefab.transform);
            Make.Text("DPSText", dpsMeter.dpsBarPrefab.transform);

            // The player's team: the dwarves spawn under "Dwarfs".
            TeamManager playerManager = Make.Add<TeamManager>("PlayerTeam");
            playerManager.isPlayer = true;
            playerManager.cameraRunner = cameraRunner;
            playerManager.battleruneManager = playerManager.gameObject.AddComponent<BattleruneManager>();
            // The skull falls onto the enemies as a solid body.
            playerManager.battleruneManager.skullPrefab = Units.Effect<SkullBehaviour>("Skull", true);
            playerManager.battleruneManager.skullPrefab.GetComponent<BoxCollider2D>().isTrigger = false;
            playerManager.battleruneManager.infernoPrefab = Units.Effect<InfernoBehaviour>("Inferno", false);
            playerManager.aliveCounter = Make.Text("PlayerAliveCounter", canvas);

            TeamManager enemyManager = Make.Add<TeamManager>("EnemyTeam");
            enemyManager.isPlayer = false;
            enemyManager.cameraRunner = cameraRunner;
            // One RumbleManager serves both teams.
            playerManager.rumbleManager = enemyManager.rumbleManager = Make.Add<RumbleManager>("RumbleManager");
            enemyManager.aliveCounter = Make.Text("EnemyAliveCounter", canvas);

            // The dwarf deployer is added inactive and activated only after every reference below
            // is set, so it has them when it wakes.
            DeployDwarfs deployDwarfs = Make.Add<DeployDwarfs>("Dwarfs", playerManager.transform, false);
            deployDwarfs.playerManager = playerManager;
            deployDwarfs.enemyManager = enemyManager;
            deployDwarfs.portraitCreator = portraitCreator;
            deployDwarfs.dpsMeter = dpsMeter;
            deployDwarfs.dwarfPrefab = Units.Unit<DwarfCombat, DwarfOutfitter>("Dwarf", true, new Vector2(0.4f, 0.6f));
            NavigationLayer navigationLayer = portraitCreator.gameObject.AddComponent<NavigationLayer>();
            Make.Set(deployDwarfs, "_navigationLayer", navigationLayer);
            deployDwarfs.gameObject.SetActive(true);

            DeployEnemies deployEnemies = Make.Add<DeployEnemies>("Enemies", enemyManager.transform);
            deployEnemies.playerManager = playerManager;
            deployEnemies.enemyManager = enemyManager;
            deployEnemies.dpsMeter = dpsMeter;
            deployEnemies.orcPrefab = Units.Unit<DwarfCombat, DwarfOutfitter>("Orc", false, new Vector2(0.4f, 0.6f));
            deployEnemies.trollPrefab = Units.Unit<TrollCombat, TrollOutfitter>("Troll", false, new Vector2(0.8f, 1.2f), true);
            deployEnemies.spiderPrefab = Units.Unit<SpiderCombat, DwarfOutfitter>("Spider", false, new Vector2(0.6f, 0.4f));

            // The raid bosses of the dragon and demon raids.
            DeployDragons deployDragons = Make.Add<DeployDragons>("Dragons", enemyManager.transform);
            deployDragons.playerManager = playerManager;
            deployDragons.enemyManager = enemyManager;
            deployDragons.dpsMeter = dpsMeter;
            deployDragons.DragonPrefab = Units.Unit<DragonCombat, DragonOutfitter, BodyAnimationDragon>("Dragon", false, new Vector2(1.2f, 1.2f));

            DeployDemons deployDemons = Make.Add<DeployDemons>("Demons", enemyManager.transform);
            deployDemons.playerManager = playerManager;
            deployDemons.enemyManager = enemyManager;
            deployDemons.dpsMeter = dpsMeter;
            deployDemons.DemonPrefab = Units.Unit<DemonCombat, DemonOutfitter>("Demon", false, new Vector2(1f, 1.4f));
            Units.AnimatedHand(deployDemons.DemonPrefab);

            // The waves of an endless battle.
            DeployEternal deployEternal = Make.Add<DeployEternal>("EternalWaves", enemyManager.transform);
            deployEternal.playerManager = playerManager;
            deployEternal.enemyManager = enemyManager;
            deployEternal.dpsMeter = dpsMeter;
            // The eternal waves reuse the normal deployer's orc and troll prefabs rather than
            // building their own.
            deployEternal.orcPrefab = deployEnemies.orcPrefab;
            deployEternal.trollPrefab = deployEnemies.trollPrefab;
            battleManager.deployEternal = deployEternal;
            // The player raises an endless battle's level through the increase button.
            Make.Set(battleManager, "_autoprogression", false);
        }

        // A distance sign on the ground: its number, or the skull at the decimate line.
        private static GameObject SignpostPrefab()
        {
            GameObject signpost = Runtime.CreatePrefab("Signpost");
            signpost.AddComponent<SpriteRenderer>();
            Make.Add<TextMeshPro>("SignpostText", signpost.transform);
            Signpost sign = signpost.AddComponent<Signpost>();
            // The skull starts hidden under the sign.
            sign.skullObject = Make.Obj("Skull", signpost.transform, false);
            sign.spriteLeft = Resources.Load<Sprite>("Sprites/Battle/signpost_left");
            sign.spriteRight = Resources.Load<Sprite>("Sprites/Battle/signpost_right");
            return signpost;
        }
    }
}
