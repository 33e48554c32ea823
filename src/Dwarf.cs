using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The saved data of one fighter: a player dwarf, or an enemy (orc, troll, dragon, demon) built
/// by EnemyDatabase. Everything that is saved lives in public fields.
/// </summary>
[System.Serializable]
public class Dwarf
{
    // Slots that always exist; "Passive" is only added when a veteran passive is given, so its
    // presence marks a veteran.
    private static readonly string[] SlotKeys = { "Artifact1", "Artifact2", "WeaponMainhand", "WeaponOffhand", "Shield", "Helmet", "Shoulders" };

    public int id;
    public string name = "";
    public Race race = Race.Dwarf;
    // Below 0 means no formation slot was chosen yet.
    public int Position = -1;

    public int bodyId = 1;
    public int beardId;
    public int hairId;
    public DwarfColor dwarfColor = DwarfColor.brown;

    public int level = 1;
    public int exp;
    public int bounty;

    public bool hasFallen;
    public bool wasRevived;

    public Dictionary<string, Item> items = NewItemSlots();
    // What an enemy drops; only enemies carry one.
    public Item lootItem;

    public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
    // Stats gained through level-ups and potions so far, on top of stats.
    public Dictionary<MainStat, int> statsGrowth = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 0 },
        { MainStat.Wisdom, 0 },
        { MainStat.Strength, 0 },
        { MainStat.Intelligence, 0 },
        { MainStat.Dexterity, 0 }
    };
    // Lifetime totals over all battles (kills, damageDealt, …), keyed by localisation key.
    public Dictionary<string, double> statsBattle = new Dictionary<string, double>();
    // How many of each potion this dwarf drank, keyed by potion title.
    public Dictionary<string, int> potionStats = new Dictionary<string, int>();

    public int checksum;

    /// <summary>
    /// Needed by the save serializer; the game builds dwarves through the other constructors.
    /// </summary>
    public Dwarf()
    {
    }

    public Dwarf(int id, int beardId, string name, Dictionary<MainStat, int> stats)
    {
        this.id = id;
        this.beardId = beardId;
        this.name = name;
        this.stats = new Dictionary<MainStat, int>(stats);
        InitChecksum();
    }

    public Dwarf(Dwarf other)
    {
        id = other.id;
        name = other.name;
        race = other.race;
        Position = other.Position;
        bodyId = other.bodyId;
        beardId = other.beardId;
        hairId = other.hairId;
        dwarfColor = other.dwarfColor;
        level = other.level;
        exp = other.exp;
        bounty = other.bounty;
        hasFallen = other.hasFallen;
        wasRevived = other.wasRevived;
        items = new Dictionary<string, Item>();
        foreach (KeyValuePair<string, Item> slot in other.items)
        {
            items.Add(slot.Key, slot.Value == null ? null : new Item(slot.Value));
        }
        lootItem = other.lootItem == null ? null : new Item(other.lootItem);
        stats = new Dictionary<MainStat, int>(other.stats);
        statsGrowth = new Dictionary<MainStat, int>(other.statsGrowth);
        statsBattle = new Dictionary<string, double>(other.statsBattle);
        potionStats = new Dictionary<string, int>(other.potionStats);
        checksum = other.checksum;
    }

    private static Dictionary<string, Item> NewItemSlots()
    {
        Dictionary<string, Item> slots = new Dictionary<string, Item>();
        foreach (string key in SlotKeys)
        {
            slots.Add(key, null);
        }
        return slots;
    }

    /// <summary>
    /// Puts the item into the slot its type names and drops what it displaces: a two-handed
    /// weapon frees the off-hand and the shield, and an off-hand weapon or a shield frees a
    /// two-handed main hand. Artifacts fill the first free artifact slot (else replace the
    /// second); consumables are drunk.
    /// </summary>
    public void GiveItem(Item item)
    {
        string type = item.type;
        if (type == "Consumable")
        {
            DrinkPotion(item);
        }
        else if (type == "Passive")
        {
            items["Passive"] = item;
        }
        else if (type == "Artifact")
        {
            items[items["Artifact1"] == null ? "Artifact1" : "Artifact2"] = item;
        }
        else if (type == "Helmet" || type == "Shoulders")
        {
            items[type] = item;
        }
        else if (type == "Shield" || type.Contains("(off-hand)"))
        {
            if (IsTwoHanded(items["WeaponMainhand"]))
            {
                items["WeaponMainhand"] = null;
            }
            // A shield and an off-hand weapon share the second hand.
            items["Shield"] = type == "Shield" ? item : null;
            items["WeaponOffhand"] = type == "Shield" ? null : item;
        }
        else
        {
            if (IsTwoHanded(item))
            {
                items["WeaponOffhand"] = null;
                items["Shield"] = null;
            }
            items["WeaponMainhand"] = item;
        }
    }

    private static bool IsTwoHanded(Item item)
    {
        return item != null && item.type.Contains("(2H)");
    }

    private void DrinkPotion(Item potion)
    {
        switch (potion.title)
        {
            case "Potion of Experience":
                int levelUps = GainExp(GetExpForNextLevel() - exp);
                GrantStatGrowth(DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(this, new Dictionary<string, double> { { "levelUps", levelUps } }));
                break;
            case "Potion of Growth":
                // Each main attribute grows by one plus the potion's rarity value.
                Dictionary<MainStat, int> growth = new Dictionary<MainStat, int>();
                foreach (MainStat attribute in GetMainAttributes())
                {
                    growth[attribute] = 1 + ItemHelpers.rarityValues[potion.rarity];
                }
                GrantStatGrowth(growth);
                break;
            case "Potion of Traits":
                items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
                break;
            case "Potion of Rebirth":
                // Back to level 1 with every stat kept, so the level-ups can be earned again.
                level = 1;
                exp = 0;
                InitChecksum();
                break;
        }
        potionStats[potion.title] = potionStats.TryGetValue(potion.title, out int drunk) ? drunk + 1 : 1;
    }

    /// <summary>
    /// A fallen dwarf carrying a Phoenix Feather gets up again. The caller spends the feather's
    /// use.
    /// </summary>
    public bool Revive()
    {
        if (!hasFallen || !HasArtifact("Phoenix Feather"))
        {
            return false;
        }
        hasFallen = false;
        wasRevived = true;
        return true;
    }

    private bool HasArtifact(string title)
    {
        return (items["Artifact1"] != null && items["Artifact1"].title == title)
            || (items["Artifact2"] != null && items["Artifact2"].title == title);
    }

    public int GetExpForNextLevel()
    {
        return level * 10;
    }

    /// <summary>
    /// Adds experience and returns how many levels were gained.
    /// </summary>
    public int GainExp(int amount)
    {
        int levelUps = 0;
        exp += amount;
        while (exp >= GetExpForNextLevel())
        {
            exp -= GetExpForNextLevel();
            level++;
            levelUps++;
        }
        InitChecksum();
        return levelUps;
    }

    /// <summary>
    /// Battle experience, raised by the artifacts' increasedExpPerc (Tome of Insight).
    /// </summary>
    public int GainExpBattle(int amount)
    {
        int expPerc = 0;
        foreach (string slot in new[] { "Artifact1", "Artifact2" })
        {
            if (items[slot] != null && items[slot].specialStats.ContainsKey("increasedExpPerc"))
            {
                expPerc += items[slot].specialStats["increasedExpPerc"];
            }
        }
        return GainExp(Mathf.CeilToInt(amount * (1f + expPerc / 100f)));
    }

    public void GrantStatGrowth(Dictionary<MainStat, int> statGrowth)
    {
        foreach (KeyValuePair<MainStat, int> entry in statGrowth)
        {
            statsGrowth[entry.Key] = (statsGrowth.TryGetValue(entry.Key, out int value) ? value : 0) + entry.Value;
        }
        InitChecksum();
    }

    /// <summary>
    /// Adds one battle's totals to the lifetime battle stats.
    /// </summary>
    public void UpdateBattleStats(Dictionary<string, double> battleStats)
    {
        foreach (string key in new[] { "kills", "damageDealt", "damageReceived", "healDone" })
        {
            if (battleStats.ContainsKey(key))
            {
                statsBattle[key] = (statsBattle.TryGetValue(key, out double value) ? value : 0) + battleStats[key];
            }
        }
        statsBattle["battles"] = (statsBattle.TryGetValue("battles", out double battles) ? battles : 0) + 1;
    }

    /// <summary>
    /// The profession comes from the gear: the first of main hand, shield and off-hand that names
    /// one. Without such gear the dwarf fights as a Warrior with bare fists.
    /// </summary>
    public Profession GetProfession()
    {
        foreach (string slot in new[] { "WeaponMainhand", "Shield", "WeaponOffhand" })
        {
            if (items[slot] != null && items[slot].profession != Profession.All)
            {
                return items[slot].profession;
            }
        }
        return Profession.Warrior;
    }

    /// <summary>
    /// The attributes that grow on level-up and that the profession fights with; the first one
    /// raises the base attack.
    /// </summary>
    public IEnumerable<MainStat> GetMainAttributes()
    {
        switch (GetProfession())
        {
            case Profession.Knight:
                return new[] { MainStat.Strength, MainStat.Stamina };
            case Profession.Priest:
                return new[] { MainStat.Wisdom, MainStat.Intelligence };
            case Profession.Mage:
                return new[] { MainStat.Intelligence, MainStat.Wisdom };
            case Profession.Thief:
                return new[] { MainStat.Dexterity, MainStat.Strength };
            case Profession.Archer:
                return new[] { MainStat.Dexterity };
            case Profession.Supporter:
                return new[] { MainStat.Wisdom, MainStat.Stamina };
            case Profession.Paladin:
                return new[] { MainStat.Strength, MainStat.Wisdom };
            case Profession.Warpriest:
                return new[] { MainStat.Wisdom, MainStat.Strength };
            case Profession.Reaper:
                return new[] { MainStat.Strength, MainStat.Intelligence };
            case Profession.Warlock:
                return new[] { MainStat.Intelligence, MainStat.Dexterity };
            case Profession.Cannoneer:
                return new[] { MainStat.Dexterity, MainStat.Intelligence };
            case Profession.Beastmaster:
                return new[] { MainStat.Dexterity, MainStat.Wisdom };
            default:
                return new[] { MainStat.Strength, MainStat.Dexterity };
        }
    }

    /// <summary>
    /// The weapon in the main hand, else the one in the off hand; null when unarmed.
    /// </summary>
    public Item GetWeapon()
    {
        return items["WeaponMainhand"] ?? items["WeaponOffhand"];
    }

    public DamageType GetDamageTypeFromWeapon()
    {
        Item weapon = GetWeapon();
        return weapon == null ? DamageType.Physical : weapon.damageType;
    }

    private Item GetUltimateItem()
    {
        foreach (string slot in new[] { "WeaponMainhand", "Shield", "WeaponOffhand" })
        {
            if (items[slot] != null && !string.IsNullOrEmpty(items[slot].ultimate) && items[slot].ultimate != "None")
            {
                return items[slot];
            }
        }
        return null;
    }

    /// <summary>
    /// The ultimate granted by the gear, or "None".
    /// </summary>
    public string getUltimate()
    {
        Item item = GetUltimateItem();
        return item == null ? "None" : item.ultimate;
    }

    /// <summary>
    /// The mana the ultimate costs: the AttackMana of the item that grants it, 100 if it names
    /// none.
    /// </summary>
    public float getMaxMana()
    {
        Item item = GetUltimateItem();
        if (item != null && item.stats.ContainsKey(MainStat.AttackMana))
        {
            return item.stats[MainStat.AttackMana];
        }
        return 100f;
    }

    /// <summary>
    /// The basic attack the weapon performs; the key of DwarfDatabase.BasicAttackInfo.
    /// </summary>
    public BasicAttack GetWeaponType()
    {
        Item weapon = GetWeapon();
        if (weapon == null)
        {
            return BasicAttack.Punch;
        }
        string type = weapon.type;
        if (type.Contains("Crossbow")) return BasicAttack.Bolt;
        if (type.Contains("Bow")) return BasicAttack.Arrow;
        if (type.Contains("Cannon")) return BasicAttack.Blast;
        if (type.Contains("Banner")) return BasicAttack.Rally;
        if (type.Contains("Staff"))
        {
            if (type.Contains("Holy")) return BasicAttack.Mend;
            if (type.Contains("Dark")) return BasicAttack.Corvus;
            if (type.Contains("Ember")) return BasicAttack.Scorch;
            if (type.Contains("Thunder")) return BasicAttack.Thunder;
            if (type.Contains("Ice")) return BasicAttack.Frost;
            return BasicAttack.Fireball;
        }
        if (type.Contains("Scythe")) return BasicAttack.Cull;
        if (type.Contains("Dagger")) return BasicAttack.Slash;
        if (weapon.profession == Profession.Paladin) return BasicAttack.Redemption;
        if (weapon.profession == Profession.Warpriest) return BasicAttack.Judge;
        return BasicAttack.Strike;
    }

    /// <summary>
    /// The sprite of one drawn part. Body parts always have one; an equipment part is null while
    /// its slot is empty.
    /// </summary>
    public Sprite GetSpriteFromName(string part)
    {
        switch (part)
        {
            case "Body":
                return Resources.Load<Sprite>("Sprites/Dwarves/body_" + bodyId);
            case "Face":
                return Resources.Load<Sprite>("Sprites/Dwarves/beard_" + beardId + "_" + dwarfColor);
            case "Hair":
                return Resources.Load<Sprite>("Sprites/Dwarves/hair_" + hairId + "_" + dwarfColor);
            case "Mainhand":
            case "Offhand":
                return Resources.Load<Sprite>("Sprites/Dwarves/hand_" + bodyId);
            default:
                return items.ContainsKey(part) && items[part] != null ? items[part].icon : null;
        }
    }

    /// <summary>
    /// Stores the checksum of level, experience, stats and growth. Every method here that changes
    /// them refreshes it; code elsewhere that changes them must call this too.
    /// </summary>
    public void InitChecksum()
    {
        checksum = ComputeChecksum();
    }

    /// <summary>
    /// False when the dwarf's values or any equipped item's were changed behind the checksum.
    /// </summary>
    public bool CompareChecksum()
    {
        return checksum == ComputeChecksum() && items.Values.All(item => item == null || item.CompareChecksum());
    }

    private int ComputeChecksum()
    {
        string data = level + "|" + exp + "|"
            + string.Join(",", stats.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + pair.Value)) + "|"
            + string.Join(",", statsGrowth.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + pair.Value));
        return Item.Hash(data);
    }
}
