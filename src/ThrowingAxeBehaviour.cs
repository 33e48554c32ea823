/*
 * Throws a spinning axe that sticks into the first combat target it touches and deals ultimate
 * damage with a sure bleed. Awake caches the components and picks a random pitch. The effects
 * container is built in Start, or in the trigger handler if a hit comes first. In flight, the axe
 * spins and is destroyed after 5 seconds. On a hit, it freezes at a random tilt, hides the throw
 * effect, takes the target's drawing layer, attaches to the target and plays the impact clip; it
 * is then destroyed 10 seconds later. OnTargetHit lets the target decide whether the hit lands.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThrowingAxeBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animatorAxe;
    public Animator _animatorThrowEffect;
    public SpriteRenderer _rendererThrowEffect;

    public AudioClip impactClip;
    private SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;
    private bool _hit_obstacle;
    private AudioSource _audioSource;
    private Collider2D _collider;
    private float _flyingTimer;
    
    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animatorAxe = GetComponent<Animator>();
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();
        projectileType = ProjectileType.ThrowingAxe;

        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        // The random pitch, between 0.8 and 1.1, varies each axe's sound.
        _audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
        _collider = GetComponent<Collider2D>();
    }

    private void Start()
    {
        InitAttackEffects();
    }

    private void InitAttackEffects()
    {
        DwarfStats stats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Axe Throw";
        _attackEffects.isDodgeable = false;
        _attackEffects.isBlockable = false;
        // The bleed list holds the chance and the duration: with a chance of 1 it lands on every
        // hit that resistance does not stop, for a base duration of 10 seconds.
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 1, 10 }); 
        Vector2 impactForce = stats.getImpactForceMelee();
        // Horizontal knockback is 1.5 times the melee value; for example, 4 becomes 6.
        impactForce.x *= 1.5f;
        _attackEffects.impactForce = impactForce;
    }

    private void Update()
    {
        if (!_hit_obstacle)
        {
            float direction = Mathf.Sign(_rb.linearVelocity.x);
            // Spins at 730 degrees a second, clockwise when moving right (sign +1) and
            // anticlockwise when moving left.
            transform.Rotate(Vector3.forward * -730.0f * direction * Time.deltaTime);
            _flyingTimer += Time.deltaTime;
            if (_flyingTimer > 5f)
                Destroy(gameObject);
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_hit_obstacle)
            return;

        // Covers a contact that arrives before Start has built the container.
        if (_attackEffects == null)
            InitAttackEffects();

        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();

        if (combatDummy == null)
            return;
        
        DwarfCombat target = combatDummy.GetCombatHandler();

        if (_rb == null)
            return;

        _rb.linearVelocity = Vector2.zero;
        // Integer Random.Range(10, 170) gives 10 to 169, so the stuck angle lies between -169 and
        // -10 degrees.
        _rb.SetRotation(-Random.Range(10,170));
        _rb.bodyType = RigidbodyType2D.Static;
        _animatorAxe.Play("axe_stuck");

        // Turn off piece
        _rendererThrowEffect.enabled = false;
        _animatorThrowEffect.enabled = false;

        this.gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");

        // fix sorting layer order
        _renderer.sortingLayerID = SortingLayer.NameToID("Char " + target.GetDrawingLayer().ToString());
        target.AttachProjectileToTransform(this, combatDummy.dummyPosition);
        _audioSource.clip = impactClip;
        _audioSource.Play();
        OnTargetHit(target);        
        _hit_obstacle = true;
        _collider.enabled = false;
        Destroy(this.gameObject, 10f);
    }

    private void OnTargetHit(DwarfCombat target)
    {
        // When the target refuses the projectile, the axe goes to DestroyGracefully, and GetHit
        // and SetAxeEmbedded are skipped.
        if (!target.OnProjectileCollision(this))
        {
            DestroyGracefully();
            return;
        }            

        target.GetHit();
        target.SetAxeEmbedded(Time.time);
    }
}
