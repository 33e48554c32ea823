using System;
using Platforms.Ui;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The result scene after a battle: a panel per participating dwarf with its look and its
    /// share of the battle in four bars, the loot with the sell and disassemble buttons, the ore
    /// found, the gold and gem rewards, a hint, the tooltips, the exit and OK buttons and the
    /// first-play guide's last step. Each dwarf panel is named after its dwarf, its bars after the
    /// dwarf and the stat, and each loot slot after its item, so they can be pointed at.
    /// </summary>
    public static class ResultScene
    {
        private static readonly string[] BAR_STATS = { "kills", "damageDealt", "damageReceived", "healDone" };

        // The objects wake once the scene is built, as in a scene loaded from a file.
        public static void Create(Scene scene)
        {
            RegisterLootSprites();

            Make.Add<EventSystem>("EventSystem");
            ButtonsResultScene buttons = Make.Add<ButtonsResultScene>("ButtonsResultScene");

            Transform canvas = Make.Add<Canvas>("ResultCanvas").transform;

            // Tooltips, found by the widgets through FindableManager.
            TooltipStats tooltipStats = Make.Add<TooltipStats>("TooltipStats", canvas);
            Make.Text("TooltipStatsText", tooltipStats.transform);

            TooltipItem tooltipItem = Make.Add<TooltipItem>("TooltipItem", canvas);
            Make.Text("TooltipItemTitle", tooltipItem.transform);
            Make.Text("TooltipItemText", tooltipItem.transform);

            TooltipBase tooltipBase = Make.Add<TooltipBase>("TooltipBase", canvas);
            Make.Text("TooltipBaseText", tooltipBase.transform);

            TooltipInfoForge tooltipInfoForge = Make.Add<TooltipInfoForge>("TooltipInfoForge", canvas);
            Make.Text("TooltipInfoForgeText", tooltipInfoForge.transform);

            // The dwarves.
            LayoutCreator layout = Make.Add<LayoutCreator>("DwarfLayout", canvas);
            layout.dwarfPanelPrefab = DwarfPanelPrefab();

            // The exit button, selected after everything was sold or disassembled.
            ButtonExitResults exit = Make.Add<ButtonExitResults>("ButtonExitResults", canvas);
            exit.targetGraphic = exit.gameObject.AddComponent<Image>();

            // The loot, a navigation layer of its own.
            GameObject lootLayer = Make.Obj("LootLayer", canvas);
            Make.Set(lootLayer.AddComponent<NavigationLayer>(), "_canvasGroup", lootLayer.AddComponent<CanvasGroup>());
            LootLayoutCreator loot = Make.Add<LootLayoutCreator>("LootLayout", lootLayer.transform);
            loot.lootText = Make.Text("LootText", lootLayer.transform);
            loot.lootItemPrefab = LootItemPrefab();
            loot.mythrilPrefab = EventScene.MythrilPrefab();
            loot.mythrilPanel = Make.Obj("MythrilPanel", lootLayer.transform).transform;
            loot.tooltipInfoForge = tooltipInfoForge;
            Make.Set(loot, "_navigationLayer", lootLayer.GetComponent<NavigationLayer>());
            Make.Set(loot, "_nextSelectableAfterAllSelected", exit);

            ButtonSellAllResults sellAll = Make.Add<ButtonSellAllResults>("ButtonSellAllResults", lootLayer.transform);
            sellAll.targetGraphic = sellAll.gameObject.AddComponent<Image>();
            sellAll.lootLayoutCreator = loot;
            ButtonDisassembleAllResults disassembleAll = Make.Add<ButtonDisassembleAllResults>("ButtonDisassembleAllResults", lootLayer.transform);
            disassembleAll.targetGraphic = disassembleAll.gameObject.AddComponent<Image>();
            disassembleAll.lootLayoutCreator = loot;

            Make.Button("OkButton", canvas, buttons.OkButton, "OK");

            // The rewards and the hint.
            GoldIndicator gold = Make.Add<GoldIndicator>("GoldIndicator", canvas);
            Make.Image("GoldIcon", gold.transform, Resources.Load<Sprite>("icons_ui/gold"));
            gold.goldText = Make.Text("GoldRewardText", gold.transform);

            GemsIndicator gems = Make.Add<GemsIndicator>("GemsIndicator", canvas);
            Make.Image("GemsIcon", gems.transform, Resources.Load<Sprite>("icons_ui/gem"));
            gems.gemText = Make.Text("GemsRewardText", gems.transform);

            HintPanel hint = Make.Add<HintPanel>("HintPanel", canvas);
            Make.Text("HintText", hint.transform);

            // The first-play guide's last step; outside the guide it switches itself off.
            EventScene.RegisterIndicatorArrow();
            TutorialManagerResults tutorial = Make.Add<TutorialManagerResults>("TutorialManagerResults", canvas);
            tutorial.infoPanelResults = Make.Obj("TutorialInfoPanel", tutorial.transform, false);
            Make.Text("TutorialInfoText", tutorial.infoPanelResults.transform, "Click an item to take it.");

            // Once the scene is awake: the calls the editor wires to the results panel showing up,
            // and names for the copies made on waking, so that they can be pointed at.
            Action<Scene, LoadSceneMode> shown = null;
            shown = (loaded, mode) =>
            {
                if (loaded != scene)
                {
                    return;
                }
                SceneManager.sceneLoaded -= shown;
                gems.InitializeGemsIndicator();
                hint.Init();
                foreach (DwarfItem dwarfItem in layout.GetComponentsInChildren<DwarfItem>())
                {
                    dwarfItem.name = dwarfItem.dwarf.name;
                    foreach (StatBar bar in dwarfItem.transform.parent.GetComponentsInChildren<StatBar>())
                    {
                        bar.name = dwarfItem.dwarf.name + " " + bar.statToDisplay;
                    }
                }
                foreach (UILootItem lootItem in loot.GetComponentsInChildren<UILootItem>())
                {
                    lootItem.name = lootItem.item.title;
                }
            };
            SceneManager.sceneLoaded += shown;
        }

        // A dwarf's panel: the dwarf with its drawn parts, the used artifacts and the level up
        // effect, and a bar for each of its battle shares.
        private static GameObject DwarfPanelPrefab()
        {
            GameObject panel = Make.Prefab("DwarfPanel");
            DwarfItem dwarfItem = Make.Add<DwarfItem>("DwarfItem", panel.transform);
            Transform body = Make.Add<DwarfItemBodyAnimation>("DwarfBody", dwarfItem.transform).transform;
            body.gameObject.AddComponent<Animator>();
            foreach (string part in DwarfOutfitter.PARTS)
            {
                Make.Image(part, body);
            }
            dwarfItem.artifactImage1 = Make.Image("ArtifactImage1", dwarfItem.transform);
            dwarfItem.artifactImage1.gameObject.SetActive(false);
            dwarfItem.artifactImage2 = Make.Image("ArtifactImage2", dwarfItem.transform);
            dwarfItem.artifactImage2.gameObject.SetActive(false);
            dwarfItem.levelUpEffect = Make.Text("LevelUpEffect", dwarfItem.transform, "Level up").gameObject;

            foreach (string stat in BAR_STATS)
            {
                StatBar bar = Make.Add<StatBar>(stat + "Bar", panel.transform);
                bar.statToDisplay = stat;
                bar.dwarfItem = dwarfItem;
                Transform barScale = Make.Obj("Bar", bar.transform).transform;
                Make.Add<SpriteRenderer>("BarSprite", barScale);
            }
            return panel;
        }

        // A loot slot: the rarity border on the slot, the item's icon inside, and the picture that
        // floats up when it is taken.
        private static GameObject LootItemPrefab()
        {
            GameObject prefab = Make.Prefab("LootItem");
            prefab.AddComponent<Image>();
            UILootItem lootItem = prefab.AddComponent<UILootItem>();
            lootItem.targetGraphic = prefab.GetComponent<Image>();
            lootItem.spriteImage = Make.Image("LootItemIcon", prefab.transform);

            GameObject picture = Make.Prefab("ImageItem");
            picture.AddComponent<Image>();
            lootItem.imageItemPrefab = picture.AddComponent<ImageItem>();
            return prefab;
        }

        // The sheet of slot borders: the plain slot, then one per rarity from normal to mythic.
        public static void RegisterLootSprites()
        {
            string[] slots = { "empty", "normal", "good", "rare", "epic", "legendary", "mythic" };
            for (int i = 0; i < slots.Length; i++)
            {
                Runtime.RegisterResource("misc/item_slots/" + i, Resources.Load<Sprite>("misc/item_slot_" + slots[i]));
            }
        }
    }
}
