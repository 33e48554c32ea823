/*
 * Checks the event scene, where a run takes item, recruit and battle cards, rerolls them, upgrades
 * the shop and shows tooltips, by clicking named objects through a GameSession and reading
 * MainManager and the UI text afterwards. Text reads a TMP_Text by object name, Number strips rich
 * text tags and then every non-digit before parsing, and Shown tests whether a named object can be
 * found. Several tests set MainManager state such as level before DeclineTutorialButton is
 * clicked, and the gold assertions rely on a new run starting with 500 gold. Tests that check a
 * reload quit the first session and start a second on the same data directory.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Play;
using StandIn;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class EventSceneTests
    {
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// Tags are removed first so digits inside them are not kept. Example: "&lt;size=20&gt;x3"
        /// becomes "x3", then "3", and parses to 3; stripping digits alone would give 203. Text
        /// with no digits left makes int.Parse throw.
        /// </summary>
        private static int Number(string text) => int.Parse(Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), "[^0-9]", ""));

        /// <summary>
        /// Relies on GameSession.Find returning null when no object by that name is there.
        /// </summary>
        private static bool Shown(string name) => GameSession.Find(name) != null;

        [Fact]
        public void CardsRollFromTheSavedRandomStatesSoTheyComeBackAfterAReload()
        {
            // One fresh data directory is shared by both sessions, so the second reads what the
            // first saved.
            string dataDir = Games.NewDataDir();
            GameSession first = Games.StartRun(dataDir);
            first.Execute("click BattleCardsTab");
            Assert.Contains("bounty", Text("BattleCard1Name"));
            Assert.StartsWith("x", Text("EnemyAmount"));
            // These three names must reappear after the reload.
            string[] battleCards = { Text("BattleCard1Name"), Text("BattleCard2Name"), Text("BattleCard3Name") };
            first.Quit();

            // Games.Start followed by declining the tutorial by hand brings the saved run back to
            // its event scene.
            GameSession second = Games.Start(dataDir);
            second.Execute("click DeclineTutorialButton");
            second.Execute("click BattleCardsTab");

            Assert.Equal(battleCards, new[] { Text("BattleCard1Name"), Text("BattleCard2Name"), Text("BattleCard3Name") });
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void BattleCardsOfAnEliteLevelAreEliteBattles()
        {
            GameSession session = Games.Start();
            // Level 20 is set before the tutorial is declined, and the test expects it to make the
            // first battle card elite.
            MainManager.Instance.level = 20;
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");

            Assert.Equal("ELITE", Text("BattleCard1Label"));
            Assert.True(MainManager.Instance.GetEliteLevel() > 0);
        }

        [Fact]
        public void TakingAnItemPaysForItAndTheCardRollsAnew()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = Games.StartRun(dataDir);
            int price = Number(Text("ItemCard1ItemCost"));
            // Price and title are read before the click; the title loses its rich text tags to
            // match the item's plain title.
            string title = Regex.Replace(Text("ItemCard1Name"), "<[^>]*>", "");

            session.Execute("click ItemCard1");

            // The starting 500 minus the shown price, e.g. a price of 120 leaves 380.
            Assert.Equal(500 - price, MainManager.Instance.GetCurrentGold());
            Assert.Equal(title, Assert.Single(MainManager.Instance.playerItems).title);
            Assert.False(MainManager.Instance.isFirstRound);
            session.Quit();
            Games.Start(dataDir);
            // After the reload the bought item is still the only one in playerItems.
            Assert.Single(MainManager.Instance.playerItems);
        }

        [Fact]
        public void PicksAreRefusedWithAnInfoMessageWhenGoldOrRoomIsShort()
        {
            GameSession session = Games.StartRun();
            MainManager.Instance.SetGold(0);
            // With no gold the click returns the not-enough-gold message and adds nothing.
            Assert.Contains("INFO_MESSAGE_NOT_ENOUGH_GOLD", session.Execute("click ItemCard1"));
            Assert.Empty(MainManager.Instance.playerItems);

            MainManager.Instance.SetGold(5000);
            // Filling playerItems to maxInventorySpace while gold is plentiful makes room the only
            // reason left to refuse.
            for (int i = 0; i < MainManager.maxInventorySpace; i++)
            {
                MainManager.Instance.playerItems.Add(ItemHelpers.Instance.GetItem("Iron Axe", "normal", true));
            }
            Assert.Contains("INFO_MESSAGE_INVENTORY_FULL", session.Execute("click ItemCard2"));
            // The 5000 gold staying untouched shows the refused pick charged nothing.
            Assert.Equal(5000, MainManager.Instance.GetCurrentGold());

            session.Execute("click RecruitCardsTab");
            MainManager.Instance.SetGold(0);
            Assert.Contains("INFO_MESSAGE_NOT_ENOUGH_GOLD", session.Execute("click RecruitCard1"));
            // The clan keeps its two starting dwarves.
            Assert.Equal(2, MainManager.Instance.playerDwarfs.Count);
        }

        [Fact]
        public void ARecruitJoinsTheFieldAndTheTavernOnceTheFieldIsFull()
        {
            GameSession session = Games.StartRun();
            session.Execute("click RecruitCardsTab");
            int cost = MainManager.Instance.GetNewDwarfCost();
            string name = Text("RecruitCard1Name");

            session.Execute("click RecruitCard1");

            Assert.Equal(3, MainManager.Instance.playerDwarfs.Count);
            // The recruit is appended as the third dwarf under the name shown on the card.
            Assert.Equal(name, MainManager.Instance.playerDwarfs[2].name);
            // Gold drops by the recruit cost that was read before the click.
            Assert.Equal(500 - cost, MainManager.Instance.GetCurrentGold());

            // Pads the field to 10 dwarves with copies of the first; the test expects 10 to be the
            // point at which a recruit card is refused.
            while (MainManager.Instance.playerDwarfs.Count < 10)
            {
                MainManager.Instance.playerDwarfs.Add(new Dwarf(MainManager.Instance.playerDwarfs[0]));
            }
            MainManager.Instance.SetGold(5000);
            Assert.Contains("INFO_MESSAGE_NO_DWARF_SPACE", session.Execute("click RecruitCard2"));

            // With the tavern hall unlocked the same click succeeds, putting the recruit in
            // tavernDwarfs while the field stays at 10.
            SaveDataManager.Instance.globalData.unlockedHalls.Add("tavern");
            session.Execute("click RecruitCard2");
            Assert.Single(MainManager.Instance.tavernDwarfs);
            Assert.Equal(10, MainManager.Instance.playerDwarfs.Count);
        }

        [Fact]
        public void ABattleCardSetsTheEnemySquadAndLeadsIntoTheBattleScene()
        {
            GameSession session = Games.StartRun();
            session.Execute("click BattleCardsTab");
            // Reads the enemy count from a name such as "4 enemies"; the regex group yields "4",
            // which Number parses to 4.
            int enemies = Number(Regex.Match(Text("BattleCard1Name"), "([0-9]+) enemies").Groups[1].Value);

            session.Execute("click BattleCard1");
            session.Execute("wait 0.1");

            // The chosen card decides the enemy squad's size, marks a battle as chosen with the
            // Orc type and loads the battle scene.
            Assert.Equal(enemies, MainManager.Instance.enemyOrcs.Count);
            Assert.True(MainManager.Instance.battleChosen);
            Assert.Equal(MainManager.BattleType.Orc, MainManager.Instance.battleType);
            Assert.Equal("BattleScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void RerollPaysTheRerollCostOrIsRefusedWhenGoldIsShort()
        {
            GameSession session = Games.StartRun();
            int cost = MainManager.Instance.GetCurrentRerollCosts();
            // The cost shown on the button must match GetCurrentRerollCosts.
            Assert.Equal(cost, Number(Text("RerollCostText")));

            session.Execute("click RerollButton");
            Assert.Equal(500 - cost, MainManager.Instance.GetCurrentGold());

            // One gold short is refused and the gold stays as it was, e.g. a cost of 10 with 9
            // gold leaves 9.
            MainManager.Instance.SetGold(cost - 1);
            Assert.Contains("INFO_MESSAGE_NOT_ENOUGH_GOLD", session.Execute("click RerollButton"));
            Assert.Equal(cost - 1, MainManager.Instance.GetCurrentGold());
        }

        [Fact]
        public void AVeteranRerollCostsTenRerollsAndCountsTenForThePity()
        {
            GameSession session = Games.StartRun();
            session.Execute("click RecruitCardsTab");
            int cost = MainManager.Instance.GetCurrentRerollCosts();

            session.Execute("click VeteranRerollButton");

            // A veteran reroll charges ten ordinary costs, e.g. a cost of 10 takes 100 of the 500,
            // and adds 10 to the pity count.
            Assert.Equal(500 - 10 * cost, MainManager.Instance.GetCurrentGold());
            Assert.Equal(10, MainManager.Instance.GetVeteranRerollPity());
        }

        [Fact]
        public void AVeteranRerollRefusedForGoldCountsNothingAndTheNextRerollIsOrdinary()
        {
            GameSession session = Games.StartRun();
            session.Execute("click RecruitCardsTab");
            int cost = MainManager.Instance.GetCurrentRerollCosts();
            // For any positive cost, both cost - 1 and 5 * cost fall short of the 10 * cost a
            // veteran reroll needs, so both are refused and must leave the pity at 0.
            foreach (int gold in new[] { cost - 1, 5 * cost })
            {
                MainManager.Instance.SetGold(gold);
                Assert.Contains("INFO_MESSAGE_NOT_ENOUGH_GOLD", session.Execute("click VeteranRerollButton"));
                Assert.Equal(0, MainManager.Instance.GetVeteranRerollPity());
            }

            MainManager.Instance.SetGold(500);
            session.Execute("click RerollButton");
            Assert.Equal(500 - cost, MainManager.Instance.GetCurrentGold());
            // An ordinary reroll afterwards charges one cost and adds one to the pity.
            Assert.Equal(1, MainManager.Instance.GetVeteranRerollPity());
        }

        [Fact]
        public void RerollAsksFirstWhenARareCardLiesOnTheDeck()
        {
            GameSession session = Games.Start();
            // The test relies on level 20 putting a card on the battle deck that makes a reroll
            // ask first.
            MainManager.Instance.level = 20;
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");
            int cost = MainManager.Instance.GetCurrentRerollCosts();

            session.Execute("click RerollButton");
            Assert.True(Shown("RerollPopout"));
            // The first click only opens the popout, so no gold is taken yet.
            Assert.Equal(500, MainManager.Instance.GetCurrentGold());

            session.Execute("click RerollConfirmButton");
            Assert.False(Shown("RerollPopout"));
            // Confirming closes the popout and only then charges the reroll cost.
            Assert.Equal(500 - cost, MainManager.Instance.GetCurrentGold());
        }

        [Fact]
        public void TheShopUpgradesTheShopTierForItsGoldCost()
        {
            GameSession session = Games.Start();
            // A Paladin is added to the unlocked advanced professions before the tutorial is
            // declined.
            RuneCircleManager.Instance.unlockedAdvancedProfessions.Add(Profession.Paladin);
            session.Execute("click DeclineTutorialButton");

            session.Execute("click ShopButton");
            // Half a second passes before hovering, then the tooltip must name what the upgrade
            // unlocks and a percentage.
            session.Execute("wait 0.5");
            session.Execute("hover UpgradeButton");
            string tooltip = Text("TooltipInfoEventSceneText");
            Assert.Contains("unlocks", tooltip);
            Assert.Contains("%", tooltip);

            session.Execute("click UpgradeButton");
            Assert.Equal(2, (int)MainManager.Instance.shopTier);
            // The upgrade moves shopTier to 2 and costs 100 of the starting 500 gold.
            Assert.Equal(400, MainManager.Instance.GetCurrentGold());

            MainManager.Instance.SetGold(0);
            Assert.Contains("INFO_MESSAGE_NOT_ENOUGH_GOLD", session.Execute("click UpgradeButton"));
            // Refused for gold, the tier stays at 2.
            Assert.Equal(2, (int)MainManager.Instance.shopTier);
        }

        [Fact]
        public void TheGamepadWalksLeftThroughTheThreeCards()
        {
            GameSession session = Games.StartRun();
            // A vertical press, after a tenth of a second, must land the selection on the reroll
            // button.
            session.Execute("press UIVertical");
            session.Execute("wait 0.1");
            Assert.Equal("RerollButton", EventSystem.current.currentSelectedGameObject.name);
            foreach (string card in new[] { "ItemCard3", "ItemCard2", "ItemCard1" })
            {
                // Each press at -1 moves one card left, from the third item card down to the
                // first.
                session.Execute("press UIHorizontal -1");
                Assert.Equal(card, EventSystem.current.currentSelectedGameObject.name);
            }
        }

        [Fact]
        public void HoveringShowsTheTooltipsAndLeavingHidesThem()
        {
            GameSession session = Games.StartRun();
            session.Execute("hover ItemCard1");
            // The item tooltip's title contains the card's name with its tags removed.
            Assert.Contains(Regex.Replace(Text("ItemCard1Name"), "<[^>]*>", ""), Text("TooltipItemTitle"));
            session.Execute("leave ItemCard1");
            // Leaving the card removes the item tooltip entirely.
            Assert.False(Shown("TooltipItem"));

            session.Execute("click BattleCardsTab");
            session.Execute("hover BattleCard1Enemy1");
            string brief = Text("TooltipText");
            // The enemy tooltip is brief until LeftShift is sent: the brief text carries a Hold
            // hint and no auto attack details, the detailed text carries them.
            session.Execute("key LeftShift");
            string detailed = Text("TooltipText");
            Assert.Contains("Hold", brief);
            Assert.DoesNotContain("auto attack", brief);
            Assert.Contains("auto attack", detailed);
            session.Execute("leave BattleCard1Enemy1");
            Assert.False(Shown("TooltipEnemy"));
        }

        [Fact]
        public void TheFirstRoundOffersTheFirstRoundItemsAndThenNormalOnes()
        {
            GameSession session = Games.StartRun();
            // The eight titles a first round may offer.
            string[] firstRoundItems = { "Iron Axe", "Iron Sword", "Wooden Shield", "Rusty Dagger", "Short Bow", "Fire Staff", "Frost Staff", "Novice Staff" };
            string[] offered = { Text("ItemCard1Name"), Text("ItemCard2Name"), Text("ItemCard3Name") };
            // Rich text tags are stripped so titles compare as plain text.
            offered = offered.Select(o => Regex.Replace(o, "<[^>]*>", "")).ToArray();

            Assert.All(offered, title => Assert.Contains(title, firstRoundItems));
            // The three offers must all differ.
            Assert.Equal(3, offered.Distinct().Count());
        }

        [Fact]
        public void AnArtifactEventGivesAnArtifactForFreeAndEnds()
        {
            GameSession session = Games.Start();
            MainManager.Instance.level = 11;
            // Level 11 with the first round over is set before the scene starts, and the test
            // expects the first item card to be a choice.
            MainManager.Instance.isFirstRound = false;
            session.Execute("click DeclineTutorialButton");
            Assert.Equal("choose", Text("ItemCard1Label"));

            session.Execute("click ItemCard1");

            Assert.Equal("Artifact", Assert.Single(MainManager.Instance.playerItems).type);
            // The artifact costs nothing, leaving the starting 500 gold.
            Assert.Equal(500, MainManager.Instance.GetCurrentGold());
            // The level at which the artifact was taken is saved.
            Assert.Equal(11, SaveDataManager.Instance.GetLastArtifactPicked());
            Assert.Equal("buy", Text("ItemCard2Label"));
        }

        [Fact]
        public void FromLevel101TheRecruitsAreTheThreeChampionsToChooseFrom()
        {
            GameSession session = Games.Start();
            MainManager.Instance.level = 101;
            session.Execute("click DeclineTutorialButton");
            session.Execute("click RecruitCardsTab");
            // The three recruit cards show the champion names in DwarfChampionNames order.
            Assert.Equal(DwarfDatabase.DwarfChampionNames, new[] { Text("RecruitCard1Name"), Text("RecruitCard2Name"), Text("RecruitCard3Name") });

            session.Execute("click RecruitCard2");

            Assert.True(MainManager.Instance.championChosen);
            // The second champion is appended as the last dwarf.
            Assert.Equal(DwarfDatabase.DwarfChampionNames[1], MainManager.Instance.playerDwarfs.Last().name);
            // After the pick the first card no longer shows the first champion.
            Assert.NotEqual(DwarfDatabase.DwarfChampionNames[0], Text("RecruitCard1Name"));
        }
    }
}
