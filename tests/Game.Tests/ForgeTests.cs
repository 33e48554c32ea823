/*
 * Checks the forge hall, where placed items are disassembled into mythril ore, reforged with ore
 * and a stat modifier card, or combined by recipe, each paid for in gold through the hammer
 * button. StartRunWithForge unlocks the forge hall in the global save data before the tutorial is
 * declined, and StartInForge then buys the first two item cards and opens ForgeTab. Tests click
 * inventory slots to place items and read tooltips, the hammer's outline colour and the info
 * messages its clicks return. Some quit and restart on the same data directory to check that ore,
 * items and settings were saved.
 */
using System.Linq;
using Play;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class ForgeTests
    {
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        // A run of a clan whose forge is unlocked, in the event scene.
        private static GameSession StartRunWithForge(string dataDir = null)
        {
            GameSession session = Games.Start(dataDir);
            // The hall is unlocked before the tutorial is declined.
            SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");
            session.Execute("click DeclineTutorialButton");
            return session;
        }

        // The first two item cards bought, then into the forge hall through the navigation bar.
        private static GameSession StartInForge(string dataDir = null)
        {
            GameSession session = StartRunWithForge(dataDir);
            // Buying two cards leaves two items in the inventory for the tests to place.
            session.Execute("click ItemCard1");
            session.Execute("click ItemCard2");
            session.Execute("click ForgeTab");
            return session;
        }

        /// <summary>
        /// The tests below expect green when the hammer can act and red when gold is short.
        /// </summary>
        private static Color Outline() => GameSession.Find("HammerButton").GetComponent<UISymbol>().outline.color;

        // A new clan with a battle's loot banked, as the result scene banks it: a rare axe and a
        // good sword.
        [Fact]
        public void AnItemAloneIsDisassembledIntoOreAndAnItemWithTheCardIsReforged()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = StartRunWithForge(dataDir);
            MainManager.Instance.loot.Add(ItemHelpers.Instance.GetItem("Iron Axe", "rare", true));
            MainManager.Instance.loot.Add(ItemHelpers.Instance.GetItem("Iron Sword", "good", true));
            // The loot goes into the inventory through AddLootToInventory before the forge opens.
            MainManager.Instance.AddLootToInventory();
            session.Execute("click ForgeTab");

            // One item placed with no card makes the hammer disassemble it.
            session.Execute("click InventorySlot1");
            session.Execute("hover HammerButton");
            Assert.Equal("Disassemble into 2 mythril ore", Text("ForgeTooltipText"));
            Assert.Equal(Color.green, Outline());
            // Disassembly costs 150, taking the 500 down to 350.
            Assert.Equal("<color=yellow>150", Text("HammerCostText"));
            session.Execute("click HammerButton");

            string ore = session.Execute("show MythrilPanel");
            // The ore panel lists both MythrilRare and MythrilGood after the first item is
            // disassembled.
            Assert.Contains("MythrilRare", ore);
            Assert.Contains("MythrilGood", ore);
            Assert.Equal(350, MainManager.Instance.GetCurrentGold());

            // The remaining item plus the gem card makes a reforge, whose tooltip names good
            // mythril and a +10% modifier.
            session.Execute("click InventorySlot1");
            session.Execute("click GemButton");
            session.Execute("hover HammerButton");
            Assert.StartsWith("Reforge with <color=", Text("ForgeTooltipText"));
            Assert.EndsWith("good</color> mythril: +10% stat modifier", Text("ForgeTooltipText"));
            session.Execute("click HammerButton");

            string shown = session.Execute("show ForgeCanvas");
            Assert.Contains("MythrilRare", shown);
            // The reforge uses up the good ore and keeps the rare.
            Assert.DoesNotContain("MythrilGood", shown);
            Assert.Contains("ItemTitle \"Iron Sword\"", shown);
            Assert.Contains("ItemRarity \"rare\"", shown);
            Item reforged = Assert.Single(MainManager.Instance.playerItems);
            // The sword comes out rare with a single stat modifier of 10.
            Assert.Equal(10, reforged.statModifiers.Values.Single());
            // The reforge costs another 100, from 350 to 250.
            Assert.Equal(250, MainManager.Instance.GetCurrentGold());
            Assert.Empty(Runtime.Exceptions);

            session.Quit();
            Games.Start(dataDir);
            // After the reload one rare ore and the rare sword are still there.
            Assert.Equal(1, MainManager.Instance.mythrilAmount["rare"]);
            Assert.Equal("rare", Assert.Single(MainManager.Instance.playerItems).rarity);
        }

        [Fact]
        public void ARefusedHammerShowsItsReasonAndChangesNothing()
        {
            GameSession session = StartInForge();
            // With nothing placed the hammer refuses before anything else is checked.
            Assert.Contains("Info message: FORGE_NO_ITEM_PLACED", session.Execute("click HammerButton"));

            MainManager.Instance.SetGold(0);
            session.Execute("click InventorySlot1");
            // With no gold the outline turns red as soon as an item is placed.
            Assert.Equal(Color.red, Outline());
            Assert.Contains("Info message: FORGE_NOT_ENOUGH_GOLD", session.Execute("click HammerButton"));
            // playerItems still holds only the item that was not placed, no normal ore appears and
            // gold stays at 0.
            Assert.Single(MainManager.Instance.playerItems);
            Assert.Equal(0, MainManager.Instance.mythrilAmount["normal"]);
            Assert.Equal(0, MainManager.Instance.GetCurrentGold());
        }

        // The configurations the hammer tells apart: recipes, parts of one, unrelated items and a
        // reforge without ore.
        [Fact]
        public void TheForgeTellsUpgradesFromPartRecipesWrongSetsAndMissingOre()
        {
            GameSession session = StartRunWithForge();
            // Three normal items and one artifact are added to the inventory.
            foreach (string title in new[] { "Iron Helmet", "Iron Axe", "Steel Axe" })
            {
                MainManager.Instance.AddNewPlayerItem(ItemHelpers.Instance.GetItem(title, "normal", true));
            }
            MainManager.Instance.AddNewPlayerItem(ArtifactDatabase.Instance.GetArtifact("Heart of Iron", "normal", true));
            session.Execute("click ForgeTab");

            // Each click on the second slot places whichever item now sits there; with the gem
            // card and no ore the first two tries lack ingredients, and the third counts as a
            // wrong configuration.
            session.Execute("click InventorySlot2");
            session.Execute("click GemButton");
            Assert.Contains("Info message: FORGE_NOT_ENOUGH_INGREDIENTS", session.Execute("click HammerButton"));
            session.Execute("click InventorySlot2");
            Assert.Contains("Info message: FORGE_NOT_ENOUGH_INGREDIENTS", session.Execute("click HammerButton"));
            session.Execute("click InventorySlot2");
            Assert.Contains("Info message: FORGE_WRONG_CONFIGURATION", session.Execute("click HammerButton"));
            // Cancel returns the placed items before the recipe is tried.
            session.Execute("click CancelButton");

            // The first and third slots together forge a Dwarven Helmet, use up the Heart of Iron
            // and unlock the recipe.
            session.Execute("click InventorySlot1");
            session.Execute("click InventorySlot3");
            session.Execute("click HammerButton");

            Assert.Contains("Dwarven Helmet", MainManager.Instance.playerItems.Select(item => item.title));
            Assert.DoesNotContain("Heart of Iron", MainManager.Instance.playerItems.Select(item => item.title));
            Assert.True(ForgeManager.Instance.IsRecipeUnlocked("Dwarven Helmet"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void CancelReturnsThePlacedItemsAndTheHallKeepsThePlayerUntilThen()
        {
            GameSession session = StartInForge();
            session.Execute("click InventorySlot1");
            // Two clicks on the first slot leave playerItems empty, so both items are placed.
            session.Execute("click InventorySlot1");
            Assert.Empty(MainManager.Instance.playerItems);
            // Keypad2 does not take the player out of the forge while items are placed.
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            Assert.True(SceneManager.GetSceneByName("ForgeScene").isLoaded);

            session.Execute("click CancelButton");

            // Cancel puts both items back and clears the forge slots.
            Assert.Equal(2, MainManager.Instance.playerItems.Count);
            Assert.Null(GameSession.Find("ForgeSlot1"));
            // With nothing placed, the same key now opens the inventory.
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            Assert.True(SceneManager.GetSceneByName("InventoryScene").isLoaded);
        }

        [Fact]
        public void TheRecipeBookHelpPagesAndAnimationSettingWork()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = StartInForge(dataDir);

            session.Execute("click RecipesButton");
            UILootItem result = GameSession.Find("Recipe2Result").GetComponent<UILootItem>();
            // The second recipe's result is a Dwarven Helmet with Heart of Iron as its second
            // ingredient.
            Assert.Equal("Dwarven Helmet", result.item.title);
            Assert.Equal("Heart of Iron", GameSession.Find("Recipe2Ingredient2").GetComponent<UILootItem>().item.title);
            // The result's sprite is black in this run, in which nothing has been forged.
            Assert.Equal(Color.black, result.spriteImage.color);

            session.Execute("click HelpButton");
            Assert.Equal("upgrade", Text("HelpTitle"));
            session.Execute("click HelpNextButton");
            // The help's next button moves to the disassemble page.
            Assert.Equal("disassemble explanation", Text("HelpText"));

            // Switching animations off swaps the button's sprite and is saved to player settings,
            // as the restart on the same directory shows.
            session.Execute("click ForgeAnimationsButton");
            Assert.Contains("[sprite icons_ui/forge_animation_off]", session.Execute("show ForgeAnimationsButton"));
            session.Quit();
            Games.Start(dataDir);
            Assert.Equal("off", SaveDataManager.Instance.playerSettings.forgeAnimation);
        }

        [Fact]
        public void TheGemDrawsAModifierOfTheBiomeAndALockedCardKeepsIt()
        {
            GameSession session = StartInForge();
            session.Execute("hover GemButton");
            // The gem tooltip names the Forest biome.
            Assert.Contains("FORGE_CARD</size>\nForest", Text("ForgeTooltipText"));

            // Lock is clicked before the gem, so the modifier drawn next is locked; it must be one
            // of the Forest options.
            session.Execute("click LockButton");
            session.Execute("click GemButton");
            string modifier = Text("ModifierText");
            Assert.Contains(modifier, ItemHelpers.statModifierOptionsForBiome[MainManager.Biome.Forest]);
            Assert.Contains("[sprite icons_ui/lock_closed]", session.Execute("show LockButton"));
            // Five more draws must all show the same modifier.
            for (int i = 0; i < 5; i++)
            {
                session.Execute("click GemButton");
                Assert.Equal(modifier, Text("ModifierText"));
            }
        }

        [Fact]
        public void TheCloseButtonLeavesTheHallForTheInventoryWithThePlacedItemsAndWindowsLeaveItsStack()
        {
            GameSession session = StartInForge();
            session.Execute("click InventorySlot1");
            IconGemClose close = GameSession.Find("CloseButton").GetComponent<IconGemClose>();
            // The help window counts as a closable window until OK is pressed and half a second
            // passes.
            session.Execute("click HelpButton");
            Assert.True(close.AreAnyClosableWindowsOpen());
            session.Execute("click HelpOkButton");
            session.Execute("wait 0.5");
            Assert.False(close.AreAnyClosableWindowsOpen());

            // With an item still placed, the close button leaves the forge for the inventory.
            session.Execute("click CloseButton");
            session.Execute("wait 0.1");

            Assert.False(SceneManager.GetSceneByName("ForgeScene").isLoaded);
            Assert.True(SceneManager.GetSceneByName("InventoryScene").isLoaded);
            Assert.Equal(NavigationOption.Inventory, SceneControlManager.Instance.GetCurrentNavigation());
            // The placed item returns to the inventory, giving back both items.
            Assert.Equal(2, MainManager.Instance.playerItems.Count);
        }
    }
}
