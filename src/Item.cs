using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A piece of equipment, an artifact, a consumable or a veteran passive. Everything that is saved
/// lives in public fields; the sprite is kept by name and loaded on demand through icon.
/// </summary>
[System.Serializable]
public class Item
{
    public int id;
    public string sprite = "";
    public string title = "";
    // "Helmet", "Shoulders", "Shield", "Artifact", "Consumable", "Passive", or a weapon such as
    // "Sword (2H)", "Dagger (main-hand)", "Dagger (off-hand)", "Spear (1H)".
    public string type = "";
    public string ultimate = "None";
    public Profession profession = Profession.All;
    public int price;
    public DamageType damageType = DamageType.Physical;
    public string rarity = "normal";
    public string description = "";
    // Name of the item set this piece belongs to ("Umbra Set" …), empty when none.
    public string itemSet = "";
    public bool locked;

    public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
    public Dictionary<string, int> specialStats = new Dictionary<string, int>();
    public Dictionary<string, int> statModifiers = new Dictionary<string, int>();

    public int checksum;

    public Sprite icon
    {
        get { return Resources.Load<Sprite>("Sprites/Items/" + sprite); }
    }

    /// <summary>
    /// Needed by the save serializer; the game builds items through the other constructors.
    /// </summary>
    public Item()
    {
    }

    public Item(Item other)
    {
        id = other.id;
        sprite = other.sprite;
        title = other.title;
        type = other.type;
        ultimate = other.ultimate;
        profession = other.profession;
        price = other.price;
        damageType = other.damageType;
        rarity = other.rarity;
        description = other.description;
        itemSet = other.itemSet;
        locked = other.locked;
        stats = new Dictionary<MainStat, int>(other.stats);
        specialStats = new Dictionary<string, int>(other.specialStats);
        statModifiers = new Dictionary<string, int>(other.statModifiers);
        // The stored checksum is copied as it is, so a tampered item stays detectable.
        checksum = other.checksum;
    }

    public Item(int id, string sprite, string title, string type, int price)
    {
        this.id = id;
        this.sprite = sprite;
        this.title = title;
        this.type = type;
        this.price = price;
        InitChecksum();
    }

    public Item(int id, string sprite, string title, string type, string ultimate, Profession profession, int price, Dictionary<MainStat, int> stats)
        : this(id, sprite, title, type, price)
    {
        this.ultimate = ultimate;
        this.profession = profession;
        this.stats = new Dictionary<MainStat, int>(stats);
        InitChecksum();
    }

    public Item(int id, string sprite, string title, string type, string ultimate, Profession profession, int price, Dictionary<MainStat, int> stats, Dictionary<string, int> bonus)
        : this(id, sprite, title, type, ultimate, profession, price, stats)
    {
        specialStats = new Dictionary<string, int>(bonus);
        InitChecksum();
    }

    public Item(int id, string sprite, string title, string type, string ultimate, Profession profession, int price, Dictionary<MainStat, int> stats, DamageType damageType)
        : this(id, sprite, title, type, ultimate, profession, price, stats)
    {
        this.damageType = damageType;
    }

    public Item(int id, string sprite, string title, string type, string ultimate, Profession profession, int price, Dictionary<MainStat, int> stats, Dictionary<string, int> bonus, DamageType damageType)
        : this(id, sprite, title, type, ultimate, profession, price, stats, bonus)
    {
        this.damageType = damageType;
    }

    /// <summary>
    /// Adds the growth to the item's own stats (the Arkenstone grows this way) and refreshes the
    /// checksum.
    /// </summary>
    public void GrantStatGrowth(Dictionary<MainStat, int> statGrowth)
    {
        foreach (KeyValuePair<MainStat, int> entry in statGrowth)
        {
            if (stats.ContainsKey(entry.Key))
            {
                stats[entry.Key] += entry.Value;
            }
            else
            {
                stats.Add(entry.Key, entry.Value);
            }
        }
        InitChecksum();
    }

    /// <summary>
    /// Adds the values to the stat modifiers (the Amulet of Warding grows its resistances this
    /// way).
    /// </summary>
    public void GrantStatModifier(Dictionary<string, int> modifiers)
    {
        foreach (KeyValuePair<string, int> entry in modifiers)
        {
            if (statModifiers.ContainsKey(entry.Key))
            {
                statModifiers[entry.Key] += entry.Value;
            }
            else
            {
                statModifiers.Add(entry.Key, entry.Value);
            }
        }
        InitChecksum();
    }

    /// <summary>
    /// Stores the checksum of the values that make the item strong: title, rarity, stats and
    /// special stats. Stat modifiers are left out, because combat counts per-battle values in
    /// them (battleEssence, remainingUses).
    /// </summary>
    public void InitChecksum()
    {
        checksum = ComputeChecksum();
    }

    public bool CompareChecksum()
    {
        return checksum == ComputeChecksum();
    }

    private int ComputeChecksum()
    {
        string data = title + "|" + rarity + "|"
            + string.Join(",", stats.OrderBy(pair => pair.Key).Select(pair => pair.Key + "=" + pair.Value)) + "|"
            + string.Join(",", specialStats.OrderBy(pair => pair.Key, System.StringComparer.Ordinal).Select(pair => pair.Key + "=" + pair.Value));
        return Hash(data);
    }

    /// <summary>
    /// FNV-1a over the characters: stable between runs, unlike string.GetHashCode, so saved
    /// checksums stay valid. Dwarf uses it too.
    /// </summary>
    internal static int Hash(string data)
    {
        unchecked
        {
            uint hash = 2166136261;
            foreach (char c in data)
            {
                hash = (hash ^ c) * 16777619;
            }
            return (int)hash;
        }
    }
}
