/*
 * Flies a fireball in a straight line by adding a small constant force at each physics step, and
 * explodes on the first combat target it touches. Start sets it up: fireballs on the enemy layer
 * push left. When combatOrigin is set, Start builds a base-attack container with magic impact
 * force and a 30% burning chance. On contact with a target, the fireball stops, plays its
 * explosion and hands itself to the target, which reads the effects through GetDamageAndEffects.
 * It is destroyed after the explosion's length, or after 5 seconds at most.
 */
using System.Collections.Generic;
using UnityEngine;

public class StraightProjectileBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    private Vector2 _forceVector;
    DamageAndEffectContainer _attackEffects;
    private float _ground;
    private bool _hit_obstacle;
    
    void Awake()
    {
        projectileType = ProjectileType.Fireball;
        // A force of 0.1 to the right per physics step; Start flips it for the ArrowEnemy layer.
        _forceVector = new Vector2(.1f, 0);
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _ground = UnityEngine.Random.Range(-0.55f, -0.7f);
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();

        if (this.gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _forceVector *= -1;
        }

        if (combatOrigin != null)
        {
            DwarfStats stats = combatOrigin.dwarfStats;
            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
            _attackEffects.impactForce = stats.getImpactForceMagic();
            // A 0.3 chance, using the standard burning duration.
            _attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> { 0.3f,StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning] } );
        }
        
        Destroy(this.gameObject, 5.0f);
    }

    private void FixedUpdate()
    {
        _rb.AddForce(_forceVector);        
    }

    public override DamageAndEffectContainer GetDamageAndEffects() { 
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();

        if (combatDummy == null)
            return;

        DwarfCombat target = combatDummy.GetCombatHandler();
        if (!_hit_obstacle && target != null)
        {
            // _rb is set in Start, so any contact that arrives before Start runs is ignored.
            if (_rb == null)
                return;

            _rb.linearVelocity = Vector2.zero;
            _rb.bodyType = RigidbodyType2D.Static;
            _animator.Play("explosion");
            _animator.Update(0f); // enters the explosion now, so its length is read, not the flight's

            this.gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            _hit_obstacle = true;

            target.OnProjectileCollision(this);
            DestroyGracefully();
        }
    }
    
    public override void DestroyGracefully()
    {
        // Waits for the length of the explosion state, which is current because of the forced
        // animator update in the trigger handler.
        Destroy(this.gameObject, _animator.GetCurrentAnimatorStateInfo(0).length);
    }
}
