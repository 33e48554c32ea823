using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Per-fighter melee attacks and melee ultimates. Attack is asked by the unit being touched, on
/// contact and then about every 0.1 s; it strikes once per attack interval and otherwise returns a
/// container with 0 damage, never null.
/// </summary>
public class MeleeCombat : ScriptableObject
{
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;
    private BodyAnimation _bodyAnimator;

    private int _direction = 1;
    private float _nextAttackTime;
    private float _nextHolyBlockTime;
    private BodyAnimation.AttackType _attackType;

    private GameObject _throwingAxe;
    private AudioClip _clipAttack;
    private AudioClip _clipUltimate;

    // Ultimates that run on a timer from the moment they are prepared, and their seconds.
    private static Dictionary<string, float> TIMER_ULTIMATES = new Dictionary<string, float>()
    {
        { "Blade Dance", 4f },
        { "Dancing Dagger", 3f },
        { "Shieldwall", 5f },
        { "Black Hole", 4f },
        { "Void Slash", 3f }
    };

    // Ultimates that start with a jump and resolve on landing.
    private static List<string> JUMP_ULTIMATES = new List<string>() { "Axe Throw", "Chakram Throw", "Leap of Faith" };

    // Ultimates set off by something else than a full mana bar during the fight: a projectile
    // (Barrier), an ally's killing blow (Sacrifice, Last Prayer) or being pushed back (Last Stand);
    // and "None", for a unit without an ultimate.
    private static List<string> REACTIVE_ULTIMATES = new List<string>() { "None", "Barrier", "Sacrifice", "Last Prayer", "Last Stand" };

    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation)
    {
        _dwarfCombat = dwarfCombat;
        _bodyAnimator = bodyAnimation;
        _dwarfStats = dwarfCombat.dwarfStats;
        _combatStats = dwarfCombat.combatStats;
        if (_dwarfCombat.tag != "Player")
        {
            _direction = -1;
        }
        // The first blow lands as soon as the unit reaches a foe.
        _nextAttackTime = Time.time;
        _attackType = GetAttackType(_dwarfStats.weaponType, _dwarfStats.isUnarmed);
        _clipAttack = Resources.Load("Sounds/melee_hit") as AudioClip;
        _clipUltimate = Resources.Load("Sounds/melee_ultimate") as AudioClip;
        if (_dwarfStats.ultimate == "Axe Throw")
        {
            _throwingAxe = Resources.Load("Combat/Prefabs/ThrowingAxe") as GameObject;
        }
    }

    private static BodyAnimation.AttackType GetAttackType(string weaponType, bool isUnarmed)
    {
        if (isUnarmed)
        {
            return BodyAnimation.AttackType.Punch;
        }
        if (weaponType.Contains("Dagger") || weaponType.Contains("Spear"))
        {
            return BodyAnimation.AttackType.Stab;
        }
        if (weaponType.Contains("Hammer") || weaponType.Contains("Mace") || weaponType.Contains("Axe (2H)"))
        {
            return BodyAnimation.AttackType.Smash;
        }
        return BodyAnimation.AttackType.Slash;
    }

    public DamageAndEffectContainer Attack()
    {
        // No blow also means no push: the defender applies impact even for 0 damage.
        DamageAndEffectContainer noAttack = new DamageAndEffectContainer(_dwarfCombat, 0);
        noAttack.impactForce = Vector2.zero;
        // Ranged stances do not strike in melee; frozen units cannot swing.
        if (_dwarfStats.isDead || !_dwarfCombat.readyForCombat || _dwarfCombat.IsRanged()
            || _dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Frozen) || Time.time < _nextAttackTime)
        {
            return noAttack;
        }

        // A full mana bar prepares the ultimate; this blow still lands as a normal one, and a
        // prepared ultimate blow comes with the next.
        bool preparedNow = false;
        if (_dwarfStats.isManaFull() && !_dwarfCombat.ultimateAttack && !_dwarfCombat.isUltimateTimerActive(_dwarfStats.ultimate))
        {
            StartMeleeUltimatePrep();
            preparedNow = true;
        }

        float attackSpeed = _combatStats.GetCurrentAttackSpeed();
        _nextAttackTime = Time.time + attackSpeed;

        // Drunk units miss a quarter of their blows unless they are used to it; blinded ones half.
        bool drunkFail = _dwarfCombat.statusHandler.HasBuff(StatusHandler.Buff.Drunk) && !_dwarfStats.specialItems.Contains("Alcoholic") && Random.value < 0.25f;
        bool blindFail = _dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Blinded) && Random.value < 0.5f;
        if (drunkFail || blindFail)
        {
            _dwarfCombat.popupHandler.DisplayText(_dwarfCombat.transform.position, "fail", Color.red);
            return noAttack;
        }

        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetBaseAttackAmount());
        attackEffects.impactForce = _dwarfStats.getImpactForceMelee();
        string ultimate = _dwarfStats.ultimate;
        if (!preparedNow && _dwarfCombat.isUltimateActive(ultimate) && !JUMP_ULTIMATES.Contains(ultimate) && !_dwarfCombat.isUltimateTimerActive(ultimate))
        {
            UltimateHit(attackEffects);
        }
        _dwarfCombat.teamManager?.persistentEffects?.AddMeleeAttackEffects(attackEffects, _attackType);

        _bodyAnimator.Attack(_attackType, attackSpeed);
        _dwarfCombat.attackAudio.clip = attackEffects.ultimate == "None" ? _clipAttack : _clipUltimate;
        _dwarfCombat.attackAudio.pitch = Random.Range(0.9f, 1.1f);
        _dwarfCombat.attackAudio.Play();
        return attackEffects;
    }

    /// <summary>
    /// The prepared ultimate replaces this blow: ultimate damage under the ultimate's name, whose
    /// effects the defender and the damage handler look for (Execute, Meteor Strike, Harvest,
    /// Bloodseeker …). Void Slash strikes back with the magic it stored.
    /// </summary>
    private void UltimateHit(DamageAndEffectContainer attackEffects)
    {
        attackEffects.ultimate = _dwarfStats.ultimate;
        attackEffects.dmg = _combatStats.GetUltimateAmount();
        attackEffects.impactForce *= 1.5f;
        if (attackEffects.ultimate == "Void Slash")
        {
            attackEffects.dmg *= _dwarfCombat.GetVoidSlashMultiplier();
        }
        EndUltimate();
    }

    private void EndUltimate()
    {
        _dwarfCombat.ultimateAttack = false;
        _bodyAnimator.StopUltimateAnimation();
        _dwarfCombat.SignalUltimateUse();
    }

    /// <summary>
    /// Spends the mana and readies the ultimate: timed ones start at once, jumping ones leap, and
    /// the others make the next blow the ultimate.
    /// </summary>
    public void StartMeleeUltimatePrep()
    {
        string ultimate = _dwarfStats.ultimate;
        if (_dwarfStats.isDead || _dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced) || REACTIVE_ULTIMATES.Contains(ultimate))
        {
            return;
        }
        _dwarfCombat.ultimateAttack = true;
        _bodyAnimator.ResetPosition();
        _bodyAnimator.StartUltimateAnimation(ultimate);
        _dwarfStats.SetCurrentMana(0);

        if (TIMER_ULTIMATES.ContainsKey(ultimate))
        {
            _dwarfCombat.ultimateActiveTimer = TIMER_ULTIMATES[ultimate];
            if (ultimate == "Black Hole")
            {
                // The body becomes nearly immovable until the timer ends.
                _dwarfCombat.SetBodyMass(_dwarfStats.getMass() * 10f);
            }
            // Void Slash stores magic while its timer runs and strikes with the next blow after.
            if (ultimate != "Void Slash")
            {
                _dwarfCombat.ultimateAttack = false;
            }
            _dwarfCombat.SignalUltimateUse();
        }
        else if (JUMP_ULTIMATES.Contains(ultimate))
        {
            // Straight up: the landing resolves the ultimate (DwarfCombat.CheckMovement).
            _dwarfCombat.ApplyImpact(new Vector2(0f, 250f * _dwarfStats.getMass()));
            if (ultimate == "Leap of Faith")
            {
                _dwarfCombat.chargeOnLand = true;
            }
        }
    }

    /// <summary>
    /// Axe Throw lands: the unit stands still for a moment and hurls its axe at the foe.
    /// </summary>
    public void ThrowAxe()
    {
        _dwarfCombat.ultimateActiveTimer = 0.5f;
        _bodyAnimator.RotateArms(-90f, 0.1f, true);

        Vector2 throwPosition = _dwarfCombat.GetShoulderPoint().transform.position;
        GameObject axe = Instantiate(_throwingAxe, throwPosition, Quaternion.identity);
        if (_direction < 0)
        {
            axe.layer = LayerMask.NameToLayer("ArrowEnemy");
        }
        axe.GetComponent<Projectile>().combatOrigin = _dwarfCombat;
        axe.GetComponent<Rigidbody2D>().AddForce(new Vector2(_direction * 300f, 150f));

        _dwarfCombat.ultimateAttack = false;
        _dwarfCombat.SignalUltimateUse();
    }

    /// <summary>
    /// Chakram Throw lands: the chakram cuts through up to numTargets foes in the 3 units ahead.
    /// </summary>
    public void ThrowChakram()
    {
        _bodyAnimator.RotateArms(-90f, 0.1f, true);
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        attackEffects.ultimate = "Chakram Throw";
        attackEffects.impactForce = _dwarfStats.getImpactForceProjectile();

        Vector2 center = _dwarfCombat.transform.position;
        center.x += _direction * 1.5f;
        var (count, colliders) = ColliderArrayPool.CheckCollisions(center, 1.5f, _dwarfCombat.contactFilterEnemy);
        List<DwarfCombat> hit = new List<DwarfCombat>();
        for (int i = 0; i < count && hit.Count < _dwarfStats.numTargets; i++)
        {
            CombatDummy combatDummy = colliders[i].GetComponent<CombatDummy>();
            if (combatDummy == null)
            {
                continue;
            }
            DwarfCombat target = combatDummy.GetAvailableDwarfCombat();
            if (target == null || target.dwarfStats.isDead || hit.Contains(target))
            {
                continue;
            }
            hit.Add(target);
            target.ReceiveDamage(attackEffects);
        }
        ColliderArrayPool.Return(colliders);

        EndUltimate();
    }

    /// <summary>
    /// Leap of Faith lands and the unit charges on: its landing strikes every foe within 0.5.
    /// </summary>
    public void ChargeEffect()
    {
        GameObject chargeEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.CommandCharge, _dwarfCombat.isPlayer);
        if (chargeEffect != null)
        {
            chargeEffect.transform.position = _dwarfCombat.transform.position;
            chargeEffect.transform.rotation = Quaternion.identity;
        }
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        attackEffects.ultimate = _dwarfStats.ultimate;
        attackEffects.impactForce = _dwarfStats.getImpactForceMelee() * 2f;
        _dwarfCombat.teamManager?.persistentEffects?.AddMeleeAttackEffects(attackEffects, _attackType);
        _dwarfCombat.StartCoroutine(_dwarfCombat.specialCombat.Explode(0.5f, attackEffects));
        EndUltimate();
    }

    /// <summary>
    /// With a full mana bar the unit gives itself up for an ally about to fall: the ally's hits
    /// are sent to this unit while the ally's Sacrifice buff lasts (see TeamManager).
    /// </summary>
    public bool Sacrifice()
    {
        if (_dwarfStats.isDead || _dwarfStats.getManaPerc() < 0.9999f)
        {
            return false;
        }
        _dwarfStats.SetCurrentMana(0);
        _bodyAnimator.Flash(Color.magenta);
        _dwarfCombat.SignalUltimateUse();
        return true;
    }

    /// <summary>
    /// A Paladin's block sends out holy light that heals nearby allies, at most once per attack
    /// interval.
    /// </summary>
    public void HolyBlock()
    {
        if (Time.time < _nextHolyBlockTime)
        {
            return;
        }
        _nextHolyBlockTime = Time.time + _combatStats.GetCurrentAttackSpeed();
        GameObject holyHeal = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyHeal, _dwarfCombat.isPlayer);
        if (holyHeal != null)
        {
            holyHeal.transform.position = _dwarfCombat.transform.position;
            holyHeal.transform.rotation = Quaternion.identity;
        }
        _dwarfCombat.HealAlliesInArea(_combatStats.GetHealAmount(), 0.5f, "Holy Block");
    }
}
