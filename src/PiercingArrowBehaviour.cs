/*
 * Drives a piercing-arrow ultimate that damages several targets and may end in an explosion. Start
 * reads the caster's stats to set lifetime, hop count and damage container, and applies an
 * elemental trail or the explosive variant chosen by the first matching special item. Each dummy
 * hit consumes one life and hands this projectile to the target's OnProjectileCollision. When life
 * or time runs out, the arrow either explodes, damaging nearby enemies and waiting 1.1 seconds, or
 * is removed at once while its particle trail is detached to fade.
 */
using System.Collections;
using UnityEngine;

public class PiercingArrowBehaviour : Projectile
{
    [SerializeField] public ParticleSystem poisonPS;
    [SerializeField] public ParticleSystem firePS;
    [SerializeField] public ParticleSystem icePS;
    private ParticleSystem _activePS;
    
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;
    private DamageAndEffectContainer _explosionEffects;
    private int _life;

    private bool _isExplosiveArrow;

    private AudioSource _audioSource;
    private AudioClip _audioClip;
    
    private bool _isPlayer;
    private float _aliveTime;
    private bool _isExploding;

    private void Awake()
    {
        projectileType = ProjectileType.PiercingArrow;
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        
        float secondArrowDamage = combatOrigin != null ? combatOrigin.dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowDamage) : 0f;
        // secondArrowDamage acts as a percent bonus to lifetime: a value of 40 gives 0.75 * 1.4 =
        // 1.05 seconds.
        _aliveTime = 0.75f * (1 + secondArrowDamage / 100f);
        
        if (combatOrigin != null) {
            _isPlayer = combatOrigin.isPlayer;
            DwarfStats dwarfStats = combatOrigin.dwarfStats;
            // Each collision with a combat dummy uses up one of these numTargets lives.
            _life = dwarfStats.numTargets;
            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
            
            _attackEffects.ultimate = "Piercing Arrow";

            // Only the vertical knockback is cleared; the container's horizontal impact force is
            // kept.
            _attackEffects.impactForce.y = 0;

        // Items are checked in this order and only the first match applies, so Fire wins over Ice,
        // Poison and Explosive.
        if (dwarfStats.specialItems.Contains("Fire Arrows"))
        {
            firePS.gameObject.SetActive(true);
            _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
            _activePS = firePS;
        } 
        else if (dwarfStats.specialItems.Contains("Ice Arrows"))
        {
            icePS.gameObject.SetActive(true);
            _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
            _activePS = icePS;
        }
        else if (dwarfStats.specialItems.Contains("Poison Arrows"))
        {
            poisonPS.gameObject.SetActive(true);
            _activePS = poisonPS;
        } 
        else if (dwarfStats.specialItems.Contains("Explosive Arrows"))
        {
            _isExplosiveArrow = true;
            _audioClip = Resources.Load("Sounds/explosion_arrow") as AudioClip;
            _audioSource.clip = _audioClip;
            
            // The explosion container is built from the arrow's effects, then its damage is
            // replaced with dexterity times the damage multiplier times 0.7.
            _explosionEffects = new DamageAndEffectContainer(_attackEffects);
            _explosionEffects.dmg = dwarfStats.dexterity * combatOrigin.combatStats.GetDamageMultiplier() * 0.7f;
        }

        }
        else {
            // Without a caster, _life stays 0, so every collision is ignored and the attack
            // container stays null.
            Debug.LogError("No combatOrigin found for projectile: " + projectileType.ToString());
        }
        
        float emissionRate = 8f;
        string desiredEffectSetting = SaveDataManager.Instance.playerSettings.effectDetails;
        // On high the prefab rates are kept. Medium and low set 4 and 1 per distance unit, and ice
        // always gets half of that. Any other setting string applies the default 8, with 4 for
        // ice.
        if (desiredEffectSetting != "high")
        {
            switch (desiredEffectSetting)
            {
                case "medium":
                    emissionRate = 4f;
                    break;
                case "low":
                    emissionRate = 1f;
                    break;
            }

            var emission = poisonPS.emission;
            emission.rateOverDistance = emissionRate;
            emission = firePS.emission;
            emission.rateOverDistance = emissionRate;
            emission = icePS.emission;
            emission.rateOverDistance = emissionRate / 2f;
        }
    }

    private void Update()
    {
        _aliveTime -= Time.deltaTime;
        if (_aliveTime <= 0)
        {
            // An explosive arrow also explodes when its flight time ends, even if it hit nothing.
            if (_isExplosiveArrow)
            {
                Explode();
            }
            else
            {
                DestroyGracefully();
            }
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Once all targets are used, or the arrow explodes, further overlaps are ignored.
        if (_life <= 0 || _isExploding)
        {
            return;
        }
        
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }
        DwarfCombat dwarfCombat = combatDummy.GetCombatHandler();
        
        // Decrement life every time it hits a target
        _life--;
        // The early return above keeps _life from going below zero, so the equality test below
        // ends the arrow exactly once.
        dwarfCombat.OnProjectileCollision(this);
        
        // Destroy when all lifetimes have been consumed
        if (_life == 0)
        {
            if (_isExplosiveArrow)
            {
                Explode();
            }
            else
            {
                DestroyGracefully();
            }
        }
    }

    /// <summary>
    /// Clearing _isExploding before DestroyGracefully lets that call get past its guard.
    /// </summary>
    private IEnumerator DestroyAfterExplosion(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        _isExploding = false;
        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        // Protect against premature destruction while the explosion is still playing
        if (_isExploding)
        {
            return;
        }
        
        // The trail is unparented so its particles can fade for two seconds after the arrow is
        // gone; arrows without an elemental item have no active trail.
        if (_activePS != null)
        {
            _activePS.Stop();
            _activePS.gameObject.transform.parent = null;
            Destroy(_activePS.gameObject, 2f);    
        }

        Destroy(gameObject);
    }

    private void Explode()
    {
        // Protect against multiple entries to explode function
        if (_isExploding)
        {
            return;
        }
        _isExploding = true;
        
        _animator.Play("arrow_explosion_effect", 0);
        
        _audioSource.pitch = Random.Range(0.7f, 1f);
        _audioSource.Play();
        
        // Stop movement
        _rb.linearVelocity = Vector2.zero;
        
        DwarfCombat dwarfCombat = null;
        int enemyLayer;
        // The explosion hits the layer opposite the caster within 0.48 units. It calls
        // ReceiveDamage directly rather than OnProjectileCollision.
        if (_isPlayer)
        {
            enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        }
        else
        {
            enemyLayer = 1 << LayerMask.NameToLayer("Player");
        }
        
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, 0.48f, enemyLayer);
        foreach (Collider2D col in hitColliders)
        {
            dwarfCombat = col.gameObject.GetComponent<DwarfCombat>();
            if (dwarfCombat != null) {
                dwarfCombat.ReceiveDamage(_explosionEffects, true, false, false);
            }
        }
        
        // During the 1.1-second wait, _isExploding blocks further triggers, the repeated Explode
        // calls from Update and any early DestroyGracefully.
        StartCoroutine(DestroyAfterExplosion(1.1f));
    }
}
