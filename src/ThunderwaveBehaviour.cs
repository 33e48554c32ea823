/*
 * Runs a thunder wave that lasts up to 4 seconds and strikes combat targets inside it in pulses.
 * Start builds an ultimate container with a 20% shocked chance and a quarter of the caster's
 * impact force. It also sets the number of hits the wave has left from numTargets. FixedUpdate
 * advances the timers. OnTriggerStay2D acts only in the step where the pulse timer has just
 * wrapped to 0: it hands the wave to each overlapping target and counts down the hits, destroying
 * the wave when they run out.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThunderwaveBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;
    protected bool _isPlayer = false;
    protected float _impactTimer = 0;
    private float _durationTimer = 0;
    private int _life;
    private AudioSource _audioSource;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;        
        _audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
    }

    private void Start()
    {
        InitAttackEffects();
    }

    private void FixedUpdate()
    {
        // In FixedUpdate, Time.deltaTime is the fixed step, for example 0.02, so the timer wraps
        // about every 11 steps.
        _impactTimer += Time.deltaTime;
        _durationTimer += Time.deltaTime;

        // _impactTimer is exactly 0 only in the physics step where it wraps, so hits are allowed
        // about every 0.2 seconds rather than on every physics step.
        if (_impactTimer > 0.2f)
            _impactTimer = 0;

        if (_durationTimer > 4f)
            DestroyGracefully();
    }

    private void InitAttackEffects()
    {
        projectileType = ProjectileType.Thunderwave;
        DwarfStats stats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Thunderwave";
        _attackEffects.isDodgeable = false;
        _attackEffects.isBlockable = false;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float> { 0.2f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });

        _isPlayer = combatOrigin.isPlayer;
        Vector2 impactForce = stats.getImpactForce() * 0.25f;
        _attackEffects.impactForce = impactForce;
        _life = stats.numTargets;
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        if (_impactTimer != 0)
            return;

        // A wave whose numTargets was 0 never hits anything and only expires at 4 seconds.
        if (_life <= 0)
            return;

        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
            return;

        if (_attackEffects == null)
            InitAttackEffects();

        // Several targets can be hit in the same pulse, because the timer stays 0 for the whole
        // step.
        combatDummy.GetCombatHandler().OnProjectileCollision(this);
        _life--;

        if (_life == 0)
            DestroyGracefully();
    }
    
    public override void DestroyGracefully()
    {        
        Destroy(gameObject);
    }
}
