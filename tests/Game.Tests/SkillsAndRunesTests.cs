/*
 * Drives the game end to end through a GameSession's text commands (click, hover, leave, key,
 * wait, show) and checks the results through TMP_Text contents, whether objects can be found, and
 * the fields of the manager singletons. The helpers add Paladin runes to RuneCircleManager's
 * inventory before opening the rune circle, or load a hall scene directly. The tests then cover
 * gem rewards, buying and resetting skill points, rune paging, tooltips, selling, locking and
 * swapping. Some tests quit and start again on the same data directory to check what was saved.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Play;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SkillsAndRunesTests
    {
        /// <summary>
        /// Reads the label of a found object; call Shown first when the object may not exist, since
        /// Text calls GetComponent on whatever Find returns.
        /// </summary>
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Hidden buttons and closed popouts are expected to be missing from Find, so a null result
        /// counts as not shown.
        /// </summary>
        private static bool Shown(string name) => GameSession.Find(name) != null;

        /// <summary>
        /// Every rune made here has the same title and stats: chanceToSmite starts at 10 and gains
        /// 2 per point. Only the tier, sprite and lock differ, so the sprite name is what tells the
        /// runes apart in "show" output. At tier 2 this gives the tooltip's "10.00% chance to
        /// smite" and "sell for: 15".
        /// </summary>
        private static Rune NewRune(int tier, string sprite, bool locked = false)
        {
            return new Rune
            {
                title = "Judgement", spriteName = sprite, tier = tier, runeType = RuneType.Ultimate, runeSubType = RuneSubType.Profession,
                profession = Profession.Paladin, locked = locked, stats = { { "chanceToSmite", 10f } }, statsPerPoint = { { "chanceToSmite", 2f } }
            };
        }

        /// <summary>
        /// Adds runes rune0 to rune{runes-1}, all tier 2, with only rune0 locked, and then opens
        /// the circle through the map. The waits let each scene change finish before the next
        /// input. Passing 0 only navigates.
        /// </summary>
        private static void EnterRuneCircle(GameSession session, int runes)
        {
            for (int i = 0; i < runes; i++)
            {
                RuneCircleManager.Instance.inventoryRunes.Add(NewRune(2, "rune" + i, i == 0));
            }
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            session.Execute("key Tab");
            session.Execute("wait 0.3");
            session.Execute("click MapSkillsButton");
            session.Execute("wait 0.1");
        }

        /// <summary>
        /// The wait gives the newly loaded hall time to build its UI before the test looks anything
        /// up.
        /// </summary>
        private static void EnterHall(GameSession session, int hallId)
        {
            SceneControlManager.Instance.UnloadAndLoadScene(-1, hallId);
            session.Execute("wait 0.1");
        }

        [Fact]
        public void GemsFromAWonBattleBuyASkillPointAndAResetReturnsTheInvestedPoints()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = Games.Start(dataDir);
            session.Execute("click ModeButton");
            foreach (Dwarf dwarf in MainManager.Instance.playerDwarfs)
            {
                // Adding 300 Stamina and Strength to every dwarf lets the first battle card end in
                // a win within the polling loop below.
                dwarf.GrantStatGrowth(new Dictionary<MainStat, int> { { MainStat.Stamina, 300 }, { MainStat.Strength, 300 } });
            }
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            session.Execute("wait 0.5");
            // A first battle, won at the clan's tenth level: level 11 pays gems (x3 in Death mode).
            MainManager.Instance.level = 10;
            // Polls for at most 150 one-second waits, stopping as soon as the result scene is
            // active.
            for (int i = 0; i < 150 && SceneManager.GetActiveScene().name != "ResultScene"; i++)
            {
                session.Execute("wait 1");
            }
            Assert.Equal("x15", Text("GemsRewardText"));
            session.Execute("click ButtonExitResults");
            Assert.Equal(15, SkillTreeManager.Instance.gems);

            // Entering the skills hall clears canReset, as the second test asserts, so it is set
            // just before the hall loads.
            SkillTreeManager.Instance.canReset = true;
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.Equal("15", Text("GemsText"));
            // The first point costs 10 gems, so 15 drops to 5. The next point costs 15, as the
            // sixth test shows, so the second click buys nothing and the count stays at 1.
            session.Execute("click BuyButton");
            session.Execute("click BuyButton");
            Assert.Equal("5", Text("GemsText"));
            Assert.Equal("1", Text("SkillPointsText"));

            // With no invested points, reset does not open its popout.
            session.Execute("click ResetButton");
            Assert.False(Shown("ResetPopout"));
            // Moves the bought point to invested by hand so the reset has something to return.
            // Confirming it here costs 2 gems (5 to 3) and gives the point back as available.
            SkillTreeManager.Instance.availableSkillPoints--;
            SkillTreeManager.Instance.investedSkillPoints++;
            session.Execute("click ResetButton");
            session.Execute("click ConfirmResetButton");
            Assert.False(Shown("ResetPopout"));
            Assert.Equal(3, SkillTreeManager.Instance.gems);
            Assert.Equal(1, SkillTreeManager.Instance.availableSkillPoints);
            Assert.Equal(0, SkillTreeManager.Instance.investedSkillPoints);

            session.Execute("click BackButton");
            Assert.False(SceneManager.GetSceneByName("SkillsScene").isLoaded);
            session.Quit();
            // Starting again on the same data directory proves the available point was saved.
            Games.Start(dataDir);
            Assert.Equal(1, SkillTreeManager.Instance.availableSkillPoints);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void TheSkillsButtonsHideInLootModeInTheTitleAndWithoutAFreeReset()
        {
            GameSession session = Games.Start();
            // Two ModeButton clicks select the mode under test. Here the skills hall hides buying
            // and the halls link, but it still offers reset while canReset is set.
            session.Execute("click ModeButton");
            session.Execute("click ModeButton");
            SkillTreeManager.Instance.canReset = true;
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.False(Shown("BuyButton"));
            Assert.False(Shown("HallsButton"));
            Assert.True(Shown("ResetButton"));
            Assert.False(SkillTreeManager.Instance.canReset);

            session.Execute("click BackButton");
            Assert.True(SceneManager.GetSceneByName("ClanScene").isLoaded);
            Assert.False(SceneManager.GetSceneByName("SkillsScene").isLoaded);

            // After a third click and declining the tutorial, the hall shows buying and halls and
            // hides reset, because canReset was used up on the first visit.
            session.Execute("click ModeButton");
            session.Execute("click DeclineTutorialButton");
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.True(Shown("BuyButton"));
            Assert.True(Shown("HallsButton"));
            Assert.False(Shown("ResetButton"));
        }

        [Fact]
        public void TheRuneInventoryShowsTheClansRunesPageByPageWithTheirTooltips()
        {
            GameSession session = Games.StartRun();
            // 21 runes are one more than a page. Slots 0 to 19 hold rune0 to rune19, rune20 is off
            // the first page, and only rune0 carries the lock icon.
            EnterRuneCircle(session, 21);
            string shown = session.Execute("show RuneInventory");
            Assert.Contains("RuneSlot0 [sprite Runes/rune0]\n      RuneSlotBorder\n      LockIcon [sprite UI/lock]", shown);
            Assert.Contains("RuneSlot19 [sprite Runes/rune19]", shown);
            Assert.Single(Regex.Matches(shown, "LockIcon"));
            Assert.DoesNotContain("rune20", shown);

            session.Execute("hover RuneSlot0");
            // The title marks the rune as inactive, and the text lists its profession, tier,
            // category, stat line, sell value and lock hint.
            Assert.Contains("Judgement inactive", Text("TooltipTitle"));
            string tooltip = Text("TooltipText");
            Assert.Contains("Paladin\nTier 2 - Ultimate", tooltip);
            Assert.Contains("Category: Profession", tooltip);
            Assert.Contains("Ultimates have a 10.00% chance to smite.", tooltip);
            Assert.Contains("sell for: 15", tooltip);
            Assert.Contains("Hold L and click to lock", tooltip);
            session.Execute("leave RuneSlot0");
            Assert.False(Shown("RuneTooltip"));

            // Loading page 1 puts rune20 into the first slot.
            Object.FindAnyObjectByType<UIRuneInventory>().LoadRuneSlots(1);
            Assert.Contains("RuneSlot0 [sprite Runes/rune20]", session.Execute("show RuneInventory"));
            Assert.Empty(Runtime.Exceptions);
        }
        [Fact]
        public void RunesAreSoldLockedPickedAndSwappedAndTheInventoryIsSavedWhenTheHallCloses()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = Games.StartRun(dataDir);
            EnterRuneCircle(session, 5);

            // Before autosell is turned on, a right-click does not sell, so all five runes remain.
            session.Execute("click RuneSlot1 right");
            Assert.Equal(5, RuneCircleManager.Instance.inventoryRunes.Count);
            session.Execute("click MenuTab");
            session.Execute("wait 0.1");
            session.Execute("click AutosellButton");
            EnterRuneCircle(session, 0);
            // With autosell on, right-clicking locked rune0 in slot 0 keeps it, and right-clicking
            // rune1 sells it for 15.
            session.Execute("click RuneSlot0 right");
            session.Execute("click RuneSlot1 right");
            Assert.Equal(15, SkillTreeManager.Instance.gems);
            // Holding L while clicking toggles the lock off rune0. The sell cursor can then sell
            // it, bringing gems to 30 and leaving three runes. The second SellButton click ends
            // selling.
            session.Execute("click RuneSlot0 L");
            session.Execute("click SellButton");
            session.Execute("click RuneSlot0");
            session.Execute("click SellButton");
            Assert.Equal(30, SkillTreeManager.Instance.gems);
            Assert.Equal(3, RuneCircleManager.Instance.inventoryRunes.Count);

            // Clicking a rune picks it up. Clicking another slot places the held rune there and
            // picks up that slot's rune, so rune2 moves to slot 3 and rune3 is held. Clicking slot
            // 1 then places rune3.
            session.Execute("click RuneSlot2");
            session.Execute("click RuneSlot3");
            Assert.Contains("SelectedRune [sprite Runes/rune3]", session.Execute("show SelectedRune"));
            string shown = session.Execute("show RuneSlots");
            Assert.Contains("RuneSlot0\n", shown);
            Assert.Contains("RuneSlot2\n", shown);
            Assert.Contains("RuneSlot3 [sprite Runes/rune2]", shown);
            session.Execute("click RuneSlot1");
            Assert.Contains("RuneSlot1 [sprite Runes/rune3]", session.Execute("show RuneSlots"));
            session.Execute("click RuneSlot4");

            // Closing the hall unloads the circle scene. After the restart the slots show the
            // saved arrangement and gems are still 30.
            session.Execute("click CloseButton");
            session.Execute("wait 0.1");
            Assert.False(SceneManager.GetSceneByName("RuneCircleScene").isLoaded);
            session.Quit();
            session = Games.StartRun(dataDir);
            EnterRuneCircle(session, 0);
            shown = session.Execute("show RuneSlots");
            Assert.Contains("RuneSlot0 [sprite Runes/rune2]", shown);
            Assert.Contains("RuneSlot2 [sprite Runes/rune4]", shown);
            Assert.Equal(30, SkillTreeManager.Instance.gems);
        }
        [Fact]
        public void TheCircleTooltipsColourRequirementsAndCostsByWhatTheClanCanPay()
        {
            GameSession session = Games.StartRun();
            EnterRuneCircle(session, 2);
            // With 0 gems and no Path of Stamina points, both requirement lines are red.
            session.Execute("hover EmptyRuneSlot");
            Assert.Contains("<color=red> - Path of Stamina: 0/3</color>\n<color=red> - Unlock cost: 15</color>", Text("TooltipText"));

            // Selling the unlocked rune1 brings gems to 15. Setting three points on slot 0 then
            // meets both unlock requirements, so they turn green.
            session.Execute("click SellButton");
            session.Execute("click RuneSlot1");
            RuneCircleManager.Instance.slotPoints[0] = 3;
            session.Execute("hover UpgradeButton");
            Assert.Contains("<color=green> - Path of Stamina: 3/3</color>\n<color=green> - Unlock cost: 15</color>", Text("TooltipText"));
            session.Execute("hover PathOfStamina");
            Assert.Contains("<color=green> - Upgrade cost: 10</color>", Text("TooltipText"));
            session.Execute("hover BuyRuneButton");
            Assert.Contains("Cost: 40 gems", Text("TooltipText"));
            // The seal needs 15 points in each of two paths and 50 gems, none of which is met, so
            // every line stays red.
            session.Execute("hover PaladinSeal");
            Assert.Contains("<color=red> - Path of Stamina: 3/15</color>\n<color=red> - Path of Strength: 0/15</color>\n<color=red> - Unlock cost: 50</color>", Text("TooltipText"));
            session.Execute("leave PaladinSeal");
            Assert.False(Shown("RuneTooltip"));
            // Hovering spends nothing: gems remain at the 15 from the sale.
            Assert.Equal(15, SkillTreeManager.Instance.gems);
        }
        [Fact]
        public void BankedGemsAreKeptEachPointCostsMoreAndAResetTheClanCannotPayChangesNothing()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = Games.StartRun(dataDir);
            // Loot granted at level 41 is saved, and the restart shows it as 16 gems.
            MainManager.Instance.level = 41;
            MainManager.Instance.AddLootToInventory();
            session.Quit();
            session = Games.StartRun(dataDir);
            Assert.Equal(16, SkillTreeManager.Instance.gems);

            SkillTreeManager.Instance.canReset = true;
            EnterHall(session, SceneControlManager.SKILLS_ID);
            session.Execute("click BuyButton");
            Assert.Equal(6, SkillTreeManager.Instance.gems);
            Assert.Equal(15, SkillTree.Instance.GetNextSkillPointCost());

            // Four invested points make a reset cost more than the 6 gems left. Confirming keeps
            // the popout open and changes neither the points nor the gems.
            SkillTreeManager.Instance.availableSkillPoints--;
            SkillTreeManager.Instance.investedSkillPoints += 4;
            session.Execute("click ResetButton");
            session.Execute("click ConfirmResetButton");
            Assert.True(Shown("ResetPopout"));
            Assert.Equal(4, SkillTreeManager.Instance.investedSkillPoints);
            Assert.Equal(6, SkillTreeManager.Instance.gems);
        }

        [Fact]
        public void PlacedRunesStayOutOfTheInventoryAndALockedRuneIsNotSoldByTheSellingCursor()
        {
            GameSession session = Games.StartRun();
            // A rune with placementPosition 0 is in the circle, not the inventory, so it appears
            // in no inventory slot.
            RuneCircleManager.Instance.inventoryRunes.Add(NewRune(1, "placed"));
            RuneCircleManager.Instance.inventoryRunes[0].placementPosition = 0;
            EnterRuneCircle(session, 1);
            Assert.DoesNotContain("Runes/placed", session.Execute("show RuneSlots"));

            session.Execute("click SellButton");
            // Slot 0 now holds the locked rune0, so the sell cursor sells nothing. Both runes
            // remain and gems stay at 0.
            session.Execute("click RuneSlot0");
            Assert.Equal(2, RuneCircleManager.Instance.inventoryRunes.Count);
            Assert.Equal(0, SkillTreeManager.Instance.gems);
        }
    }
}
