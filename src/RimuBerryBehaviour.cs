/*
 * Drops a berry that ends either on reaching a random height between -1 and -0.75 or on the first
 * combat dummy it touches. A dummy contact hands the caster to ReceiveRimuBerry. Either ending
 * freezes the body, plays the burst animation, stops collisions and removes the object after 0.7
 * seconds.
 */
using System;
using UnityEngine;

public class RimuBerryBehaviour : Projectile
{
    public Transform target;

    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    
    private float _ground;

    private bool _hit_obstacle;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _ground = UnityEngine.Random.Range(-0.75f, -1f);
        _renderer = GetComponent<SpriteRenderer>();
        
        projectileType = ProjectileType.RimuBerry;
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// For the first 0.2 seconds after spawn, triggers are ignored, though the ground check still
    /// runs.
    /// </summary>
    private float _initTimer = 0.2f;
    void Update()
    {
        if (_initTimer > 0)
        {
            _initTimer -= Time.deltaTime;
        }
        
        if (! _hit_obstacle)
        {
            checkGroundHit();
        }
    }

    private void checkGroundHit()
    {
        if (transform.position.y <= _ground)
        {
            HitObstacle();
        }
    }
    private void HitObstacle()
    {
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Kinematic;
        _animator.Play("heal_explosion", 0);
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        // _hit_obstacle stops both the ground check and later triggers, so each berry ends only
        // once.
        _hit_obstacle = true;
        Destroy(gameObject, 0.7f);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_initTimer > 0)
        {
            return;
        }
        
        if (_hit_obstacle)
        {
            return;
        }
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }
        combatDummy.GetCombatHandler().ReceiveRimuBerry(combatOrigin);
        HitObstacle();
    }
    
}
