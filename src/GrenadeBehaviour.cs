using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gas grenade thrown high in an arc. When it falls back to its thrower's ground it bursts, poisoning
/// every foe in the cloud.
/// </summary>
public class GrenadeBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private DamageAndEffectContainer _attackEffects;
    private float _ground;
    private bool _hit_obstacle;

    private static float CLOUD_RADIUS = 0.64f;

    private void Awake()
    {
        projectileType = ProjectileType.Grenade;
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
    }

    private void Start()
    {
        _ground = combatOrigin.dwarfStats.GetGround();
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Gas Grenade";
        _attackEffects.damageType = DamageType.Poison;
        _attackEffects.isDodgeable = false;
        _attackEffects.isBlockable = false;
        _attackEffects.impactForce = combatOrigin.dwarfStats.getImpactForceMagic();
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float> { 1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned] });
    }

    private void Update()
    {
        if (_hit_obstacle)
        {
            return;
        }
        // The grenade starts at ground height, so it can only burst on the way down.
        if (_rb.linearVelocity.y < 0 && transform.position.y <= _ground)
        {
            Burst();
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void Burst()
    {
        _hit_obstacle = true;
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Static;
        transform.rotation = Quaternion.identity;
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        _animator.Play("explosion");
        _animator.Update(0f); // enters the explosion now, so its length is read, not the flight's

        var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(transform.position, CLOUD_RADIUS, combatOrigin.contactFilterEnemy);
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
            target.OnProjectileCollision(this);
        }
        ColliderArrayPool.Return(collider2Ds);

        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        // Destruction waits for the burst animation that was just started.
        Destroy(gameObject, _animator.GetCurrentAnimatorStateInfo(0).length);
    }
}
