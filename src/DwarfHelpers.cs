using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton that turns a Dwarf's data into fighting numbers: total and
/// secondary stats, health, range, base attack, damage type and passives, the texts that explain
/// them, and the growth a battle grants.
/// </summary>
public class DwarfHelpers : MonoBehaviour
{
    public static DwarfHelpers Instance;

    // Basic attacks that hit with one magic number instead of a weapon's min-max range.
    private static readonly List<BasicAttack> MagicAttacks = new List<BasicAttack>
    {
        BasicAttack.Fireball, BasicAttack.Scorch, BasicAttack.Thunder, BasicAttack.Frost, BasicAttack.Mend, BasicAttack.Rally, BasicAttack.Corvus
    };

    // Minimum and maximum distance to the target, by basic attack; anything else fights in melee.
    private static readonly Dictionary<BasicAttack, float[]> AttackRanges = new Dictionary<BasicAttack, float[]>
    {
        { BasicAttack.Arrow, new[] { 2f, 7f } },
        { BasicAttack.Bolt, new[] { 2f, 6f } },
        { BasicAttack.Blast, new[] { 3f, 8f } },
        { BasicAttack.Rally, new[] { 1f, 4f } },
        { BasicAttack.Mend, new[] { 1f, 5f } },
        { BasicAttack.Fireball, new[] { 1.5f, 6f } },
        { BasicAttack.Scorch, new[] { 1f, 4f } },
        { BasicAttack.Thunder, new[] { 1.5f, 6f } },
        { BasicAttack.Frost, new[] { 1.5f, 6f } },
        { BasicAttack.Corvus, new[] { 1.5f, 6f } }
    };

    private static readonly float[] MeleeRange = { 0f, 0.6f };

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private static IEnumerable<Item> EquippedItems(Dwarf dwarf)
    {
        return dwarf.items.Values.Where(item => item != null);
    }

    private static int SumSpecialStat(Dwarf dwarf, string key)
    {
        return EquippedItems(dwarf).Sum(item => item.specialStats.TryGetValue(key, out int value) ? value : 0);
    }

    /// <summary>
    /// Every main stat: the dwarf's own, its growth (unless left out) and its gear's (unless left
    /// out). Attack speed comes from the weapon alone and attack mana is the ultimate's cost; bare
    /// fists hit for 1-3 once a second. Artifacts' weightPerc and speedPerc scale weight and speed.
    /// </summary>
    public Dictionary<MainStat, int> GetTotalStats(Dwarf dwarf, bool includeGrowth = true, bool includeItems = true)
    {
        Dictionary<MainStat, int> total = new Dictionary<MainStat, int>();
        foreach (MainStat stat in Enum.GetValues(typeof(MainStat)))
        {
            total.Add(stat, 0);
        }
        foreach (KeyValuePair<MainStat, int> entry in dwarf.stats)
        {
            total[entry.Key] += entry.Value;
        }
        if (includeGrowth)
        {
            foreach (KeyValuePair<MainStat, int> entry in dwarf.statsGrowth)
            {
                total[entry.Key] += entry.Value;
            }
        }
        if (!includeItems)
        {
            return total;
        }
        foreach (Item item in EquippedItems(dwarf))
        {
            foreach (KeyValuePair<MainStat, int> entry in item.stats)
            {
                if (entry.Key != MainStat.AttackSpeed && entry.Key != MainStat.AttackMana)
                {
                    total[entry.Key] += entry.Value;
                }
            }
        }
        Item weapon = dwarf.GetWeapon();
        if (weapon == null)
        {
            total[MainStat.AttackMin] += 1;
            total[MainStat.AttackMax] += 3;
            total[MainStat.AttackSpeed] = 100;
        }
        else
        {
            total[MainStat.AttackSpeed] = weapon.stats.TryGetValue(MainStat.AttackSpeed, out int attackSpeed) ? attackSpeed : 100;
        }
        total[MainStat.AttackMana] = dwarf.getUltimate() == "None" ? 0 : Mathf.RoundToInt(dwarf.getMaxMana());
        total[MainStat.Weight] = Mathf.RoundToInt(total[MainStat.Weight] * (1f + SumSpecialStat(dwarf, "weightPerc") / 100f));
        total[MainStat.Speed] = Mathf.Max(1, Mathf.RoundToInt(total[MainStat.Speed] * (1f + SumSpecialStat(dwarf, "speedPerc") / 100f)));
        return total;
    }

    /// <summary>
    /// Maximum health: 5 per stamina and 1 per 5 weight, raised by maxHpIncrease percent.
    /// </summary>
    public int GetMaxHP(Dwarf dwarf, Dictionary<MainStat, int> totalStats = null)
    {
        if (totalStats == null)
        {
            totalStats = GetTotalStats(dwarf);
        }
        float health = 5f * totalStats[MainStat.Stamina] + totalStats[MainStat.Weight] / 5f;
        return Mathf.RoundToInt(health * (1f + SumSpecialStat(dwarf, "maxHpIncrease") / 100f));
    }

    /// <summary>
    /// Every secondary stat: what the main stats give, plus the gear's special stats and stat
    /// modifiers named after a secondary stat (resistElemental counts for fire, ice and thunder).
    /// Chances and bonuses are percentages; attack speed 100 is one attack a second; manaRegen is
    /// ten times the mana gained.
    /// </summary>
    public Dictionary<SecondaryStat, float> GetSecondaryStats(Dwarf dwarf, Dictionary<MainStat, int> mainStats)
    {
        Dictionary<SecondaryStat, float> secondary = new Dictionary<SecondaryStat, float>();
        foreach (SecondaryStat stat in Enum.GetValues(typeof(SecondaryStat)))
        {
            secondary.Add(stat, 0f);
        }
        secondary[SecondaryStat.critChance] = 5f + mainStats[MainStat.Dexterity] * 0.1f;
        secondary[SecondaryStat.critDamage] = 150f;
        secondary[SecondaryStat.attackSpeed] = mainStats[MainStat.AttackSpeed] * (1f + mainStats[MainStat.Dexterity] / 500f);
        // Life regeneration comes only from gear: a share of the maximum health, or a flat modifier.
        secondary[SecondaryStat.lifeRegen] = GetMaxHP(dwarf, mainStats) * SumSpecialStat(dwarf, "lifeRegenPerc") / 100f;
        secondary[SecondaryStat.manaRegen] = 20f + mainStats[MainStat.Wisdom];
        secondary[SecondaryStat.dodgeChance] = Mathf.Min(30f, mainStats[MainStat.Dexterity] * 0.1f);
        secondary[SecondaryStat.healIncrease] = mainStats[MainStat.Wisdom] * 0.5f;

        foreach (Item item in EquippedItems(dwarf))
        {
            foreach (KeyValuePair<string, int> entry in item.specialStats.Concat(item.statModifiers))
            {
                if (entry.Key == "resistElemental")
                {
                    secondary[SecondaryStat.resistFire] += entry.Value;
                    secondary[SecondaryStat.resistIce] += entry.Value;
                    secondary[SecondaryStat.resistThunder] += entry.Value;
                }
                else if (Enum.TryParse(entry.Key, out SecondaryStat stat) && Enum.IsDefined(typeof(SecondaryStat), stat))
                {
                    secondary[stat] += entry.Value;
                }
            }
        }
        return secondary;
    }

    /// <summary>
    /// The secondary stats worth showing: those that are not zero.
    /// </summary>
    public Dictionary<SecondaryStat, float> GetSecondaryStatsDetailDisplay(Dwarf dwarf)
    {
        return GetSecondaryStats(dwarf, GetTotalStats(dwarf))
            .Where(pair => pair.Value != 0f)
            .ToDictionary(pair => pair.Key, pair => pair.Value);
    }

    /// <summary>
    /// The growth for the battle's "levelUps": per level stamina and every main attribute +1,
    /// plus the artifacts' lvlUpSTA/WIS/STR/INT/DEX; the Dice of Fate adds 2 to a random attribute
    /// per level.
    /// </summary>
    public Dictionary<MainStat, int> GetStatIncreaseFromLastBattle(Dwarf dwarf, Dictionary<string, double> battleStats)
    {
        Dictionary<MainStat, int> increase = new Dictionary<MainStat, int>();
        foreach (MainStat attribute in DwarfDatabase.AttributesToShort.Keys)
        {
            increase.Add(attribute, 0);
        }
        int levelUps = battleStats.TryGetValue("levelUps", out double value) ? (int)value : 0;
        List<MainStat> attributes = DwarfDatabase.AttributesToShort.Keys.ToList();
        bool hasDice = GetArtifact(dwarf, "Dice of Fate") != null;
        // The dice are seeded by dwarf and level, so the results screen shows the same rolls that
        // were granted.
        System.Random dice = new System.Random(dwarf.id * 7919 + dwarf.level);
        for (int i = 0; i < levelUps; i++)
        {
            increase[MainStat.Stamina] += 1;
            foreach (MainStat attribute in dwarf.GetMainAttributes())
            {
                increase[attribute] += 1;
            }
            foreach (KeyValuePair<MainStat, string> attribute in DwarfDatabase.AttributesToShort)
            {
                increase[attribute.Key] += SumSpecialStat(dwarf, "lvlUp" + attribute.Value);
            }
            if (hasDice)
            {
                increase[attributes[dice.Next(attributes.Count)]] += 2;
            }
        }
        return increase;
    }

    /// <summary>
    /// Minimum and maximum attack distance, the maximum raised by rangeIncrease percent.
    /// </summary>
    public float[] GetRange(Dwarf dwarf, Dictionary<MainStat, int> totalStats)
    {
        float[] range = AttackRanges.TryGetValue(dwarf.GetWeaponType(), out float[] weaponRange) ? weaponRange : MeleeRange;
        return new[] { range[0], range[1] * (1f + SumSpecialStat(dwarf, "rangeIncrease") / 100f) };
    }

    /// <summary>
    /// The base attack: a weapon's min and max, or for magic one value (their mean), each raised
    /// by half the first main attribute.
    /// </summary>
    public List<int> GetBaseAttack(Dwarf dwarf, Dictionary<MainStat, int> totalStats = null, Dictionary<SecondaryStat, float> secondaryStats = null)
    {
        if (totalStats == null)
        {
            totalStats = GetTotalStats(dwarf);
        }
        int bonus = totalStats[dwarf.GetMainAttributes().First()] / 2;
        int attackMin = totalStats[MainStat.AttackMin] + bonus;
        int attackMax = totalStats[MainStat.AttackMax] + bonus;
        if (MagicAttacks.Contains(dwarf.GetWeaponType()))
        {
            return new List<int> { (attackMin + attackMax) / 2 };
        }
        return new List<int> { attackMin, attackMax };
    }

    /// <summary>
    /// The weapon's damage type, as one of the six elements the UI shows (poison counts as
    /// physical).
    /// </summary>
    public DamageType GetDamageType(Dwarf dwarf)
    {
        DamageType damageType = dwarf.GetDamageTypeFromWeapon();
        return damageType == DamageType.All || damageType == DamageType.Poison ? DamageType.Physical : damageType;
    }

    /// <summary>
    /// Passive name -> strength: the veteran passive (its strength is its special stat of the same
    /// name, else 1), and the gear's special stats named like a passive (capitalised, e.g. "Poison
    /// Arrows"); the same passive on two items adds up.
    /// </summary>
    public Dictionary<string, int> GetPassives(Dwarf dwarf)
    {
        Dictionary<string, int> passives = new Dictionary<string, int>();
        foreach (KeyValuePair<string, Item> slot in dwarf.items)
        {
            if (slot.Value == null)
            {
                continue;
            }
            if (slot.Key == "Passive")
            {
                passives[slot.Value.title] = slot.Value.specialStats.TryGetValue(slot.Value.title, out int strength) ? strength : 1;
                continue;
            }
            if (slot.Value.type == "Artifact")
            {
                continue;
            }
            foreach (KeyValuePair<string, int> entry in slot.Value.specialStats)
            {
                if (char.IsUpper(entry.Key[0]))
                {
                    passives[entry.Key] = (passives.TryGetValue(entry.Key, out int value) ? value : 0) + entry.Value;
                }
            }
        }
        return passives;
    }

    public string CreateAutoAttackDetails(string weaponType)
    {
        return "\n<size=80%>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", weaponType + " auto attack") + "</size>";
    }

    /// <summary>
    /// The passive's description; its strength fills a {0} in the text.
    /// </summary>
    public string CreatePassiveDetails(KeyValuePair<string, int> passive)
    {
        string description = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key + " details");
        return "\n<size=80%>" + description.Replace("{0}", passive.Value.ToString()) + "</size>";
    }

    public string CreateUltimateDetails(string ultimate)
    {
        return "\n<size=80%>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", ultimate + " details") + "</size>";
    }

    public Item GetArtifact(Dwarf dwarf, string title)
    {
        foreach (string slot in new[] { "Artifact1", "Artifact2" })
        {
            if (dwarf.items[slot] != null && dwarf.items[slot].title == title)
            {
                return dwarf.items[slot];
            }
        }
        return null;
    }

    /// <summary>
    /// Takes that item (this very instance) off the dwarf. A removed passive takes its slot with
    /// it, since the slot marks a veteran.
    /// </summary>
    public void RemoveItemFromDwarf(Dwarf dwarf, Item item)
    {
        string slot = dwarf.items.First(pair => pair.Value == item).Key;
        if (slot == "Passive")
        {
            dwarf.items.Remove(slot);
        }
        else
        {
            dwarf.items[slot] = null;
        }
    }
}
