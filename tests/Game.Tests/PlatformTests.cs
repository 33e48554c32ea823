/*
 * Checks behavior that depends on the platform and on the input device: focus in keyboard and
 * gamepad menus, the layout swap between gamepad and mouse, controller rumble in battle,
 * leaderboard scores at boot, DLC checks, Android and iOS starts with their canvas reference sizes
 * and save conflict dialogs, and a save game example. StartOn points GAME_DATA_DIR at a folder and
 * starts a session with a chosen runtime platform and screen size. Rumble is read from the first
 * joystick of player 0 through Rewired, whose recorded vibrations and stop count are compared
 * before and after a battle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Platforms.Handler;
using Platforms.Mobile;
using Platforms.Ui;
using Play;
using Rewired;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        /// <summary>
        /// The event system's current selection, null while nothing is focused.
        /// </summary>
        private static GameObject Selected => EventSystem.current.currentSelectedGameObject;

        /// <summary>
        /// The first joystick of player 0; its vibrations list and vibrationStops count record
        /// rumble calls.
        /// </summary>
        private static Joystick Pad => ReInput.players.GetPlayer(0).controllers.Joysticks[0];

        private static GameSession StartOn(RuntimePlatform platform, int width, int height, string dir = null)
        {
            // Unlike Games.Start, this neither reseeds UnityEngine.Random nor waits 0.1; it sets
            // the platform and screen size on the session before Start, so the boot sees them.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir ?? Games.NewDataDir());
            GameSession session = new GameSession { Platform = platform, ScreenSize = new Vector2Int(width, height) };
            session.Start();
            session.Execute("wait 0.2");
            return session;
        }

        [Fact]
        public void TheMenuTakesTheFocusWithItsFirstUsableEntryAndGivesItBackWhenItCloses()
        {
            GameSession session = Games.Start();
            // Setting blackMarketMode to Free before the run begins gives Buttons the free black
            // market entry that holds focus at the end.
            MainManager.Instance.blackMarketMode = MainManager.BlackMarketMode.Free;
            session.Execute("click DeclineTutorialButton");
            // The first UIVertical press focuses RerollButton; two presses with -1 and one without
            // end on ShopButton.
            session.Execute("press UIVertical");
            session.Execute("wait 0.1");
            Assert.Equal("RerollButton", Selected.name);
            session.Execute("press UIVertical -1");
            session.Execute("press UIVertical -1");
            session.Execute("press UIVertical");
            Assert.Equal("ShopButton", Selected.name);

            // Button 2 opens the pause scene with MusicSlider focused, while RerollButton below is
            // listed as not interactable.
            session.Execute("press 2");
            session.Execute("wait 0.2");
            Assert.Equal("MusicSlider", Selected.name);
            Assert.Contains("RerollButton [button, not interactable]", session.Execute("show Buttons"));
            session.Execute("press UIVertical -1");
            Assert.Equal("SoundSlider", Selected.name);
            session.Execute("press UIVertical");
            session.Execute("press UIVertical");
            Assert.Contains("SaveSettingsButton [button] [selected]", session.Execute("show SettingsWindow"));

            // Button 16 closes the pause scene, and focus returns to the black market entry in
            // Buttons.
            session.Execute("press 16");
            session.Execute("wait 0.2");
            Assert.False(SceneManager.GetSceneByBuildIndex(SceneControlManager.PAUSE_ID).isLoaded);
            Assert.Contains("black_market_free] [button] [selected]", session.Execute("show Buttons"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void TheGamepadMovesTheButtonsAndHidesTheNavigationBarAndTheMouseRestoresThem()
        {
            GameSession session = Games.StartRun();
            Transform buttons = GameSession.Find("Buttons").transform;
            RectTransform bar = (RectTransform)GameSession.Find("NavigationPanel").transform;
            // Positions are captured in mouse mode; a gamepad press moves Buttons down by 150
            // local units, shows ControllerHints, pushes the bar more than half a screen height
            // below its mouse position and removes MenuTab.
            Vector3 mouseButtons = buttons.localPosition;
            Vector2 mouseBar = bar.anchoredPosition;
            Assert.Null(GameSession.Find("ControllerHints"));

            session.Execute("press UIVertical");
            session.Execute("wait 0.1");
            Assert.Equal(mouseButtons + new Vector3(0f, -150f, 0f), buttons.localPosition);
            Assert.NotNull(GameSession.Find("ControllerHints"));
            Assert.True(bar.anchoredPosition.y < mouseBar.y - Screen.height / 2);
            Assert.Null(GameSession.Find("MenuTab"));

            // A click returns the scheme to Mouse and must restore each captured position exactly
            // and hide the hints again.
            session.Execute("click Buttons");
            session.Execute("wait 0.1");
            Assert.Equal(EControlScheme.Mouse, MainManager.CurrentControlScheme);
            Assert.Equal(mouseButtons, buttons.localPosition);
            Assert.Null(GameSession.Find("ControllerHints"));
            Assert.Equal(mouseBar, bar.anchoredPosition);
            Assert.NotNull(GameSession.Find("MenuTab"));
        }

        // A battle of a clan that hits hard and nearly always critically, fought to its end or
        // to the first rumble; settings are changed at the title first.
        private static GameSession CriticalBattle(Action<SaveDataManager.PlayerSettings> settings = null)
        {
            GameSession session = Games.Start();
            settings?.Invoke(SaveDataManager.Instance.playerSettings);
            foreach (Dwarf dwarf in MainManager.Instance.playerDwarfs)
            {
                // Each dwarf gets 300 stamina, 300 strength and 1000 dexterity at the title,
                // before the run begins.
                dwarf.GrantStatGrowth(new Dictionary<MainStat, int> { { MainStat.Stamina, 300 }, { MainStat.Strength, 300 }, { MainStat.Dexterity, 1000 } });
            }
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            // Waits one second at a time for at most 60 steps, stopping early at the first
            // recorded vibration or once the active scene is no longer BattleScene, so the session
            // ends either mid-battle with a rumble or after the battle.
            for (int i = 0; i < 60 && Pad.vibrations.Count == 0 && SceneManager.GetActiveScene().name == "BattleScene"; i++)
            {
                session.Execute("wait 1");
            }
            return session;
        }

        [Fact]
        public void ACriticalHitRumblesBothMotorsWithItsStrengthAndLeavingTheBattleStopsThem()
        {
            GameSession session = CriticalBattle();

            // The first two vibrations go to motors 0 then 1, and every recorded one has level
            // 0.05 for 0.2 seconds.
            Assert.Equal(new[] { 0, 1 }, Pad.vibrations.Take(2).Select(v => v.motorIndex));
            Assert.All(Pad.vibrations, v => Assert.Equal((0.05f, 0.2f), (v.motorLevel, v.duration)));
            // The stop count is taken before leaving, so loading the event scene must raise it.
            int stops = Pad.vibrationStops;
            SceneManager.LoadScene(SceneControlManager.EVENT_ID);
            session.Execute("wait 0.1");
            Assert.True(Pad.vibrationStops > stops);
        }

        [Fact]
        public void RumbleIsOffWithTheSettingOffOrTheManualCamera()
        {
            // With rumble off, or with the manual camera, the battle runs on to ResultScene
            // without a single vibration recorded.
            CriticalBattle(settings => settings.controllerRumble = "off");
            Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
            Assert.Empty(Pad.vibrations);

            CriticalBattle(settings => settings.cameraMode = "manual");
            Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
            Assert.Empty(Pad.vibrations);
        }

        [Fact]
        public void WithTheMouseALayerSelectsNoFirstButtonAndTheButtonsBelowTheMenuStayClickable()
        {
            GameSession session = Games.StartRun();
            session.Execute("wait 0.2");
            Assert.Null(Selected);
            session.Execute("click MenuTab");
            session.Execute("wait 0.2");
            // Carriage returns are removed so the newline right after [button] matches on any line
            // ending; it rules out the not-interactable suffix that the gamepad menu shows.
            Assert.Contains("RerollButton [button]\n", session.Execute("show Buttons").Replace("\r", ""));
        }

        [Fact]
        public void BootKeepsTheHigherLocalScoreOnlineAndTheLeaderboardShowsIt()
        {
            string dir = Games.NewDataDir();
            GameSession first = Games.Start(dir);
            // A local highscore of 420 on board 0 is saved in the first session; after the next
            // boot and a 0.5 second wait, board 0's threshold is 420 while board 1 keeps 10.
            SaveDataManager.Instance.SaveHighscoreLocal(0, 420);
            first.Quit();

            GameSession session = Games.Start(dir);
            session.Execute("wait 0.5");
            Assert.Equal(420, SteamHandler.leaderboardEntryThresholds[0]);
            Assert.Equal(10, SteamHandler.leaderboardEntryThresholds[1]);

            SceneManager.LoadScene(SceneControlManager.CLAN_ID, LoadSceneMode.Additive);
            session.Execute("wait 0.1");
            Assert.Null(GameSession.Find("HighscoreText"));
            session.Execute("click LeaderboardButton");
            session.Execute("wait 0.1");
            Assert.Null(GameSession.Find("ClanBanner"));
            // Each row holds the rank, the user name inside noparse so it is not read as rich
            // text, and the score, at fixed indents.
            Assert.Contains("1.<indent=80><noparse>" + Environment.UserName + "</noparse><indent=350>420", Text("HighscoreText"));
        }

        [Fact]
        public void WithLeaderboardsOffTheOpenedLeaderboardIsNotTakenForTheBootsScoreCheck()
        {
            string dir = Games.NewDataDir();
            GameSession first = Games.StartRun(dir);
            SaveDataManager.Instance.SaveHighscoreLocal(0, 420);
            first.Execute("click MenuTab");
            first.Execute("wait 0.1");
            // This click plus saving turns leaderboards off for the next boot; opening the
            // leaderboard then logs no upload attempt and board 0 keeps 10 rather than the local
            // 420.
            first.Execute("click LeaderboardsButton");
            first.Execute("click SaveSettingsButton");
            first.Quit();

            GameSession session = Games.Start(dir);
            session.Execute("click ClanButton");
            session.Execute("wait 0.1");
            string log = session.Execute("click LeaderboardButton") + session.Execute("wait 0.1");
            Assert.DoesNotContain("Can't upload", log);
            Assert.Equal(10, SteamHandler.leaderboardEntryThresholds[0]);
        }

        [Fact]
        public void TheSupporterPackIsOffUntilATestInstallsIt()
        {
            string dir = Games.NewDataDir();
            GameSession first = Games.Start(dir);
            // The first start reports no playtest and both DLC checks off, and saves progress
            // before quitting.
            Assert.False(MainManager.IS_PLAYTEST);
            Assert.False(MainManager.Instance.IsBeardDLCEnabled());
            Assert.False(MainManager.Instance.IsWyvernHatchlingDLCEnabled());
            SaveDataManager.Instance.SaveProgress(true);
            first.Quit();

            // The saved clan loads without asking Steam, so the switch lands before the first ask.
            GameSession session = Games.Start(dir);
            // Marking this id installed turns both checks on, and confirming the tutorial
            // afterwards must still throw nothing.
            Steam.SetDlcInstalled(4190650, true);
            Assert.True(MainManager.Instance.IsBeardDLCEnabled());
            Assert.True(MainManager.Instance.IsWyvernHatchlingDLCEnabled());
            session.Execute("click ConfirmTutorialButton");
            Assert.Empty(Runtime.Exceptions);
        }

        private static MobileSaveGameConflictResolver.SaveGameEntry Entry(int level)
        {
            // Only the level is set in the metadata, so a callback's level tells which entry it
            // received.
            return new MobileSaveGameConflictResolver.SaveGameEntry { _metaData = new MobileSaveGameMetadata { level = level } };
        }

        [Fact]
        public void AnAndroidStartTouchesWithTheWideReferenceAndResolvesSaveConflictsOneByOne()
        {
            // A 2400x1080 Android screen gives the Touch scheme and a 1056x480 canvas reference;
            // after switching to 1920x1080 the reference is 960x440.
            GameSession session = StartOn(RuntimePlatform.Android, 2400, 1080);
            Assert.IsType<AndroidHandler>(MainManager.PlatformHandler);
            Assert.Equal(Common.EControlScheme.Touch, MainManager.CurrentControlScheme);
            Assert.Contains("Canvas [reference 1056x480]", session.Execute("show Canvas"));
            Screen.SetResolution(1920, 1080, true);
            session.Execute("wait 0.1");
            Assert.Contains("Canvas [reference 960x440]", session.Execute("show Canvas"));

            List<int> chosen = new List<int>();
            // Two conflicts are queued at once: the dialog shows the first pair with 14 on the
            // cloud side, and choosing cloud reports 14 before the second pair appears, where
            // choosing local reports 3.
            MobileSaveGameConflictResolver.RequestConflictResolve(Entry(12), Entry(14), entry => chosen.Add(((MobileSaveGameMetadata)entry._metaData).level));
            MobileSaveGameConflictResolver.RequestConflictResolve(Entry(3), Entry(5), entry => chosen.Add(((MobileSaveGameMetadata)entry._metaData).level));
            session.Execute("wait 0.1");
            Assert.StartsWith("Level 14, 0 gold", Text("CloudSaveButtonDescription"));
            session.Execute("click CloudSaveButton");
            Assert.StartsWith("Level 3, 0 gold", Text("LocalSaveButtonDescription"));
            session.Execute("click LocalSaveButton");
            Assert.Equal(new[] { 14, 3 }, chosen);
            Assert.Null(GameSession.Find("SaveConflictDialog"));
        }

        [Fact]
        public void ConflictsRaisedBeforeTheGameHasStartedWaitForItInTheirOrder()
        {
            GameSession session = StartOn(RuntimePlatform.Android, 2400, 1080);
            // With gameHasStarted false the queued requests show no dialog even after 0.3 seconds;
            // once it is set, two local choices report 1 then 2, in the order of the requests.
            MainManager.Instance.gameHasStarted = false;
            List<int> chosen = new List<int>();
            MobileSaveGameConflictResolver.RequestConflictResolve(Entry(1), Entry(10), entry => chosen.Add(((MobileSaveGameMetadata)entry._metaData).level));
            MobileSaveGameConflictResolver.RequestConflictResolve(Entry(2), Entry(20), entry => chosen.Add(((MobileSaveGameMetadata)entry._metaData).level));
            session.Execute("wait 0.3");
            Assert.Null(GameSession.Find("SaveConflictDialog"));

            MainManager.Instance.gameHasStarted = true;
            session.Execute("wait 0.2");
            session.Execute("click LocalSaveButton");
            session.Execute("click LocalSaveButton");
            Assert.Equal(new[] { 1, 2 }, chosen);
        }

        [Fact]
        public void AnAndroidStartWhoseCloudCopyDiffersShowsBothAndTheChosenCloudClanLoads()
        {
            string dir = Games.NewDataDir();
            string local = Path.Combine(dir, "progress.json");
            GameSession first = StartOn(RuntimePlatform.Android, 2400, 1080, dir);
            first.Execute("click DeclineTutorialButton");
            first.Execute("click ItemCard1");
            string localGold = Text("GoldText");
            // The local save is copied after the first item card and put back over the newer save
            // after quitting, so the local file is older than the cloud copy, which later shows
            // the second card's gold.
            File.Copy(local, local + ".older");
            first.Execute("click ItemCard2");
            string cloudGold = Text("GoldText");
            first.Quit();
            File.Copy(local + ".older", local, true);

            GameSession session = StartOn(RuntimePlatform.Android, 2400, 1080, dir);
            // Both descriptions start with the level, the gold and a saved line, and choosing
            // cloud loads the clan with the later gold.
            Assert.StartsWith("Level 1, " + localGold + " gold\nsaved ", Text("LocalSaveButtonDescription"));
            Assert.StartsWith("Level 1, " + cloudGold + " gold\nsaved ", Text("CloudSaveButtonDescription"));
            session.Execute("click CloudSaveButton");
            session.Execute("click DeclineTutorialButton");
            Assert.Equal(cloudGold, Text("GoldText"));
            session.Quit();

            // With the local save gone, the cloud copy comes back without asking.
            File.Delete(local);
            StartOn(RuntimePlatform.Android, 2400, 1080, dir);
            Assert.Null(GameSession.Find("SaveConflictDialog"));
            // The local file is written byte for byte from the cloud copy.
            Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "cloud", "progress.json")), File.ReadAllBytes(local));
        }

        [Fact]
        public void APhoneOfFourToThreeKeepsTheDefaultReferenceAndItsTouchIconsTakeTheHiddenBarsPlaceAndShowsTheSystemLeaderboard()
        {
            // A 1024x768 iPhone start keeps the 960x540 reference, and its leaderboard button only
            // logs that the system shows the board, opening no highscore panel.
            GameSession session = StartOn(RuntimePlatform.IPhonePlayer, 1024, 768);
            Assert.IsType<IosHandler>(MainManager.PlatformHandler);
            Assert.Contains("Canvas [reference 960x540]", session.Execute("show Canvas"));

            session.Execute("click ClanButton");
            session.Execute("wait 0.1");
            Assert.Contains("log: The leaderboard is shown by the system's game service.", session.Execute("click LeaderboardButton"));
            Assert.Null(GameSession.Find("HighscorePanel"));

            session.Execute("click DeclineTutorialButton");
            // In the event scene the navigation panel is transparent and a touch icon opens the
            // recruit cards in place of the tab.
            Assert.Contains("NavigationPanel [transparent]", session.Execute("show EventCanvas"));
            session.Execute("click RecruitCardsTouchIcon");
            Assert.NotNull(GameSession.Find("RecruitCard1"));

            // A Linux start at the same wide size as the Android tests keeps 960x540 and the Mouse
            // scheme, so the 1056x480 reference does not follow from the screen shape alone.
            GameSession desktop = StartOn(RuntimePlatform.LinuxPlayer, 2400, 1080);
            Assert.Contains("Canvas [reference 960x540]", desktop.Execute("show Canvas"));
            Assert.Equal(Common.EControlScheme.Mouse, MainManager.CurrentControlScheme);
        }

        [Fact]
        public void TheSaveGameExampleKeepsTheStretchAndTurnOfItsTargetAcrossStarts()
        {
            string dir = Games.NewDataDir();
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            GameSession first = new GameSession { SaveGameExample = true };
            first.Start();
            // Two RightArrow presses and one UpArrow leave the target at scale 3x2 turned 2, and
            // the second start on the same folder shows that state without any input.
            first.Execute("key RightArrow");
            first.Execute("key RightArrow");
            first.Execute("key UpArrow");
            Assert.Contains("Target [scale 3x2, turned 2]", first.Execute("show Target"));
            first.Quit();

            GameSession second = new GameSession { SaveGameExample = true };
            second.Start();
            Assert.Contains("Target [scale 3x2, turned 2]", second.Execute("show Target"));
        }
    }
}
