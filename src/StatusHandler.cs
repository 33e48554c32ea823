using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The debuffs and buffs on one unit. Combat code reads what they do through HasDebuff, HasBuff,
/// the stacks and the quantities; the timers, the damage over time, regeneration, the shield and
/// the sacrifice redirect are run here. UpdateTimers is called every 0.1 s.
/// </summary>
public class StatusHandler : ScriptableObject
{
    public enum Debuff
    {
        Bleeding,
        Blinded,
        Burning,
        Chilled,
        Doom,
        Feared,
        Fractured,
        Frozen,
        Pinned,
        Poisoned,
        Shocked,
        Silenced,
        Slowed
    }

    public enum Buff
    {
        AttackUp,
        BlessingOfProtection,
        CritDice,
        Drunk,
        Encouragement,
        HealingRain,
        HeavyFire,
        Immune,
        IncreasedHealing,
        IncreasedMovement,
        Inspire,
        LastStand,
        Overcharged,
        Regeneration,
        ResistAllUp,
        Sacrifice,
        Shield
    }

    public static Dictionary<Debuff, float> DebuffStandardDuration = new Dictionary<Debuff, float>()
    {
        { Debuff.Bleeding, 5f },
        { Debuff.Blinded, 5f },
        { Debuff.Burning, 5f },
        { Debuff.Chilled, 3f },
        { Debuff.Doom, 10f },
        { Debuff.Feared, 10f },
        { Debuff.Fractured, 5f },
        { Debuff.Frozen, 2f },
        { Debuff.Pinned, 2f },
        { Debuff.Poisoned, 10f },
        { Debuff.Shocked, 5f },
        { Debuff.Silenced, 5f },
        { Debuff.Slowed, 5f }
    };

    // Damage over time ticks once a second, healing rain every half second.
    private static float DOT_INTERVAL = 1f;
    private static float REGENERATION_INTERVAL = 1f;
    private static float HEALING_RAIN_INTERVAL = 0.5f;

    // Tokens in specialItems that keep a debuff off the unit.
    private static Dictionary<string, Debuff> IMMUNITIES = new Dictionary<string, Debuff>()
    {
        { "Fear Immunity", Debuff.Feared },
        { "Burn Immunity", Debuff.Burning },
        { "Shock Immunity", Debuff.Shocked }
    };

    // Projectiles that stay stuck in a unit as arrows.
    private static List<Projectile.ProjectileType> ARROW_TYPES = new List<Projectile.ProjectileType>()
    {
        Projectile.ProjectileType.Arrow,
        Projectile.ProjectileType.Arrowgance,
        Projectile.ProjectileType.IronArrow,
        Projectile.ProjectileType.Bolt,
        Projectile.ProjectileType.StaggeringShot
    };

    public Dictionary<Debuff, StatusEffect> debuffs = new Dictionary<Debuff, StatusEffect>();
    public Dictionary<Buff, StatusEffect> buffs = new Dictionary<Buff, StatusEffect>();

    public event EventHandler<DebuffEventArgs> OnDebuffApplied;
    public event EventHandler<DebuffEventArgs> OnDebuffRemoved;

    private DwarfCombat _dwarfCombat;
    private BodyAnimation _bodyAnimation;

    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation)
    {
        _dwarfCombat = dwarfCombat;
        _bodyAnimation = bodyAnimation;
    }

    public void UpdateTimers(float deltaTime)
    {
        foreach (Debuff debuff in debuffs.Keys.ToList())
        {
            // A damage tick may kill the unit, which clears every debuff.
            if (!debuffs.ContainsKey(debuff))
            {
                continue;
            }
            StatusEffect effect = debuffs[debuff];
            effect.duration -= deltaTime;
            effect.tickTimer += deltaTime;
            if (effect.tickTimer >= DOT_INTERVAL)
            {
                effect.tickTimer -= DOT_INTERVAL;
                DamageOverTime(debuff, effect);
            }
            if (debuffs.ContainsKey(debuff) && effect.duration <= 0)
            {
                RemoveDebuff(debuff, true);
            }
        }

        foreach (Buff buff in buffs.Keys.ToList())
        {
            if (!buffs.ContainsKey(buff))
            {
                continue;
            }
            StatusEffect effect = buffs[buff];
            effect.duration -= deltaTime;
            effect.tickTimer += deltaTime;
            if (buff == Buff.Regeneration && effect.tickTimer >= REGENERATION_INTERVAL)
            {
                effect.tickTimer -= REGENERATION_INTERVAL;
                _dwarfCombat.ReceiveHealing(effect.quantity, false, effect.combatOrigin, "Regeneration");
            }
            else if (buff == Buff.HealingRain && effect.tickTimer >= HEALING_RAIN_INTERVAL)
            {
                effect.tickTimer -= HEALING_RAIN_INTERVAL;
                CombatStats healerStats = effect.combatOrigin.combatStats;
                _dwarfCombat.ReceiveHealing(healerStats.GetHealingRainAmount(), healerStats.IsCriticalHit(), effect.combatOrigin, "ultimate");
            }
            if (buffs.ContainsKey(buff) && effect.duration <= 0)
            {
                buffs.Remove(buff);
            }
        }
    }

    /// <summary>
    /// One tick of Bleeding, Burning, Poisoned or Feared, dealt by whoever applied it through this
    /// unit's damage handling. Poison and fear hurt once per stack.
    /// </summary>
    private void DamageOverTime(Debuff debuff, StatusEffect effect)
    {
        CombatStats originStats = effect.combatOrigin.combatStats;
        float damage;
        DamageType damageType;
        switch (debuff)
        {
            case Debuff.Bleeding:
                damage = originStats.GetBleedDamage();
                damageType = DamageType.Physical;
                break;
            case Debuff.Burning:
                damage = originStats.GetBurnDamage();
                damageType = DamageType.Fire;
                break;
            case Debuff.Poisoned:
                damage = originStats.GetPoisonDamage() * effect.numStacks;
                damageType = DamageType.Poison;
                break;
            case Debuff.Feared:
                damage = originStats.GetFearDamage() * effect.numStacks;
                damageType = DamageType.Dark;
                break;
            default:
                return;
        }
        if (damage <= 0)
        {
            return;
        }
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(effect.combatOrigin, damage);
        attackEffects.source = "DoT";
        attackEffects.info = debuff.ToString();
        attackEffects.damageType = damageType;
        attackEffects.impactForce = Vector2.zero;
        attackEffects.canCrit = false;
        attackEffects.isDodgeable = false;
        attackEffects.isBlockable = false;
        attackEffects.isParryable = false;
        _dwarfCombat.ReceiveDamage(attackEffects);
    }

    /// <summary>
    /// A debuff already on the unit gains the new stacks up to the applier's cap, keeps the longer
    /// of both durations and the stronger quantity, and counts as the new applier's.
    /// </summary>
    public void ApplyDebuff(Debuff debuff, float duration, DwarfCombat origin, int stacks = 1, float quantity = 0)
    {
        if (_dwarfCombat.dwarfStats.isDead || HasBuff(Buff.Immune))
        {
            return;
        }
        foreach (KeyValuePair<string, Debuff> immunity in IMMUNITIES)
        {
            if (immunity.Value == debuff && _dwarfCombat.dwarfStats.specialItems.Contains(immunity.Key))
            {
                return;
            }
        }

        int maxStacks = GetMaxStacks(debuff, origin);
        StatusEffect effect;
        if (debuffs.TryGetValue(debuff, out effect))
        {
            effect.numStacks = Mathf.Min(effect.numStacks + stacks, maxStacks);
            effect.duration = Mathf.Max(effect.duration, duration);
            effect.quantity = Mathf.Max(effect.quantity, quantity);
            effect.combatOrigin = origin;
        }
        else
        {
            effect = new StatusEffect(origin, duration, Mathf.Min(stacks, maxStacks), quantity);
            debuffs.Add(debuff, effect);
            if (debuff == Debuff.Frozen)
            {
                _bodyAnimation.Freeze(true);
            }
        }

        OnDebuffApplied?.Invoke(this, new DebuffEventArgs(debuff, effect));
        origin.teamManager?.persistentEffects?.SignalDebuffApplied(_dwarfCombat, debuff);
    }

    private int GetMaxStacks(Debuff debuff, DwarfCombat origin)
    {
        switch (debuff)
        {
            case Debuff.Poisoned:
                return origin.combatStats.GetMaxPoisonStacks();
            case Debuff.Feared:
                return origin.combatStats.GetMaxFearStacks();
            case Debuff.Chilled:
                return origin.combatStats.GetMaxChilledStacks();
            default:
                return 1;
        }
    }

    /// <summary>
    /// A new buff of a kind the unit already has keeps the longer duration and the stronger
    /// quantity; shields add up.
    /// </summary>
    public void ApplyBuff(Buff buff, float duration, DwarfCombat origin, float quantity = 0)
    {
        if (_dwarfCombat.dwarfStats.isDead)
        {
            return;
        }
        StatusEffect effect;
        if (buffs.TryGetValue(buff, out effect))
        {
            effect.duration = Mathf.Max(effect.duration, duration);
            effect.quantity = buff == Buff.Shield ? effect.quantity + quantity : Mathf.Max(effect.quantity, quantity);
            effect.combatOrigin = origin;
        }
        else
        {
            buffs.Add(buff, new StatusEffect(origin, duration, 1, quantity));
        }
    }

    public bool HasDebuff(Debuff debuff)
    {
        return debuffs.ContainsKey(debuff);
    }

    public bool HasBuff(Buff buff)
    {
        return buffs.ContainsKey(buff);
    }

    public int CheckDebuffStacks(Debuff debuff)
    {
        return debuffs.TryGetValue(debuff, out StatusEffect effect) ? effect.numStacks : 0;
    }

    public int GetTotalNumberOfDebuffs()
    {
        return debuffs.Count;
    }

    /// <summary>
    /// Takes one stack off the debuff (the last application), or all of it with allStacks.
    /// </summary>
    public void RemoveDebuff(Debuff debuff, bool allStacks = false)
    {
        if (!debuffs.TryGetValue(debuff, out StatusEffect effect))
        {
            return;
        }
        if (!allStacks && effect.numStacks > 1)
        {
            effect.numStacks--;
            return;
        }
        debuffs.Remove(debuff);
        if (debuff == Debuff.Frozen)
        {
            _bodyAnimation.Freeze(false);
        }
        OnDebuffRemoved?.Invoke(this, new DebuffEventArgs(debuff, effect));
    }

    /// <summary>
    /// A cleanse leaves the mark of Doom until it runs out; death takes everything.
    /// </summary>
    public void RemoveAllDebuffs(bool onDeath)
    {
        foreach (Debuff debuff in debuffs.Keys.ToList())
        {
            if (onDeath || debuff != Debuff.Doom)
            {
                RemoveDebuff(debuff, true);
            }
        }
    }

    public void RemoveRandomDebuff()
    {
        if (debuffs.Count == 0)
        {
            return;
        }
        Debuff debuff = debuffs.Keys.ElementAt(UnityEngine.Random.Range(0, debuffs.Count));
        RemoveDebuff(debuff, true);
    }

    public void ExtendDebuff(Debuff debuff, float time)
    {
        if (debuffs.TryGetValue(debuff, out StatusEffect effect))
        {
            effect.duration += time;
        }
    }

    public void RemoveAllBuffs()
    {
        buffs.Clear();
    }

    public void RemoveRandomBuff()
    {
        if (buffs.Count == 0)
        {
            return;
        }
        buffs.Remove(buffs.Keys.ElementAt(UnityEngine.Random.Range(0, buffs.Count)));
    }

    /// <summary>
    /// Arrows are the arrow projectiles stuck in the unit's body (see
    /// DwarfCombat.AttachProjectileToTransform).
    /// </summary>
    public int GetArrowCount()
    {
        return GetStuckArrows().Count;
    }

    public void RemoveArrow()
    {
        List<Projectile> arrows = GetStuckArrows();
        if (arrows.Count > 0)
        {
            PullOut(arrows[0]);
        }
    }

    public void RemoveAllArrows()
    {
        foreach (Projectile arrow in GetStuckArrows())
        {
            PullOut(arrow);
        }
    }

    private List<Projectile> GetStuckArrows()
    {
        return _dwarfCombat.GetComponentsInChildren<Projectile>().Where(p => ARROW_TYPES.Contains(p.projectileType)).ToList();
    }

    private void PullOut(Projectile arrow)
    {
        arrow.transform.parent = null;
        arrow.isStuckInHelmet = false;
        arrow.DestroyGracefully();
    }

    /// <summary>
    /// The hit goes to the ally who sacrificed himself for this unit.
    /// </summary>
    public void RedirectAttackToSacrifice(DamageAndEffectContainer attackEffects)
    {
        buffs[Buff.Sacrifice].combatOrigin.ReceiveDamage(attackEffects, true, false, false);
    }

    /// <summary>
    /// Returns the damage the shield could not absorb. Absorbed damage counts as shielding done by
    /// the unit that gave the shield.
    /// </summary>
    public float ApplyDamageToShield(float damage)
    {
        StatusEffect shield = buffs[Buff.Shield];
        float absorbed = Mathf.Min(damage, shield.quantity);
        shield.quantity -= absorbed;
        shield.combatOrigin.combatStats.battleStats.supportShield += absorbed;
        if (shield.quantity <= 0)
        {
            buffs.Remove(Buff.Shield);
        }
        return damage - absorbed;
    }
}
