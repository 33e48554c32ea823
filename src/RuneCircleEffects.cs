using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the player's rune circle does in battle. The runes placed in the circle are read once, when
/// the player team is set up, with their stats scaled by the points invested in their slots. Global
/// rune values count for the whole team; the other stats of a rune count only for the dwarves it
/// applies to (its profession or damage type, when it is bound to one).
/// </summary>
public class RuneCircleEffects : IPersistentEffects
{
    private List<KeyValuePair<Rune, Dictionary<string, float>>> _placedRunes = new List<KeyValuePair<Rune, Dictionary<string, float>>>();
    private Dictionary<GlobalRuneStat, float> _runeStats = new Dictionary<GlobalRuneStat, float>();

    private static float ON_ULTIMATE_BUFF_DURATION = 5f;
    private static float SHIELD_DURATION = 10f;

    /// <summary>
    /// Rune stats that give a chance to inflict a debuff, as the matching secondary stats do.
    /// </summary>
    private static Dictionary<SecondaryStat, StatusHandler.Debuff> DEBUFF_CHANCES = new Dictionary<SecondaryStat, StatusHandler.Debuff>()
    {
        { SecondaryStat.chanceToPoison, StatusHandler.Debuff.Poisoned },
        { SecondaryStat.chanceToBleed, StatusHandler.Debuff.Bleeding },
        { SecondaryStat.chanceToBurn, StatusHandler.Debuff.Burning },
        { SecondaryStat.chanceToShock, StatusHandler.Debuff.Shocked },
        { SecondaryStat.chanceToFreeze, StatusHandler.Debuff.Frozen },
        { SecondaryStat.chanceToFear, StatusHandler.Debuff.Feared },
        { SecondaryStat.chanceToChill, StatusHandler.Debuff.Chilled },
        { SecondaryStat.chanceToFracture, StatusHandler.Debuff.Fractured }
    };

    public RuneCircleEffects()
    {
        RuneCircleManager runeCircleManager = RuneCircleManager.Instance;
        foreach (Rune rune in runeCircleManager.inventoryRunes)
        {
            if (rune.placementPosition < 0)
            {
                continue;
            }
            runeCircleManager.slotPoints.TryGetValue(rune.placementPosition, out int points);
            Dictionary<string, float> stats = rune.GetScaledStats(points);
            _placedRunes.Add(new KeyValuePair<Rune, Dictionary<string, float>>(rune, stats));

            foreach (KeyValuePair<string, float> stat in stats)
            {
                if (Enum.TryParse(stat.Key, out GlobalRuneStat runeStat))
                {
                    _runeStats.TryGetValue(runeStat, out float value);
                    _runeStats[runeStat] = value + stat.Value;
                }
            }
        }
    }

    private static bool AppliesTo(Rune rune, DwarfStats dwarfStats)
    {
        switch (rune.runeSubType)
        {
            case RuneSubType.Profession:
                return rune.profession == dwarfStats.profession;
            case RuneSubType.DamageType:
                return rune.damageType == dwarfStats.damageType;
            default:
                return true;
        }
    }

    /// <summary>
    /// Critical Thinking: a critical heal gives the healer back that percentage of its max mana.
    /// </summary>
    public void SignalCritHeal(DwarfCombat healer, DwarfCombat target)
    {
        float value = GetRuneStat(GlobalRuneStat.criticalThinkingValue);
        if (value > 0)
        {
            healer.RestoreMana(healer.dwarfStats.getMaxMana() * value / 100);
        }
    }

    /// <summary>
    /// Ephemeral Echo gives melee dwarves a chance to release a ball lightning with their ultimate.
    /// Then each rune that applies to the caster adds its on-ultimate effects.
    /// </summary>
    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        float echoChance = GetRuneStat(GlobalRuneStat.ephemeralEchoValue) / 100;
        if (echoChance > 0 && !dwarfCombat.IsRanged() && UnityEngine.Random.value < echoChance)
        {
            dwarfCombat.specialCombat.Kugelblitz();
        }

        foreach (KeyValuePair<Rune, Dictionary<string, float>> placedRune in _placedRunes)
        {
            if (!AppliesTo(placedRune.Key, dwarfCombat.dwarfStats))
            {
                continue;
            }
            foreach (KeyValuePair<string, float> stat in placedRune.Value)
            {
                if (Enum.TryParse(stat.Key, out OnUltimateStat onUltimateStat))
                {
                    ApplyOnUltimateStat(dwarfCombat, placedRune.Key, onUltimateStat, stat.Value);
                }
            }
        }
    }

    /// <summary>
    /// Values are percentages: of max health for heals and shields, of the stat for buffs, and
    /// chances for the rest.
    /// </summary>
    private void ApplyOnUltimateStat(DwarfCombat dwarfCombat, Rune rune, OnUltimateStat stat, float value)
    {
        switch (stat)
        {
            case OnUltimateStat.maxHealthRestored:
                dwarfCombat.ReceiveHealing(dwarfCombat.combatStats.GetCurrentMaxHealth() * value / 100, false, dwarfCombat, rune.title);
                break;
            case OnUltimateStat.shieldGrantedToLowestHealth:
                DwarfCombat lowAlly = dwarfCombat.teamManager.FindLowestHealthAlly();
                if (lowAlly != null)
                {
                    lowAlly.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, SHIELD_DURATION, dwarfCombat, dwarfCombat.combatStats.GetCurrentMaxHealth() * value / 100);
                }
                break;
            case OnUltimateStat.attackSpeedIncrease:
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Overcharged, ON_ULTIMATE_BUFF_DURATION, dwarfCombat, value / 100);
                break;
            case OnUltimateStat.critChanceIncrease:
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.HeavyFire, ON_ULTIMATE_BUFF_DURATION, dwarfCombat, value / 100);
                break;
            case OnUltimateStat.damageIncrease:
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, ON_ULTIMATE_BUFF_DURATION, dwarfCombat, value / 100);
                break;
            case OnUltimateStat.defenseIncrease:
                // ResistAllUp adds its quantity to resistances, which are percentages already.
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.ResistAllUp, ON_ULTIMATE_BUFF_DURATION, dwarfCombat, value);
                break;
            case OnUltimateStat.chanceToToxicFlask:
                if (UnityEngine.Random.value < value / 100)
                {
                    dwarfCombat.specialCombat.ThrowToxicFlask("Rune", rune.title);
                }
                break;
            case OnUltimateStat.chanceToSmite:
                if (UnityEngine.Random.value < value / 100)
                {
                    Smite(dwarfCombat, rune.title);
                }
                break;
            case OnUltimateStat.chanceToCleanse:
                if (UnityEngine.Random.value < value / 100)
                {
                    dwarfCombat.statusHandler.RemoveRandomDebuff();
                }
                break;
        }
    }

    /// <summary>
    /// Holy strike on the enemy frontline, worth the caster's smite damage against it.
    /// </summary>
    private void Smite(DwarfCombat dwarfCombat, string runeTitle)
    {
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).FindFrontline(true);
        if (target == null)
        {
            return;
        }
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(dwarfCombat, dwarfCombat.combatStats.GetSmiteDamage(target));
        attackEffects.damageType = DamageType.Holy;
        attackEffects.isDodgeable = false;
        attackEffects.isBlockable = false;
        attackEffects.source = "Rune";
        attackEffects.info = runeTitle;
        target.ReceiveDamage(attackEffects);
    }

    /// <summary>
    /// Way of the Fist raises the damage of unarmed attacks by its percentage.
    /// </summary>
    public void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType)
    {
        float wayOfTheFist = GetRuneStat(GlobalRuneStat.wayOfTheFistValue);
        if (wayOfTheFist > 0 && attackEffects.attacker.dwarfStats.isUnarmed)
        {
            attackEffects.dmg *= 1 + wayOfTheFist / 100;
        }
        AddDebuffChances(attackEffects);
    }

    public void AddRangedAttackEffects(DamageAndEffectContainer attackEffects)
    {
        AddDebuffChances(attackEffects);
    }

    /// <summary>
    /// Debuff chances of the runes that apply to the attacker are added to the attack, in percent,
    /// with the standard duration; a debuff the attack already has gets its chance raised.
    /// </summary>
    private void AddDebuffChances(DamageAndEffectContainer attackEffects)
    {
        foreach (KeyValuePair<Rune, Dictionary<string, float>> placedRune in _placedRunes)
        {
            if (!AppliesTo(placedRune.Key, attackEffects.attacker.dwarfStats))
            {
                continue;
            }
            foreach (KeyValuePair<string, float> stat in placedRune.Value)
            {
                if (!Enum.TryParse(stat.Key, out SecondaryStat secondaryStat) || !DEBUFF_CHANCES.ContainsKey(secondaryStat))
                {
                    continue;
                }
                StatusHandler.Debuff debuff = DEBUFF_CHANCES[secondaryStat];
                float chance = stat.Value / 100;
                if (attackEffects.debuffs.ContainsKey(debuff))
                {
                    attackEffects.debuffs[debuff][0] += chance;
                }
                else
                {
                    attackEffects.debuffs.Add(debuff, new List<float> { chance, StatusHandler.DebuffStandardDuration[debuff] });
                }
            }
        }
    }

    /// <summary>
    /// Called when a dwarf of this team inflicts a debuff on dwarfCombat. Runes with a shieldOn stat
    /// for the debuff (shieldOnBurning, shieldOnFrozen, shieldOnShocked) shield the dwarf that
    /// inflicted it with that percentage of its max health.
    /// </summary>
    public void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff)
    {
        DwarfCombat origin = dwarfCombat.statusHandler.debuffs[debuff].combatOrigin;
        string shieldStat = "shieldOn" + debuff.ToString();
        foreach (KeyValuePair<Rune, Dictionary<string, float>> placedRune in _placedRunes)
        {
            if (AppliesTo(placedRune.Key, origin.dwarfStats) && placedRune.Value.ContainsKey(shieldStat))
            {
                float shieldAmount = origin.combatStats.GetCurrentMaxHealth() * placedRune.Value[shieldStat] / 100;
                origin.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, SHIELD_DURATION, origin, shieldAmount);
            }
        }
    }

    /// <summary>
    /// Martyrdom: when a dwarf falls, every living ally is healed by that percentage of its own max
    /// health, credited to the fallen dwarf.
    /// </summary>
    public void ApplyDeathEffects(DwarfCombat dwarfCombat)
    {
        float martyrdom = GetRuneStat(GlobalRuneStat.martyrdomRestored);
        if (martyrdom <= 0)
        {
            return;
        }
        foreach (DwarfCombat ally in dwarfCombat.teamManager.teamMembersCombat)
        {
            if (!ally.dwarfStats.isDead)
            {
                ally.ReceiveHealing(ally.combatStats.GetCurrentMaxHealth() * martyrdom / 100, false, dwarfCombat, "Martyrdom");
            }
        }
    }

    public bool HasSpecialRune(string name)
    {
        foreach (KeyValuePair<Rune, Dictionary<string, float>> placedRune in _placedRunes)
        {
            if (placedRune.Key.title == name)
            {
                return true;
            }
        }
        return false;
    }

    public float GetRuneStat(GlobalRuneStat stat)
    {
        _runeStats.TryGetValue(stat, out float value);
        return value;
    }
}
