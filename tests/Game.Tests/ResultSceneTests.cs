/*
 * Plays battles through the session's text commands and checks what the result scene shows and
 * changes: experience and level-ups, gold and gems, loot handling, fallen dwarves, cheat detection
 * and saving. Fight grants a stat growth to every dwarf, picks the first battle card, gives the
 * first enemy orcs the carried loot items, and hands over to ToResults. ToResults waits up to 300
 * seconds for the result scene and fails if it never shows. The growth tables Strong, Weak and
 * Frail decide whether dwarves survive or fall, and Main, Text and Shown read the manager and
 * named scene objects as they currently are.
 */
using System.Collections.Generic;
using System.Linq;
using Play;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ResultSceneTests
    {
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Shown only checks whether Find returns an object by that name.
        /// </summary>
        private static bool Shown(string name) => GameSession.Find(name) != null;

        /// <summary>
        /// Read on every use, so it follows MainManager.Instance into each new session.
        /// </summary>
        private static MainManager Main => MainManager.Instance;

        // A new run whose first battle card was picked: the event scene's own path into battle.
        private static GameSession PickBattle(string dataDir = null)
        {
            // Only picks the card; the fight itself is left to ToResults.
            GameSession session = Games.StartRun(dataDir);
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            return session;
        }

        private static Item Loot(string title, string rarity) => ItemHelpers.Instance.GetItem(title, rarity, true);

        /// <summary>
        /// Large gains in stamina, strength and dexterity plus 10 speed, used wherever the clan is
        /// meant to win.
        /// </summary>
        private static readonly Dictionary<MainStat, int> Strong = new Dictionary<MainStat, int> { { MainStat.Stamina, 100 }, { MainStat.Strength, 100 }, { MainStat.Dexterity, 100 }, { MainStat.Speed, 10 } };

        /// <summary>
        /// Negative growth across four stats, used in the loot mode test where the first dwarf
        /// falls.
        /// </summary>
        private static readonly Dictionary<MainStat, int> Weak = new Dictionary<MainStat, int> { { MainStat.Stamina, -19 }, { MainStat.Strength, -4 }, { MainStat.Dexterity, -4 }, { MainStat.Intelligence, -4 } };

        // With Strong a new dwarf keeps a couple of points of health: it falls at the first blow.
        private static readonly Dictionary<MainStat, int> Frail = new Dictionary<MainStat, int> { { MainStat.Stamina, -133 } };

        // The first battle card fought out to the result scene, the dwarves grown stronger or
        // weaker first; carried gives the card's first orcs these loot items.
        private static void Fight(GameSession session, Dictionary<MainStat, int> growth, params Item[] carried)
        {
            // Growth is applied before the card is picked, so the battle starts with the changed
            // stats.
            foreach (Dwarf dwarf in Main.playerDwarfs)
            {
                dwarf.GrantStatGrowth(growth);
            }
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            // Loot is assigned after the pick, to Main.enemyOrcs as it then stands: item i goes to
            // orc i, so more items than orcs would throw on the index.
            for (int i = 0; i < carried.Length; i++)
            {
                Main.enemyOrcs[i].lootItem = carried[i];
            }
            ToResults(session);
        }

        // The picked battle fought out until the result scene shows.
        private static void ToResults(GameSession session)
        {
            // Waits one simulated second per step, at most 300 steps, checking the scene before
            // each wait. The assert after the loop fails if the battle never ended.
            for (int second = 0; second < 300 && SceneManager.GetActiveScene().name != "ResultScene"; second++)
            {
                session.Execute("wait 1");
            }
            Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void AfterAWonBattleEachDwarfGainsExpItsPanelTellsTheBattleAndTheOkButtonLeaves()
        {
            GameSession session = Games.StartRun();
            // Builds a Dwarf from each dwarf before the fight. The test later replays the battle's
            // exp on these and compares them with the real dwarves.
            List<Dwarf> before = Main.playerDwarfs.Select(dwarf => new Dwarf(dwarf)).ToList();

            Fight(session, Strong);

            Assert.True(Main.totalBattleStats["exp"] > 0);
            foreach (Dwarf dwarf in Main.playerDwarfs)
            {
                Dwarf expected = before.Single(other => other.id == dwarf.id);
                // GainExp on the earlier dwarf returns its level-up count. That count must match
                // the "+N" in the tooltip, and the level and exp must match as well.
                int levelUps = expected.GainExp((int)Main.totalBattleStats["exp"]);
                Assert.Equal((expected.level, expected.exp), (dwarf.level, dwarf.exp));
                session.Execute("hover " + dwarf.name);
                Assert.Contains(dwarf.name, Text("TooltipStatsText"));
                Assert.Contains("level: " + dwarf.level + " (+" + levelUps + ")", Text("TooltipStatsText"));
            }

            Dwarf first = Main.playerDwarfs[0];
            // The bar's x scale is this dwarf's share of all damage dealt, compared to three
            // decimals; 300 out of 1200 gives 0.25.
            double share = Main.battleStats[first.id]["damageDealt"] / Main.totalBattleStats["damageDealt"];
            Assert.Equal(share, GameSession.Find(first.name + " damageDealt").transform.Find("Bar").localScale.x, 3);
            session.Execute("hover " + first.name + " damageDealt");
            Assert.StartsWith("<size=110%><color=#ffff00ff>damage: ", Text("TooltipStatsText"));
            // No loot was carried, so the loot text reads "no loot" and the sell-all button is
            // absent.
            Assert.Equal("x" + Main.GetGoldIncreaseFromBattle(), Text("GoldRewardText"));
            Assert.Equal("no loot", Text("LootText"));
            Assert.False(Shown("ButtonSellAllResults"));

            // The hint starts in green. Pressing H switches it to a breakdown with total damage
            // dealt, formatted without decimals.
            Assert.StartsWith("<color=green>", Text("HintText"));
            session.Execute("key H");
            Assert.Contains("damage dealt:<indent=150>" + Main.totalBattleStats["damageDealt"].ToString("0"), Text("HintText"));
            // An unchanged clan raises no cheat flag, unlike the checksum case below.
            Assert.False(SaveDataManager.Instance.globalData.cheatDetected);

            // Escape opens the pause once; outside the guide the OK button leaves.
            session.Execute("key Escape");
            session.Execute("key Escape");
            Assert.Equal(2, Runtime.LoadedScenes().Count(scene => scene.name == "PauseScene" || scene.name == "ResultScene"));
            // OK is clicked while the pause is still loaded, and a tenth of a second later the
            // active scene is EventScene.
            session.Execute("click OkButton");
            session.Execute("wait 0.1");
            Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void GoldOrePaysForEachLevelPassedAndTheLevelUpGrowsTheStats()
        {
            GameSession session = Games.StartRun();
            Dwarf first = Main.playerDwarfs[0];
            Item goldOre = ArtifactDatabase.Instance.GetArtifact("Gold Ore", "normal", true);
            first.GiveItem(goldOre);
            first.GainExp(9);
            // Expected stamina growth is the current growth plus the Strong stamina that Fight
            // adds. Each level-up is then expected to add one more.
            int staminaGrowth = first.statsGrowth[MainStat.Stamina] + Strong[MainStat.Stamina];

            Fight(session, Strong);

            // Expected gold is the orcs' bounties plus, for each level passed, that level times
            // the ore's lvlUpGoldPerLvl. Two level-ups ending at level 4 pass levels 2 and 3, so a
            // rate of 5 adds 25.
            int bounty = Main.enemyOrcs.Sum(orc => orc.bounty);
            int levelUps = (int)Main.battleStats[first.id]["levelUps"];
            Assert.True(levelUps >= 1);
            int oreGold = Enumerable.Range(first.level - levelUps, levelUps).Sum(level => level * goldOre.specialStats["lvlUpGoldPerLvl"]);
            Assert.Equal(bounty + oreGold, Main.GetGoldIncreaseFromBattle());
            Assert.Equal(staminaGrowth + levelUps, first.statsGrowth[MainStat.Stamina]);
            Assert.True(Shown("LevelUpEffect"));
            Assert.False(SaveDataManager.Instance.globalData.cheatDetected);
        }

        [Fact]
        public void APhoenixFeatherRevivesAndOnlyUnrevivedSurvivorsGrowTheirArtifacts()
        {
            GameSession session = Games.StartRun();
            // The first dwarf carries a Phoenix Feather and an Arkenstone and is made Frail so it
            // falls and is revived. The second dwarf carries only an Arkenstone.
            Dwarf revived = Main.playerDwarfs[0];
            Dwarf survivor = Main.playerDwarfs[1];
            revived.GiveItem(ArtifactDatabase.Instance.GetArtifact("Phoenix Feather", "normal", true));
            revived.GiveItem(ArtifactDatabase.Instance.GetArtifact("Arkenstone", "normal", true));
            survivor.GiveItem(ArtifactDatabase.Instance.GetArtifact("Arkenstone", "normal", true));
            revived.GrantStatGrowth(Frail);

            Fight(session, Strong);

            // After the revive the feather has 2 remaining uses, and the revived dwarf's body is
            // tinted green with the feather sprite shown.
            Assert.True(revived.wasRevived);
            Assert.Equal(2, DwarfHelpers.Instance.GetArtifact(revived, "Phoenix Feather").statModifiers["remainingUses"]);
            Assert.Equal(Color.green, GameSession.Find(revived.name).transform.Find("DwarfBody/Body").GetComponent<UnityEngine.UI.Image>().color);
            Assert.Contains("[sprite Sprites/Items/phoenix_feather]", session.Execute("show " + revived.name));
            // The Arkenstone grows by 1 in the survivor's first main attribute and stays at 0 on
            // the revived dwarf.
            MainStat attribute = survivor.GetMainAttributes().First();
            Assert.Equal(1, DwarfHelpers.Instance.GetArtifact(survivor, "Arkenstone").stats[attribute]);
            Assert.Equal(0, DwarfHelpers.Instance.GetArtifact(revived, "Arkenstone").stats[attribute]);
        }

        [Fact]
        public void EveryTenthLevelTheGemRewardShowsInItsIndicatorAndTheHint()
        {
            GameSession session = Games.Start();
            // Level is set before the tutorial is declined, so the won battle takes the clan from
            // 10 to 11.
            Main.level = 10;
            session.Execute("click DeclineTutorialButton");

            Fight(session, Strong);

            // Level 11 pays 5 gems, doubled in Glory mode.
            Assert.Equal("x10", Text("GemsRewardText"));
            Assert.Contains(">10</color> gems", Text("HintText"));
        }

        [Fact]
        public void ADwarfChangedBehindItsChecksumIsReportedAsCheating()
        {
            GameSession session = PickBattle();
            // Sets the dwarf's level to 50 directly after the battle is picked, outside the game's
            // own leveling.
            Main.playerDwarfs[0].level = 50;

            ToResults(session);

            Assert.True(SaveDataManager.Instance.globalData.cheatDetected);
        }

        [Fact]
        public void AWipeInLootModeCostsTenLevelsAndTheFallenShowTheirCauseOfDeath()
        {
            GameSession session = Games.Start();
            // Two clicks on ModeButton reach loot mode; the death mode case below clicks it once.
            session.Execute("click ModeButton");
            session.Execute("click ModeButton");
            Main.level = 30;
            session.Execute("click DeclineTutorialButton");

            Fight(session, Weak);

            // With Weak growth the first dwarf falls. Its tooltip shows the cause recorded in
            // battleDeaths, and its body is tinted red.
            Dwarf first = Main.playerDwarfs[0];
            Assert.True(first.hasFallen);
            session.Execute("hover " + first.name);
            Assert.Contains("fallen (", Text("TooltipStatsText"));
            Assert.Contains("CAUSE_OF_DEATH:</color>\n" + Main.battleDeaths[first.id]["causeOfDeath"], Text("TooltipStatsText"));
            Assert.Equal(Color.red, GameSession.Find(first.name).transform.Find("DwarfBody/Body").GetComponent<UnityEngine.UI.Image>().color);

            // Leaving after the wipe at level 30 sets the clan to level 20, and two dwarves
            // remain.
            session.Execute("click ButtonExitResults");
            session.Execute("wait 0.1");
            Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
            Assert.Equal(20, (int)Main.level);
            Assert.Equal(2, Main.playerDwarfs.Count);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void InDeathModeTheFallenLeaveTheClanAndAFullWipeEndsTheRunAtTheTitle()
        {
            GameSession session = Games.Start();
            session.Execute("click ModeButton");
            session.Execute("click DeclineTutorialButton");
            // Only this dwarf is made Frail, so it falls in the won battle and is gone from the
            // clan after leaving.
            Dwarf fallen = Main.playerDwarfs[0];
            fallen.GrantStatGrowth(Frail);
            Fight(session, Strong);
            session.Execute("click ButtonExitResults");
            session.Execute("wait 0.1");
            Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(fallen, Main.playerDwarfs);

            // Frail growth on the remaining dwarves wipes the clan. The hint then gives total
            // gems, and RightArrow leads back to the title scene.
            Fight(session, Frail);
            Assert.Contains("gems in total", Text("HintText"));
            session.Execute("key RightArrow");
            session.Execute("wait 0.1");
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LootIsShownWithItsRarityCollectedByClickAndTheRestDisassembledIntoOre()
        {
            GameSession session = Games.StartRun();
            // The forge hall is unlocked so the disassemble button is offered; without it the
            // button is hidden, as the sell-all case checks.
            SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");

            Fight(session, Strong, Loot("Iron Axe", "rare"), Loot("Iron Axe", "epic"));

            Assert.Contains("[sprite misc/item_slot_rare]", session.Execute("show LootLayout"));
            session.Execute("hover Iron Axe");
            Assert.Contains("Iron Axe", Text("TooltipItemTitle"));
            // Clicking "Iron Axe" takes one of the two axes; which rarity was taken is read back
            // from playerItems.
            session.Execute("click Iron Axe");
            session.Execute("wait 0.1");
            Item taken = Assert.Single(Main.playerItems);
            Assert.Equal("loot (<color=yellow>value: " + Main.GetLootValue() + "</color>)", Text("LootText"));

            session.Execute("click ButtonDisassembleAllResults");
            session.Execute("wait 0.1");
            Assert.Empty(Main.loot);
            // The other axe's rarity names its mythril panel, so "epic" becomes "MythrilEpic", and
            // its count must match lootMythril for that rarity.
            string other = taken.rarity == "rare" ? "epic" : "rare";
            string panel = "Mythril" + char.ToUpper(other[0]) + other.Substring(1);
            Assert.Equal("x" + Main.lootMythril[other], GameSession.Find(panel).GetComponentInChildren<TMP_Text>().text);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void SellAllPaysTheValueAndDisassemblingHidesWithoutTheForge()
        {
            GameSession session = Games.StartRun();
            Fight(session, Strong, Loot("Iron Axe", "rare"));
            // Gold and loot value are read before selling; selling all must add exactly that value
            // and empty the loot.
            double gold = Main.GetCurrentGold();
            int value = Main.GetLootValue();
            Assert.False(Shown("ButtonDisassembleAllResults"));
            session.Execute("click ButtonSellAllResults");
            Assert.Equal(gold + value, Main.GetCurrentGold());
            Assert.Empty(Main.loot);
            Assert.Contains("value: 0", Text("LootText"));
        }

        [Fact]
        public void CollectingWithAFullInventorySendsTheItemToStorageWithAMessage()
        {
            GameSession session = Games.StartRun();
            // Fills the inventory to maxInventorySpace so the collected item has to go to storage.
            for (int i = 0; i < MainManager.maxInventorySpace; i++)
            {
                Main.playerItems.Add(Loot("Iron Axe", "normal"));
            }
            Fight(session, Strong, Loot("Iron Axe", "rare"));

            Assert.Contains("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", session.Execute("click Iron Axe"));
            Assert.Equal("rare", Assert.Single(Main.storageItems).rarity);
        }

        [Fact]
        public void AChampionItemAlreadyOwnedIsRefusedAndStaysInTheLoot()
        {
            GameSession session = Games.StartRun();
            // Two legendary Umbra Visors: the first click takes one, and the second is refused,
            // leaving that item in the loot and on screen.
            Fight(session, Strong, Loot("Umbra Visor", "legendary"), Loot("Umbra Visor", "legendary"));

            session.Execute("click Umbra Visor");
            Assert.Contains("INFO_MESSAGE_CHAMPION_ITEM_ALREADY_OWNED", session.Execute("click Umbra Visor"));
            session.Execute("wait 0.1");

            Assert.Single(Main.playerItems);
            Assert.Equal("Umbra Visor", Assert.Single(Main.loot).title);
            Assert.True(Shown("Umbra Visor"));
        }

        [Fact]
        public void LeavingBanksOreAndLootIntoTheEventSceneAndANewStartComesBackToIt()
        {
            // A fresh data directory lets the session be restarted from the same saved data after
            // Quit.
            string dataDir = Games.NewDataDir();
            GameSession session = Games.StartRun(dataDir);
            SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");
            // The rare ore held before the fight; leaving must add the disassembled loot ore on
            // top of it.
            int rareOre = Main.mythrilAmount["rare"];
            Fight(session, Strong, Loot("Iron Axe", "rare"), Loot("Iron Axe", "rare"));
            int level = Main.level;

            session.Execute("click Iron Axe");
            session.Execute("click ButtonDisassembleAllResults");
            int ore = Main.lootMythril["rare"];
            session.Execute("click ButtonExitResults");
            session.Execute("wait 0.1");
            Assert.Equal("EventScene", SceneManager.GetActiveScene().name);
            Assert.Equal(rareOre + ore, Main.mythrilAmount["rare"]);
            double gold = Main.GetCurrentGold();
            Assert.Contains(gold.ToString(), Text("GoldText"));
            // After Quit, Games.Start on the same directory must bring back the item, ore, gold
            // and level.
            session.Quit();

            Games.Start(dataDir);
            Assert.Equal("Iron Axe", Assert.Single(MainManager.Instance.playerItems).title);
            Assert.Equal(rareOre + ore, MainManager.Instance.mythrilAmount["rare"]);
            Assert.Equal(gold, MainManager.Instance.GetCurrentGold());
            Assert.Equal(level, (int)MainManager.Instance.level);
        }

        [Fact]
        public void InTheGuideCollectingAnItemFinishesIt()
        {
            // A new clan in the guide; these clicks walk it through the steps that come before the
            // first battle.
            GameSession session = Games.StartNewClan();
            foreach (string click in new[] { "ItemCard1", "RerollButton", "RecruitCardsTab", "RecruitCard1" })
            {
                session.Execute("click " + click);
            }
            Fight(session, Strong, Loot("Iron Axe", "rare"));
            // The guide waits at step 7 with its panel shown; OK closes the panel but stays in the
            // results.
            Assert.Equal(7, Main.tutorialNumber);
            Assert.True(Shown("TutorialInfoPanel"));
            session.Execute("click OkButton");
            Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);

            // Collecting the item ends the guide and turns the saved showTutorial setting off.
            session.Execute("click Iron Axe");
            Assert.False(Main.IsTutorial());
            Assert.False(Shown("TutorialInfoPanel"));
            Assert.Equal("off", SaveDataManager.Instance.playerSettings.showTutorial);
        }
    }
}
