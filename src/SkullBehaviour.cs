/*
 * Runs a falling skull projectile that explodes at a random ground height and deals dark true
 * damage to nearby foes. SetCasterAndDamage must be called before the skull lands, because it sets
 * the foe side and builds the damage container with a certain doom. While the skull falls, Update
 * turns it along its velocity until its y reaches the ground. checkGroundHit then freezes it, and
 * Explosion damages every DwarfCombat on the opposing layer within 0.64 units. Each target hit has
 * a one in ten chance of a delayed doom. DelayedEffects flashes the colour and destroys the skull
 * about 0.9 seconds after landing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class SkullBehaviour : MonoBehaviour
{
    public ParticleSystem darkPS;
    public Material glowMaterialBase;
    /// <summary>
    /// Per-skull copy of glowMaterialBase, so that colour changes stay on this instance; OnDestroy
    /// releases it.
    /// </summary>
    private Material _glowMaterial;
    private ParticleSystem _activePS;
    
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    private DamageAndEffectContainer _attackEffects;
    private DamageAndEffectContainer _attackEffectsDoom;
    private AudioSource _audioSource;
    private AudioClip _clipExplosion;
    private float _ground;
    private bool _hit_obstacle;
    private bool _isPlayer = false;
    private DwarfCombat _caster = null;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _clipExplosion = Resources.Load("Sounds/grenade_gas") as AudioClip;

        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        // Each skull gets its own ground height somewhere between -0.95 and -0.8.
        _ground = UnityEngine.Random.Range(-0.8f, -0.95f);
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();
        
        _glowMaterial = GameObject.Instantiate(glowMaterialBase);
        _glowMaterial.color = Color.white;
    }

    private void Start()
    {
        _renderer.material = _glowMaterial;
        // Start runs after Awake, so the copied material is assigned first and then dimmed to 30%
        // white.
        _renderer.material.SetColor("_Color", Color.white * 0.3f);
    }

    private void OnDestroy()
    {
        Destroy(_glowMaterial);
    }

    IEnumerator DelayedEffects()
    {
        // After 0.1 s the colour tweens from white to black over 0.2 s, and 0.8 s later the skull
        // is destroyed.
        yield return new WaitForSeconds(0.1f);
        _renderer.material
            .DOColor(Color.black, "_Color", 0.2f)
            .From(Color.white);
        yield return new WaitForSeconds(0.8f);
        DestroyGracefully();
    }

    public void SetCasterAndDamage(DwarfCombat caster, float damage)
    {
        _caster = caster;

        if (caster.isPlayer)
            _isPlayer = true;
        else
        {
            _isPlayer = false;
            // Enemy-cast skulls move to the ArrowEnemy layer, and Explosion uses _isPlayer to
            // choose which layer they hit.
            gameObject.layer = LayerMask.NameToLayer("ArrowEnemy");
        }

        _attackEffects = new DamageAndEffectContainer(caster, damage);

        _attackEffects.damageType = DamageType.Dark;
        _attackEffects.isBlockable = false;
        _attackEffects.isDodgeable = false;
        _attackEffects.canCrit = false;
        _attackEffects.isTrueDamage = true;
        _attackEffects.source = "Battlerune";
        darkPS.gameObject.SetActive(true);
        _activePS = darkPS;        
        
        // The list holds the chance and the duration: with a chance of 1 the doom lands on every
        // hit that resistance does not stop, for a base duration of 10 seconds.
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Doom, new List<float> {1,10});
    }

    private void Update()
    {
        if (!_hit_obstacle)
        {
            trackMovement();
            checkGroundHit();
        }            
    }


    private bool checkGroundHit()
    {
        // Returns true only on the frame the skull lands; setting _hit_obstacle stops Update from
        // calling this again.
        if ((transform.position.y <= _ground))
        {
            _rb.linearVelocity = Vector2.zero;
            _rb.bodyType = RigidbodyType2D.Static;
            _rb.freezeRotation = true;
            transform.rotation = Quaternion.identity;
            // Casting to Vector2 and back sets z to 0.
            transform.position = (Vector2)transform.position;

            _animator.Play("explosion_skull");
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            _hit_obstacle = true;

            if (_activePS != null)
                _activePS.Stop();
            
            Explosion();
            return true;
        }
        return false;
    }

    private void Explosion()
    {
        // Do Some Damage
        _audioSource.clip = _clipExplosion;
        _audioSource.Play();
        StartCoroutine(DelayedEffects());
        
        DwarfCombat target = null;
        int layerMask;
        if (_isPlayer)
            layerMask = (1 << LayerMask.NameToLayer("Enemy"));
        else
            layerMask = (1 << LayerMask.NameToLayer("Player"));
        
        float radius = 0.64f;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, radius, layerMask);
        foreach(Collider2D collider in colliders)
        {
            target = collider.GetComponent<DwarfCombat>();
            if (target != null)
            {
                target.ReceiveDamage(_attackEffects, true, false, false);

                // The doom delay is drawn twice: first up to 0.5 s, then between 0 and that value,
                // so it never exceeds 0.5 s.
                float delay = UnityEngine.Random.Range(0f, 0.5f);

                if (UnityEngine.Random.value < 0.1f)
                    StartCoroutine( DelayedDoom( target, UnityEngine.Random.Range(0f, delay) ) );
            }
        }
    }

    private IEnumerator DelayedDoom(DwarfCombat target, float delay)
    {
        // Debuffs are counted before the wait, and a target with none is not doomed. After the
        // wait, the doom deals half the skull's damage per counted debuff; for example, 3 debuffs
        // on 40 damage gives 60. All debuffs are then cleared.
        int numDebuffs = target.statusHandler.GetTotalNumberOfDebuffs();

        if (numDebuffs == 0)
            yield break; // No debuffs to remove

        yield return new WaitForSeconds(delay);
        DamageAndEffectContainer doomEffect = new DamageAndEffectContainer(_attackEffects);
        doomEffect.dmg = 0.5f * numDebuffs * _attackEffects.dmg; // 50% per debuff removed

        target.statusHandler.RemoveAllDebuffs(false);
        target.Doom(_caster, doomEffect);
    }
    
    private void trackMovement()
    {
        Vector2 velocity = _rb.linearVelocity;
        float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        // Points the sprite along its velocity; a fall down and to the right, at velocity (1, -1),
        // gives -45 degrees.
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);           
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
    }

    public void DestroyGracefully()
    {
        // The particle system is unparented and given 2 s to play out, so its particles outlive
        // the skull.
        if (_activePS != null)
        {
            _activePS.Stop();
            _activePS.gameObject.transform.parent = null;
            Destroy(_activePS.gameObject, 2f);
        }

        Destroy(gameObject);
    }
}
