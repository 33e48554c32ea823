using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the rune circle between its visits: the runes owned, the points invested in each slot
/// and the advanced professions unlocked, and sums what the placed runes give outside combat.
/// </summary>
public class RuneCircleManager : MonoBehaviour
{
    public static RuneCircleManager Instance;

    public List<Rune> inventoryRunes = new List<Rune>();
    public Dictionary<int, int> slotPoints = new Dictionary<int, int>();
    public List<Profession> unlockedAdvancedProfessions = new List<Profession>();

    [HideInInspector]
    public bool canReset;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public Dictionary<OutOfCombatStat, float> GetOutOfCombatStats()
    {
        Dictionary<OutOfCombatStat, float> outOfCombatStats = new Dictionary<OutOfCombatStat, float>();
        foreach (OutOfCombatStat stat in Enum.GetValues(typeof(OutOfCombatStat)))
        {
            outOfCombatStats.Add(stat, 0f);
        }

        foreach (Rune rune in inventoryRunes.Where(r => r.placementPosition >= 0))
        {
            slotPoints.TryGetValue(rune.placementPosition, out int points);
            foreach (KeyValuePair<string, float> stat in rune.GetScaledStats(points))
            {
                if (Enum.TryParse(stat.Key, out OutOfCombatStat outOfCombatStat))
                {
                    outOfCombatStats[outOfCombatStat] += stat.Value;
                }
            }
        }

        return outOfCombatStats;
    }

    /// <summary>
    /// The item a new clan inherits: one of the rarity the placed inheritance rune reaches, or none.
    /// </summary>
    public Item GetInheritanceItem()
    {
        int tier = Mathf.FloorToInt(GetOutOfCombatStats()[OutOfCombatStat.inheritanceTier]);
        if (tier <= 0)
        {
            return null;
        }

        string rarity = ItemHelpers.rarityValues.OrderBy(pair => pair.Value).ElementAt(Mathf.Min(tier, ItemHelpers.rarityValues.Count - 1)).Key;
        return ItemHelpers.Instance.GetRandomItemForShopTier(1, rarity, false, true);
    }

    public bool IsAnyAdvancedProfessionUnlocked()
    {
        return unlockedAdvancedProfessions.Count > 0;
    }
}
