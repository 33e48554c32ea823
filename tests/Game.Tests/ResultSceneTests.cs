using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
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

        private static bool Shown(string name) => GameSession.Find(name) != null;

        private static MainManager Main => MainManager.Instance;

        // A new run whose first battle card was picked: the event scene's own path into battle.
        private static GameSession PickBattle(string dataDir = null)
        {
            GameSession session = Games.StartRun(dataDir);
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            return session;
        }

        // What BattleManager.EndBattle leaves in MainManager for the picked battle, with each
        // dwarf's stats in the shape TeamManager reports them, then the result scene.
        private static void EndBattle(GameSession session, bool won, List<Item> loot, params int[] fallen)
        {
            Main.lastBattleTime = 40f;
            Main.IndicateBattleOver();
            int exp = 0;
            if (won)
            {
                exp = Main.GetNextBattleExp();
                Main.levelIncreaseFromEndless = -1;
                Main.IncreaseLevel();
                Main.AddGold(Main.enemyOrcs.Sum(orc => orc.bounty));
            }
            Main.SetLastBattleExp(exp);

            Dictionary<int, Dictionary<string, double>> stats = new Dictionary<int, Dictionary<string, double>>();
            Dictionary<int, Dictionary<string, string>> deaths = new Dictionary<int, Dictionary<string, string>>();
            int n = 1;
            foreach (Dwarf dwarf in Main.playerDwarfs)
            {
                stats[dwarf.id] = new Dictionary<string, double>
                {
                    { "kills", n }, { "damageDealt", 100 * n }, { "damageReceived", 50 }, { "healDone", 0 },
                    { "damageAutoAttack", 75 * n }, { "damageUltimate", 0 }, { "damageDoT", 0 }, { "damageReflected", 0 },
                    { "damageBattlerune", 0 }, { "damageOther", 25 * n }, { "defenseTaken", 40 }, { "defenseReduction", 10 },
                    { "defenseDodged", 0 }, { "defenseBlocked", 0 }, { "supportHealAutoAttack", 0 }, { "supportHealUltimate", 0 },
                    { "supportShield", 0 }, { "supportRegeneration", 0 }, { "addDS1337 Bleeding", 25 * n }
                };
                if (fallen.Contains(dwarf.id))
                {
                    Main.SetPlayerDwarfHasFallen(dwarf.id);
                    deaths[dwarf.id] = new Dictionary<string, string> { { "causeOfDeath", "Slain by an orc axe" }, { "causeOfDeathType", "Physical" }, { "timeOfDeath", "125" } };
                }
                n++;
            }
            Main.SetBattleStats(stats, deaths);
            Main.SetLoot(loot);
            SceneManager.LoadScene(SceneControlManager.RESULT_ID);
            session.Execute("wait 0.1");
        }

        [Fact]
        public void AfterAWonBattleEachDwarfGainsExpAndItsPanelBarsAndTooltipsTellTheBattle()
        {
            GameSession session = PickBattle();
            Dwarf first = Main.playerDwarfs[0];
            int levelBefore = first.level;
            int exp = Main.GetNextBattleExp();
            int bounty = Main.enemyOrcs.Sum(orc => orc.bounty);

            EndBattle(session, true, new List<Item>());

            Assert.Equal("ResultScene", SceneManager.GetActiveScene().name);
            Assert.True(first.level > levelBefore || first.exp > 0);
            Assert.Equal(first.level - levelBefore, (int)Main.battleStats[first.id]["levelUps"]);
            Assert.Contains("x" + bounty, Text("GoldRewardText"));

            session.Execute("hover " + first.name);
            string tooltip = Text("TooltipStatsText");
            Assert.Contains(first.name, tooltip);
            Assert.Contains("level: " + first.level, tooltip);
            Assert.Contains("kills", tooltip);

            // The second dwarf dealt 200 of the battle's 300 damage.
            Dwarf second = Main.playerDwarfs[1];
            Assert.Equal(2f / 3f, GameSession.Find(second.name + " damageDealt").transform.Find("Bar").localScale.x, 3);
            session.Execute("hover " + second.name + " damageDealt");
            Assert.Contains("basic attack:<indent=150>150", Text("TooltipStatsText"));

            Assert.StartsWith("<color=green>", Text("HintText"));
            session.Execute("key H");
            Assert.Contains("damage dealt:<indent=150>300", Text("HintText"));
            Assert.Empty(Runtime.Exceptions);
        }
    }
}
