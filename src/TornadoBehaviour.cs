/*
 * Runs a tornado that lasts duration seconds and keeps hitting every combat target inside it.
 * Start builds the container from a fifth of the caster's magic damage, with double horizontal
 * magic knockback. The hit is tagged as the Tornado ultimate unless the caster's item set is the
 * Sky Set, and it deals thunder damage when the caster is a dragon. Contacts that enter and
 * contacts that stay both go through OnTargetHit, which uses a timer stored on each target to
 * allow at most one hit every 0.05 seconds.
 */
using UnityEngine;

public class TornadoBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;

    /// <summary>
    /// Read in Start, so it must be set before Start runs.
    /// </summary>
    [HideInInspector] public float duration = 1.5f;

    private void Awake()
    {
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

        Destroy(this.gameObject, duration);
        InitAttackEffects();
    }

    private void InitAttackEffects()
    {
        projectileType = ProjectileType.Tornado;
        DwarfStats stats = combatOrigin.dwarfStats;
        // For example, 50 magic damage gives 10 damage per hit.
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetMagicDamage() * 0.2f);
        _attackEffects.source = "Tornado";
        if (stats.itemSet != "Sky Set")
            _attackEffects.ultimate = "Tornado";
        else
            _attackEffects.info = "Sky Set";

        Vector2 impactForce = stats.getImpactForceMagic();
        impactForce.x *= 2;
        _attackEffects.impactForce = impactForce;
        if (stats.race == Race.Dragon)
            _attackEffects.damageType = DamageType.Thunder;
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();

        if (combatDummy == null)
            return;

        DwarfCombat target = combatDummy.GetCombatHandler();
        if (_attackEffects == null)
            InitAttackEffects();

        OnTargetHit(target);

        return;
    }
    
    private void OnTriggerStay2D(Collider2D collider)
    {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();

        if (combatDummy == null)
            return;

        DwarfCombat target = combatDummy.GetCombatHandler();
        OnTargetHit(target);
    }

    private void OnTargetHit(DwarfCombat target)
    {
        // The timer lives on the target, so each target takes at most one hit per 0.05 s, however
        // many tornadoes overlap it.
        if (target.GetTornadoTimer() < Time.time - 0.05f)
        {
            target.SetTornadoTimer(Time.time);
            target.OnProjectileCollision(this);
        }
    }
}
