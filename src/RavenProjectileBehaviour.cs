/*
 * Flies a raven projectile that is deactivated rather than destroyed; SetCaster resets its timer,
 * forces, material and damage. Init picks the flight direction from the object's layer.
 * FixedUpdate pushes the raven sideways with growing force and lifts it whenever it drops below a
 * height just above the caster's ground. Each hit flashes an outline material for a quarter
 * second.
 */
using System;
using UnityEngine;

public class RavenProjectileBehaviour : Projectile
{
    [SerializeField] private Material _outlineMaterialPrefab;
    
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    
    private DamageAndEffectContainer _attackEffects;

    private Vector2 _forceVectorX;
    private Vector2 _forceVectorY;
    private float _timer;
    private float _hitTimer;
    private float _startPosY;
    private float _direction = 1f;

    private Material _origMaterial;
    private Material _outlineMaterial;
    
    private void Awake()
    {
        projectileType = ProjectileType.Raven;
        _forceVectorX = new Vector2(0.1f, 0);
        
        _rb = GetComponent<Rigidbody2D>();
        _animator = this.GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        // Each raven gets its own outline material copy, so setting sprite size and outline color
        // leaves the prefab asset untouched.
        _outlineMaterial = Instantiate(_outlineMaterialPrefab);
        
        _outlineMaterial.SetVector("_SpriteSize", new Vector2(128f, 192f));
        _outlineMaterial.SetColor("_OutlineColor", Color.red);
        _origMaterial = _renderer.material;
    }

    public void Init()
    {
        // Init must run before SetCaster, which reads _direction. Enemy-side ravens fly toward
        // negative x.
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _direction = -1;
        }
    }

    public void SetCaster(DwarfCombat dwarfCombat, string source = "BasicAttack", string info = "other")
    {
        _timer = 0f;
        _forceVectorX.x = _direction * UnityEngine.Random.Range(0.05f, 0.15f);
        _forceVectorY = new Vector2(0, UnityEngine.Random.Range(0f,15f));
        _renderer.material = _origMaterial;
        _startPosY = dwarfCombat.dwarfStats.GetGround() + 0.2f;
        _animator.Play("raven", 0, UnityEngine.Random.Range(0f, 1f));
        combatOrigin = dwarfCombat;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
        
        _attackEffects.source = source;
        _attackEffects.info = info;

        _attackEffects.impactForce = Vector2.zero;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Feared, new()
        {
                1f, 10f
        });
        
        // The first vertical force, up to 15, is a one-off launch impulse. _forceVectorY is then
        // reduced to between 0.4 and 1.2 for the per-step lift in FixedUpdate.
        _rb.AddForce(_forceVectorY);
        _forceVectorY.y = UnityEngine.Random.Range(0.4f, 1.2f);
    }
    void FixedUpdate()
    {
        _timer += Time.deltaTime;
        // Sideways force scales with elapsed time capped at 3: a base of 0.1 gives 0.15 at 1.5
        // seconds and stays at 0.3 from 3 seconds on.
        _rb.AddForce(_forceVectorX * Mathf.Min(3f, _timer));
        if (transform.position.y < _startPosY)
        {
            _rb.AddForce(_forceVectorY);
        }

        if (_hitTimer > 0)
        {
            _hitTimer -= Time.deltaTime;
            if (_hitTimer <= 0)
            {
                _renderer.material = _origMaterial;
            }
        }
        

        // After six seconds the raven deactivates itself, the same ending as DestroyGracefully.
        if (_timer > 6f)
        {
            gameObject.SetActive(false);
        }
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
        _renderer.material = _outlineMaterial;
        _hitTimer = 0.25f;
        DwarfCombat dwarfCombat = combatDummy.GetCombatHandler();
        OnTargetHit(dwarfCombat);
    }
    
    private void OnTargetHit(DwarfCombat dwarfCombat)
    {
        dwarfCombat.OnProjectileCollision(this);
        // This check runs after OnProjectileCollision. A target without Feared at that point ends
        // the flight, while one that has it lets the raven pass on.
        if (!dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Feared))
        {
            DestroyGracefully();
        }
    }

    public override void DestroyGracefully()
    {
        gameObject.SetActive(false);
    }
}
