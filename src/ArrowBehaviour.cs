using UnityEngine;

/// <summary>
/// Pooled arrow or bolt. SetOrigin launches it from the shooter's shoulder. It sticks in the first
/// unit it wounds until the unit's StatusHandler pulls it out, and it sticks in the ground for a
/// while when it misses.
/// </summary>
public class ArrowBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private SpriteRenderer _renderer;
    private DamageAndEffectContainer _attackEffects;
    private int _sortingLayerID;
    private float _gravityScale;
    private float _ground;
    private float _timer;
    private bool _hit_obstacle;
    private bool _inGround;

    private static float FLIGHT_TIME = 5f;
    private static float GROUND_TIME = 3f;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _renderer = GetComponent<SpriteRenderer>();
        _sortingLayerID = _renderer.sortingLayerID;
        _gravityScale = _rb.gravityScale;
    }

    /// <summary>
    /// Resets the arrow the pool handed out (active, on its side's layer) and shoots it. Bolts and
    /// staggering shots fly straight, without gravity. An additional arrow deals the
    /// secondArrowDamage percentage of a normal one.
    /// </summary>
    public void SetOrigin(DwarfCombat origin, bool isAdditionalArrow, Projectile.ProjectileType type, Vector2 launchForce, Quaternion rotation)
    {
        combatOrigin = origin;
        projectileType = type;
        isStuckInHelmet = false;
        _hit_obstacle = false;
        _inGround = false;
        _timer = 0;

        transform.position = origin.GetShoulderPoint().transform.position;
        transform.rotation = rotation;
        _renderer.sortingLayerID = _sortingLayerID;
        // Missed arrows land somewhere between -0.75 and -0.95, like the other falling projectiles.
        _ground = Random.Range(-0.75f, -0.95f);

        bool isUltimate = type == ProjectileType.Arrowgance || type == ProjectileType.IronArrow || type == ProjectileType.StaggeringShot;
        float damage = isUltimate ? origin.combatStats.GetUltimateAmount() : origin.combatStats.GetBaseAttackAmount();
        if (isAdditionalArrow)
        {
            damage *= origin.dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowDamage) / 100f;
        }
        _attackEffects = new DamageAndEffectContainer(origin, damage);
        _attackEffects.impactForce = origin.dwarfStats.getImpactForceProjectile();
        switch (type)
        {
            case ProjectileType.Arrowgance:
                _attackEffects.ultimate = "Arrowgance";
                break;
            case ProjectileType.IronArrow:
                _attackEffects.ultimate = "Iron Storm";
                break;
            case ProjectileType.StaggeringShot:
                _attackEffects.ultimate = "Staggering Shot";
                // The staggering shot knocks its target back twice as hard.
                _attackEffects.impactForce *= 2f;
                break;
        }

        _rb.bodyType = RigidbodyType2D.Dynamic;
        _rb.linearVelocity = Vector2.zero;
        _rb.gravityScale = (type == ProjectileType.Bolt || type == ProjectileType.StaggeringShot) ? 0f : _gravityScale;
        _rb.AddForce(launchForce);
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        if (_hit_obstacle)
        {
            if (_inGround && _timer > GROUND_TIME)
            {
                DestroyGracefully();
            }
            return;
        }

        // The arrow points along its flight.
        Vector2 velocity = _rb.linearVelocity;
        if (velocity.sqrMagnitude > 0)
        {
            float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        }

        if (transform.position.y <= _ground)
        {
            Stop();
            _inGround = true;
            return;
        }
        if (_timer > FLIGHT_TIME)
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
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        DwarfCombat target = combatDummy.GetCombatHandler();
        Stop();
        // An arrow that deals no damage (dodged, blocked, absorbed) falls away at once.
        if (!target.OnProjectileCollision(this))
        {
            DestroyGracefully();
            return;
        }
        _renderer.sortingLayerID = SortingLayer.NameToID("Char " + target.GetDrawingLayer().ToString());
        target.AttachProjectileToTransform(this, combatDummy.dummyPosition);
    }

    /// <summary>
    /// Ends the flight where the arrow is.
    /// </summary>
    private void Stop()
    {
        _hit_obstacle = true;
        _timer = 0;
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Static;
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
    }

    /// <summary>
    /// Pooled: the arrow is deactivated instead of destroyed.
    /// </summary>
    public override void DestroyGracefully()
    {
        gameObject.SetActive(false);
    }
}
