/*
 * Tracks one side of a battle, player or enemy, as a list of combat members and answers targeting,
 * healing, health and statistics queries over that list. Members join through SignalNewMember and
 * leave through SignalDeath. On the enemy side a coroutine later drops a dead member from the
 * lists and adds its max health to a removed-health tally that GetCurrentTeamHealth subtracts.
 * When the non-boar total reaches zero, SignalDeath sets a game-over time, and Update then reports
 * the defeat to BattleManager. GetBattleStats folds summon stats and item-scaling counters into
 * each member before flattening them into string-keyed dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TeamManager : MonoBehaviour
{
    /// <summary>
    /// Selects the side. It sets the search direction of FindFrontline and FindBackline, the
    /// physics layer used for thunderstorm targets, the kind of announcements shown and which death
    /// bookkeeping runs.
    /// </summary>
    public bool isPlayer = true;
    /// <summary>
    /// Baseline that GetCurrentTeamHealth subtracts losses from. With the default of 1,
    /// GetCurrentTeamHealthPerc divides by 1 until SetTotalHealth is called.
    /// </summary>
    [HideInInspector] public double totalHealth = 1;
    /// <summary>
    /// Number shown in aliveCounter. SetMemberCount and IncreaseMemberTotalCount set it, and each
    /// non-boar death lowers it; reaching zero in SignalDeath ends the battle.
    /// </summary>
    private int _numMembersTotal = 1;
    /// <summary>
    /// Non-boar members registered through SignalNewMember minus non-boar deaths. On the player
    /// side, matching the participating-dwarf count triggers the one-time team setup.
    /// </summary>
    private int _numMembers = 0;
    /// <summary>
    /// Static, so every TeamManager shares it. It is the seconds from the last death to
    /// SetDefeated, and also the audio fade length.
    /// </summary>
    static public float gameoverDelay = 4f;
    /// <summary>
    /// Set together with _battleOver in SignalDeath; Update compares it with Time.time.
    /// </summary>
    private float _gameoverTime;
    private bool _battleOver;

    /// <summary>
    /// Mean x of living members. It is computed once when the player team is fully registered and,
    /// under the StrengthInNumbers formation, again every half second in Update.
    /// </summary>
    float _teamCentroid;
    float _timerCentroid;
    bool _updateCentroid;

    /// <summary>
    /// Holds boars, summons registered here and dead members alike. Dead enemy members are removed
    /// 21 seconds after death; dead player members stay, so most queries check isDead.
    /// </summary>
    public List<DwarfCombat> teamMembersCombat = new List<DwarfCombat>();
    /// <summary>
    /// Filled one frame after registration. FindThunderTarget and FindThunderstormTarget pick among
    /// its living entries before any other rule.
    /// </summary>
    public List<DwarfCombat> teamMembersCombatWithLightningRod = new List<DwarfCombat>();
    public CameraRunner cameraRunner;
    public RumbleManager rumbleManager;
    /// <summary>
    /// Assigned in Awake: the player side gets RuneCircleEffects and the enemy side a dummy, so
    /// later calls have an object to go to.
    /// </summary>
    public IPersistentEffects persistentEffects;
    public BattleruneManager battleruneManager;

    public TMP_Text aliveCounter;

    /// <summary>
    /// Sum of the max health of enemy members destroyed by DestroyMemberDelayed. Once they leave
    /// the list their missing health is no longer counted, so their whole max health is taken off
    /// here instead.
    /// </summary>
    private double _removedHealth = 0;

    /// <summary>
    /// Artifact names that CheckScalingFromSummons joins with the " Consumable" and " Use"
    /// suffixes.
    /// </summary>
    private static List<string> SCALING_ARTIFACTS = new List<string>() {"Blood Necklace", "Ashbringer Ring", "Frostbringer Ring", "Stormbringer Ring", "Black Lotus Ring", "Mug of Everlasting Bock"};

    /// <summary>
    /// Only the enemy manager adds to these, in SignalDeath: each death adds the bounty of the
    /// fallen unit and one point of experience.
    /// </summary>
    public double totalBounty = 0;
    public double totalExp = 0;

    bool _isRaid;

    void Awake()
    {
        totalBounty = 0;
        totalExp = 0;
        // Cached for SignalDeath, which resets the time scale at game over in raids.
        _isRaid = MainManager.Instance.IsRaid();
        if(isPlayer)
        {
            persistentEffects = new RuneCircleEffects();
            if(MainManager.Instance.activeFormation == MainManager.ActiveFormation.StrengthInNumbers)
            {
                // The first refresh runs half a second after Awake, and Update then repeats it at
                // that interval.
                _timerCentroid = Time.time + 0.5f;
                _updateCentroid = true;
            }
        }
        else
        {
            persistentEffects = new RuneCircleEffectsDummy();
        }
    }

    void Start()
    {
        // The null-conditional call lets the manager run when no BattleManager instance exists.
        BattleManager.Instance?.SetManager(this, isPlayer);
        if(!isPlayer)
        {
            // The early sudden-death check runs only for the enemy side in Orc battles.
            if(MainManager.Instance.battleType == MainManager.BattleType.Orc)
            {
                StartCoroutine(CheckEarlySuddenDeathRoutine());
            }
        }
    }

    /// <summary>
    /// Every 5 seconds, checks whether every living member is a priest or a supporter. Dead members
    /// are skipped, so an empty or all-dead list also ends the loop. For example, a living priest
    /// and a dead warrior end it, and sudden death then starts once for all living members.
    /// </summary>
    IEnumerator CheckEarlySuddenDeathRoutine()
    {
        bool targetOnly;
        do
        {
            // The wait comes before the check, so the first test happens 5 seconds after Start.
            yield return new WaitForSeconds(5);
            targetOnly = true;
            foreach(DwarfCombat dwarf in teamMembersCombat)
            {
                if(!dwarf.dwarfStats.isDead && dwarf.dwarfStats.profession != Profession.Priest && dwarf.dwarfStats.profession != Profession.Supporter)
                {
                    targetOnly = false;
                    break;
                }
            }
        }
        while(!targetOnly);
        ActivateSuddenDeath();
    }

    void Update()
    {
        // After the last non-boar death, this waits gameoverDelay seconds. isPlayer tells
        // BattleManager which side lost.
        if(_battleOver && Time.time > _gameoverTime)
        {
            BattleManager.Instance.SetDefeated(isPlayer);
        }
        if(_updateCentroid && Time.time > _timerCentroid)
        {
            // The next refresh is scheduled from the current time, so refreshes stay about half a
            // second apart whatever the frame rate.
            UpdateTeamCentroid();
            _timerCentroid = Time.time + 0.5f;
        }
    }

    /// <summary>
    /// Averages the x positions of living members only. For example, living members at x = 2 and x
    /// = 4 with a dead one at x = 10 give a centroid of 3.
    /// </summary>
    private void UpdateTeamCentroid()
    {
        float positionSum = 0;
        int count = 0;
        for(int i=0; i<teamMembersCombat.Count;i++)
        {
            if(!teamMembersCombat[i].dwarfStats.isDead)
            {
                count++;
                positionSum += teamMembersCombat[i].transform.position.x;
            }
        }
        _teamCentroid = positionSum/count;
    }

    /// <summary>
    /// Returns the cached value, which can be up to half a second old under the StrengthInNumbers
    /// refresh.
    /// </summary>
    public float GetTeamCentroid()
    {
        return _teamCentroid;
    }

    /// <summary>
    /// The rumble manager is optional. It takes magnitude before duration, the reverse of the
    /// camera call.
    /// </summary>
    public void ShakeCamera(float duration, float magnitude)
    {
        cameraRunner.ShakeCamera(duration, magnitude);
        if(rumbleManager != null)
        {
            rumbleManager.ShakeController(magnitude, duration);
        }
    }

    /// <summary>
    /// Compares only the horizontal distance to the camera, so a member 9.9 units away on x counts
    /// as in range at any height.
    /// </summary>
    public bool IsInCameraRange(DwarfCombat dwarfCombat)
    {
        return Mathf.Abs(cameraRunner.transform.position.x - dwarfCombat.transform.position.x) < 10;
    }

    /// <summary>
    /// Builds per-member statistics keyed by DwarfStats id, skipping boars. It also changes state:
    /// CheckScalingFromSummons and CheckScalingFromCounters add entries to specialItemsUsed and
    /// reset the ward counters, so calling it twice counts those uses twice.
    /// </summary>
    public Dictionary<int, Dictionary<string, double>> GetBattleStats()
    {
        Dictionary<int, Dictionary<string, double>> res = new Dictionary<int, Dictionary<string, double>>();
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            DwarfStats stats = dwarfCombat.dwarfStats;
            if(stats.race != Race.Boar)
            {
                CombatStats.BattleStats battleStats = dwarfCombat.combatStats.battleStats;
                foreach(GameObject summon in dwarfCombat.summons)
                {
                    // Only living summons add their numbers to their owner's stats.
                    if(!summon.GetComponent<DwarfStats>().isDead)
                    {
                        battleStats.AddSummonStats(summon.GetComponent<DwarfCombat>().combatStats.battleStats);
                    }
                }
                CheckScalingFromSummons(stats, dwarfCombat.summons);
                CheckScalingFromCounters(dwarfCombat);
                // For example, auto-attack 100, ultimate 50, DoT 20 and the other sources 0 give
                // damageDealt 170. The defense and heal totals are built the same way from their
                // own parts.
                double dmgAggregate = battleStats.damageAutoAttack + battleStats.damageUltimate + battleStats.damageDoT + battleStats.damageReflected + battleStats.damageBattlerune + battleStats.damageOther;
                double defAggregate = battleStats.defenseTaken + battleStats.defenseReduction + battleStats.defenseDodged + battleStats.defenseBlocked;
                double healAggregate = battleStats.supportHealAutoAttack + battleStats.supportHealUltimate + battleStats.supportShield + battleStats.supportRegeneration;
                res[stats.id] = new Dictionary<string, double>() {
                    {"kills", battleStats.killCount}, {"damageDealt", dmgAggregate}, {"damageReceived", defAggregate}, {"healDone", healAggregate},
                    {"damageAutoAttack", battleStats.damageAutoAttack}, {"damageUltimate", battleStats.damageUltimate}, {"damageDoT", battleStats.damageDoT}, {"damageReflected", battleStats.damageReflected}, {"damageBattlerune", battleStats.damageBattlerune}, {"damageOther", battleStats.damageOther},
                    {"defenseTaken", battleStats.defenseTaken}, {"defenseReduction", battleStats.defenseReduction}, {"defenseDodged", battleStats.defenseDodged}, {"defenseBlocked", battleStats.defenseBlocked},
                    {"supportHealAutoAttack", battleStats.supportHealAutoAttack}, {"supportHealUltimate", battleStats.supportHealUltimate}, {"supportShield", battleStats.supportShield}, {"supportRegeneration", battleStats.supportRegeneration}
                };
                // The prefix keeps these dynamic keys apart from the fixed keys above.
                // Dictionary.Add throws if the same prefixed key is already present.
                foreach(KeyValuePair<string, double> pair in battleStats.additionalDamageSources)
                {
                    string prefix = "addDS1337 ";
                    string keyMod = prefix + pair.Key;
                    res[stats.id].Add(keyMod, pair.Value);
                }
                foreach(KeyValuePair<string, double> pair in battleStats.defenseTakenByElement)
                {
                    string prefix = "defTE1337 ";
                    string keyMod = prefix + pair.Key;
                    res[stats.id].Add(keyMod, pair.Value);
                }
                foreach(KeyValuePair<string, double> pair in battleStats.additionalSupportSources)
                {
                    string prefix = "addSS1337 ";
                    string keyMod = prefix + pair.Key;
                    res[stats.id].Add(keyMod, pair.Value);
                }
                // Item use counts share the dictionary. A name already present has its count
                // added; otherwise it becomes a new key. For example, 2 uses recorded twice
                // through the counter checks above appear as 2.
                foreach(KeyValuePair<string, int> pair in stats.specialItemsUsed)
                {
                    if(res[stats.id].ContainsKey(pair.Key))
                    {
                        res[stats.id][pair.Key] += pair.Value;
                    }
                    else
                    {
                        res[stats.id].Add(pair.Key, pair.Value);
                    }
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Lists cause, type and time of death for dead non-boar members, keyed by id. The "0" format
    /// rounds the time to a whole number, so 12.6 becomes "13".
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> GetBattleDeaths()
    {
        Dictionary<int, Dictionary<string, string>> res = new Dictionary<int, Dictionary<string, string>>();
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(dwarfCombat.dwarfStats.isDead && dwarfCombat.dwarfStats.race != Race.Boar)
            {
                CombatStats.BattleStats battleStats = dwarfCombat.combatStats.battleStats;
                res[dwarfCombat.dwarfStats.id] = new Dictionary<string, string>()
                {
                    {"causeOfDeath", battleStats.causeOfDeath},
                    {"causeOfDeathType", battleStats.causeOfDeathType},
                    {"timeOfDeath", battleStats.timeOfDeath.ToString("0")}
                };
            }
        }
        return res;
    }
    
    public void SetTotalHealth(double value)
    {
        totalHealth = value;
    }

    /// <summary>
    /// Overwrites both the count and the label; aliveCounter must be assigned before this is
    /// called.
    /// </summary>
    public void SetMemberCount(int value)
    {
        _numMembersTotal = value;
        aliveCounter.text = _numMembersTotal.ToString();
    }

    /// <summary>
    /// Adds to the total and refreshes the label.
    /// </summary>
    public void IncreaseMemberTotalCount(int value)
    {
        _numMembersTotal += value;
        aliveCounter.text = _numMembersTotal.ToString();
    }

    /// <summary>
    /// Every unit is added to the list, boars included, but only non-boars advance _numMembers.
    /// </summary>
    public void SignalNewMember(DwarfCombat dwarfCombat)
    {
        teamMembersCombat.Add(dwarfCombat);
        if(dwarfCombat.dwarfStats.race != Race.Boar)
        {
            _numMembers++;
            // Team-wide setup for the player runs once, when the non-boar count reaches the number
            // of participating dwarves, so boars registered early do not start it.
            if(isPlayer && _numMembers == MainManager.Instance.GetNumParticipatingDwarves())
            {
                // Runs once the roster is complete: the centroid gets a first value, battlerunes
                // get the full member list, and Martial Arts grants Fear Immunity to every unarmed
                // member.
                UpdateTeamCentroid();
                battleruneManager.InitBattlerunes(teamMembersCombat);
                
                // Martial Arts handling
                if(persistentEffects.HasSpecialRune("Martial Arts"))
                {
                    foreach(DwarfCombat teamDwarf in teamMembersCombat)
                    {
                        if(teamDwarf.dwarfStats.isUnarmed)
                        {
                            teamDwarf.dwarfStats.specialItems.Add("Fear Immunity");
                        }
                    }
                }
            }
        }
        if(dwarfCombat.dwarfStats.specialItems.Contains("Lightning Rod"))
        {
            // Lightning Rod holders join their list through a coroutine rather than directly.
            StartCoroutine(AddLightningRodDelayedRoutine(dwarfCombat));
        }
    }

    private IEnumerator AddLightningRodDelayedRoutine(DwarfCombat ally)
    {
        yield return null; // wait one frame for synchronization of dwarfs to avoid issues at table refresh
        teamMembersCombatWithLightningRod.Add(ally);
    }

    /// <summary>
    /// Counts only non-boar members, including enemy dead that are still waiting for removal after
    /// their count was lowered.
    /// </summary>
    public int GetNumMembersAlive()
    {
        return _numMembers;
    }

    /// <summary>
    /// Starts from totalHealth, takes off health already removed, then takes off each listed
    /// non-boar's missing health (max minus current). In RaidDemon battles orcs are left out of
    /// that sum. Example: totalHealth 1000 with members at 200/300 and 200/200 gives 900. Results
    /// below zero are clamped to 0.
    /// </summary>
    public double GetCurrentTeamHealth()
    {
        double res = totalHealth - _removedHealth;
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(dwarfCombat.dwarfStats.race != Race.Boar)
                if(MainManager.Instance.battleType != MainManager.BattleType.RaidDemon || dwarfCombat.dwarfStats.race != Race.Orc)
                    res -= dwarfCombat.combatStats.GetCurrentMaxHealth() - dwarfCombat.dwarfStats.getCurrentHealth();
        }
        if(res < 0)
        {
            res = 0;
        }

        return res;
    }

    /// <summary>
    /// An enemy side in Endless battles reports a fixed 75% whatever its actual health.
    /// </summary>
    public float GetCurrentTeamHealthPerc()
    {
        if(MainManager.Instance.battleType == MainManager.BattleType.Endless && !isPlayer)
        {
            return 0.75f;
        }
        return ((float)(GetCurrentTeamHealth() / totalHealth));
    }

    /// <summary>
    /// Spends the healer's numTargets heals. Burning living allies come first, from the lowest
    /// health percentage up, then the other living members in the same order. Example: numTargets 3
    /// with one burning ally heals that ally and then the two lowest non-burning members.
    /// </summary>
    public void HealingRain(DwarfCombat healerDwarf)
    {
        int numHealings = healerDwarf.dwarfStats.numTargets;

        List<DwarfCombat> burningAllies = FindAlliesWithDebuff(StatusHandler.Debuff.Burning);
        if(burningAllies.Count > 0)
        {
            burningAllies.Sort(delegate(DwarfCombat x, DwarfCombat y)
            {
                return x.combatStats.GetHealthPerc().CompareTo(y.combatStats.GetHealthPerc());
            });
            for(int i=0; i<burningAllies.Count; i++)
            {
                burningAllies[i].HealingRain(healerDwarf);
                numHealings--;
                if(numHealings == 0)
                {
                    return;
                }
            }
        }

        // The sort runs on a copy, so the order of teamMembersCombat is left unchanged.
        List<DwarfCombat> fighters = new List<DwarfCombat>(teamMembersCombat);
        fighters.Sort(delegate(DwarfCombat x, DwarfCombat y)
        {
            return x.combatStats.GetHealthPerc().CompareTo(y.combatStats.GetHealthPerc());
        });
        for(int i=0; i<fighters.Count; i++)
        {
            // Burning allies are skipped here because they were already healed in the first pass.
            if(!fighters[i].dwarfStats.isDead && !burningAllies.Contains(fighters[i]))
            {
                fighters[i].HealingRain(healerDwarf);
                numHealings--;
                if(numHealings == 0)
                {
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Heals the lowest-health ready non-boar member. Boars are excluded by the third argument.
    /// </summary>
    public void Stossgebet(DwarfCombat healerDwarf)
    {
        DwarfCombat lowAlly = FindLowestHealthAlly(false, false, false);
        if(lowAlly == null)
        {
            return;
        }
        DwarfStats healerStats = healerDwarf.dwarfStats;

        if(isPlayer && lowAlly.combatStats.GetHealthPerc() < 0.25f)
        {
            // The health is read before the heal, so the announcement shows the pre-heal value.
            int healthBeforeHeal = (int)lowAlly.dwarfStats.getCurrentHealth();
            int bubbleIndex = Random.Range(0, DwarfDatabase.HealingMessages.Count);
            BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.HealingMessages[bubbleIndex], healerStats.dwarfName, lowAlly.dwarfStats.dwarfName, healthBeforeHeal), Color.green, 0);
        }
        lowAlly.Stossgebet(healerDwarf);
    }

    /// <summary>
    /// Heals every living member, boars and summons in the list included, by the same amount.
    /// </summary>
    public void HealAll(DwarfCombat healerDwarf, float amount, string source)
    {
        foreach(DwarfCombat dwarf in teamMembersCombat)
        {
            if(!dwarf.dwarfStats.isDead)
            {
                dwarf.ReceiveHealing(amount, false, healerDwarf, source);
            }
        }
    }

    /// <summary>
    /// Player side only. Each member carrying Ankh gets a 5-second healing and movement buff scaled
    /// by ankhPower / 100, so a power of 20 gives 0.2.
    /// </summary>
    public void SignalHalfHealth(DwarfCombat lowHealthDwarf)
    {
        if(!isPlayer)
        {
            return;
        }
        foreach(DwarfCombat dwarf in teamMembersCombat)
        {
            if(dwarf.artifactController.CheckArtifacts("Ankh", dwarf.dwarfStats))
            {
                dwarf.statusHandler.ApplyBuff(StatusHandler.Buff.IncreasedHealing, 5, dwarf, dwarf.dwarfStats.ankhPower / 100f);
                dwarf.statusHandler.ApplyBuff(StatusHandler.Buff.IncreasedMovement, 5, dwarf, dwarf.dwarfStats.ankhPower / 100f);
            }
        }
    }

    /// <summary>
    /// Lets the first eligible living, unsilenced member, in list order, save a player unit about
    /// to die. Returning true means a save happened. The LastPrayer or Sacrifice call is made only
    /// when the ultimate matches, because of short-circuit evaluation.
    /// </summary>
    public bool SignalPotentialKillingBlow(DwarfCombat lowHealthDwarf)
    {
        if(!isPlayer || lowHealthDwarf.dwarfStats.race == Race.Boar)
        {
            return false;
        }
        foreach(DwarfCombat dwarf in teamMembersCombat)
        {
            if(!dwarf.dwarfStats.isDead && !dwarf.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced))
            {
                if(dwarf.dwarfStats.ultimate == "Last Prayer" && dwarf.LastPrayer())
                {
                    // Missing health is taken before any change, so the heal brings the unit back
                    // toward full health.
                    float lowDwarfDiffHealth = lowHealthDwarf.combatStats.GetCurrentMaxHealth() - lowHealthDwarf.dwarfStats.getCurrentHealth();
                    lowHealthDwarf.statusHandler.RemoveAllDebuffs(false);
                    lowHealthDwarf.ReceiveHealing(lowDwarfDiffHealth, false, dwarf, "ultimate");
                    // The saved unit is silenced for 5 seconds, which also keeps it from saving
                    // others through this method during that time.
                    lowHealthDwarf.statusHandler.ApplyDebuff(StatusHandler.Debuff.Silenced, 5, dwarf, 1);
                    lowHealthDwarf.Flash(Color.green);
                    Vector2 lowDwarfPos = lowHealthDwarf.transform.position;
                    // The pool can return null, so the effect is optional.
                    GameObject specialEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.LastPrayer, isPlayer, 0);
                    if(specialEffect != null)
                    {
                        specialEffect.transform.parent = lowHealthDwarf.transform;
                        specialEffect.transform.position = lowDwarfPos;
                    }

                    int messageIndex = Random.Range(0, DwarfDatabase.LastPrayerMessages.Count);
                    BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.LastPrayerMessages[messageIndex], lowHealthDwarf.dwarfStats.dwarfName), Color.green, 0);

                    return true;
                }
                else if(dwarf.dwarfStats.ultimate == "Sacrifice" && dwarf != lowHealthDwarf && dwarf.Sacrifice())
                {
                    lowHealthDwarf.statusHandler.RemoveAllDebuffs(false);
                    lowHealthDwarf.statusHandler.RemoveAllArrows();
                    // The buff source is the sacrificing member.
                    lowHealthDwarf.statusHandler.ApplyBuff(StatusHandler.Buff.Sacrifice, 5, dwarf);
                    lowHealthDwarf.Flash(Color.green);
                    Vector2 lowDwarfPos = lowHealthDwarf.transform.position;
                    GameObject specialEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.LastPrayer, isPlayer, 0);
                    if(specialEffect != null)
                    {
                        specialEffect.transform.parent = lowHealthDwarf.transform;
                        specialEffect.transform.position = lowDwarfPos;
                    }

                    int messageIndex = Random.Range(0, DwarfDatabase.SacrificeMessages.Count);
                    BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.SacrificeMessages[messageIndex], dwarf.dwarfStats.dwarfName, lowHealthDwarf.dwarfStats.dwarfName), Color.green, 0);

                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Finds the living member closest to the enemy side: the highest x for the player team and the
    /// lowest x for the enemy team. With grounded set, airborne members are skipped, and if none
    /// are grounded the search is repeated with grounded off, so it recurses at most one level.
    /// </summary>
    public DwarfCombat FindFrontline(bool grounded=false)
    {
        DwarfCombat frontline = null;
        // This sentinel must lie beyond any real position, or no member would be found.
        float x = 1000000; // start with a ridiculously high x coordinate
        if(isPlayer)
        {
            x *= -1; // this way, we'll start looking from the other side.
        }
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(!dwarfCombat.dwarfStats.isDead)
            {
                if(isPlayer)
                {
                    if((!grounded || dwarfCombat.IsGrounded()) && dwarfCombat.transform.position.x > x)
                    {
                        x = dwarfCombat.transform.position.x;
                        frontline = dwarfCombat;
                    }
                }
                else
                {
                    if(!grounded || dwarfCombat.IsGrounded())
                    {
                        if(dwarfCombat.transform.position.x < x)
                        {
                            x = dwarfCombat.transform.position.x;
                            frontline = dwarfCombat;
                        }
                    }
                }
            }
        }

        if(frontline == null & grounded)
        {
            frontline = FindFrontline(false);
        }
        
        return frontline;
    }

    /// <summary>
    /// Mirror of FindFrontline: the lowest x for the player side and the highest x for the enemy
    /// side, with the same one-step grounded fallback.
    /// </summary>
    public DwarfCombat FindBackline(bool grounded)
    {
        DwarfCombat backline = null;
        float x = -100000; // start with a ridiculously low x coordinate
        if(isPlayer)
        {
            x *= -1; // this way, we'll start looking from the other side.
        }
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(!dwarfCombat.dwarfStats.isDead)
            {
                if(isPlayer)
                {
                    if((!grounded || dwarfCombat.IsGrounded()) && dwarfCombat.transform.position.x < x)
                    {
                        x = dwarfCombat.transform.position.x;
                        backline = dwarfCombat;
                    }
                }
                else
                {
                    if(!grounded || dwarfCombat.IsGrounded())
                    {
                        if(dwarfCombat.transform.position.x > x)
                        {
                            x = dwarfCombat.transform.position.x;
                            backline = dwarfCombat;
                        }
                    }
                }
            }
        }

        if(backline == null & grounded)
        {
            backline = FindBackline(false);
        }
        
        return backline;
    }

    /// <summary>
    /// Returns the living, combat-ready member with the lowest health percentage, optionally
    /// limited to burning or ranged members and optionally without boars. The 1.01 start lets a
    /// member at full health (1.0) still be chosen. On ties the first member in the list wins.
    /// </summary>
    public DwarfCombat FindLowestHealthAlly(bool burn=false, bool ranged=false, bool includeBoar=true)
    {
        float minHealthPerc = 1.01f;
        DwarfCombat lowestHealthAlly = null;
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            DwarfStats dwarfStats = dwarfCombat.dwarfStats;
            if(includeBoar || dwarfStats.race != Race.Boar)
            {
                bool isBurning = (dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Burning));
                if(!(dwarfStats.isDead || (burn && !isBurning)))
                {
                    if(!ranged || dwarfCombat.IsRanged())
                    {
                        if(dwarfCombat.readyForCombat && dwarfCombat.combatStats.GetHealthPerc() < minHealthPerc)
                        {
                            minHealthPerc = dwarfCombat.combatStats.GetHealthPerc();
                            lowestHealthAlly = dwarfCombat;
                        }
                    }
                }
            }
        }

        return lowestHealthAlly;
    }

    public List<DwarfCombat> FindAlliesWithDebuff(StatusHandler.Debuff debuff)
    {
        List<DwarfCombat> res = new List<DwarfCombat>();
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(!dwarfCombat.dwarfStats.isDead && dwarfCombat.statusHandler.HasDebuff(debuff))
            {
                res.Add(dwarfCombat);
            }
        }
        return res;
    }

    /// <summary>
    /// Compares max health, not current health. With shielded set, members already holding a Shield
    /// buff are skipped, so a shield goes to someone new.
    /// </summary>
    public DwarfCombat FindLowestMaxHealthAlly(bool shielded=false)
    {
        float minScaledHealth = float.MaxValue;
        DwarfCombat minAlly = null;
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(!dwarfCombat.dwarfStats.isDead)
            {
                bool hasShield = dwarfCombat.statusHandler.HasBuff(StatusHandler.Buff.Shield);
                if(!shielded || !hasShield)
                {
                    if(dwarfCombat.combatStats.GetCurrentMaxHealth() < minScaledHealth)
                    {
                        minScaledHealth = dwarfCombat.combatStats.GetCurrentMaxHealth();
                        minAlly = dwarfCombat;
                    }
                }
            }
        }

        return minAlly;
    }

    /// <summary>
    /// A random living Lightning Rod holder takes priority. Otherwise the lowest-health ranged
    /// member is chosen, then the lowest-health member of any kind; this can return null.
    /// </summary>
    public DwarfCombat FindThunderTarget()
    {
        List<DwarfCombat> lightningRodList = new List<DwarfCombat>();
        foreach(DwarfCombat teamMember in teamMembersCombatWithLightningRod)
        {
            if(!teamMember.dwarfStats.isDead)
            {
                lightningRodList.Add(teamMember);
            }
        }
        if(lightningRodList.Count > 0)
        {
            return lightningRodList[Random.Range(0, lightningRodList.Count)];
        }
        
        DwarfCombat target = FindLowestHealthAlly(false, true);
        if(target == null)
        {
            target = FindLowestHealthAlly(false);
        }
        return target;
    }

    /// <summary>
    /// Unlike FindLowestHealthAlly, this neither requires readyForCombat nor skips boars. It only
    /// leaves out the given member and the dead.
    /// </summary>
    public DwarfCombat FindSecondLowestHealthAlly(DwarfCombat lowestAlly)
    {
        float minHealthPerc = 1.01f;
        DwarfCombat secondLowestHealthAlly = null;
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(dwarfCombat != lowestAlly && !dwarfCombat.dwarfStats.isDead && dwarfCombat.combatStats.GetHealthPerc() < minHealthPerc)
            {
                minHealthPerc = dwarfCombat.combatStats.GetHealthPerc();
                secondLowestHealthAlly = dwarfCombat;
            }
        }

        return secondLowestHealthAlly;
    }
    
    /// <summary>
    /// A random living Lightning Rod holder takes priority. Otherwise a random living member is
    /// chosen among colliders within 10 units of the caster on this side's layer, or null if none
    /// qualify. There is no fallback to the whole team.
    /// </summary>
    public DwarfCombat FindThunderstormTarget(DwarfCombat caster, bool ranged=false)
    {
        List<DwarfCombat> lightningRodList = new List<DwarfCombat>();
        foreach(DwarfCombat teamMember in teamMembersCombatWithLightningRod)
        {
            if(!teamMember.dwarfStats.isDead)
            {
                lightningRodList.Add(teamMember);
            }
        }
        if(lightningRodList.Count > 0)
        {
            return lightningRodList[Random.Range(0, lightningRodList.Count)];
        }

        int playerOrEnemyDwarfMask;
        if(isPlayer)
        {
            // NameToLayer gives a layer index, and the shift turns it into the single-bit mask
            // that OverlapCircleAll expects.
            playerOrEnemyDwarfMask = 1 << LayerMask.NameToLayer("Player");
        }
        else
        {
            playerOrEnemyDwarfMask = 1 << LayerMask.NameToLayer("Enemy");
        }
 
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(caster.transform.position, 10, playerOrEnemyDwarfMask);
        List<DwarfCombat> availableAllies = new List<DwarfCombat>();
        foreach(Collider2D hitCollider in hitColliders)
        {
            // Only colliders with a CombatDummy count, and that component supplies the DwarfCombat
            // to use.
            CombatDummy combatDummy = hitCollider.GetComponent<CombatDummy>();
            if(combatDummy != null)
            {
                DwarfCombat ally = combatDummy.GetAvailableDwarfCombat();
                if(ally != null && !ally.dwarfStats.isDead)
                {
                    if(!ranged || ally.IsRanged())
                    {
                        availableAllies.Add(ally);
                    }
                }
            }
        }
        if(availableAllies.Count > 0)
        {
            int rand = Random.Range(0, availableAllies.Count);
            return availableAllies[rand];
        }

        return null;
    }

    /// <summary>
    /// Picks a random living member within 5 units on x of the caster, preferring those not yet
    /// burning. Example: three in range, one burning, gives a 50/50 pick between the other two. If
    /// all in range are burning, any of them can be picked.
    /// </summary>
    public DwarfCombat FindEmberTarget(DwarfCombat caster)
    {
        List<DwarfCombat> availableAllies = new List<DwarfCombat>();
        List<DwarfCombat> nonBurningAllies = new List<DwarfCombat>();

        foreach(DwarfCombat teamMember in teamMembersCombat)
        {
            if(teamMember.dwarfStats.isDead || Mathf.Abs(teamMember.transform.position.x - caster.transform.position.x) > 5)
            {
                continue;
            }
            availableAllies.Add(teamMember);
            if(!teamMember.statusHandler.HasDebuff(StatusHandler.Debuff.Burning))
            {
                nonBurningAllies.Add(teamMember);
            }
        }

        if(availableAllies.Count == 0)
        {
            return null;
        }

        if(nonBurningAllies.Count > 0)
        {
            availableAllies = nonBurningAllies;
        }
        int rand = Random.Range(0, availableAllies.Count);
        return availableAllies[rand];
    }

    /// <summary>
    /// Same range filter with 8 units, optionally limited to ranged members, with no burning
    /// preference; null when nobody qualifies.
    /// </summary>
    public DwarfCombat FindRandomTarget(DwarfCombat caster, bool isRanged=false)
    {
        List<DwarfCombat> availableAllies = new List<DwarfCombat>();

        foreach(DwarfCombat teamMember in teamMembersCombat)
        {
            if(teamMember.dwarfStats.isDead || Mathf.Abs(teamMember.transform.position.x - caster.transform.position.x) > 8)
            {
                continue;
            }
            
            if(!isRanged || teamMember.IsRanged())
            {
                availableAllies.Add(teamMember);
            }
        }

        if(availableAllies.Count == 0)
        {
            return null;
        }

        int rand = Random.Range(0, availableAllies.Count);
        return availableAllies[rand];
    }

    /// <summary>
    /// Called on the team of the unit that died. Non-boar deaths lower both counts and the label.
    /// The attacker's kill count rises even when the victim is a boar, and that count drives the
    /// enemy-side killing-spree message.
    /// </summary>
    public void SignalDeath(DwarfCombat defenderCombat, DwarfCombat attackerCombat)
    {
        if(defenderCombat.dwarfStats.race != Race.Boar)
        {
            _numMembers--;
            _numMembersTotal--;
            aliveCounter.text = _numMembersTotal.ToString();
        }
        DwarfStats defenderStats = defenderCombat.dwarfStats;
        DwarfStats attackerStats = attackerCombat.dwarfStats;
        attackerCombat.combatStats.battleStats.killCount++;
        int killCount = attackerCombat.combatStats.battleStats.killCount;
        if(isPlayer)
        {
            int messageIndex = Random.Range(0, DwarfDatabase.DwarfHasFallenMessages.Count);
            // Only race Dwarf triggers death effects, bullet time and the fallen flag; other
            // player units get an orange announcement at priority 9 instead.
            if(defenderCombat.dwarfStats.race == Race.Dwarf)
            {
                persistentEffects?.ApplyDeathEffects(defenderCombat);
                BattleManager.Instance.BulletTime(0.25f);
                BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.DwarfHasFallenMessages[messageIndex], defenderStats.dwarfName), Color.red, 10);
                MainManager.Instance.SetPlayerDwarfHasFallen(defenderStats.id);
            }
            else
            {
                BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.DwarfHasFallenMessages[messageIndex], defenderStats.dwarfName), new Color(1, 0.5f, 0), 9);
            }
        }
        else
        {
            totalBounty += defenderStats.bounty;
            totalExp++;
            bool killMsg = false;
            // In Endless battles the message shows on every tenth kill (10, 20, ...). Elsewhere it
            // shows on the third kill and every kill after it.
            if(MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                if(killCount % 10 == 0)
                {
                    killMsg = true;
                }
            }
            else
            {
                if(killCount >= 3)
                {
                    killMsg = true;
                }
            }
            
            if(killMsg)
            {
                int messageIndex = Random.Range(0, DwarfDatabase.KillingSpreeMessages.Count);
                BattleManager.Instance.DisplayAnnouncement(string.Format(DwarfDatabase.KillingSpreeMessages[messageIndex], attackerStats.dwarfName, killCount), Color.white, 0);
            }
        }
        
        if(!isPlayer)
        {
            // Enemy corpses are destroyed after 21 seconds. In Endless battles the method returns
            // before the game-over check, so enemy deaths there never end the battle through this
            // path.
            StartCoroutine(DestroyMemberDelayed(21, defenderCombat));
            if(MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                return;
            }
        }
        
        // Only non-boar deaths lower _numMembersTotal, so a team that still has only boars left
        // counts as beaten.
        if(_numMembersTotal == 0)
        {
            if(_isRaid)
            {
                Time.timeScale = 1; // required to trigger delayedcall for next round. pos 0
            }
            _gameoverTime = Time.time + gameoverDelay;
            _battleOver = true;
            // An enemy wipe reports victory right away, while the defeat call waits in Update
            // until the delay has passed.
            if(!isPlayer)
            {
                BattleManager.Instance.Victory();
            }

            SoundManager.Instance.FadeAudio(gameoverDelay, 0);
        }
    }

    /// <summary>
    /// Max health is read just before removal, so _removedHealth takes the value at that moment.
    /// The unit also leaves the Lightning Rod list before its GameObject is destroyed.
    /// </summary>
    private IEnumerator DestroyMemberDelayed(float delaySeconds, DwarfCombat teamMember)
    {
        yield return new WaitForSeconds(delaySeconds);
        _removedHealth += teamMember.combatStats.GetCurrentMaxHealth();
        teamMembersCombat.Remove(teamMember);
        teamMembersCombatWithLightningRod.Remove(teamMember);
        Destroy(teamMember.gameObject);
    }

    /// <summary>
    /// For each scaling artifact whose owner holds both the Consumable and Use entries, credits one
    /// use to the first living summon that has no Use entry of its own. The break limits this to
    /// one summon per artifact per call.
    /// </summary>
    private void CheckScalingFromSummons(DwarfStats stats, List<GameObject> summons)
    {
        if(summons.Count == 0)
        {
            return;
        }
        foreach(string item in SCALING_ARTIFACTS)
        {
            if(stats.specialItems.Contains(item + " Consumable") && stats.specialItems.Contains(item + " Use"))
            {
                foreach(GameObject summon in summons)
                {
                    DwarfStats summonStats = summon.GetComponent<DwarfStats>();
                    if(!summonStats.isDead && !summonStats.specialItems.Contains(item + " Use"))
                    {
                        if(summonStats.specialItemsUsed.ContainsKey(item))
                        {
                            summonStats.specialItemsUsed[item]++;
                        }
                        else
                        {
                            summonStats.specialItemsUsed.Add(item, 1);
                        }
                        break;
                    } 
                }
            }
        }
    }

    /// <summary>
    /// Picks the ward counter with the highest value. Because of the strict comparisons, ties go to
    /// Burning, then Shocked. Example: burning 2, shocked 2, frozen 1 selects Burning. The count
    /// goes up by one whatever the counter's size, and the counters are reset afterward so the next
    /// call starts from zero.
    /// </summary>
    private void CheckScalingFromCounters(DwarfCombat dwarfCombat)
    {
        CombatStats stats = dwarfCombat.combatStats;
        int amuletBurning = stats.GetStuffCounter(CombatStats.CountStuff.WardBurning);
        int amuletShocked = stats.GetStuffCounter(CombatStats.CountStuff.WardShocked);
        int amuletFrozen = stats.GetStuffCounter(CombatStats.CountStuff.WardFrozen);
        string amuletName = "Amulet of Warding Burning";
        int amuletMax = amuletBurning;
        if(amuletShocked > amuletMax)
        {
            amuletMax = amuletShocked;
            amuletName = "Amulet of Warding Shocked";
        }
        if(amuletFrozen > amuletMax)
        {
            amuletMax = amuletFrozen;
            amuletName = "Amulet of Warding Frozen";
        }
        if(amuletMax > 0)
        {
            if(dwarfCombat.dwarfStats.specialItemsUsed.ContainsKey(amuletName))
            {
                dwarfCombat.dwarfStats.specialItemsUsed[amuletName]++;
            }
            else
            {
                dwarfCombat.dwarfStats.specialItemsUsed.Add(amuletName, 1);
            }
        }

        stats.ResetStuffCounter();
    }
    

    /// <summary>
    /// For living members, scaling is recorded first, while the items are unchanged, because the
    /// Use entries added below would change what CheckScalingFromSummons sees.
    /// </summary>
    public void ResetOneTimeUseItems()
    {
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            DwarfStats dwarfStats = dwarfCombat.dwarfStats;
            if(!dwarfStats.isDead)
            {
                CheckScalingFromCounters(dwarfCombat);
                CheckScalingFromSummons(dwarfStats, dwarfCombat.summons);

                // The loop runs over a copy because specialItems gains entries inside it.
                List<string> items = new List<string>(dwarfStats.specialItems);
                foreach(string item in items)
                {
                    if(item.Contains(" Consumable"))
                    {
                        string artifactName = item.Replace(" Consumable", "");
                        int maxNumUses = dwarfCombat.artifactController.GetMaxUsageForArtifact(artifactName);
                        // A single-use artifact gets "<name> Use". One with n uses gets "<name> 1
                        // Use" through "<name> n Use"; for example, n = 3 gives three entries.
                        // Existing entries are not added again, and a maximum of 0 adds nothing.
                        if(maxNumUses == 1)
                        {
                            if(!dwarfStats.specialItems.Contains(artifactName + " Use"))
                            {
                                dwarfStats.specialItems.Add(artifactName + " Use");
                            }
                        }
                        else if(maxNumUses > 1)
                        {
                            for(int i=1; i < maxNumUses + 1; i++)
                            {
                                if(!dwarfStats.specialItems.Contains(artifactName + " " + i.ToString() + " Use"))
                                {
                                    dwarfStats.specialItems.Add(artifactName + " " + i.ToString() + " Use");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        // Both collaborators are optional, so the null-conditional calls skip whatever is absent.
        battleruneManager?.AddBattlerune(dwarfCombat);
        persistentEffects?.SignalUltimateUse(dwarfCombat);
    }

    /// <summary>
    /// Returns false when no battlerune manager is assigned.
    /// </summary>
    public bool CheckBattlerunes(DwarfCombat dwarfCombat)
    {
        if(battleruneManager != null && 
            battleruneManager.CheckBattlerunes(dwarfCombat.dwarfStats.ultimate, dwarfCombat))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hits every ready, living member whose x is at most 2.88 past the inferno and whose y is at
    /// most 0.4 above it. There is no lower bound on either axis.
    /// </summary>
    public void ApplyInfernoDamage(DamageAndEffectContainer attackEffects, Vector2 infernoPos, float damage)
    {
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(dwarfCombat.readyForCombat && !dwarfCombat.dwarfStats.isDead && 
                dwarfCombat.transform.position.x <= infernoPos.x + 2.88f && dwarfCombat.transform.position.y <= infernoPos.y + 0.4f)
            {
                dwarfCombat.ReceiveDamage(attackEffects, true, false, false);
            }
        }
    }

    // Sudden Death

    public void ActivateSuddenDeath()
    {
        // Only living members are switched into sudden death.
        foreach(DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if(!dwarfCombat.dwarfStats.isDead)
            {
                dwarfCombat.ActivateSuddenDeath();
            }
        }
    }
}
