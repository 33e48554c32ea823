/*
 * Computes a fighter's live combat numbers, such as damage and heal amounts, damage-over-time
 * values, mana regeneration, movement and attack speed and crit chance, by combining the stats in
 * its dwarfStats with buffs and debuffs from its StatusHandler and battle-wide state from
 * BattleManager and MainManager. The constructor caches base values and stack caps once and
 * subscribes to debuff events, so dwarfStats, statusHandler and artifactController must already
 * exist on the DwarfCombat. The debuff handler feeds per-fighter counters and a rolling queue of
 * Tesla Coil timestamps that the damage multiplier later reads. BattleStats is a separate
 * accumulator of per-battle totals that can merge another instance into itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Unity.Mathematics;
using UnityEngine;

public class CombatStats
{
    /// <summary>
    /// Keys of the per-fighter counters in _countStuff; a key only counts once the constructor
    /// seeds it for the matching artifact.
    /// </summary>
    public enum CountStuff { RimuBerries, WardBurning, WardFrozen, WardShocked };

    /// <summary>
    /// Per-battle totals for one fighter, split into damage, defense and support buckets plus
    /// open-ended per-source and per-element dictionaries.
    /// </summary>
    public class BattleStats
    {
        public double damageAutoAttack;
        public double damageUltimate;
        public double damageDoT;
        public double damageReflected;
        public double damageBattlerune;
        public double damageOther;
        public double defenseTaken;
        public double defenseReduction;
        public double defenseDodged;
        public double defenseBlocked;
        public double supportHealAutoAttack;
        public double supportHealUltimate;
        public double supportShield;
        public double supportRegeneration;
        public int killCount;
        public float timeOfDeath;
        public string causeOfDeath = "";
        public string causeOfDeathType = "";
        /// <summary>
        /// Keyed by free-form source or element names; entries are created on first add by the Add
        /// helpers below.
        /// </summary>
        public Dictionary<string, double> additionalDamageSources = new Dictionary<string, double>();
        public Dictionary<string, double> defenseTakenByElement = new Dictionary<string, double>();
        public Dictionary<string, double> additionalSupportSources = new Dictionary<string, double>();

        /// <summary>
        /// Adds every numeric total and dictionary entry of another BattleStats into this one,
        /// going through the Add helpers so an existing key is summed rather than overwritten.
        /// timeOfDeath and the cause-of-death strings are not touched, so the receiver keeps its
        /// own death record.
        /// </summary>
        public void AddSummonStats(BattleStats additionalStats)
        {
            // Damge stats
            this.damageAutoAttack += additionalStats.damageAutoAttack;
            this.damageUltimate += additionalStats.damageUltimate;
            this.damageDoT += additionalStats.damageDoT;
            this.damageReflected += additionalStats.damageReflected;
            this.damageBattlerune += additionalStats.damageBattlerune;
            this.damageOther += additionalStats.damageOther;

            // Defense stats
            this.defenseTaken += additionalStats.defenseTaken;
            this.defenseReduction += additionalStats.defenseReduction;
            this.defenseDodged += additionalStats.defenseDodged;
            this.defenseBlocked += additionalStats.defenseBlocked;

            // Support stats
            this.supportHealAutoAttack += additionalStats.supportHealAutoAttack;
            this.supportHealUltimate += additionalStats.supportHealUltimate;
            this.supportShield += additionalStats.supportShield;
            this.supportRegeneration += additionalStats.supportRegeneration;

            // Battle specific stats
            this.killCount += additionalStats.killCount;

            // Additional sources of damage/defense
            foreach (var source in additionalStats.additionalDamageSources)
            {
                this.AddAdditionalDamageSource(source.Key, source.Value);
            }

            foreach (var element in additionalStats.defenseTakenByElement)
            {
                this.AddDefenseTakenByElement(element.Key, element.Value);
            }

            foreach (var source in additionalStats.additionalSupportSources)
            {
                this.AddAdditionalSupportSource(source.Key, source.Value);
            }
        }

        /// <summary>
        /// Starts the entry at amount when the key is new and sums otherwise, e.g. adding 10 then 5
        /// to one key leaves 15. The two helpers below follow the same rule for their dictionaries.
        /// </summary>
        public void AddAdditionalDamageSource(string source, double amount)
        {
            if (additionalDamageSources.ContainsKey(source))
            {
                additionalDamageSources[source] += amount;
            }
            else
            {
                additionalDamageSources[source] = amount;
            }
        }

        public void AddDefenseTakenByElement(string element, double amount)
        {
            if (defenseTakenByElement.ContainsKey(element))
            {
                defenseTakenByElement[element] += amount;
            }
            else
            {
                defenseTakenByElement[element] = amount;
            }
        }

        public void AddAdditionalSupportSource(string source, double amount)
        {
            if (additionalSupportSources.ContainsKey(source))
            {
                additionalSupportSources[source] += amount;
            }
            else
            {
                additionalSupportSources[source] = amount;
            }
        }
    }

    public BattleStats battleStats;
    public MainManager.ActiveFormation activeFormation;
    /// <summary>
    /// Copied from DwarfCombat; selects player formation versus the enemy ambush bonus, the sign of
    /// forward movement in CanDecimate, and which side counts as the opponent.
    /// </summary>
    bool _isPlayer;
    DwarfStats _dwarfStats;
    StatusHandler _statusHandler;
    DwarfCombat _dwarfCombat;
    /// <summary>
    /// Incremented by SignalUltimateUse; drives the Orb of Mana damage bonus and mana regeneration.
    /// </summary>
    int _numUltimatesUsed;
    /// <summary>
    /// _currentManaRegen starts equal to the base and is raised only by the Orb of Mana path in
    /// SignalUltimateUse.
    /// </summary>
    float _manaRegenBase;
    float _currentManaRegen;
    bool _isCannoneer;
    /// <summary>
    /// _currentMaxHealth grows by 5% of _baseHealth per Blueberries proc, with procs counted in
    /// _blueberryAmount up to blueberryAmountMax.
    /// </summary>
    float _baseHealth;
    float _currentMaxHealth;
    /// <summary>
    /// Cached result of CalculateMovementSpeed and the Time.time after which
    /// GetCurrentMovementSpeed recomputes it.
    /// </summary>
    float _currentMovementSpeed;
    float _movementSpeedCalculationTimer;
    int _blueberryAmount;
    float _baseDamageMultiplier = 1f;
    /// <summary>
    /// Holds values computed once and reused; only the pre-multiplier burn damage under the key
    /// burnDamage is stored here.
    /// </summary>
    Dictionary<string, float> _baseValues = new Dictionary<string, float>();

    /// <summary>
    /// Default stack caps, changed in the constructor by secondary stats, the Spider race and the
    /// DarkPact formation.
    /// </summary>
    int _maxPoisonStacks = 5;
    int _maxFearStacks = 6;
    int _maxChilledStacks = 5;

    float _castSpeedModifier = 1f;

    /// <summary>
    /// Time.time values of Shocked debuffs this fighter applied while carrying Tesla Coil; entries
    /// older than 10 seconds are dropped on insert and on read.
    /// </summary>
    Queue<float> _teslaCoilTimestamps = new Queue<float>();
    /// <summary>
    /// Forward x-position beyond which CanDecimate returns true.
    /// </summary>
    public static int DECIMATE_DISTANCE = 100;
    /// <summary>
    /// Time.time until which warding cannot trigger again; set 3 seconds ahead on each successful
    /// ward roll.
    /// </summary>
    float _wardTimer;

    Dictionary<CountStuff, int> _countStuff = new Dictionary<CountStuff, int>();

    /// <summary>
    /// Amount of cannonTimer needed for a Cannoneer to reach the full attack-speed bonus.
    /// </summary>
    private static float CANNON_RAMP_UP_TIME = 10f;
    float _chilledModifierScaling = 0.1f; // Movement and health regen reduction per stack of chilled (10%)

    public CombatStats(DwarfCombat dwarfCombat)
    {
        _dwarfCombat = dwarfCombat;
        _dwarfStats = dwarfCombat.dwarfStats;
        _statusHandler = dwarfCombat.statusHandler;
        // OnDebuffApplied now runs whenever this fighter is debuffed, driving ward, Blueberries
        // and Tesla Coil reactions.
        _statusHandler.OnDebuffApplied += OnDebuffApplied;
        _isPlayer = dwarfCombat.isPlayer;
        battleStats = new BattleStats();
        activeFormation = MainManager.ActiveFormation.FreeForAll;

        // The secondary mana regen stat is stored at one tenth, e.g. 15 becomes 1.5.
        _manaRegenBase = _dwarfStats.GetSecondaryStatValue(SecondaryStat.manaRegen) / 10f;
        _currentManaRegen = _manaRegenBase;
        _castSpeedModifier = _dwarfStats.castSpeedModifier;

        _baseHealth = _dwarfStats.getBaseHealth();
        _currentMaxHealth = _baseHealth;
        // Must come after _statusHandler and _dwarfCombat are set, since the calculation queries
        // both.
        _currentMovementSpeed = CalculateMovementSpeed();

        // 1 plus the damageIncrease stat read as a percentage, e.g. 20 gives 1.2.
        _baseDamageMultiplier = 1 + _dwarfStats.GetSecondaryStatValue(SecondaryStat.damageIncrease) / 100;
        if (_isPlayer)
        {
            // Players take the formation chosen in MainManager; enemies stay at FreeForAll, so
            // formation speed rules never apply to them.
            activeFormation = MainManager.Instance.activeFormation;
        }
        else
        {
            // if this is an ambush battle, give everyone a damage buff
            if (MainManager.Instance.isAmbushBattle)
            {
                _baseDamageMultiplier += 0.25f;
            }
        }

        if (_dwarfStats.profession == Profession.Cannoneer)
        {
            _isCannoneer = true;
        }

        // Poison stuff
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonStacks) > 0)
        {
            // Bonus stacks are rounded to the nearest integer, e.g. 2.6 adds 3 to the default 5.
            _maxPoisonStacks += Mathf.RoundToInt(_dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonStacks));
        }

        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.chilledStacks) > 0)
        {
            _maxChilledStacks += Mathf.RoundToInt(_dwarfStats.GetSecondaryStatValue(SecondaryStat.chilledStacks));
        }

        // Spider race sets the cap to 10 outright, replacing any bonus added just above.
        if (_dwarfStats.race == Race.Spider)
        {
            _maxPoisonStacks = 10;
        }

        if (_dwarfStats.formations.ContainsKey(ClanHelpers.Formation.DarkPact))
        {
            // Adds the floored formation scaling value to the default of 6.
            _maxFearStacks += Mathf.FloorToInt(ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.DarkPact, _dwarfStats.formations[ClanHelpers.Formation.DarkPact]));
        }

        // Only artifacts seeded here get counters; IncreaseStuffCounter ignores absent keys, so a
        // fighter without the artifact always reads 0 from GetStuffCounter.
        if (_dwarfCombat.artifactController.HasArtifact("Kakapo Egg"))
        {
            _countStuff[CountStuff.RimuBerries] = 0;
        }

        if (_dwarfCombat.artifactController.HasArtifact("Amulet of Warding"))
        {
            _countStuff[CountStuff.WardBurning] = 0;
            _countStuff[CountStuff.WardFrozen] = 0;
            _countStuff[CountStuff.WardShocked] = 0;
        }
    }

    public int GetStuffCounter(CountStuff type)
    {
        if (_countStuff.ContainsKey(type))
        {
            return _countStuff[type];
        }
        return 0;
    }

    public void IncreaseStuffCounter(CountStuff type, int amount = 1)
    {
        if (_countStuff.ContainsKey(type))
        {
            _countStuff[type] += amount;
        }
    }

    public void ResetStuffCounter()
    {
        // Keys are copied to a list first so the dictionary is not written while its key
        // collection is being enumerated.
        List<CountStuff> counters = new List<CountStuff>(_countStuff.Keys);
        foreach (var counter in counters)
        {
            _countStuff[counter] = 0;
        }
    }

    public void OnDebuffApplied(object sender, DebuffEventArgs e)
    {
        // The stack goes to the fighter that applied Shocked, since its queue boosts that
        // fighter's own damage multiplier.
        if (e.debuff == StatusHandler.Debuff.Shocked && e.effect.combatOrigin.dwarfStats.specialItems.Contains("Tesla Coil"))
        {
            float currentTime = Time.time; // Get the current time in seconds
            e.effect.combatOrigin.combatStats.AddTeslaCoilStack(currentTime);
        }

        // When the Blueberries check returns true, the debuff is removed and a 0.5 second Immune
        // buff applied; each of the first blueberryAmountMax procs also raises max health by 5% of
        // base, e.g. base 200 gains 10 per proc.
        if (_dwarfCombat.artifactController.CheckArtifacts("Blueberries", _dwarfStats))
        {
            // The removal happens one frame later through RemoveDebuffDelayed, after the code that
            // raised this event has returned.
            _dwarfCombat.StartCoroutine(RemoveDebuffDelayed(e.debuff));
            _statusHandler.ApplyBuff(StatusHandler.Buff.Immune, 0.5f, _dwarfCombat);
            if (_blueberryAmount < _dwarfStats.blueberryAmountMax)
            {
                _blueberryAmount++;
                _currentMaxHealth += _baseHealth * 0.05f;
            }
        }

        // Warding needs a positive chanceToWard and an expired cooldown; the roll succeeds when a
        // uniform value falls below chanceToWard, e.g. 0.2 succeeds on 20% of eligible debuffs.
        if (_dwarfStats.chanceToWard > 0 && _wardTimer < Time.time)
        {
            if (UnityEngine.Random.value < _dwarfStats.chanceToWard)
            {
                // The cooldown is set as soon as the roll succeeds, before the debuff type is
                // checked.
                _wardTimer = Time.time + 3;
                bool found = false;
                if (e.debuff == StatusHandler.Debuff.Shocked)
                {
                    found = true;
                    IncreaseStuffCounter(CountStuff.WardShocked);
                }
                if (e.debuff == StatusHandler.Debuff.Burning)
                {
                    found = true;
                    IncreaseStuffCounter(CountStuff.WardBurning);
                }
                else if (e.debuff == StatusHandler.Debuff.Frozen)
                {
                    found = true;
                    IncreaseStuffCounter(CountStuff.WardFrozen);
                }
                    
                // For a warded Shocked, Burning or Frozen debuff, the Amulet of Warding check
                // runs, the debuff is removed next frame and a 1 second Immune buff is applied.
                if (found)
                {
                    _dwarfCombat.artifactController.CheckArtifacts("Amulet of Warding", _dwarfStats);
                    _dwarfCombat.StartCoroutine(RemoveDebuffDelayed(e.debuff));
                    _statusHandler.ApplyBuff(StatusHandler.Buff.Immune, 1f, _dwarfCombat);
                }
            }
        }
    }

    IEnumerator RemoveDebuffDelayed(StatusHandler.Debuff debuff)
    {
        yield return null;
        _statusHandler.RemoveDebuff(debuff);
    }

    /// <summary>
    /// Called on the applying fighter by OnDebuffApplied; records the time, then drops entries
    /// older than 10 seconds so the queue stays bounded.
    /// </summary>
    public void AddTeslaCoilStack(float timestamp)
    {
        _dwarfCombat.artifactController.CheckArtifacts("Tesla Coil", _dwarfStats);
        _teslaCoilTimestamps.Enqueue(timestamp);
        CleanupOldEntries(timestamp, this._teslaCoilTimestamps, 10f);
    }

    /// <summary>
    /// Timestamps arrive in increasing Time.time order, so dequeuing from the front until the
    /// oldest fits the window is enough; e.g. at time 25 with window 10, entries 12 and 14 go and
    /// 16 stays.
    /// </summary>
    private void CleanupOldEntries(float currentTime, Queue<float> timestamps, float timeWindow)
    {
        // Remove entries older than the time window
        while (timestamps.Count > 0 && currentTime - timestamps.Peek() > timeWindow)
        {
            timestamps.Dequeue();
        }
    }

    /// <summary>
    /// Prunes against the current Time.time before counting, so stale stacks disappear even when no
    /// new ones arrive.
    /// </summary>
    private int GetCountOfTimestamps(Queue<float> timestamps, float timeWindow)
    {
        var currentTime = Time.time; // Get the current time in seconds
                                     // Clean up old entries
        CleanupOldEntries(currentTime, timestamps, timeWindow);

        // Return the count of timestamps within the time window
        return timestamps.Count;
    }

    public int GetMaxPoisonStacks()
    {
        return _maxPoisonStacks;
    }

    public int GetMaxFearStacks()
    {
        return _maxFearStacks;
    }

    public int GetMaxChilledStacks()
    {
        return _maxChilledStacks;
    }

    public float GetCurrentMaxHealth()
    {
        return _currentMaxHealth;
    }

    public float GetCurrentHealth()
    {
        return _dwarfStats.currentHealth;
    }

    public float GetHealthPerc()
    {
        // Uses the current max, which Blueberries may have raised, e.g. 150 of 200 gives 0.75.
        return _dwarfStats.currentHealth / _currentMaxHealth;
    }

    /// <summary>
    /// Adds value, clamps at current max and returns what was actually restored, e.g. 180 of 200
    /// healed by 50 returns 20. Dead fighters are not healed and 0 is returned.
    /// </summary>
    public float RestoreHealth(float value)
    {
        if (_dwarfStats.isDead) return 0;
        _dwarfStats.currentHealth += value;
        if (_dwarfStats.currentHealth >= _currentMaxHealth)
        {
            value -= _dwarfStats.currentHealth - _currentMaxHealth;
            _dwarfStats.currentHealth = _currentMaxHealth;
        }
        return value;
    }

    public float GetSmiteDamage(DwarfCombat target)
    {
        // The factor 2 minus the target's health fraction runs from 1 at full health to 2 at zero,
        // e.g. a target at 0.25 health gives 1.75.
        return (_dwarfStats.strength + _dwarfStats.wisdom) * GetDamageMultiplier() * (2f - target.combatStats.GetHealthPerc());
    }

    public float GetMagicDamage()
    {
        return _dwarfStats.intelligence * GetDamageMultiplier();
    }

    public float GetHealAmount()
    {
        return _dwarfStats.wisdom * GetHealMultiplier();
    }

    /// <summary>
    /// Applies each effect multiplicatively, e.g. a regen of 2 with Drunk and Shocked gives 2 × 1.5
    /// × 0.5 = 1.5; each Chilled stack takes 10%, so 3 stacks multiply by 0.7.
    /// </summary>
    public float GetManaRegenAmount()
    {
        float value = _currentManaRegen;
        if (_statusHandler.HasBuff(StatusHandler.Buff.Drunk))
        {
            value *= 1.5f;
        }
        if (_statusHandler.HasBuff(StatusHandler.Buff.Encouragement))
        {
            value *= 1.25f;
        }
        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            value *= 0.5f;
        }
        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            value *= 1 - _chilledModifierScaling * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks;
        }
        return value;
    }

    /// <summary>
    /// Combines the fixed multiplier set at construction with the situational one recomputed on
    /// every call.
    /// </summary>
    public float GetDamageMultiplier()
    {
        return _baseDamageMultiplier * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// Starts at 1 and adds bonuses: the four item bonuses are each capped at +1, while buff,
    /// shield, ham hock and raid bonuses are added uncapped.
    /// </summary>
    public float GetCombatDamageMultiplier()
    {
        float value = 1f;
        if (_dwarfStats.specialItems.Contains("Tesla Coil"))
        {
            // Each Tesla Coil stack from the last 10 seconds adds teslaCoilDamageIncrease, e.g. 4
            // stacks at 0.1 add 0.4.
            float teslaCoilBonus = Mathf.Min(GetCountOfTimestamps(_teslaCoilTimestamps, 10) * _dwarfStats.teslaCoilDamageIncrease, 1);
            value += teslaCoilBonus;
        }
        if (_dwarfStats.specialItems.Contains("Ashbringer Ring"))
        {
            // Adds 0.1 per opposing fighter currently Burning, reaching the cap of 1 at ten
            // fighters.
            float ashbringerBonus = Mathf.Min(BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning).Count / 10f, 1);
            value += ashbringerBonus;
        }
        if (_dwarfStats.orbOfMana > 0)
        {
            // Grows with ultimates used, e.g. orbOfMana 0.2 after 3 ultimates adds 0.6. Berserker
            // below likewise adds 0.05 per kill, so 8 kills add 0.4.
            float orbOfManaBonus = Mathf.Min(_numUltimatesUsed * _dwarfStats.orbOfMana, 1);
            value += orbOfManaBonus;
        }
        if (_dwarfStats.specialItems.Contains("Berserker"))
        {
            float berserkerBonus = Mathf.Min(0.05f * battleStats.killCount, 1);
            value += berserkerBonus;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.AttackUp))
        {
            value += _statusHandler.buffs[StatusHandler.Buff.AttackUp].quantity;
        }

        // Reads the scarab brooch of whoever applied the Shield, not this fighter's own items.
        if (_statusHandler.HasBuff(StatusHandler.Buff.Shield) && _statusHandler.buffs[StatusHandler.Buff.Shield].combatOrigin.dwarfStats.scarabBrooch > 0)
        {
            value += 0.15f;
        }

        if (_dwarfStats.hamHockAmount > 0 && _statusHandler.HasBuff(StatusHandler.Buff.Regeneration))
        {
            value += 0.3f;
        }

        // Raid bonuses apply only to the non-player side.
        if (BattleManager.Instance.IsRaid() && !_isPlayer)
        {
            float elapsedTime = BattleManager.Instance.GetBattleDuration();
            if (_dwarfStats.specialItems.Contains("Rage") && GetHealthPerc() < _dwarfStats.rageThreshold)
            {
                // rageMultiplier is stored as a factor, so 1.5 adds 0.5 while health is below
                // rageThreshold.
                value += _dwarfStats.rageMultiplier - 1;
            }

            if (MainManager.Instance.battleType == MainManager.BattleType.RaidDemon)
            {
                // In demon raids the side gets +1 while none of its opponents are Burning; Demon
                // race also gains 0.05 per full 10 of battle duration, e.g. 45 gives 4 steps and
                // +0.2.
                if (BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning).Count == 0)
                {
                    value += 1f;
                }
                if (_dwarfStats.race == Race.Demon)
                {
                    int stackingBuff = Mathf.FloorToInt(elapsedTime / 10);
                    value += 0.05f * stackingBuff;
                }
            }

            if (elapsedTime > 180f)
            {
                // Past 180 the bonus grows by 2 per unit of duration, e.g. 190 adds 20, so the
                // multiplier climbs steeply.
                float overtimeBonus = (elapsedTime - 180) * 2f;
                value += overtimeBonus;
            }
        }

        return value;
    }

    /// <summary>
    /// Players advance along positive x and enemies along negative x, so an enemy's x is negated;
    /// e.g. an enemy at x = -120 counts as 120 and returns true. Endless battles always return
    /// false.
    /// </summary>
    public bool CanDecimate()
    {
        // Endless mode has no decimate/enrage timer
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless || _dwarfCombat == null)
        {
            return false;
        }

        float forwardDistance = _dwarfCombat.transform.position.x;
        if (!_isPlayer)
        {
            forwardDistance = forwardDistance * -1;
        }

        if (forwardDistance > CombatStats.DECIMATE_DISTANCE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 1 plus healIncrease as a percent, with the IncreasedHealing quantity added directly, e.g. 30
    /// and a 0.2 buff give 1.5.
    /// </summary>
    public float GetHealMultiplier()
    {
        float value = 1f + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.healIncrease) / 100);
        if (_statusHandler.HasBuff(StatusHandler.Buff.IncreasedHealing))
        {
            value += _statusHandler.buffs[StatusHandler.Buff.IncreasedHealing].quantity;
        }
        return value;
    }

    /// <summary>
    /// Converts the percent stat to a fraction, e.g. 25 becomes 0.25.
    /// </summary>
    public float GetDodgeChance()
    {
        return _dwarfStats.GetSecondaryStatValue(SecondaryStat.dodgeChance) / 100;
    }

    /// <summary>
    /// Axe Throw and Pinned stop movement outright. Otherwise the cached base speed is multiplied
    /// by a formation modifier recomputed on each call, while the base speed itself is refreshed at
    /// most every 0.2 seconds.
    /// </summary>
    public float GetCurrentMovementSpeed()
    {
        if (_dwarfCombat.isUltimateTimerActive("Axe Throw"))
            return 0f;
        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Pinned))
            return 0f;

        // default speed modifier, only for formations
        float speedModifier = 1f;
        // Speed modifier from formation
        if (_dwarfCombat.teamManager != null)
        {
            if (activeFormation == MainManager.ActiveFormation.StrengthInNumbers)
            {
                // Fighters ahead of the team centroid lose half their speed per unit ahead,
                // floored at 0.1, e.g. 1 unit ahead gives 0.5 and 2 or more gives 0.1.
                float distanceFromCentroid = _dwarfCombat.transform.position.x - _dwarfCombat.teamManager.GetTeamCentroid();
                if (distanceFromCentroid > 0)
                {
                    speedModifier = Mathf.Max(1f - (distanceFromCentroid / 2), 0.1f);
                }
            }
            else if (activeFormation == MainManager.ActiveFormation.HoldTheLine)
            {
                // Melee fighters stop once x passes 0; ranged ones stop earlier, at minus 15% of
                // max range, e.g. range 20 stops beyond x -3. Sudden death lifts the hold.
                float allowedDistance = 0f;
                if (_dwarfCombat.IsRanged())
                {
                    allowedDistance = _dwarfStats.getMaxRange() * 0.15f;
                }
                if (!_dwarfCombat.suddenDeath && _dwarfCombat.transform.position.x > -allowedDistance)
                {
                    return 0f;
                }
            }
        }

        // only calculate speed every once in a while, since its not super needed.
        if (_movementSpeedCalculationTimer > Time.time)
        {
            return _currentMovementSpeed * speedModifier;
        }

        _movementSpeedCalculationTimer = Time.time + 0.2f;
        _currentMovementSpeed = CalculateMovementSpeed();
        return _currentMovementSpeed * speedModifier;
    }

    /// <summary>
    /// Multiplies base movement speed by each effect in turn, e.g. base 4 with Bleeding and Inspire
    /// gives 4 × 0.5 × 1.25 = 2.5.
    /// </summary>
    private float CalculateMovementSpeed()
    {
        float value = _dwarfStats.getMovementSpeed();

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
        {
            value *= 0.5f;
        }

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            value *= 1 - _chilledModifierScaling * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.Inspire))
        {
            value *= 1.25f;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.IncreasedMovement))
        {
            value *= 1 + _statusHandler.buffs[StatusHandler.Buff.IncreasedMovement].quantity;
        }

        if (_dwarfCombat.isUltimateTimerActive("Blade Dance"))
        {
            value *= 1.25f;
        }

        // Each stuck arrow removes 5% of speed. At 20 arrows speed reaches zero.
        int stuckArrows = _statusHandler.GetArrowCount();
        if (stuckArrows > 0)
        {
            value *= 1 - stuckArrows / 20f;
        }

        if (_dwarfStats.formations.ContainsKey(ClanHelpers.Formation.RidersOnTheStorm))
        {
            float distance = Mathf.Abs(BattleManager.Instance.GetFrontlineEnemy() - _dwarfCombat.transform.position.x);
            if (distance > 3)
            {
                // For example, at distance 8 the bonus is 1 - 5/10 = 0.5. Below a distance of 3
                // the term is negative, so it is skipped.
                float distanceBonus = 1 - (5 / (2 + distance)); // 1 + -1 * (5 / (2 + x)) only yields usable results from x ~ 3 so we have to check for that
                // The distance bonus is scaled by the formation's scaling number for its stored
                // value before multiplying speed.
                value *= 1 + distanceBonus * ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.RidersOnTheStorm, _dwarfStats.formations[ClanHelpers.Formation.RidersOnTheStorm]);
            }
        }

        // Same distance curve as above scaled by bootsOfSpeed, e.g. distance 8 and bootsOfSpeed
        // 0.4 multiply speed by 1.2. The artifact check runs only while the artifact controller is
        // not already active.
        if (_dwarfStats.bootsOfSpeed > 0)
        {
            float distance = Mathf.Abs(BattleManager.Instance.GetFrontlineEnemy() - _dwarfCombat.transform.position.x);
            if (distance > 3)
            {
                if (!_dwarfCombat.artifactController.IsActive())
                {
                    _dwarfCombat.artifactController.CheckArtifacts("Boots of Speed", _dwarfStats);
                }
                float distanceBonus = 1 - (5 / (2 + distance)); // 1 + -1 * (5 / (2 + x)) only yields usable results from x ~ 3 so we have to check for that
                value *= 1 + distanceBonus * _dwarfStats.bootsOfSpeed;
            }
        }

        return value;
    }

    /// <summary>
    /// Multiplies the attackSpeed stat by its effects, then returns 100 divided by the result, so a
    /// faster rate yields a smaller value; e.g. stat 50 with Shocked gives 25 and returns 4.
    /// </summary>
    public float GetCurrentAttackSpeed()
    {
        float value = _dwarfStats.GetSecondaryStatValue(SecondaryStat.attackSpeed);
        if (_statusHandler.HasBuff(StatusHandler.Buff.Overcharged))
        {
            value *= 1 + _statusHandler.buffs[StatusHandler.Buff.Overcharged].quantity;
        }
        if (_isCannoneer)
        {
            // The Cannoneer rate ramps from ×1 to ×2 as cannonTimer reaches CANNON_RAMP_UP_TIME;
            // Engineer Set counts the timer 25% faster, e.g. 4 counts as 5 and gives ×1.5.
            float cannonTimer = _dwarfCombat.cannonTimer;
            if (_dwarfStats.itemSet == "Engineer Set") cannonTimer *= 1.25f;
            cannonTimer = Mathf.Min(CANNON_RAMP_UP_TIME, cannonTimer);
            float cannoneerAttackSpeedBonus = 1 + 1f * cannonTimer / CANNON_RAMP_UP_TIME;
            value *= cannoneerAttackSpeedBonus;
        }

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            value *= 0.5f;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.Inspire))
        {
            value *= 1.25f;
        }

        if (_dwarfCombat.isUltimateTimerActive("Command: Charge"))
        {
            value *= 2f;
        }
        value = 100 / value;
        return value;
    }

    public float GetCurrentCastSpeedModifier()
    {
        return _castSpeedModifier;
    }

    /// <summary>
    /// Rolls between the first two baseAttackNumbers when there are two or more, else uses the
    /// first; outside ultimates Agile doubles it 20% of the time. Only the combat multiplier is
    /// applied here, not the base multiplier.
    /// </summary>
    public float GetBaseAttackAmount(bool isUltimateBase = false)
    {
        float baseValue = _dwarfStats.baseAttackNumbers[0];
        if (_dwarfStats.baseAttackNumbers.Count > 1)
        {
            baseValue = UnityEngine.Random.Range(_dwarfStats.baseAttackNumbers[0], _dwarfStats.baseAttackNumbers[1]);
        }

        if (!isUltimateBase && _dwarfStats.specialItems.Contains("Agile") && UnityEngine.Random.value < 0.2f)
        {
            baseValue = baseValue * 2;
        }

        return baseValue * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// One ultimateAttackNumbers entry sets the value, two give a random roll between them, and any
    /// other count keeps the basic attack roll made without the Agile chance.
    /// </summary>
    public float GetUltimateAmount()
    {
        float baseValue = GetBaseAttackAmount(true);
        if (_dwarfStats.ultimateAttackNumbers.Count == 1)
        {
            baseValue = _dwarfStats.ultimateAttackNumbers[0];
        }

        if (_dwarfStats.ultimateAttackNumbers.Count == 2)
        {
            baseValue = UnityEngine.Random.Range(_dwarfStats.ultimateAttackNumbers[0], _dwarfStats.ultimateAttackNumbers[1]);
        }

        return baseValue * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// Compares a uniform roll with crit chance times multiplier, e.g. 0.2 chance with multiplier 2
    /// crits on rolls below 0.4.
    /// </summary>
    public bool IsCriticalHit(float multiplier = 1f)
    {
        float roll = UnityEngine.Random.Range(0f, 1f);
        float crit = GetCurrentCritChance();
        crit *= multiplier;
        if (roll < crit)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// HeavyFire and CritDice add their quantities to the base crit chance.
    /// </summary>
    public float GetCurrentCritChance()
    {
        float crit = _dwarfStats.getCritChance();

        if (_statusHandler.HasBuff(StatusHandler.Buff.HeavyFire))
        {
            crit += _statusHandler.buffs[StatusHandler.Buff.HeavyFire].quantity;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.CritDice))
        {
            crit += _statusHandler.buffs[StatusHandler.Buff.CritDice].quantity;
        }
        return crit;
    }

    /// <summary>
    /// E.g. dexterity 50 with 20 poisonDamage gives 5 × 1.2 = 6 before the damage multiplier.
    /// </summary>
    public float GetPoisonDamage()
    {
        return (_dwarfStats.dexterity / 10f) * (1 + _dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonDamage) / 100) * GetDamageMultiplier();
    }

    /// <summary>
    /// Returns 0 unless bleedDoT is positive; e.g. bleedDoT 30 and strength 100 give 30 before the
    /// multiplier. Fear damage below follows the same shape with intelligence.
    /// </summary>
    public float GetBleedDamage()
    {
        float result = 0;
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedDoT) > 0)
        {
            result = (_dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedDoT) / 100f) * _dwarfStats.strength;
            result *= GetDamageMultiplier();
        }
        return result;
    }

    public float GetFearDamage()
    {
        float result = 0;
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.fearDoT) > 0)
        {
            result = (_dwarfStats.GetSecondaryStatValue(SecondaryStat.fearDoT) / 100f) * _dwarfStats.intelligence;
            result *= GetDamageMultiplier();
        }
        return result;
    }

    /// <summary>
    /// The pre-multiplier burn damage is computed once and cached in _baseValues, so later changes
    /// to its inputs are not picked up; the multiplier is applied fresh each call. E.g.
    /// intelligence 80, wisdom 40 with Holy Fire and 50 burnDamage cache (8 + 4) × 1.5 = 18.
    /// </summary>
    public float GetBurnDamage()
    {
        if (_baseValues.ContainsKey("burnDamage"))
        {
            return _baseValues["burnDamage"] * GetDamageMultiplier();
        }

        float baseDamage = _dwarfStats.intelligence / 10f;
        // A null persistentEffects counts as no Holy Fire through the null-conditional and ??
        // false.
        if (_dwarfCombat.teamManager.persistentEffects?.HasSpecialRune("Holy Fire") ?? false)
        {
            baseDamage += (_dwarfStats.wisdom / 10f);
        }
        baseDamage *= 1 + _dwarfStats.GetSecondaryStatValue(SecondaryStat.burnDamage) / 100;
        _baseValues["burnDamage"] = baseDamage;
        return _baseValues["burnDamage"] * GetDamageMultiplier();
    }

    /// <summary>
    /// Spreads one ultimate amount over 5 / 0.5 = 10 ticks, so each tick gives a tenth.
    /// </summary>
    public float GetHealingRainAmount()
    {
        float interval = 0.5f;
        float totalTime = 5f;

        return GetUltimateAmount() / (totalTime / interval);
    }

    /// <summary>
    /// Only Burning is lengthened, by increasedBurnDuration percent, e.g. 4 with 50 becomes 6;
    /// other debuffs keep their duration.
    /// </summary>
    public float GetAdjustedDurationForDebuff(StatusHandler.Debuff debuff, float duration)
    {
        switch (debuff)
        {
            case StatusHandler.Debuff.Burning:
                duration *= 1 + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.increasedBurnDuration) / 100f);
                break;
        }

        return duration;
    }

    /// <summary>
    /// While the previous count times orbOfMana is below 1, runs the Orb of Mana check and sets
    /// regen to base × (1 + min(orbOfMana × count, 1)); e.g. 0.25 reaches ×2 on the fourth ultimate
    /// and later calls leave it unchanged.
    /// </summary>
    public void SignalUltimateUse()
    {
        _numUltimatesUsed++;
        if (_dwarfStats.orbOfMana > 0 && (_numUltimatesUsed - 1) * _dwarfStats.orbOfMana < 1)
        {
            _dwarfCombat.artifactController.CheckArtifacts("Orb of Mana", _dwarfStats);
            _currentManaRegen = _manaRegenBase * (1f + Mathf.Min(_dwarfStats.orbOfMana * _numUltimatesUsed, 1f));
        }
    }

    public bool IsDead()
    {
        return _dwarfStats.isDead;
    }

    public void UpdateTimers(float deltaTick)
    {
    }
}
