using UnityEngine;

/// <summary>
/// Cannonball shot straight ahead. It bursts on the first unit it touches and removes itself after
/// 5 seconds anyway.
/// </summary>
public class CannonballBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private DamageAndEffectContainer _attackEffects;
    private bool _hit_obstacle;

    private void Awake()
    {
        projectileType = ProjectileType.Cannonball;
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();

        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount());
        _attackEffects.impactForce = combatOrigin.dwarfStats.getImpactForceProjectile();

        Destroy(gameObject, 5.0f);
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

        DwarfCombat target = combatDummy.GetCombatHandler();
        // A trigger can fire before Start has built the effects; that contact is ignored.
        if (_hit_obstacle || _rb == null)
        {
            return;
        }

        _hit_obstacle = true;
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Static;
        _animator.Play("explosion");
        _animator.Update(0f); // enters the explosion now, so its length is read, not the flight's
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");

        target.OnProjectileCollision(this);
        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        // Destruction waits for the burst animation that was just started.
        Destroy(gameObject, _animator.GetCurrentAnimatorStateInfo(0).length);
    }
}
