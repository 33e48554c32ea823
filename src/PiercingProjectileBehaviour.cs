/*
 * Handles the Phoenix projectile. Start schedules removal after 1.5 seconds and, if a caster is
 * set, builds an ultimate damage container with a Burning debuff and numTargets hits. Each trigger
 * with a combat dummy passes the projectile to the target, uses one hit and cuts later damage to
 * 80 percent. The last hit plays the explosion, stops collisions and nudges the projectile
 * backward.
 */
using UnityEngine;

public class PiercingProjectileBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;
    private int _life;

    private void Awake()
    {
        projectileType = ProjectileType.Phoenix;
    }

    void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        
        Destroy(gameObject, 1.5f);
        
        if (combatOrigin != null) {
            DwarfStats dwarfStats = combatOrigin.dwarfStats;
            _life = dwarfStats.numTargets;
            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
            _attackEffects.ultimate = "Phoenix";

            _attackEffects.impactForce.y = 0;
            
            _attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new()
            {
                0.5f, 10f
            });
        }
    }

    void Update()
    {

    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }
        DwarfCombat dwarfCombat = combatDummy.GetCombatHandler();

        if (_life <= 0)
        {
            return;
        }
        
        dwarfCombat.OnProjectileCollision(this);
        
        _life -= 1;
        // Damage decays geometrically, so a third hit deals 0.8 * 0.8 = 0.64 of the first.
        _attackEffects.dmg *= 0.8f;
        
        if (_life == 0)
        {
            _animator.Play("phoenix_explosion", 0);
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            
            // The 10-unit force points against the current horizontal velocity, so a projectile
            // moving right is pushed left. The object is then removed after 0.4 seconds, sooner
            // than the 1.5-second limit.
            Vector2 bounceForce = new Vector2(10, 0);
            if (_rb.linearVelocity.x > 0)
            {
                bounceForce.x = bounceForce.x * -1;
            }
            _rb.AddForce(bounceForce);
            Destroy(gameObject, 0.4f);
        }
    }
}
