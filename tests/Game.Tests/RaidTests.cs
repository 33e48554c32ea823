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
            GameSession session = Games.Start();
            SaveDataManager.Instance.globalData.unlockedHalls.Add("raid");
            prepare(MainManager.Instance);
            session.Execute("click DeclineTutorialButton");
            session.Execute("click RaidTab");
            return session;
        }

        private static void Strengthen(MainManager mainManager)
        {
            foreach (Dwarf dwarf in mainManager.playerDwarfs)
            {
                dwarf.GrantStatGrowth(new Dictionary<MainStat, int> { { MainStat.Stamina, 300 }, { MainStat.Strength, 300 } });
            }
        }

        private static bool WaitFor(GameSession session, Func<bool> done, int seconds = 150)
        {
            for (int i = 0; i < seconds && !done(); i++)
            {
                session.Execute("wait 1");
            }
            return done();
        }

        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        [Fact]
        public void TheBossPanelPreviewsTheRaidsAndShowsTheAvailableBoss()
        {
            GameSession session = OpenRaidView(mainManager => mainManager.level = 30);
            string shown = session.Execute("show RaidView");
            Assert.Contains("RaidUnavailableText", shown);
            Assert.Contains("TrollCaveCard", shown);
            Assert.DoesNotContain("TrollCaveInfo", shown);
            Assert.Contains("INFO_MESSAGE_REACH_50_VICTORIES", session.Execute("click TrollCaveBoss"));
            Assert.Empty(Runtime.Exceptions);

            session = OpenRaidView(mainManager => mainManager.level = 51);
            shown = session.Execute("show RaidView");
            Assert.Contains("RaidWarningText", shown);
            Assert.Contains("BossPanel [sprite cards/card_backgrounds_260_2]", shown);
            Assert.Contains("TrollCaveReward", shown);
            session.Execute("click NextBossButton");
            shown = session.Execute("show RaidView");
            Assert.Contains("TrollMountainCard", shown);
            Assert.DoesNotContain("TrollMountainInfo", shown);
            Assert.Contains("BossPanel [sprite cards/card_backgrounds_260_1]", shown);
            session.Execute("click PrevBossButton");

            session.Execute("hover TrollCaveBoss");
            Assert.Contains("Cave Troll", Text("TooltipTitle"));
            session.Execute("hover TrollCaveBattlecry");
            Assert.Contains("each dwarf is feared with a <color=#40c4ffff>25</color>% chance", Text("TooltipRaidInfoText"));
            session.Execute("hover TrollCaveReward");
            Assert.Contains("Trolltooth Necklace", Text("TooltipItemTitle"));
            Assert.Empty(Runtime.Exceptions);
        }
    }
}
