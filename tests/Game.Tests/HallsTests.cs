/*
 * Exercises the navigation bar, the halls map and a dwarf's details through a running game. The
 * bar is moved by click, keyboard hotkey, arrow key and gamepad button numbers, and the tests read
 * where it ended up from SceneControlManager's current navigation option, while the loaded state
 * of each build index shows which hall scenes are open. Several tests check what refuses a change:
 * a tutorial step, an open reroll prompt, the typing flag, halls that are not open and the rune
 * circle. Others cover renaming with its length limits, pause settings saved to the data folder
 * and read back on a second start, and hover tooltips for the clan and pause help icons.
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
    public class HallsTests
    {
        /// <summary>
        /// Calling GetComponent on the null that Find returns for a missing object throws, so
        /// callers check Shown first wherever an object may be absent.
        /// </summary>
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// True when Find locates the named object, which is how these tests decide that a tab,
        /// panel or tooltip is displayed.
        /// </summary>
        private static bool Shown(string name) => GameSession.Find(name) != null;

        /// <summary>
        /// A hall counts as open when the scene with its build index is loaded next to the event
        /// scene.
        /// </summary>
        private static bool Loaded(int sceneId) => SceneManager.GetSceneByBuildIndex(sceneId).isLoaded;

        private static NavigationOption Current => SceneControlManager.Instance.GetCurrentNavigation();

        [Fact]
        public void TheNavigationBarMovesBetweenTheDecksAndTheHallsByClickHotkeyArrowAndGamepad()
        {
            // In a fresh run ForgeTab is hidden; the next test shows it only after raising the
            // level to 20 and adding forge to the unlocked halls.
            GameSession session = Games.StartRun();
            Assert.True(Shown("RecruitCardsTab") && Shown("InventoryTab") && Shown("MenuTab"));
            Assert.False(Shown("ForgeTab"));

            // Hovering a tab fills the navigation tooltip with its description and its hotkey,
            // here Keypad2 for the inventory.
            session.Execute("hover InventoryTab");
            Assert.Contains("inventory description", Text("TooltipInfoNavigationText"));
            Assert.Contains("Keypad2", Text("TooltipInfoNavigationText"));

            session.Execute("click RecruitCardsTab");
            Assert.True(Shown("RecruitCard1"));
            // The hotkey loads the inventory scene after a short wait, even while the recruit
            // cards are shown.
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.INVENTORY_ID));

            // RightArrow from the inventory unloads its scene and moves the selection to
            // RecruitCards.
            session.Execute("key RightArrow");
            session.Execute("wait 0.1");
            Assert.False(Loaded(SceneControlManager.INVENTORY_ID));
            Assert.Equal(NavigationOption.RecruitCards, Current);

            // Two presses of gamepad button 15 step the selection from RecruitCards to Inventory,
            // and button 2 then loads the pause scene.
            session.Execute("press 15");
            session.Execute("press 15");
            session.Execute("wait 0.1");
            Assert.Equal(NavigationOption.Inventory, Current);
            session.Execute("press 2");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.PAUSE_ID));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void AChangeIsRefusedByTheTutorialStepAndByAnOpenRerollPrompt()
        {
            // In the tutorial clan neither the BattleCardsTab click nor the Keypad2 hotkey moves
            // the selection off ItemCards, and the inventory scene stays unloaded.
            GameSession tutorial = Games.StartNewClan();
            Assert.False(Shown("ForgeTab"));
            tutorial.Execute("click BattleCardsTab");
            tutorial.Execute("key Keypad2");
            tutorial.Execute("wait 0.1");
            Assert.Equal(NavigationOption.ItemCards, Current);
            Assert.False(Loaded(SceneControlManager.INVENTORY_ID));

            GameSession run = Games.Start();
            // Level and unlocked halls are set at the title before the run starts, so the event
            // scene builds its bar with ForgeTab in it.
            MainManager.Instance.level = 20;
            SaveDataManager.Instance.globalData.unlockedHalls.Add("forge");
            run.Execute("click DeclineTutorialButton");
            Assert.True(Shown("ForgeTab"));
            run.Execute("click BattleCardsTab");
            run.Execute("click RerollButton");
            Assert.True(Shown("RerollPopout"));
            // With the reroll prompt open, both the ItemCardsTab click and the hotkey are refused
            // and the selection stays at BattleCards.
            run.Execute("click ItemCardsTab");
            run.Execute("key Keypad2");
            run.Execute("wait 0.1");
            Assert.Equal(NavigationOption.BattleCards, Current);
            Assert.False(Loaded(SceneControlManager.INVENTORY_ID));
        }

        [Fact]
        public void TheHallsKeyOpensTheMapThatMarksTheHallsAndLoadsThemOrTheMenuKeepingTheBarInStep()
        {
            GameSession session = Games.StartRun();
            // Storage is added to the unlocked halls only after the run has begun; Keypad2 opens
            // the inventory, and the test waits 0.3 after Tab before reading the map.
            SaveDataManager.Instance.globalData.unlockedHalls.Add("storage");
            session.Execute("key Keypad2");
            session.Execute("key Tab");
            session.Execute("wait 0.3");

            // With the inventory open, its entry is green, the forge entry is gray and the skills
            // entry is white, and clicking the gray forge entry loads nothing.
            Assert.Equal(Color.green, GameSession.Find("MapInventoryButtonText").GetComponent<TMP_Text>().color);
            Assert.Equal(Color.gray, GameSession.Find("MapForgeButtonText").GetComponent<TMP_Text>().color);
            Assert.Equal(Color.white, GameSession.Find("MapSkillsButtonText").GetComponent<TMP_Text>().color);
            session.Execute("click MapForgeButton");
            Assert.False(Loaded(SceneControlManager.FORGE_ID));

            // The menu entry loads the pause scene beside the inventory, which stays loaded, and
            // closes the map.
            session.Execute("click MapMenuButton");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.PAUSE_ID));
            Assert.True(Loaded(SceneControlManager.INVENTORY_ID));
            Assert.False(Shown("Map"));

            session.Execute("key Tab");
            session.Execute("wait 0.3");
            Assert.True(Shown("Map"));
            // The tavern and formation entries load nothing here, while storage, unlocked above,
            // loads and takes the inventory's place.
            session.Execute("click MapTavernButton");
            Assert.False(Loaded(SceneControlManager.TAVERN_ID));
            session.Execute("click MapFormationButton");
            session.Execute("click MapStorageButton");
            session.Execute("wait 0.1");
            Assert.False(Loaded(SceneControlManager.FORMATION_ID));
            Assert.True(Loaded(SceneControlManager.STORAGE_ID));
            Assert.False(Loaded(SceneControlManager.INVENTORY_ID));

            // The bar keeps in step with the map's moves: it opens the inventory again, also after
            // the entrance.
            session.Execute("click InventoryTab");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.INVENTORY_ID));
            session.Execute("key Tab");
            session.Execute("wait 0.3");
            session.Execute("click MapEntranceButton");
            session.Execute("wait 0.1");
            // Going to the entrance puts the selection back on ItemCards.
            Assert.Equal(NavigationOption.ItemCards, Current);
            session.Execute("click InventoryTab");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.INVENTORY_ID));
        }

        [Fact]
        public void AClickRightAfterTheHallsKeyReachesTheStartedMapAndTheGamepadsHallButtonsDoNothingInTheRuneCircle()
        {
            GameSession session = Games.StartRun();
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            // No wait separates Tab from the click, so the click has to reach a map that has only
            // just started opening; the skills entry loads the rune circle scene.
            session.Execute("key Tab");
            session.Execute("click MapSkillsButton");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.RUNECIRCLE_ID));

            // The rune circle shows no halls to cycle through.
            session.Execute("press 15");
            // Buttons 15 and 16 leave the rune circle loaded and throw nothing.
            session.Execute("press 16");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.RUNECIRCLE_ID));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void TheMapStaysShutWhileTypingAndInTheEventSceneUnderAHall()
        {
            GameSession session = Games.StartRun();
            // While userIsTyping is set, Tab does not open the map; the flag is cleared again
            // before the following steps.
            MainManager.Instance.userIsTyping = true;
            session.Execute("key Tab");
            Assert.False(Shown("Map"));
            MainManager.Instance.userIsTyping = false;

            session.Execute("key Tab");
            session.Execute("wait 0.3");
            Assert.True(Shown("Map"));
            session.Execute("click MapInventoryButton");
            session.Execute("wait 0.1");
            Assert.True(Loaded(SceneControlManager.INVENTORY_ID));

            session.Execute("key Tab");
            session.Execute("wait 0.3");
            // Both the event scene and the inventory scene hold a map, so Find could return
            // either; the test collects every live MapFunctions and checks by build index that
            // only the inventory's map became active.
            MapFunctions[] maps = Runtime.LiveObjects().Select(go => go.GetComponent<MapFunctions>()).Where(m => m != null).ToArray();
            Assert.True(maps.Single(m => m.gameObject.scene.buildIndex == SceneControlManager.INVENTORY_ID).gameObject.activeSelf);
            Assert.False(maps.Single(m => m.gameObject.scene.buildIndex == SceneControlManager.EVENT_ID).gameObject.activeSelf);
        }

        [Fact]
        public void ADwarfsDetailsShowItsStatsTabsAndTooltipsCycleTheDwarvesAndRenameIt()
        {
            GameSession session = Games.StartRun();
            string[] names = MainManager.Instance.playerDwarfs.Select(d => d.name).ToArray();
            session.Execute("key Keypad2");
            session.Execute("wait 0.1");
            // InventoryDwarf1 opens the details of the first dwarf in playerDwarfs, whose name is
            // compared against the captured list.
            session.Execute("click InventoryDwarf1");

            Assert.Equal(names[0], Text("DwarfNameText"));
            // The stat text carries rich-text color tags, so the check includes the tag written
            // before the level value.
            Assert.Contains("level: <color=#5d95ffff>1", Text("MainStatsText"));
            Assert.Contains("critChance", Text("SecondaryStatsText"));
            // Hover can point at one word inside a text: hovering health shows its tooltip and
            // wraps the word in a mark tag, and leaving hides the tooltip object.
            session.Execute("hover MainStatsText health");
            Assert.Contains("health info", Text("TooltipInfoText"));
            Assert.Contains("<mark=", Text("MainStatsText"));
            session.Execute("leave MainStatsText");
            Assert.False(Shown("TooltipInfo"));

            // The overview tab hides DetailsPanel and shows the equipped items, the ultimate and
            // the passives; the history tab shows a growth text containing the string
            // GROWTH_TOTAL.
            session.Execute("click OverviewTab");
            Assert.False(Shown("DetailsPanel"));
            Assert.Contains("Recruit Spear", Text("MainHandSlotText"));
            Assert.Contains("Blade Dance", Text("UltimateName"));
            Assert.Equal("no passives", Text("PassivesText"));
            session.Execute("click HistoryTab");
            Assert.Contains("GROWTH_TOTAL", Text("GrowthStatsText"));

            // Next and previous step through playerDwarfs in order, so one of each lands back on
            // the first dwarf.
            session.Execute("click NextDwarfButton");
            Assert.Equal(names[1], Text("DwarfNameText"));
            session.Execute("click PrevDwarfButton");
            Assert.Equal(names[0], Text("DwarfNameText"));

            // The two-letter name Al is rejected and leaves the stored name unchanged, while the
            // five-letter Balin is accepted.
            session.Execute("click RenameButton");
            session.Execute("type RenameInput Al");
            session.Execute("click RenameOKButton");
            Assert.Equal(names[0], MainManager.Instance.playerDwarfs[0].name);
            session.Execute("click RenameButton");
            session.Execute("type RenameInput Balin");
            session.Execute("click RenameOKButton");
            Assert.Equal("Balin", Text("DwarfNameText"));
            // Confirming the name clears userIsTyping, which the map test above shows blocks the
            // Tab key while set.
            Assert.False(MainManager.Instance.userIsTyping);

            session.Execute("click CloseDetailsButton");
            Assert.False(Shown("DetailsPopout"));
            // Once the popout closes, the inventory list text begins with the new name.
            Assert.StartsWith("Balin", Text("InventoryDwarfText"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void NamesAreLimitedToNineCharactersWhereNamingIsLimitedAndClosingEndsTheInventoryGuide()
        {
            GameSession session = Games.StartNewClan();
            // With the language set to zh, the ten-letter Thorinsson is rejected, yet the single
            // letter B is accepted, unlike the two letters refused in the default language.
            LocalizationManager.Instance.language = "zh";
            session.Execute("key Tab");
            session.Execute("wait 0.3");
            session.Execute("click MapInventoryButton");
            session.Execute("wait 0.1");
            // In the tutorial clan the inventory shows its guide panel, which closing the details
            // removes further down.
            Assert.True(Shown("TutorialInfoPanelInventory"));
            session.Execute("click InventoryDwarf1");

            string name = Text("DwarfNameText");
            session.Execute("click RenameButton");
            session.Execute("type RenameInput Thorinsson");
            session.Execute("click RenameOKButton");
            Assert.Equal(name, Text("DwarfNameText"));
            session.Execute("click RenameButton");
            session.Execute("type RenameInput B");
            session.Execute("click RenameOKButton");
            Assert.Equal("B", Text("DwarfNameText"));

            session.Execute("click CloseDetailsButton");
            Assert.False(Shown("TutorialInfoPanelInventory"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void SettingsChangedInThePauseSceneAreSavedAndReadBackOnANewStart()
        {
            string dataDir = Games.NewDataDir();
            GameSession first = Games.StartRun(dataDir);
            first.Execute("click MenuTab");
            first.Execute("wait 0.1");
            // Sliders take a typed value: 0.003 shows as off and 0.374 as 37.
            first.Execute("type MusicSlider 0.003");
            first.Execute("type SoundSlider 0.374");
            first.Execute("click AutosellButton");
            first.Execute("click ScreenShakeButton");
            // The size and color buttons together select the large cursor with the color that
            // appears in its texture name.
            first.Execute("click CursorSizeButton");
            first.Execute("click CursorColorButton");
            first.Execute("click FpsButton");
            first.Execute("click ResolutionButton");
            Assert.Equal("off", Text("MusicValue"));
            Assert.Equal("37", Text("SoundValue"));
            Assert.Equal("on", Text("AutosellText"));
            Assert.Equal("Cursors/cursor_large_ffd740ff", Runtime.CursorTexture.name);
            Assert.Equal("2560 x 1440", Text("ResolutionText"));
            first.Execute("click SaveSettingsButton");
            // The screen width is checked after SaveSettingsButton, which the second start's
            // asserts depend on.
            Assert.Equal(2560, Screen.width);
            first.Quit();

            GameSession second = Games.StartRun(dataDir);
            // The cursor is already restored before the menu opens; each one-click toggle keeps
            // its state, and the single fps click leads to 120, also applied as the target frame
            // rate.
            Assert.Equal("Cursors/cursor_large_ffd740ff", Runtime.CursorTexture.name);
            second.Execute("click MenuTab");
            second.Execute("wait 0.1");
            Assert.Equal("off", Text("MusicValue"));
            Assert.Equal("on", Text("AutosellText"));
            Assert.Equal("off", Text("ScreenShakeText"));
            Assert.Equal("120", Text("FpsText"));
            Assert.Equal(120, Application.targetFrameRate);
        }

        [Fact]
        public void TheClanAndPauseHelpIconsShowTheirTextsOnHover()
        {
            GameSession session = Games.StartRun();
            // The clan scene is loaded additively by hand and the pause menu is opened over it, so
            // the help icons of both scenes are present at once.
            SceneManager.LoadScene(SceneControlManager.CLAN_ID, LoadSceneMode.Additive);
            session.Execute("click MenuTab");
            session.Execute("wait 0.1");

            session.Execute("hover SkillsInfoIcon");
            // The expected tooltip texts include raw strings such as ETERNAL_INFO and
            // BATTLE_PREPARATION_DESCRIPTION.
            Assert.Equal("skills info", Text("TooltipClanInfoText"));
            session.Execute("hover LeaderboardInfoIcon");
            Assert.Equal("leaderboard0 info", Text("TooltipClanInfoText"));
            session.Execute("hover EternalInfoIcon");
            Assert.Equal("ETERNAL_INFO", Text("TooltipClanInfoText"));
            session.Execute("leave EternalInfoIcon");
            Assert.False(Shown("TooltipClanInfo"));

            session.Execute("hover AutosellInfoIcon");
            // The autosell tooltip is expected to read, word for word, a hierarchy path to a text
            // object.
            Assert.Equal("MainMenu/Canvas/PopoutContainer/AutosellInfoPopout/Text (TMP)", Text("TooltipPauseMenuText"));
            session.Execute("hover BattlePreparationInfoIcon");
            Assert.Equal("BATTLE_PREPARATION_DESCRIPTION", Text("TooltipPauseMenuText"));
        }
    }
}
