/*
 * Base class for projectiles. It holds the caster and type that targets read. By default it builds
 * a fresh base-attack damage container on every GetDamageAndEffects call, and it destroys the
 * object outright when asked to end.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public DwarfCombat combatOrigin;
    public bool isStuckInHelmet;
    public ProjectileType projectileType;
    
    public enum ProjectileType
    {
        Arrow,
        PiercingArrow,
        Fireball,
        Phoenix,
        HealOrb,
        ThrowingAxe,
        StaggeringShot,
        Arrowgance,
        Raven,
        Cannonball,
        Grenade,
        Tornado,
        RimuBerry,
        Frostbolt,
        Chakram,
        FlaskToxic,
        Bolt,
        IronArrow,
        Shuriken,
        Thunderwave,
    }

    public virtual DamageAndEffectContainer GetDamageAndEffects()
    {
        // combatOrigin must be assigned before this is called.
        return new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
    }

    public virtual void DestroyGracefully()
    {
        Destroy(gameObject);
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
