/*
 * Drives full game starts through GameSession and checks what the boot and the title scene leave
 * behind: the platform handler and display settings, the clan a confirmed tutorial creates, how a
 * new clan takes the title's mode and endless choices while a saved clan keeps its own, and
 * progress and settings that survive a restart. Each test begins with Games.Start, which points
 * GAME_DATA_DIR at a fresh folder unless one is passed in, so a test that needs a second start
 * hands it the folder of the first. Sessions are steered by text commands such as click, press,
 * wait and show, and some asserts search the text these commands return.
 */
using System.IO;
using System.Linq;
using Common;
using Platforms.Handler;
using Play;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class FoundationTests
    {
        [Fact]
        public void BootPicksTheSteamHandlerAndAppliesTheDefaultSettings()
        {
            GameSession session = Games.Start();

            // With no platform set on the session, the boot ends in the title scene with the Steam
            // handler initialized and Linux as the current platform.
            Assert.Equal("TitleScene", SceneManager.GetActiveScene().name);
            Assert.IsType<SteamHandler>(MainManager.PlatformHandler);
            Assert.True(MainManager.PlatformHandler.Initialized);
            Assert.Equal(EPlatform.Linux, MainManager.CurrentPlatform);
            // A freshly constructed PlayerSettings holds the defaults, so its fps is the frame
            // rate the boot is expected to apply.
            SaveDataManager.PlayerSettings defaults = new SaveDataManager.PlayerSettings();
            Assert.Equal(defaults.fps, Application.targetFrameRate);
            Assert.Equal(1, QualitySettings.vSyncCount);
            Assert.Equal(EControlScheme.Mouse, MainManager.CurrentControlScheme);

            // The scheme starts as Mouse, and pressing the MoveHorizontal action followed by a
            // short wait must switch it to Gamepad.
            session.Execute("press MoveHorizontal");
            session.Execute("wait 0.1");
            Assert.Equal(EControlScheme.Gamepad, MainManager.CurrentControlScheme);
            // Joining the collected exceptions into the failure message shows all of them when the
            // list is not empty.
            Assert.True(Runtime.Exceptions.Count == 0, string.Join("\n", Runtime.Exceptions));
        }

        [Fact]
        public void ConfirmingTheTutorialStartsANewClanInTheEventScene()
        {
            GameSession session = Games.Start();
            // show lists a subtree with each object's kind in brackets, so the confirm button must
            // be listed as a button before it is clicked.
            string output = session.Execute("show TutorialPopout");
            Assert.Contains("ConfirmTutorialButton [button]", output);

            session.Execute("click ConfirmTutorialButton");
            Assert.Contains("EventScene (active)", session.Execute("scene"));

            MainManager main = MainManager.Instance;
            // The tutorial clan starts at level 1 with 500 gold in the forest biome at shop tier
            // 1, with two dwarfs that each hold a Recruit Spear, no mythril of any kind and three
            // card-state lists of three entries each.
            Assert.Equal(1, (int)main.level);
            Assert.Equal(500, main.GetCurrentGold());
            Assert.Equal(MainManager.Biome.Forest, main.GetBiome());
            Assert.Equal(1, (int)main.shopTier);
            Assert.True(main.IsTutorial());
            Assert.Equal(2, main.playerDwarfs.Count);
            Assert.All(main.playerDwarfs, dwarf => Assert.Contains(dwarf.items.Values, item => item != null && item.title == "Recruit Spear"));
            // Sorting the keys makes the check independent of the dictionary's enumeration order.
            Assert.Equal(new[] { 1, 2, 3 }, main.lockedItems.Keys.OrderBy(k => k));
            Assert.All(main.mythrilAmount.Values, amount => Assert.Equal(0, amount));
            Assert.Equal(3, main.cardStates.Count);
            Assert.All(main.cardStates.Values, states => Assert.Equal(3, states.Count));
            Assert.True(Runtime.Exceptions.Count == 0, string.Join("\n", Runtime.Exceptions));
        }

        [Fact]
        public void ANewClanTakesTheTitlesModeAndEndlessWhileASavedClanKeepsItsOwn()
        {
            // Both starts share this folder, so the second reads what the first saved.
            string dataDir = Games.NewDataDir();
            GameSession first = Games.Start(dataDir);
            first.Execute("click ModeButton");
            first.Execute("click EndlessButton");
            // The show output is matched with its exact indentation and newlines, so any change to
            // the canvas layout also breaks this string.
            Assert.Contains("ModeButton [button]\n    ButtonText (TMP) \"Death\"\n  EndlessButton [button]\n    ButtonText (TMP) \"on\"", first.Execute("show Canvas"));
            first.Execute("click DeclineTutorialButton");
            first.Execute("click BattleCardsTab");
            Assert.NotNull(GameSession.Find("BattleCard1Endless"));
            first.Execute("click BattleCard1");
            first.Execute("wait 3");
            Assert.NotEmpty(GameSession.Find("EternalWaves").GetComponentsInChildren<DwarfStats>());
            // The save file is read as plain text, so these asserts depend on its JSON formatting,
            // including the space after each colon.
            string progress = File.ReadAllText(Path.Combine(dataDir, "progress.json"));
            Assert.Contains("\"mode\": \"Death\"", progress);
            Assert.Contains("\"battleMode\": 1", progress);
            first.Quit();

            GameSession second = Games.Start(dataDir);
            second.Execute("click ModeButton");
            second.Execute("click EndlessButton");
            second.Execute("click DeclineTutorialButton");
            // The title's buttons are clicked again, but the reloaded clan must still report the
            // Death mode and the Eternal battle mode saved by the first start.
            Assert.Equal("Death", SaveDataManager.Instance.GetModeForClan());
            Assert.Equal(MainManager.BattleMode.Eternal, MainManager.Instance.battleMode);
        }

        [Fact]
        public void SavedProgressAndSettingsComeBackOnTheNextStart()
        {
            string dataDir = Games.NewDataDir();
            GameSession first = Games.StartNewClan(dataDir);
            MainManager.Instance.AddGold(123);
            SaveDataManager.Instance.playerSettings.fps = 144;
            // Gold and fps are changed after the new clan exists, and both saves are called by
            // hand before quitting, so the second start has these values to read back.
            SaveDataManager.Instance.SaveProgress(false);
            SaveDataManager.Instance.SavePlayerSettings(false);
            // The names are captured in order so the reloaded dwarfs can be compared one by one.
            string[] names = MainManager.Instance.playerDwarfs.Select(d => d.name).ToArray();
            first.Quit();
            Assert.True(File.Exists(Path.Combine(dataDir, "progress.json")));

            GameSession second = Games.Start(dataDir);
            second.Execute("click DeclineTutorialButton");

            Assert.Contains("EventScene (active)", second.Execute("scene"));
            Assert.Equal(names, MainManager.Instance.playerDwarfs.Select(d => d.name).ToArray());
            // 623 is the 500 gold a confirmed tutorial clan starts with plus the 123 added above.
            Assert.Equal(623, MainManager.Instance.GetCurrentGold());
            Assert.Equal(1, (int)MainManager.Instance.level);
            Assert.Equal(144, Application.targetFrameRate);
            Assert.Contains(MainManager.Instance.playerDwarfs[0].items.Values, item => item != null && item.title == "Recruit Helmet");
        }
    }
}
