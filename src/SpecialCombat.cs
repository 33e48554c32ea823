using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The special strikes of one unit: blasts, thunder, pillars of fire, webs and the procs of sets,
/// artifacts and runes. A plain class; its routines run on the unit's DwarfCombat. Blasts land one
/// frame after they are set off, so a blast triggered inside a damage calculation never re-enters
/// it.
/// </summary>
public class SpecialCombat
{
    private DwarfCombat _dwarfCombat;

    private static float EXPLOSION_RADIUS = 0.66f;
    private static float PILLAR_RADIUS = 0.25f;
    private static float WEB_RADIUS = 0.5f;
    private static float WEB_DURATION = 3f;
    private static float FLASK_FLIGHT_TIME = 0.5f;
    private static float CALL_DELAY = 0.2f;
    private static float POISON_FANG_CHANCE = 0.5f;

    public SpecialCombat(DwarfCombat dwarfCombat)
    {
        _dwarfCombat = dwarfCombat;
    }

    private TeamManager GetOpponents()
    {
        return BattleManager.Instance.GetTeamManagerOpponent(_dwarfCombat.isPlayer);
    }

    /// <summary>
    /// Ground point under a unit's body, where blasts aimed at it are centred.
    /// </summary>
    private Vector2 GetGroundPosition(DwarfCombat target)
    {
        Vector2 pos = target.transform.position;
        pos.y = target.dwarfStats.GetGround();
        pos += target.GetCenterOffset();
        return pos;
    }

    /// <summary>
    /// The payload of a blast or a proc: it can be neither dodged nor blocked and pushes no one.
    /// </summary>
    private static DamageAndEffectContainer CreateUnavoidableEffects(DwarfCombat attacker, float damage, string source, string info)
    {
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(attacker, damage);
        attackEffects.isDodgeable = false;
        attackEffects.isBlockable = false;
        attackEffects.impactForce = Vector2.zero;
        attackEffects.source = source;
        attackEffects.info = info;
        return attackEffects;
    }

    /// <summary>
    /// Hits every foe of the attacker within the radius. Units with several colliders are hit once
    /// per collider, as in the other area attacks.
    /// </summary>
    private void HitArea(Vector2 pos, float radius, DamageAndEffectContainer attackEffects)
    {
        var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(pos, radius, attackEffects.attacker.contactFilterEnemy);
        for (int i = 0; i < count; i++)
        {
            CombatDummy combatDummy = collider2Ds[i].GetComponent<CombatDummy>();
            if (combatDummy == null)
            {
                continue;
            }
            DwarfCombat target = combatDummy.GetAvailableDwarfCombat();
            if (target == null)
            {
                continue;
            }
            target.ReceiveDamage(attackEffects);
        }
        ColliderArrayPool.Return(collider2Ds);
    }

    /// <summary>
    /// Blast around this unit, a frame after it is started.
    /// </summary>
    public IEnumerator Explode(float radius, DamageAndEffectContainer attackEffects)
    {
        yield return null;
        HitArea(_dwarfCombat.transform.position, radius, attackEffects);
    }

    private IEnumerator ExplodeAt(Vector2 pos, float radius, DamageAndEffectContainer attackEffects, float delay = 0f)
    {
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        else
        {
            yield return null;
        }
        HitArea(pos, radius, attackEffects);
    }

    private IEnumerator HitNextFrame(DwarfCombat target, DamageAndEffectContainer attackEffects)
    {
        yield return null;
        target.ReceiveDamage(attackEffects);
    }

    /// <summary>
    /// Thorns damage, scaled by the Crown of Thorns rune value, bursts out around this unit.
    /// </summary>
    public void ThornsExplosion(string srcType, string name)
    {
        float runeValue = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.crownOfThornsValue);
        float damage = _dwarfCombat.combatStats.GetCurrentMaxHealth() * _dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) / 100 * _dwarfCombat.combatStats.GetDamageMultiplier();
        damage *= runeValue / 100;

        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, damage);
        attackEffects.impactForce = Vector2.zero;
        attackEffects.source = srcType;
        attackEffects.info = name;
        _dwarfCombat.StartCoroutine(Explode(EXPLOSION_RADIUS, attackEffects));
    }

    /// <summary>
    /// A flask lands on the enemy frontline and poisons everyone around the splash.
    /// </summary>
    public void ThrowToxicFlask(string srcType, string name)
    {
        DwarfCombat target = GetOpponents().FindFrontline(true);
        if (target == null)
        {
            return;
        }

        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(_dwarfCombat, _dwarfCombat.combatStats.GetPoisonDamage(), srcType, name);
        attackEffects.damageType = DamageType.Poison;
        attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float> { 1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned] });

        _dwarfCombat.StartCoroutine(ExplodeAt(GetGroundPosition(target), EXPLOSION_RADIUS, attackEffects, FLASK_FLIGHT_TIME));
    }

    /// <summary>
    /// Called on the bleeding victim: it bursts, hitting itself and its allies with the attacker's
    /// strength and making them bleed.
    /// </summary>
    public void BloodExplosion(DwarfCombat attacker, string srcType, string name)
    {
        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(attacker, attacker.dwarfStats.strength * attacker.combatStats.GetDamageMultiplier(), srcType, name);
        attackEffects.damageType = DamageType.Physical;
        attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding] });

        _dwarfCombat.StartCoroutine(ExplodeAt(_dwarfCombat.transform.position, EXPLOSION_RADIUS, attackEffects));
    }

    /// <summary>
    /// Called on a poisoned victim that died: its poison spreads to the allies around it. The
    /// attacker's poisonSpreadOnDeath is the chance for each of them to be poisoned.
    /// </summary>
    public void PoisonExplosion(DwarfCombat attacker)
    {
        int stacks = _dwarfCombat.statusHandler.CheckDebuffStacks(StatusHandler.Debuff.Poisoned);
        float spreadChance = attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonSpreadOnDeath) / 100;

        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(attacker, attacker.combatStats.GetPoisonDamage() * stacks, "PoisonExplosion", "poisonSpreadOnDeath");
        attackEffects.damageType = DamageType.Poison;
        attackEffects.canCrit = false;
        attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float> { spreadChance, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned] });

        _dwarfCombat.StartCoroutine(ExplodeAt(_dwarfCombat.transform.position, EXPLOSION_RADIUS, attackEffects));
    }

    /// <summary>
    /// Runs on the struck unit: after a moment a thunderbolt of the attacker hits it again.
    /// </summary>
    public IEnumerator CallOfThunderRoutine(DwarfCombat attacker)
    {
        yield return new WaitForSeconds(CALL_DELAY);
        Thunder(_dwarfCombat, attacker.combatStats.GetBaseAttackAmount(), attacker, "", "Call of Thunder");
    }

    /// <summary>
    /// Runs on the struck unit: after a moment a pillar of fire of the attacker rises under it.
    /// </summary>
    public IEnumerator CallOfFireRoutine(DwarfCombat attacker)
    {
        yield return new WaitForSeconds(CALL_DELAY);
        PillarOfFire(_dwarfCombat, attacker.combatStats.GetBaseAttackAmount(), attacker, "None", "Call of Fire");
    }

    public void SummonCrow(Vector2 pos, string srcType, string name)
    {
        GameObject raven = ObjectPoolingManager.Instance.GetPooledRaven(_dwarfCombat.isPlayer);
        raven.transform.position = pos;
        raven.transform.rotation = _dwarfCombat.transform.rotation;
        raven.GetComponent<RavenProjectileBehaviour>().SetCaster(_dwarfCombat, srcType, name);
    }

    /// <summary>
    /// A thunderbolt worth the ultimate amount strikes the enemy that draws lightning.
    /// </summary>
    public void HeartOfThunder()
    {
        DwarfCombat target = GetOpponents().FindThunderTarget();
        Thunder(target, _dwarfCombat.combatStats.GetUltimateAmount(), _dwarfCombat, "", "Heart of Thunder");
    }

    /// <summary>
    /// Every living foe within range (horizontal distance) is fractured for the duration, then
    /// takes the ultimate amount as true damage.
    /// </summary>
    public void Disintegrate(float range, float duration)
    {
        List<DwarfCombat> foes = new List<DwarfCombat>(GetOpponents().teamMembersCombat);
        foreach (DwarfCombat target in foes)
        {
            if (target.dwarfStats.isDead || Mathf.Abs(target.transform.position.x - _dwarfCombat.transform.position.x) > range)
            {
                continue;
            }
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, duration, _dwarfCombat, 1, 0.5f);

            DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(_dwarfCombat, _dwarfCombat.combatStats.GetUltimateAmount(), "Disintegrate", "Disintegrate");
            attackEffects.isTrueDamage = true;
            attackEffects.canCrit = false;
            target.ReceiveDamage(attackEffects);
        }
    }

    /// <summary>
    /// Releases a ball lightning at the enemy frontline; KugelblitzBehaviour chains it on.
    /// </summary>
    public void Kugelblitz()
    {
        DwarfCombat target = GetOpponents().FindFrontline(true);
        if (target == null)
        {
            return;
        }
        GameObject prefab = Resources.Load("Combat/Prefabs/Kugelblitz") as GameObject;
        GameObject kugelblitz = Object.Instantiate(prefab, _dwarfCombat.transform.position, Quaternion.identity);
        kugelblitz.GetComponent<KugelblitzBehaviour>().SetCasterAndTarget(_dwarfCombat, target);
    }

    /// <summary>
    /// Fire rises under the target and hits every foe of the origin standing in it. A source other
    /// than BasicAttack also names the hit in the damage breakdown.
    /// </summary>
    public void PillarOfFire(DwarfCombat target, float dmg, DwarfCombat origin, string ultimate, string source)
    {
        if (target == null)
        {
            return;
        }

        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(origin, dmg);
        attackEffects.damageType = DamageType.Fire;
        attackEffects.ultimate = ultimate;
        attackEffects.source = source;
        if (source != "BasicAttack")
        {
            attackEffects.info = source;
        }
        attackEffects.impactForce = origin.dwarfStats.getImpactForceMagic();
        attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> { 0.3f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning] });

        Vector2 pos = GetGroundPosition(target);
        GameObject pillarEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Eruption, origin.isPlayer);
        if (pillarEffect != null)
        {
            pillarEffect.transform.position = pos;
            pillarEffect.transform.rotation = Quaternion.identity;
        }

        _dwarfCombat.StartCoroutine(ExplodeAt(pos, PILLAR_RADIUS, attackEffects));
    }

    /// <summary>
    /// A thunderbolt on one target. Without an origin the strike is this unit's own. shockChance
    /// adds a chance to shock on top of the attacker's stats. A dragon's plain thunder is its Storm
    /// Bite.
    /// </summary>
    public void Thunder(DwarfCombat target, float dmg, DwarfCombat origin, string ultimate = "", string info = "", float shockChance = 0f, float magicPenetration = 0f)
    {
        if (target == null)
        {
            return;
        }
        DwarfCombat attacker = origin;
        if (attacker == null)
        {
            attacker = _dwarfCombat;
        }

        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(attacker, dmg);
        attackEffects.damageType = DamageType.Thunder;
        attackEffects.impactForce = attacker.dwarfStats.getImpactForceMagic();
        attackEffects.magicPenetration = magicPenetration;
        if (ultimate != "")
        {
            attackEffects.ultimate = ultimate;
        }
        if (info != "")
        {
            attackEffects.source = "Thunder";
            attackEffects.info = info;
        }
        else if (ultimate == "" && attacker.dwarfStats.race == Race.Dragon)
        {
            attackEffects.source = "StormBite";
        }
        if (shockChance > 0)
        {
            attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float> { shockChance, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });
        }
        target.ReceiveDamage(attackEffects);
    }

    /// <summary>
    /// Called on the unit struck by holy damage: a smite of the attacker bursts around it. Its
    /// source keeps it from setting off another holy explosion.
    /// </summary>
    public void HolyExplosion(DwarfCombat attacker)
    {
        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(attacker, attacker.combatStats.GetSmiteDamage(_dwarfCombat), "Holy Explosion", "Holy Explosion");
        attackEffects.damageType = DamageType.Holy;

        _dwarfCombat.StartCoroutine(ExplodeAt(_dwarfCombat.transform.position, EXPLOSION_RADIUS, attackEffects));
    }

    /// <summary>
    /// The damage the Dark Crystal held back is released on the foes around this unit.
    /// </summary>
    public void DarkCrystalExplosion(float amount)
    {
        _dwarfCombat.artifactController.CheckArtifacts("Dark Crystal", _dwarfCombat.dwarfStats);

        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(_dwarfCombat, amount, "Artifact", "Dark Crystal");
        attackEffects.damageType = DamageType.Dark;
        attackEffects.canCrit = false;

        _dwarfCombat.StartCoroutine(Explode(EXPLOSION_RADIUS, attackEffects));
    }

    /// <summary>
    /// The Holy Crystal bursts into light that heals the allies around this unit by the amount.
    /// </summary>
    public void HolyCrystalExplosion(float amount)
    {
        _dwarfCombat.artifactController.CheckArtifacts("Holy Crystal", _dwarfCombat.dwarfStats);
        _dwarfCombat.HealAlliesInArea(amount, EXPLOSION_RADIUS, "Holy Crystal");
    }

    /// <summary>
    /// Called on the unit that was hit: a web spreads around it, pinning it and its allies and
    /// dealing the given damage.
    /// </summary>
    public void CreateWeb(DwarfCombat attacker, float dmg)
    {
        DamageAndEffectContainer attackEffects = CreateUnavoidableEffects(attacker, dmg, "Web", "Spider Idol (Lower Half)");
        attackEffects.canCrit = false;
        attackEffects.debuffs.Add(StatusHandler.Debuff.Pinned, new List<float> { 1f, WEB_DURATION });

        _dwarfCombat.StartCoroutine(ExplodeAt(_dwarfCombat.transform.position, WEB_RADIUS, attackEffects));
    }

    /// <summary>
    /// Called on the unit a spider bit with its basic attack: half the bites inject poison.
    /// </summary>
    public void PoisonFang(DamageAndEffectContainer attackEffects)
    {
        if (Random.value >= POISON_FANG_CHANCE)
        {
            return;
        }
        DwarfCombat spider = attackEffects.attacker;
        DamageAndEffectContainer fangEffects = CreateUnavoidableEffects(spider, spider.combatStats.GetPoisonDamage(), "PoisonFang", "PoisonFang");
        fangEffects.damageType = DamageType.Poison;
        fangEffects.canCrit = false;
        fangEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float> { 1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned] });

        _dwarfCombat.StartCoroutine(HitNextFrame(_dwarfCombat, fangEffects));
    }

    /// <summary>
    /// Called on a unit with 5 or more poison stacks: the stacks are consumed at once, dealing the
    /// poison they would have dealt over a standard duration, scaled by the attacker's poisonBurst
    /// percentage.
    /// </summary>
    public void BlackLotusEffect(DamageAndEffectContainer attackEffects)
    {
        DwarfCombat attacker = attackEffects.attacker;
        int stacks = _dwarfCombat.statusHandler.CheckDebuffStacks(StatusHandler.Debuff.Poisoned);
        _dwarfCombat.statusHandler.RemoveDebuff(StatusHandler.Debuff.Poisoned, true);

        float damage = stacks * attacker.combatStats.GetPoisonDamage() * StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned] * attacker.dwarfStats.poisonBurst / 100;
        DamageAndEffectContainer burstEffects = CreateUnavoidableEffects(attacker, damage, "Artifact", "Black Lotus Ring");
        burstEffects.damageType = DamageType.Poison;
        burstEffects.canCrit = false;

        _dwarfCombat.StartCoroutine(HitNextFrame(_dwarfCombat, burstEffects));
    }
}
