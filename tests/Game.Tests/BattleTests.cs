/*
 * Drives whole battles through a scripted game session and checks what the battle scene, its UI
 * and MainManager show afterwards. Each test starts a run and may reshape the clan through
 * StartBattle's prepare callback before the title is left. It then clicks into a battle and steps
 * simulated time with "wait" commands. WaitFor polls a condition one simulated second at a time,
 * so its seconds argument is a budget of game time. Units, Fighters and Children look up the team
 * and panel objects by name on every call, so they see the fight as it stands. Most tests end by
 * requiring Runtime.Exceptions to be empty, so any exception recorded during the run fails them.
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
    public class BattleTests
    {
        // A run that picks the first battle card; prepare changes the clan first, at the title,
        // as gear, growth or the clan's level would.
        private static GameSession StartBattle(Action<MainManager> prepare = null)
        {
            // The callback runs after Games.Start but before the tutorial is declined and any card
            // is clicked, so a changed level, gear or formation is already in place when the
            // battle is chosen.
            GameSession session = Games.Start();
            prepare?.Invoke(MainManager.Instance);
            session.Execute("click DeclineTutorialButton");
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            // Half a simulated second gives the battle scene time to come up, so callers can find
            // PlayerTeam and EnemyTeam by name right away.
            session.Execute("wait 0.5");
            return session;
        }

        /// <summary>
        /// Calls GetItem once per player dwarf, so each dwarf receives the item returned by its own
        /// call, always at normal rarity.
        /// </summary>
        private static void Equip(MainManager mainManager, string title)
        {
            foreach (Dwarf dwarf in mainManager.playerDwarfs)
            {
                dwarf.GiveItem(ItemHelpers.Instance.GetItem(title, "normal", true));
            }
        }

        /// <summary>
        /// Finds every unit under the named team, dead ones included, so counts cover the whole
        /// squad and callers filter on isDead themselves.
        /// </summary>
        private static List<DwarfStats> Units(string team) => GameSession.Find(team).GetComponentsInChildren<DwarfStats>().ToList();

        /// <summary>
        /// Enumerating a Transform yields only its direct children, so grandchildren are not
        /// counted.
        /// </summary>
        private static int Children(string name) => GameSession.Find(name).transform.Cast<Transform>().Count();

        /// <summary>
        /// Checks done before every wait and once more at the end, so a condition already true
        /// costs no time and the result reflects the state after the last wait. Example: with
        /// seconds = 3 and done never true, three "wait 1" commands run and false is returned.
        /// </summary>
        private static bool WaitFor(GameSession session, Func<bool> done, int seconds = 150)
        {
            for (int i = 0; i < seconds && !done(); i++)
            {
                session.Execute("wait 1");
            }
            return done();
        }

        /// <summary>
        /// The fight is over, whether won or lost, once the result scene is the active scene.
        /// </summary>
        private static bool InResults() => SceneManager.GetActiveScene().name == "ResultScene";

        [Fact]
        public void BothSquadsDeployWithTheirHealthPortraitsAndDpsBars()
        {
            GameSession session = StartBattle();
            MainManager mainManager = MainManager.Instance;
            // The player side is compared against MainManager's count of participating dwarves
            // rather than against the size of playerDwarfs.
            int dwarves = mainManager.GetNumParticipatingDwarves();

            // The whole scene dump is taken once, and each unit's name is then looked for in it
            // followed by its health tag.
            string shown = session.Execute("show");

            Assert.Equal(dwarves, Units("PlayerTeam").Count);
            // Both name lists are sorted, so the comparison ignores the order in which the orcs
            // were spawned.
            Assert.Equal(mainManager.enemyOrcs.Select(orc => orc.name).OrderBy(n => n), Units("EnemyTeam").Select(orc => orc.dwarfName).OrderBy(n => n));
            Assert.All(Units("EnemyTeam").Concat(Units("PlayerTeam")), unit => Assert.Contains(unit.dwarfName + " [hp ", shown));
            Assert.Equal(dwarves.ToString(), GameSession.Find("PlayerAliveCounter").GetComponent<TMP_Text>().text);
            Assert.Equal(mainManager.enemyOrcs.Count.ToString(), GameSession.Find("EnemyAliveCounter").GetComponent<TMP_Text>().text);
            // Portraits holds one child more than there are dwarves, so that extra child is
            // subtracted before comparing.
            Assert.Equal(dwarves, Children("Portraits") - 1);
            // Each side's DPS panel must hold exactly one child per fighter on that side.
            Assert.Equal(dwarves, Children("PlayerDPS"));
            Assert.Equal(mainManager.enemyOrcs.Count, Children("EnemyDPS"));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void AStrongClanWinsAndTheResultsGoToTheMainManager()
        {
            // A new clan with one recruit wins its first battle.
            GameSession session = Games.StartRun();
            session.Execute("click RecruitCardsTab");
            session.Execute("click RecruitCard1");
            session.Execute("click BattleCardsTab");
            session.Execute("click BattleCard1");
            // Level and gold are read after the battle card is clicked but before any simulated
            // time passes, as the baseline for the rewards.
            MainManager mainManager = MainManager.Instance;
            int level = mainManager.level;
            double gold = mainManager.GetCurrentGold();

            // Uses the default budget of 150 simulated seconds for the fight to end and the result
            // scene to load.
            Assert.True(WaitFor(session, InResults));

            Assert.Equal(level + 1, (int)mainManager.level);
            Assert.True(mainManager.GetCurrentGold() > gold);
            Assert.True(mainManager.totalBattleStats["exp"] > 0);
            // Kills equal to the enemy squad's size mean every orc fell.
            Assert.Equal(mainManager.enemyOrcs.Count, (int)mainManager.totalBattleStats["kills"]);
            Assert.True(mainManager.totalBattleStats["damageDealt"] > 0 && mainManager.totalBattleStats["damageReceived"] > 0);
            // battleStats must be keyed by dwarf id with exactly one entry per player dwarf; both
            // key lists are sorted so their order does not matter.
            Assert.Equal(mainManager.playerDwarfs.Select(dwarf => dwarf.id).OrderBy(id => id), mainManager.battleStats.Keys.OrderBy(id => id));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void AWeakClanLosesAndItsFallenAreCounted()
        {
            // Level 30 is set before the battle card is chosen, and the test relies on it to face
            // the clan with enemies it cannot beat.
            GameSession session = StartBattle(mainManager => mainManager.level = 30);
            MainManager main = MainManager.Instance;
            int level = main.level;

            Assert.True(WaitFor(session, () => Units("PlayerTeam").Any(unit => unit.isDead)));
            // The first dead unit found is the one whose name the announcement has to carry.
            string fallen = Units("PlayerTeam").First(unit => unit.isDead).dwarfName;
            // A tenth of a second passes before the announcement text is read.
            session.Execute("wait 0.1");
            Assert.Contains(fallen, GameSession.Find("Announcement(Clone)").GetComponent<TMP_Text>().text);
            // Every dwarf dead does not yet bring the result scene, which the next assertion
            // checks before the game over delay is waited out.
            Assert.True(WaitFor(session, () => Units("PlayerTeam").All(unit => unit.isDead)));
            Assert.False(InResults());
            // The defeat shows after the game over delay, counted in the slowed time of the fall.
            Assert.True(WaitFor(session, InResults, (int)TeamManager.gameoverDelay + 2));
            // A defeat shows the retreat text in place of loot, keeps the level where it was and
            // grants no experience.
            Assert.Equal("battle retreat", GameSession.Find("LootText").GetComponent<TMP_Text>().text);
            Assert.Equal(level, (int)main.level);
            Assert.Equal(0, main.totalBattleStats["exp"]);
            Assert.All(main.playerDwarfs, dwarf => Assert.True(dwarf.hasFallen));
            // Each player dwarf needs a non-empty cause of death recorded in battleDeaths under
            // its id.
            Assert.All(main.playerDwarfs, dwarf => Assert.False(string.IsNullOrEmpty(main.battleDeaths[dwarf.id]["causeOfDeath"])));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void TheBattleUiFollowsTheFight()
        {
            // Every dwarf carries an Ember Staff, which the test relies on to put a Burning debuff
            // on the enemy side.
            GameSession session = StartBattle(mainManager => Equip(mainManager, "Ember Staff"));
            int enemies = Units("EnemyTeam").Count;

            // The signpost must read 10 before any simulated time is waited for.
            Assert.Contains("SignpostText \"10\"", session.Execute("show"));
            // Polls the enemy team's dump until a Burning debuff tag shows on some unit.
            Assert.True(WaitFor(session, () => session.Execute("show EnemyTeam").Contains("[debuff Burning]")));
            // Waits until at least one unit on either side has died, so the alive counter has
            // something to reflect.
            Assert.True(WaitFor(session, () => Units("EnemyTeam").Count(unit => unit.isDead) > 0 || Units("PlayerTeam").Any(unit => unit.isDead)));
            string shown = session.Execute("show BattleCanvas");

            // The pattern needs a DPS text with a label, a space, a whole number that has no
            // leading zero, a space and an opening parenthesis. Example: DPSText "Name 12 ("
            // matches, while a figure of 0 would not.
            Assert.Matches("DPSText \"[^\"]+ [1-9][0-9]* \\(", shown);
            int fallen = Units("EnemyTeam").Count(unit => unit.isDead);
            // The counter must show the starting squad minus the dead, e.g. 5 enemies with 2
            // fallen must read "3"; no time passes between the dump and the count.
            Assert.Contains("EnemyAliveCounter \"" + (enemies - fallen) + "\"", shown);
            Assert.Empty(Runtime.Exceptions);
        }

        /// <summary>
        /// Like Units, but returns the DwarfCombat components, which carry each fighter's combat
        /// statistics and status handler.
        /// </summary>
        private static IEnumerable<DwarfCombat> Fighters(string team) => GameSession.Find(team).GetComponentsInChildren<DwarfCombat>();

        [Fact]
        public void ArchersWoundTheEnemyWithTheirArrows()
        {
            GameSession session = StartBattle(mainManager => Equip(mainManager, "Short Bow"));
            // The summed current health of the enemy squad is taken before any simulated time
            // passes.
            float health = Units("EnemyTeam").Sum(unit => unit.getCurrentHealth());

            // Archers strike with nothing but their arrows.
            Assert.True(WaitFor(session, () => Fighters("PlayerTeam").Sum(dwarf => dwarf.combatStats.battleStats.damageAutoAttack) > 0, 30));

            // Arrow damage must also show as lower summed enemy health.
            Assert.True(Units("EnemyTeam").Sum(unit => unit.getCurrentHealth()) < health);
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void APriestHealsAWoundedAlly()
        {
            // Only the first dwarf gets the Novice Staff; Single below fails unless exactly one
            // player fighter then has the Priest profession.
            GameSession session = StartBattle(mainManager => mainManager.playerDwarfs[0].GiveItem(ItemHelpers.Instance.GetItem("Novice Staff", "normal", true)));
            DwarfCombat priest = Fighters("PlayerTeam").Single(dwarf => dwarf.dwarfStats.profession == Profession.Priest);

            // Up to 60 simulated seconds for the priest's auto attacks to record healing.
            Assert.True(WaitFor(session, () => priest.combatStats.battleStats.supportHealAutoAttack > 0, 60));
            Assert.Empty(Runtime.Exceptions);
        }

        [Fact]
        public void BurningTicksOnItsTargetAndRunsOut()
        {
            GameSession session = StartBattle(mainManager => Equip(mainManager, "Ember Staff"));
            // Re-queried on every call, returning the first enemy that carries Burning, or null if
            // none does.
            Func<DwarfCombat> burning = () => Fighters("EnemyTeam").FirstOrDefault(enemy => enemy.statusHandler.HasDebuff(StatusHandler.Debuff.Burning));

            Assert.True(WaitFor(session, () => burning() != null, 30));
            // The target is fixed here, so later checks follow this one enemy even if others start
            // burning.
            DwarfCombat target = burning();
            // Damage over time credited to the player side shows the burn has ticked at least
            // once.
            Assert.True(WaitFor(session, () => Fighters("PlayerTeam").Sum(dwarf => dwarf.combatStats.battleStats.damageDoT) > 0, 5));
            // Once every fighter is frozen no one fans the flames (embers, the burn of a melee
            // blow), and the burning runs out when its time is up.
            foreach (DwarfCombat fighter in Fighters("PlayerTeam").Concat(Fighters("EnemyTeam")))
            {
                // Sixty seconds of Frozen lasts longer than the waits that follow, so the fight
                // stays still while the burn runs out.
                fighter.statusHandler.ApplyDebuff(StatusHandler.Debuff.Frozen, 60f, target);
            }
            // The remaining duration is rounded up. Example: 3.4 seconds left gives 4, so the burn
            // must still be there after 3 waits and gone within 2 more.
            int timeLeft = Mathf.CeilToInt(target.statusHandler.debuffs[StatusHandler.Debuff.Burning].duration);
            Assert.False(WaitFor(session, () => !target.statusHandler.HasDebuff(StatusHandler.Debuff.Burning), timeLeft - 1));
            Assert.True(WaitFor(session, () => !target.statusHandler.HasDebuff(StatusHandler.Debuff.Burning), 2));
            // The target's debuff panel must drop its Burning icon too, matched by sprite name.
            Assert.DoesNotContain(target.GetComponentInChildren<BattleDebuffPanel>().GetComponentsInChildren<SpriteRenderer>(), icon => icon.sprite.name == "debuff Burning");
            Assert.Empty(Runtime.Exceptions);
        }

        // The first fire blow of mages who serve in the Squires of Fires, or in no formation.
        private static double FirstFireBlow(bool squires)
        {
            GameSession session = StartBattle(mainManager =>
            {
                Equip(mainManager, "Ember Staff");
                if (squires)
                {
                    // With squires set, every player dwarf's id becomes the SquiresOfFires
                    // formation's list, replacing whatever list was there.
                    ClanManager.Instance.formations[ClanHelpers.Formation.SquiresOfFires] = mainManager.playerDwarfs.Select(dwarf => dwarf.id).ToList();
                }
            });
            // Fire damage is taken as auto attack plus ultimate damage, summed over the player
            // side.
            Func<double> dealt = () => Fighters("PlayerTeam").Sum(dwarf => dwarf.combatStats.battleStats.damageAutoAttack + dwarf.combatStats.battleStats.damageUltimate);
            // Steps of 0.02 seconds, at most 1500 of them or 30 simulated seconds, so the sum is
            // read close to the moment the first blow lands.
            for (int i = 0; i < 1500 && dealt() == 0; i++)
            {
                session.Execute("wait 0.02");
            }
            Assert.Empty(Runtime.Exceptions);
            // Returns 0 if no blow landed within the budget; the caller checks for that.
            return dealt();
        }

        [Fact]
        public void TheSquiresOfFiresFormationStrengthensTheFireOfItsSquires()
        {
            // The formation softens the fire a squire takes, not the fire he deals, so his first
            // blow, on a foe already burning, gains the formation's bonus.
            double alone = FirstFireBlow(false);

            // A positive value shows a blow landed, so the comparison below is between two real
            // first blows.
            Assert.True(alone > 0);
            // Runs a second, separate session with the formation in place.
            Assert.True(FirstFireBlow(true) > alone);
        }

        [Fact]
        public void ABlowBlockedUnderAnAllysSacrificeDoesNotReachTheAlly()
        {
            // Two knights of a weak clan, each with a Guardian Shield, give themselves up for
            // each other when one is about to fall.
            GameSession session = StartBattle(mainManager =>
            {
                mainManager.level = 30;
                Equip(mainManager, "Guardian Shield");
            });
            // Counts the steps in which some Sacrifice holder's blocked total went up.
            int blocked = 0;
            // At most 6000 steps of 0.02 seconds, 120 simulated seconds, or until the result scene
            // appears.
            for (int i = 0; i < 6000 && !InResults(); i++)
            {
                // Before each step, each player fighter holding Sacrifice is paired with the
                // fighter recorded as the buff's origin and with its own blocked total so far.
                var shielded = Fighters("PlayerTeam").Where(dwarf => dwarf.statusHandler.HasBuff(StatusHandler.Buff.Sacrifice))
                    .Select(dwarf => (dwarf, ally: dwarf.statusHandler.buffs[StatusHandler.Buff.Sacrifice].combatOrigin, dwarf.combatStats.battleStats.defenseBlocked)).ToList();
                // The origin's damage taken is snapshotted before the step, in the same order as
                // shielded.
                List<double> taken = shielded.Select(pair => pair.ally.combatStats.battleStats.defenseTaken).ToList();
                session.Execute("wait 0.02");
                for (int k = 0; k < shielded.Count; k++)
                {
                    // When the holder blocked something during the step, the origin's damage taken
                    // must not have moved in that same step.
                    if (shielded[k].dwarf.combatStats.battleStats.defenseBlocked > shielded[k].defenseBlocked)
                    {
                        blocked++;
                        Assert.Equal(taken[k], shielded[k].ally.combatStats.battleStats.defenseTaken);
                    }
                }
            }

            // Fails if no block under Sacrifice ever happened, so the loop cannot pass without
            // checking anything.
            Assert.True(blocked > 0);
            Assert.Empty(Runtime.Exceptions);
        }
    }
}
