using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out reusable projectiles and special effects, one pool per kind and side. An object is
/// free again once it has deactivated itself; pools grow as needed, special effects only up to a
/// limit.
/// </summary>
public class ObjectPoolingManager : MonoBehaviour
{
    public static ObjectPoolingManager Instance;

    public enum SpecialEffect
    {
        Retaliation,
        Doom,
        ManaBurst,
        CommandCharge,
        HolyHeal,
        BannerHeal,
        Meteor,
        IceSpike,
        Eruption,
        Pyromaniac,
        Nightmare,
        LastPrayer
    }

    private static string ARROW_PATH = "Combat/Prefabs/Arrow";
    private static string FROSTBOLT_PATH = "Combat/Prefabs/Frostbolt";
    private static string RAVEN_PATH = "Combat/Prefabs/Raven";
    private static string SPECIAL_EFFECT_PATH = "Combat/Prefabs/SpecialEffects/";

    // More effects of one kind on one side than this at once are skipped; callers treat null as no
    // effect.
    private static int MAX_SPECIAL_EFFECTS = 30;

    // Seconds each special effect stays before it deactivates itself.
    private static Dictionary<SpecialEffect, float> SPECIAL_EFFECT_TIMES = new Dictionary<SpecialEffect, float>()
    {
        { SpecialEffect.Retaliation, 0.5f },
        { SpecialEffect.Doom, 1.5f },
        { SpecialEffect.ManaBurst, 0.6f },
        { SpecialEffect.CommandCharge, 0.6f },
        { SpecialEffect.HolyHeal, 0.8f },
        { SpecialEffect.BannerHeal, 0.8f },
        { SpecialEffect.Meteor, 0.6f },
        { SpecialEffect.IceSpike, 0.6f },
        { SpecialEffect.Eruption, 0.75f },
        { SpecialEffect.Pyromaniac, 0.8f },
        { SpecialEffect.Nightmare, 0.8f },
        { SpecialEffect.LastPrayer, 1.5f }
    };

    private Dictionary<string, List<GameObject>> _pools = new Dictionary<string, List<GameObject>>();
    private Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();

    private void Awake()
    {
        Instance = this;
    }

    public GameObject GetPooledArrow(bool isPlayer)
    {
        return GetPooledProjectile(ARROW_PATH, isPlayer);
    }

    public GameObject GetPooledFrostbolt(bool isPlayer)
    {
        return GetPooledProjectile(FROSTBOLT_PATH, isPlayer);
    }

    /// <summary>
    /// The raven is told its side through Init, so enemy ravens fly left.
    /// </summary>
    public GameObject GetPooledRaven(bool isPlayer)
    {
        GameObject raven = GetPooledProjectile(RAVEN_PATH, isPlayer);
        raven.GetComponent<SpriteRenderer>().flipX = !isPlayer;
        raven.GetComponent<RavenProjectileBehaviour>().Init();
        return raven;
    }

    /// <summary>
    /// A free projectile of the kind, on its side's projectile layer and active.
    /// </summary>
    private GameObject GetPooledProjectile(string path, bool isPlayer)
    {
        GameObject projectile = GetFree(path + (isPlayer ? "/Player" : "/Enemy"), path, -1);
        projectile.layer = LayerMask.NameToLayer(isPlayer ? "ArrowPlayer" : "ArrowEnemy");
        projectile.transform.parent = null;
        projectile.SetActive(true);
        return projectile;
    }

    /// <summary>
    /// Starts a free effect of the kind; variant picks one of its animations. Null when too many
    /// of the kind are playing.
    /// </summary>
    public GameObject GetPooledSpecialEffect(SpecialEffect specialEffect, bool isPlayer, int variant = 0)
    {
        GameObject effect = GetFree(specialEffect.ToString() + (isPlayer ? "/Player" : "/Enemy"), SPECIAL_EFFECT_PATH + specialEffect.ToString(), MAX_SPECIAL_EFFECTS);
        if (effect == null)
        {
            return null;
        }
        effect.transform.parent = null;
        effect.GetComponent<SpriteRenderer>().flipX = !isPlayer;
        SpecialEffectBehavior behavior = effect.GetComponent<SpecialEffectBehavior>();
        behavior.aliveTime = SPECIAL_EFFECT_TIMES[specialEffect];
        string animation = specialEffect.ToString();
        if (variant > 0)
        {
            animation += "_" + variant.ToString();
        }
        behavior.Init(animation);
        return effect;
    }

    /// <summary>
    /// An inactive object of the pool, or a new copy of the prefab while the pool is below max
    /// (max below 0: no limit). Copies destroyed with a unit they were stuck to leave the pool.
    /// </summary>
    private GameObject GetFree(string poolName, string prefabPath, int max)
    {
        if (!_pools.TryGetValue(poolName, out List<GameObject> pool))
        {
            pool = new List<GameObject>();
            _pools.Add(poolName, pool);
        }
        pool.RemoveAll(pooled => pooled == null);
        foreach (GameObject pooled in pool)
        {
            if (!pooled.activeSelf)
            {
                return pooled;
            }
        }
        if (max >= 0 && pool.Count >= max)
        {
            return null;
        }
        if (!_prefabs.TryGetValue(prefabPath, out GameObject prefab))
        {
            prefab = Resources.Load(prefabPath) as GameObject;
            _prefabs.Add(prefabPath, prefab);
        }
        GameObject created = Instantiate(prefab);
        created.SetActive(false);
        pool.Add(created);
        return created;
    }
}
