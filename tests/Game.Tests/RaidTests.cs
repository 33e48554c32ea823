/*
 * Drives a game session through text commands to check the raid hall and the endless battle.
 * OpenRaidView starts a game, unlocks the raid hall in the global save data, lets each test adjust
 * MainManager.Instance before the tutorial is declined, and opens the raid tab. Archers equips
 * every player dwarf with a short bow and grows two stats. WaitFor advances the session one second
 * at a time until a condition holds or the budget runs out. The tests click bosses, wait for the
 * result scene and check raid level, rewards and shown panels, each ending with no recorded
 * runtime exceptions.
 */
using System;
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
    public class RaidTests
    {
        // A run whose clan prepare changes at the title, with the raid hall open, in the raid view.
        private static GameSession OpenRaidView(Action<MainManager> prepare)
        {
            // Each call starts a fresh session. The prepare callback runs after the hall is
            // unlocked and before the tutorial is declined, so level and raid changes are in place
            // before the raid tab is clicked.
            GameSession session = Games.Start();
            // The hall is unlocked in the global save data of the session just started, before any
            // view is opened.
            SaveDataManager.Instance.globalData.unlockedHalls.Add("raid");
            prepare(MainManager.Instance);
            session.Execute("click DeclineTutorialButton");
            session.Execute("click RaidTab");
            return session;
        }

        // Archers of the given stamina and dexterity: they shoot from afar, out of reach of the
        // knockback of the bosses' blows.
        private static void Archers(MainManager mainManager, int stamina, int dexterity)
        {
            // Every dwarf in the clan gets the same bow and the same growth, so all of them fight
            // as archers.
            foreach (Dwarf dwarf in mainManager.playerDwarfs)
            {
                dwarf.GiveItem(ItemHelpers.Instance.GetItem("Short Bow", "normal", true));
                // Only stamina and dexterity are in the growth dictionary; no other stat is
                // granted growth here.
                dwarf.GrantStatGrowth(new Dictionary<MainStat, int> { { MainStat.Stamina, stamina }, { MainStat.Dexterity, dexterity } });
            }
        }

        private static bool WaitFor(GameSession session, Func<bool> done, int seconds = 150)
        {
            // done is checked before each wait, so a condition that already holds costs no time,
            // and at most seconds one-second waits run. With the default of 150, a battle that has
            // not reached the goal after 150 simulated seconds makes WaitFor return false.
            for (int i = 0; i < seconds && !done(); i++)
            {
                session.Execute("wait 1");
            }
            // done is evaluated once more after the loop, so a condition that became true on the
            // last wait still counts.
            return done();
        }

        /// <summary>
        /// Looks up a shown object by name and reads its TextMeshPro text; if Find returns null,
        /// the call on it throws instead of giving an empty string.
        /// </summary>
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        [Fact]
        public void TheBossPanelPreviewsTheRaidsAndShowsTheAvailableBoss()
        {
            // At level 30 the raid is shown but locked: the card appears without its info, and
            // clicking the boss answers with the 50-victories message.
            GameSession session = OpenRaidView(mainManager => mainManager.level = 30);
            string shown = session.Execute("show RaidView");
            Assert.Contains("RaidUnavailableText", shown);
            Assert.Contains("TrollCaveCard", shown);
            Assert.DoesNotContain("TrollCaveInfo", shown);
            Assert.Contains("INFO_MESSAGE_REACH_50_VICTORIES", session.Execute("click TrollCaveBoss"));
            Assert.Empty(Runtime.Exceptions);

            // A second session at level 51 makes the troll cave available, with the warning text
            // and its reward shown.
            session = OpenRaidView(mainManager => mainManager.level = 51);
            shown = session.Execute("show RaidView");
            Assert.Contains("RaidWarningText", shown);
            Assert.Contains("BossPanel [sprite cards/card_backgrounds_260_2]", shown);
            Assert.Contains("TrollCaveReward", shown);
            // NextBossButton moves the panel to the next raid, which is previewed but refuses a
            // challenge. PrevBossButton returns to the troll cave so the hovers below land on its
            // parts.
            session.Execute("click NextBossButton");
            shown = session.Execute("show RaidView");
            Assert.Contains("TrollMountainCard", shown);
            Assert.DoesNotContain("TrollMountainInfo", shown);
            Assert.Contains("BossPanel [sprite cards/card_backgrounds_260_1]", shown);
            Assert.Contains("INFO_MESSAGE_CANNOT_CHALLENGE_RAID", session.Execute("click TrollMountainBoss"));
            session.Execute("click PrevBossButton");

            // Each hover fills a tooltip, and the tooltip's text object is then read back by name.
            session.Execute("hover TrollCaveBoss");
            Assert.Contains("Cave Troll", Text("TooltipTitle"));
            session.Execute("hover TrollCaveBattlecry");
            Assert.Contains("each dwarf is feared with a <color=#40c4ffff>25</color>% chance", Text("TooltipRaidInfoText"));
            session.Execute("hover TrollCaveReward");
            Assert.Contains("Trolltooth Necklace", Text("TooltipItemTitle"));
            Assert.Empty(Runtime.Exceptions);
        }
    
        /// <summary>
        /// A battle counts as over once the active Unity scene is the result scene; used as a
        /// WaitFor condition.
        /// </summary>
        private static bool InResults() => SceneManager.GetActiveScene().name == "ResultScene";

        [Fact]
        public void AWonTrollRaidRaisesTheRaidLevelAndPaysItsRewards()
        {
            // Archers at 300 stamina and 300 dexterity, so the clan wins the cave raid.
            GameSession session = OpenRaidView(mainManager =>
            {
                mainManager.level = 51;
                Archers(mainManager, 300, 300);
            });
            MainManager main = MainManager.Instance;

            // The half-second wait lets the battle start before the battle type and the enemy team
            // are checked.
            session.Execute("click TrollCaveBoss");
            session.Execute("wait 0.5");
            Assert.Equal(MainManager.BattleType.RaidTroll, main.battleType);
            Assert.Contains("Cave Troll [hp 7600/7600]", session.Execute("show EnemyTeam"));
            Assert.IsType<TrollCombat>(GameSession.Find("EnemyTeam").GetComponentInChildren<DwarfCombat>());
            // Waits up to the default 150 seconds for the battle to end.
            Assert.True(WaitFor(session, InResults));

            // A win moves the raid level from 0 to 1, leaves the clan level at 51 and makes raid 2
            // the available one. The experience equals the troll's exp exactly.
            Assert.Equal(1, (int)main.raidLevel);
            Assert.Equal(51, (int)main.level);
            Assert.Equal(2, main.GetAvailableRaid());
            Assert.Equal(EnemyDatabase.TrollInfo.exp, main.totalBattleStats["exp"]);
            string shown = session.Execute("show ResultCanvas");
            // The gem count is compared with GetGemReward, not with a fixed number.
            Assert.Contains("GemsRewardText \"x" + main.GetGemReward() + "\"", shown);
            Assert.Contains("Potion of Traits", shown);
            Assert.Contains("Trolltooth Necklace", shown);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void TheRaidResetStepsBackFromTheVictoryOnlyInAFreeBlackMarket()
        {
            // Raid level 10 with a free black market: the raid view shows the victory panel
            // instead of any boss panel.
            GameSession session = OpenRaidView(mainManager =>
            {
                mainManager.level = 60;
                mainManager.raidLevel = 10;
                mainManager.blackMarketMode = MainManager.BlackMarketMode.Free;
            });
            string shown = session.Execute("show RaidView");
            // The trailing space keeps this match from being satisfied by RaidVictoryText alone.
            Assert.Contains("RaidVictory ", shown);
            Assert.Contains("RaidVictoryText", shown);
            Assert.DoesNotContain("BossPanel", shown);

            // Resetting steps the raid level back by one, from 10 to 9, and brings back the demon
            // forge boss.
            session.Execute("click IconResetRaid");
            shown = session.Execute("show RaidView");
            Assert.Equal(9, (int)MainManager.Instance.raidLevel);
            Assert.DoesNotContain("RaidVictory ", shown);
            Assert.Contains("DemonForgeReward", shown);

            // The back button closes the raid view and returns to the item deck.
            session.Execute("click RaidBackButton");
            Assert.Null(GameSession.Find("RaidView"));
            Assert.NotNull(GameSession.Find("ItemDeck"));

            // Without the free black market, the reset icon is not shown even at raid level 10.
            session = OpenRaidView(mainManager => mainManager.raidLevel = 10);
            Assert.Null(GameSession.Find("IconResetRaid"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void AnEndlessBattleRisesThroughLevelsUntilTheClanFalls()
        {
            // Starts without OpenRaidView. The endless button is clicked before the tutorial is
            // declined, and the archers get 40 stamina and 120 dexterity.
            GameSession session = Games.Start();
            MainManager main = MainManager.Instance;
            session.Execute("click EndlessButton");
            Archers(main, 40, 120);
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            Assert.Equal(MainManager.BattleType.Endless, main.battleType);
            // Holds the battle's wave deployer so its current level can be read as the battle goes
            // on.
            DeployEternal waves = BattleManager.Instance.deployEternal;

            // The increase button appears within 90 seconds at level 1. Clicking it raises the
            // level to 2 and hides the button.
            Assert.True(WaitFor(session, () => GameSession.Find("BattleIncreaseButton") != null, 90));
            Assert.Equal(1, waves.GetCurrentLevel());
            session.Execute("click BattleIncreaseButton");
            Assert.Equal(2, waves.GetCurrentLevel());
            Assert.Null(GameSession.Find("BattleIncreaseButton"));

            // Sets the _autoprogression field on the battle manager by name, so level 3 is reached
            // without another click.
            Build.Set(BattleManager.Instance, "_autoprogression", true);
            Assert.True(WaitFor(session, () => waves.GetCurrentLevel() == 3, 60));

            // The clan then falls within 600 seconds. levelIncreaseFromEndless must be one less
            // than the clan level: ending at level 5 records 4.
            Assert.True(WaitFor(session, InResults, 600));
            Assert.True(main.level >= 3);
            Assert.Equal(main.level - 1, (int)main.levelIncreaseFromEndless);
            Assert.Empty(Runtime.Exceptions);
        }

        [Theory]
        [InlineData(3, "SpiderBlackBoss", MainManager.BattleType.RaidSpider)]
        [InlineData(8, "DragonStormBoss", MainManager.BattleType.RaidDragon)]
        [InlineData(9, "DemonForgeBoss", MainManager.BattleType.RaidDemon)]
        public void SpidersDragonsAndDemonsFightWithTheirOwnAbilities(int raidLevel, string boss, MainManager.BattleType battleType)
        {
            // Each case sets the raid level so that the matching boss can be clicked by name at
            // level 51.
            GameSession session = OpenRaidView(mainManager =>
            {
                mainManager.level = 51;
                mainManager.raidLevel = raidLevel;
                // Sturdy but gentle archers, so the boss lives to use its ability.
                Archers(mainManager, 300, 50);
            });
            session.Execute("click " + boss);
            session.Execute("wait 0.5");
            Assert.Equal(battleType, MainManager.Instance.battleType);
            // Takes the first combat component in the enemy team. The switch below picks the
            // damage field of its subclass and throws with the type name for any other type.
            DwarfCombat enemy = GameSession.Find("EnemyTeam").GetComponentInChildren<DwarfCombat>();

            // The spider's bites poison; the dragon and the demon cast their ultimates.
            Func<float> abilityDamage = enemy switch
            {
                SpiderCombat spider => () => spider.poisonFangsDamage,
                DragonCombat dragon => () => dragon.ultimateDamage,
                DemonCombat demon => () => demon.ultimateDamage,
                _ => throw new InvalidOperationException(enemy.GetType().Name)
            };
            // The chosen getter is read each second, for up to 60 seconds, until the boss's
            // ability has done any damage.
            Assert.True(WaitFor(session, () => abilityDamage() > 0, 60));
            // Only the dragon also has its body animation subclass checked.
            if (enemy is DragonCombat)
            {
                Assert.IsType<BodyAnimationDragon>(enemy.GetComponentInChildren<BodyAnimation>());
            }
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void ALostRaidKeepsTheRaidLevelAndPaysNothing()
        {
            // Level 51 with no stat growth, so the clan loses the cave raid.
            GameSession session = OpenRaidView(mainManager => mainManager.level = 51);
            session.Execute("click TrollCaveBoss");

            Assert.True(WaitFor(session, InResults));
            // A loss leaves raid level 0 and exp 0, shows no potion in the results, and keeps raid
            // 1 as the available one.
            Assert.Equal(0, (int)MainManager.Instance.raidLevel);
            Assert.Equal(0, MainManager.Instance.totalBattleStats["exp"]);
            Assert.DoesNotContain("Potion of Traits", session.Execute("show ResultCanvas"));
            Assert.Equal(1, MainManager.Instance.GetAvailableRaid());
            Assert.Empty(Runtime.Exceptions);
        }
    }
}
