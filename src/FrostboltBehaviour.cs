using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled frostbolt of the Blizzard ultimate. SetCaster sends it forward and down from where it was
/// placed; it shatters on the first unit it touches or on the ground.
/// </summary>
public class FrostboltBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private DamageAndEffectContainer _attackEffects;
    private float _ground;
    private float _timer;

    private static Vector2 FLIGHT_VELOCITY = new Vector2(6f, -2f);
    private static float FLIGHT_TIME = 3f;

    private void Awake()
    {
        projectileType = ProjectileType.Frostbolt;
        _rb = GetComponent<Rigidbody2D>();
    }

    /// <summary>
    /// Called on the frostbolt the pool handed out, once it is placed.
    /// </summary>
    public void SetCaster(DwarfCombat caster)
    {
        combatOrigin = caster;
        _timer = 0;
        _ground = Random.Range(-0.75f, -0.95f);

        _attackEffects = new DamageAndEffectContainer(caster, caster.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Blizzard";
        _attackEffects.damageType = DamageType.Ice;
        _attackEffects.impactForce = caster.dwarfStats.getImpactForceMagic();
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float> { 0.2f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen] });
        caster.teamManager.persistentEffects?.AddRangedAttackEffects(_attackEffects);

        Vector2 velocity = FLIGHT_VELOCITY;
        if (!caster.isPlayer)
        {
            velocity.x *= -1;
        }
        _rb.linearVelocity = velocity;
        float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        if (transform.position.y <= _ground || _timer > FLIGHT_TIME)
        {
            DestroyGracefully();
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        combatDummy.GetCombatHandler().OnProjectileCollision(this);
        DestroyGracefully();
    }

    /// <summary>
    /// Pooled: the frostbolt is deactivated instead of destroyed.
    /// </summary>
    public override void DestroyGracefully()
    {
        gameObject.SetActive(false);
    }
}
