/*
 * Spins a shuriken for at most half a second and lets it pass through targets by chance. Its
 * damage container is built on the first trigger of any kind, and building it reads combatOrigin.
 * Each dummy hit is passed to the target, and the shuriken then stops with probability one minus
 * the penetration chance. Ending hides the sprite, disables the collider, detaches the thunder
 * trail and removes the object after one second.
 */
using UnityEngine;

public class ShurikenBehaviour : Projectile
{
    [SerializeField] public ParticleSystem thunderPS;
    
    public Transform shurikenSpriteTransform;
    public Rigidbody2D rigidBody;
    public AudioSource audioSource;
    public Collider2D projectileCollider;

    
    private DamageAndEffectContainer _attackEffects;
    private float _penetrationChance = 0.5f;
    private float _flyingTimer = 0f;
    private bool _hit_obstacle = false;
    private bool _isPlayer = true;
    
    private void Awake()
    {
        // Audio is configured and started in Awake, so the throw sound plays as soon as the object
        // exists.
        AdjustSound();
    }

    private void AdjustSound()
    {
        audioSource.volume = SoundManager.Instance.soundVolume;
        audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        audioSource.Play();
    }

    private void InitAttackEffects()
    {
        projectileType = ProjectileType.Shuriken;
        DwarfStats dwarfStats = combatOrigin.dwarfStats; 
        _attackEffects =
            new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
            
        _attackEffects.ultimate = "Thundering Shuriken";
        _attackEffects.isDodgeable = true;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new System.Collections.Generic.List<float>()
        {
            0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked]
        });
        _isPlayer = combatOrigin.isPlayer;
        Vector2 impactForce = dwarfStats.getImpactForceProjectile();
        impactForce.y = 0;
        _attackEffects.impactForce = impactForce;
    }
    

    void Update()
    {
        if (_hit_obstacle)
        {
            return;
        }
        float velocityXSign = Mathf.Sign(rigidBody.linearVelocity.x);
        // The sprite spins at 900 degrees per second, clockwise when moving right or standing
        // still and counterclockwise when moving left.
        shurikenSpriteTransform.Rotate(Vector3.forward * (-900) * velocityXSign * Time.deltaTime);
        
        _flyingTimer += Time.deltaTime;
        if (_flyingTimer > 0.5f)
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
        if (_hit_obstacle)
        {
            return;
        }
        
        if (_attackEffects == null)
        {
            InitAttackEffects();
        }
        
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }
        DwarfCombat dwarfCombat = combatDummy.GetCombatHandler();
        
        dwarfCombat.OnProjectileCollision(this);

        float penetrationMultiplier = 1f;
        if (dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            penetrationMultiplier = 1.5f;
        }
        // The survival chance is 0.5, or 0.75 against a target that is Shocked after the hit is
        // handled. For example, a roll of 0.6 ends the shuriken on a normal target but not on a
        // shocked one.
        if (UnityEngine.Random.value > _penetrationChance * penetrationMultiplier)
        {
            DestroyGracefully();
        }
    }

    public override void DestroyGracefully()
    {
        thunderPS.Stop();
        thunderPS.gameObject.transform.parent = null;
        Destroy(thunderPS.gameObject, 1f);
        shurikenSpriteTransform.gameObject.SetActive(false);
        projectileCollider.enabled = false;
        // _hit_obstacle makes Update and triggers return early, so the flight timer cannot call
        // DestroyGracefully a second time.
        _hit_obstacle = true;
        
        Destroy(gameObject, 1f);
    }
}
