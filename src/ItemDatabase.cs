/*
 * Builds the gear catalogue once, when the first instance wakes, and serves lookups by exact
 * title. BuildDatabase passes every entry through Add, which appends the item to the list and
 * records its shop tier and card biome in two dictionaries keyed by the same title. Armor and
 * Weapon turn a tier, a main attribute and base numbers into the stat dictionary each entry
 * carries, and Price turns a shop tier into a base price. GetItemBase hands callers a new Item
 * built from the entry, so the catalogue itself is not edited through lookups.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton holding the catalogue of player gear: what the shop sells (from the
/// shop tier that unlocks it) and the gear that is only given (recruit, veteran, forged and
/// champion items, shop tier 0). Stats here are the "normal" rarity; ItemHelpers scales them.
/// </summary>
public class ItemDatabase : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake; later duplicates destroy themselves and leave it
    /// pointing at the first.
    /// </summary>
    public static ItemDatabase Instance;

    /// <summary>
    /// Catalogue order is the order of the Add calls in BuildDatabase; lookups use the first entry
    /// with a matching title.
    /// </summary>
    public List<Item> items = new List<Item>();

    // Title -> the shop tier from which the shop offers it; 0 means never sold.
    public Dictionary<string, int> shopTiers = new Dictionary<string, int>();

    // Title -> the biome shown on the item's card.
    public Dictionary<string, MainManager.Biome> itemBiomes = new Dictionary<string, MainManager.Biome>();

    /// <summary>
    /// The singleton guard and the build both run here, so every lookup finds an empty catalogue
    /// until this has run on some instance.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            // A second copy, for example from reloading a scene that contains this object, is
            // removed without building, so the catalogue is never built twice at once.
            Destroy(gameObject);
        }
        else
        {
            // Instance is assigned before the build, so the object counts as the singleton even
            // while its lists are still being filled.
            Instance = this;
            // Keeps the catalogue alive across scene loads, which is what lets the guard above
            // find the earlier instance.
            DontDestroyOnLoad(gameObject);
            BuildDatabase();
        }
    }

    /// <summary>
    /// A copy of the catalogue entry with that exact title, or null. Callers change the result, so
    /// the catalogue entry itself is never handed out.
    /// </summary>
    public Item GetItemBase(string name)
    {
        // Exact, case-sensitive comparison of titles; if two entries shared a title, the earlier
        // one in the list would win here, while shopTiers and itemBiomes keep the values from the
        // later Add.
        Item item = items.Find(entry => entry.title == name);
        // An unknown title gives null rather than an exception, so callers must check the result
        // before using it.
        return item == null ? null : new Item(item);
    }

    /// <summary>
    /// The title is the key tying the list to both dictionaries, so an item added with a title
    /// already present overwrites that title's tier and biome but still appends a second list
    /// entry.
    /// </summary>
    private void Add(int shopTier, MainManager.Biome biome, Item item)
    {
        items.Add(item);
        // A tier of 0 marks gear that is only given, never sold; a positive value is the lowest
        // shop tier at which it can be offered.
        shopTiers[item.title] = shopTier;
        itemBiomes[item.title] = biome;
    }

    // Armour: stamina and weight, plus the wearer's main attribute growing with the tier.
    private static Dictionary<MainStat, int> Armor(int tier, MainStat attribute, int stamina, int weight, int speed = 0)
    {
        // Stamina grows by 3 per tier, while weight and speed stay flat. With tier 15, stamina 60
        // and weight 200, this gives Stamina 105, Weight 200 and Speed 0 before the attribute
        // bonus is added.
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>
        {
            { MainStat.Stamina, stamina + 3 * tier },
            { MainStat.Weight, weight },
            { MainStat.Speed, speed }
        };
        // The attribute adds 2 + tier on top of whatever that key already holds, so a Stamina item
        // stacks both bonuses. Armor(0, Sta, 5, 20) gives Stamina 5 + 0 + 2 = 7. Armor(8, Str, 20,
        // 40) gives Stamina 44 and Strength 10.
        stats[attribute] = (stats.ContainsKey(attribute) ? stats[attribute] : 0) + 2 + tier;
        return stats;
    }

    // Weapons: the attack numbers grow with the tier; speed 100 is one attack a second.
    private static Dictionary<MainStat, int> Weapon(int tier, MainStat attribute, int attackMin, int attackMax, int attackSpeed, int attackMana, int weight)
    {
        // The attribute key must differ from the five fixed keys, because the collection
        // initializer calls Add and a repeated key throws. Weapon(8, Str, 6, 11, 110, 100, 70)
        // gives Strength 10, AttackMin 14, AttackMax 27, with speed, mana and weight unchanged.
        return new Dictionary<MainStat, int>
        {
            { attribute, 2 + tier },
            { MainStat.Weight, weight },
            { MainStat.AttackMin, attackMin + tier },
            { MainStat.AttackMax, attackMax + 2 * tier },
            { MainStat.AttackSpeed, attackSpeed },
            { MainStat.AttackMana, attackMana }
        };
    }

    private static int Price(int tier)
    {
        // A linear scale of 40 per tier on a base of 60: tier 1 costs 100, tier 8 costs 380 and
        // tier 20 costs 860. Given-only items pass their price directly instead.
        return 60 + 40 * tier;
    }

    /// <summary>
    /// Each Add call fixes an item's id, sprite name, title, type, skill, profession, price and
    /// stats. The first argument decides from which shop tier it is sold, and the tier passed to
    /// Armor or Weapon scales its stats.
    /// </summary>
    private void BuildDatabase()
    {
        // Starting from an empty list and cleared dictionaries means that running the build again
        // replaces the catalogue instead of stacking duplicate titles onto it.
        items = new List<Item>();
        shopTiers.Clear();
        itemBiomes.Clear();

        // Local constants only shorten the long Add lines below; they carry the same enum values.
        const MainManager.Biome Basic = MainManager.Biome.Basic;
        const MainManager.Biome Forest = MainManager.Biome.Forest;
        // The local name is shorter than the enum member MainManager.Biome.MountainPass, which
        // both the Add calls and the card biome use.
        const MainManager.Biome Mountain = MainManager.Biome.MountainPass;
        const MainManager.Biome Cave = MainManager.Biome.Cave;
        const MainManager.Biome Ruins = MainManager.Biome.Ruins;
        const MainManager.Biome Glacier = MainManager.Biome.Glacier;
        // These name the main attributes passed to Armor and Weapon; Stamina appears both as an
        // attribute and as armour's own stat.
        const MainStat Sta = MainStat.Stamina;
        const MainStat Str = MainStat.Strength;
        const MainStat Dex = MainStat.Dexterity;
        const MainStat Int = MainStat.Intelligence;
        const MainStat Wis = MainStat.Wisdom;

        // Given, never sold: recruits, veterans, forge results.
        Add(0, Basic, new Item(0, "helmet_recruit", "Recruit Helmet", "Helmet", "None", Profession.Warrior, 40, Armor(0, Sta, 5, 20)));
        // A stat tier of 0 leaves the base numbers unchanged except for the attribute: Strength 2,
        // AttackMin 3, AttackMax 6, speed 100, mana 100, weight 40.
        Add(0, Basic, new Item(1, "spear_recruit", "Recruit Spear", "Spear (2H)", "Blade Dance", Profession.Warrior, 40, Weapon(0, Str, 3, 6, 100, 100, 40)));
        // Given gear can use a stat tier above 0 while its shop tier stays 0; here stats are built
        // at tier 3, giving Stamina 10 + 9 + 2 = 21.
        Add(0, Basic, new Item(2, "helmet_veteran", "Veteran Helmet", "Helmet", "None", Profession.Warrior, 150, Armor(3, Sta, 10, 30)));
        Add(0, Basic, new Item(3, "hammer_veteran", "Veteran Hammer", "Hammer (2H)", "Execute", Profession.Warrior, 150, Weapon(3, Str, 5, 9, 85, 120, 80)));
        // The object initializer sets the set name after construction; the three Dwarven entries
        // share the same set string.
        Add(0, Mountain, new Item(4, "helmet_dwarven", "Dwarven Helmet", "Helmet", "None", Profession.Warrior, 800, Armor(8, Str, 20, 40)) { itemSet = "Dwarven Set" });
        Add(0, Mountain, new Item(5, "shoulders_dwarven", "Dwarven Cloak", "Shoulders", "None", Profession.Warrior, 800, Armor(8, Sta, 20, 30)) { itemSet = "Dwarven Set" });
        // Item sets are matched by this exact string, so every member of a set must spell it
        // identically.
        Add(0, Mountain, new Item(6, "axe_dwarven_dual", "Dwarven Dual Axe", "Axe (2H)", "Axe Throw", Profession.Warrior, 1200, Weapon(8, Str, 6, 11, 110, 100, 70)) { itemSet = "Dwarven Set" });

        // Champion gear, given with the champion recruits.
        Add(0, Basic, new Item(10, "shield_umbra", "Umbra Sentinel", "Shield", "Shieldwall", Profession.Knight, 5000, Armor(15, Sta, 60, 200), new Dictionary<string, int> { { "blockChance", 30 } }) { itemSet = "Umbra Set" });
        // This constructor form takes a damage type after the stats; items built without one use
        // whatever default the Item constructor sets.
        Add(0, Basic, new Item(11, "flail_umbra", "Umbra Flail", "Flail (main-hand)", "Black Hole", Profession.Knight, 5000, Weapon(15, Str, 8, 14, 90, 150, 90), DamageType.Dark) { itemSet = "Umbra Set" });
        Add(0, Basic, new Item(12, "shoulders_umbra", "Umbra Wings", "Shoulders", "None", Profession.Knight, 5000, Armor(15, Str, 30, 60)) { itemSet = "Umbra Set" });
        // Champion pieces all use stat tier 15 and a fixed price of 5000, above any price that
        // Price gives for tiers up to 20.
        Add(0, Basic, new Item(13, "helmet_umbra", "Umbra Visor", "Helmet", "None", Profession.Knight, 5000, Armor(15, Sta, 30, 50)) { itemSet = "Umbra Set" });
        Add(0, Basic, new Item(14, "staff_dragon", "Dragon Staff", "Fire Staff (2H)", "Avatar of Fire", Profession.Mage, 5000, Weapon(15, Int, 8, 14, 80, 150, 40), DamageType.Fire) { itemSet = "Dragon Set" });
        Add(0, Basic, new Item(15, "shoulders_dragon", "Dragon Wings", "Shoulders", "None", Profession.Mage, 5000, Armor(15, Wis, 25, 30)) { itemSet = "Dragon Set" });
        Add(0, Basic, new Item(16, "helmet_dragon", "Dragon Gaze", "Helmet", "None", Profession.Mage, 5000, Armor(15, Int, 25, 20)) { itemSet = "Dragon Set" });
        Add(0, Basic, new Item(17, "bow_sky", "Skybreaker", "Bow (2H)", "Arrowgance", Profession.Archer, 5000, Weapon(15, Dex, 7, 13, 110, 120, 30), DamageType.Thunder) { itemSet = "Sky Set" });
        // The optional speed argument of Armor is used here: Sky Wings carry Speed 2, while most
        // armour carries 0.
        Add(0, Basic, new Item(18, "shoulders_sky", "Sky Wings", "Shoulders", "None", Profession.Archer, 5000, Armor(15, Dex, 25, 20, 2)) { itemSet = "Sky Set" });
        Add(0, Basic, new Item(19, "helmet_sky", "Sky Visor", "Helmet", "None", Profession.Archer, 5000, Armor(15, Dex, 25, 20)) { itemSet = "Sky Set" });

        // Warrior: two-handed weapons or an axe in each hand.
        Add(1, Basic, new Item(100, "axe_iron", "Iron Axe", "Axe (main-hand)", "Blade Dance", Profession.Warrior, Price(1), Weapon(1, Str, 3, 5, 105, 100, 40)));
        Add(1, Basic, new Item(101, "axe_steel_offhand", "Steel Axe", "Axe (off-hand)", "None", Profession.Warrior, Price(1), Weapon(1, Str, 2, 4, 105, 100, 35)));
        Add(1, Basic, new Item(102, "helmet_iron", "Iron Helmet", "Helmet", "None", Profession.Warrior, Price(1), Armor(1, Sta, 6, 30)));
        Add(1, Basic, new Item(103, "shoulders_leather", "Leather Shoulders", "Shoulders", "None", Profession.Warrior, Price(1), Armor(1, Str, 5, 20)));
        Add(2, Forest, new Item(104, "sword_great", "Greatsword", "Sword (2H)", "Blade Dance", Profession.Warrior, Price(2), Weapon(2, Str, 5, 9, 90, 110, 70)));
        Add(4, Mountain, new Item(105, "axe_war", "War Axe", "Axe (2H)", "Axe Throw", Profession.Warrior, Price(4), Weapon(4, Str, 6, 10, 85, 110, 80)));
        Add(6, Mountain, new Item(106, "helmet_steel", "Steel Helmet", "Helmet", "None", Profession.Warrior, Price(6), Armor(6, Sta, 10, 40)));
        Add(6, Mountain, new Item(107, "shoulders_steel", "Steel Shoulders", "Shoulders", "None", Profession.Warrior, Price(6), Armor(6, Str, 10, 40)));
        Add(8, Ruins, new Item(108, "axe_headsman", "Headsman's Axe", "Axe (2H)", "Execute", Profession.Warrior, Price(8), Weapon(8, Str, 8, 13, 80, 120, 90)));
        Add(12, Cave, new Item(109, "sword_bloodletter", "Bloodletter", "Sword (2H)", "Bloodseeker", Profession.Warrior, Price(12), Weapon(12, Str, 9, 15, 95, 120, 70)));
        Add(16, Glacier, new Item(110, "helmet_horned", "Horned Helmet", "Helmet", "None", Profession.Warrior, Price(16), Armor(16, Sta, 15, 45)));

        // Knight: a one-handed weapon and a shield.
        Add(1, Basic, new Item(120, "sword_iron", "Iron Sword", "Sword (1H)", "None", Profession.Knight, Price(1), Weapon(1, Str, 3, 5, 100, 100, 40)));
        // The extra dictionary holds named special stats alongside the main stats; shields give
        // blockChance here, 15 for this one.
        Add(1, Basic, new Item(121, "shield_wooden", "Wooden Shield", "Shield", "Barrier", Profession.Knight, Price(1), Armor(1, Sta, 15, 80), new Dictionary<string, int> { { "blockChance", 15 } }));
        Add(3, Mountain, new Item(122, "mace_knight", "Knight's Mace", "Mace (1H)", "None", Profession.Knight, Price(3), Weapon(3, Str, 4, 7, 95, 100, 60)));
        Add(3, Mountain, new Item(123, "helmet_knight", "Knight Helmet", "Helmet", "None", Profession.Knight, Price(3), Armor(3, Sta, 10, 50)));
        // Tier 5 gives Stamina 30 + 15 + 2 = 47, with weight 200 and a price of 260.
        Add(5, Mountain, new Item(124, "shield_tower", "Tower Shield", "Shield", "Shieldwall", Profession.Knight, Price(5), Armor(5, Sta, 30, 200), new Dictionary<string, int> { { "blockChance", 25 } }));
        Add(10, Ruins, new Item(125, "shield_guardian", "Guardian Shield", "Shield", "Sacrifice", Profession.Knight, Price(10), Armor(10, Sta, 40, 220), new Dictionary<string, int> { { "blockChance", 30 } }));
        Add(15, Glacier, new Item(126, "shoulders_knight", "Knight Pauldrons", "Shoulders", "None", Profession.Knight, Price(15), Armor(15, Sta, 20, 60)));

        // Thief: daggers in both hands.
        Add(1, Forest, new Item(140, "weapon_dagger", "Rusty Dagger", "Dagger (main-hand)", "Dancing Dagger", Profession.Thief, Price(1), Weapon(1, Dex, 2, 4, 130, 90, 15)));
        Add(2, Forest, new Item(141, "weapon_offhand_dagger", "Parrying Dagger", "Dagger (off-hand)", "None", Profession.Thief, Price(2), Weapon(2, Dex, 2, 3, 130, 90, 15)));
        Add(4, Forest, new Item(142, "helmet_thief", "Thief Hood", "Helmet", "None", Profession.Thief, Price(4), Armor(4, Dex, 5, 10, 1)));
        Add(7, Cave, new Item(143, "weapon_chakram", "Chakram", "Chakram (main-hand)", "Chakram Throw", Profession.Thief, Price(7), Weapon(7, Dex, 4, 7, 120, 100, 20)));
        // This form passes both a special stat and a damage type, in that order, after the stats.
        Add(11, Cave, new Item(144, "weapon_dagger_shadow", "Shadow Blade", "Dagger (main-hand)", "Nightfall", Profession.Thief, Price(11), Weapon(11, Dex, 5, 8, 130, 110, 15), new Dictionary<string, int> { { "Poison Blade", 25 } }, DamageType.Dark));
        Add(17, Ruins, new Item(145, "weapon_dagger_firefang", "Firefang", "Dagger (main-hand)", "Meteor Strike", Profession.Thief, Price(17), Weapon(17, Dex, 6, 10, 125, 130, 15), new Dictionary<string, int> { { "Burning Blade", 25 } }, DamageType.Fire));

        // Archer: bows and crossbows, quivers on the shoulders.
        Add(1, Forest, new Item(160, "bow_short", "Short Bow", "Bow (2H)", "Arrowgance", Profession.Archer, Price(1), Weapon(1, Dex, 2, 5, 100, 100, 15)));
        Add(2, Forest, new Item(161, "shoulders_quiver", "Leather Quiver", "Shoulders", "None", Profession.Archer, Price(2), Armor(2, Dex, 4, 10), new Dictionary<string, int> { { "Poison Arrows", 25 } }));
        Add(4, Forest, new Item(162, "bow_long", "Long Bow", "Bow (2H)", "Piercing Arrow", Profession.Archer, Price(4), Weapon(4, Dex, 4, 8, 90, 110, 20)));
        // Attack speed 70 is slower than the bow's 100, traded for higher base damage: AttackMin
        // 12, AttackMax 21.
        Add(6, Mountain, new Item(163, "crossbow", "Heavy Crossbow", "Crossbow (2H)", "Iron Storm", Profession.Archer, Price(6), Weapon(6, Dex, 6, 9, 70, 120, 40)));
        Add(8, Ruins, new Item(164, "shoulders_quiver_fire", "Fire Quiver", "Shoulders", "None", Profession.Archer, Price(8), Armor(8, Dex, 6, 10), new Dictionary<string, int> { { "Fire Arrows", 25 } }));
        Add(9, Forest, new Item(165, "bow_hunting", "Hunting Bow", "Bow (2H)", "Staggering Shot", Profession.Archer, Price(9), Weapon(9, Dex, 5, 9, 100, 110, 20)));
        Add(14, Glacier, new Item(166, "shoulders_quiver_ice", "Ice Quiver", "Shoulders", "None", Profession.Archer, Price(14), Armor(14, Dex, 8, 10), new Dictionary<string, int> { { "Ice Arrows", 25 } }));
        // Tier 18 gives Dexterity 20, Stamina 10 + 54 = 64 and a price of 780.
        Add(18, Cave, new Item(167, "shoulders_quiver_explosive", "Explosive Quiver", "Shoulders", "None", Profession.Archer, Price(18), Armor(18, Dex, 10, 15), new Dictionary<string, int> { { "Explosive Arrows", 25 } }));

        // Mage: elemental staves.
        Add(1, Ruins, new Item(180, "staff_fire", "Fire Staff", "Fire Staff (2H)", "Eruption", Profession.Mage, Price(1), Weapon(1, Int, 3, 6, 80, 100, 20), DamageType.Fire));
        Add(2, Glacier, new Item(181, "staff_ice", "Frost Staff", "Ice Staff (2H)", "Avalanche", Profession.Mage, Price(2), Weapon(2, Int, 3, 6, 80, 100, 20), DamageType.Ice));
        // A biome here only changes the card; it does not affect the stats or when the item is
        // sold.
        Add(2, Basic, new Item(182, "helmet_mage", "Mage Hood", "Helmet", "None", Profession.Mage, Price(2), Armor(2, Int, 4, 5)));
        Add(3, Ruins, new Item(183, "staff_ember", "Ember Staff", "Ember Staff (2H)", "Pyromaniac", Profession.Mage, Price(3), Weapon(3, Int, 3, 5, 95, 110, 20), DamageType.Fire));
        Add(5, Cave, new Item(184, "staff_thunder", "Storm Staff", "Thunder Staff (2H)", "Kugelblitz", Profession.Mage, Price(5), Weapon(5, Int, 4, 7, 80, 110, 20), DamageType.Thunder));
        Add(5, Basic, new Item(185, "shoulders_mage", "Mage Mantle", "Shoulders", "None", Profession.Mage, Price(5), Armor(5, Wis, 5, 5)));
        Add(10, Glacier, new Item(186, "staff_winter", "Staff of Winter", "Ice Staff (2H)", "Blizzard", Profession.Mage, Price(10), Weapon(10, Int, 5, 9, 80, 130, 20), DamageType.Ice));
        // Tier 13 gives Intelligence 15, AttackMin 19, AttackMax 36, and a price of 580.
        Add(13, Cave, new Item(187, "staff_storms", "Staff of Storms", "Thunder Staff (2H)", "Thunderstorm", Profession.Mage, Price(13), Weapon(13, Int, 6, 10, 80, 130, 20), new Dictionary<string, int> { { "Call of Thunder", 10 } }, DamageType.Thunder));
        Add(16, Ruins, new Item(188, "staff_phoenix", "Phoenix Staff", "Fire Staff (2H)", "Phoenix", Profession.Mage, Price(16), Weapon(16, Int, 7, 11, 80, 140, 20), new Dictionary<string, int> { { "Call of Fire", 10 } }, DamageType.Fire));

        // Priest: holy staves heal.
        Add(1, Basic, new Item(200, "staff_novice", "Novice Staff", "Holy Staff (2H)", "Healing Rain", Profession.Priest, Price(1), Weapon(1, Wis, 3, 5, 80, 100, 20), DamageType.Holy));
        Add(3, Basic, new Item(201, "helmet_priest", "Priest Hood", "Helmet", "None", Profession.Priest, Price(3), Armor(3, Wis, 5, 5)));
        Add(4, Forest, new Item(202, "staff_rimu", "Rimu Staff", "Holy Staff (2H)", "Call of the Rimu", Profession.Priest, Price(4), Weapon(4, Wis, 4, 6, 80, 110, 20), DamageType.Holy));
        Add(7, Ruins, new Item(203, "staff_light", "Staff of Light", "Holy Staff (2H)", "Chain Heal", Profession.Priest, Price(7), Weapon(7, Wis, 4, 7, 80, 120, 20), DamageType.Holy));
        Add(11, Mountain, new Item(204, "staff_prayer", "Prayer Staff", "Holy Staff (2H)", "Stossgebet", Profession.Priest, Price(11), Weapon(11, Wis, 5, 8, 80, 120, 20), DamageType.Holy));
        Add(15, Glacier, new Item(205, "staff_guardian", "Guardian Staff", "Holy Staff (2H)", "Guardian", Profession.Priest, Price(15), Weapon(15, Wis, 6, 9, 80, 130, 20), DamageType.Holy));
        // Tier 19 gives Wisdom 21, AttackMin 26, AttackMax 48 and a price of 820.
        Add(19, Ruins, new Item(206, "staff_last_rites", "Staff of Last Rites", "Holy Staff (2H)", "Last Prayer", Profession.Priest, Price(19), Weapon(19, Wis, 7, 10, 80, 150, 20), DamageType.Holy));

        // Supporter: banners.
        Add(2, Basic, new Item(220, "banner_war", "War Banner", "Banner (2H)", "Inspire", Profession.Supporter, Price(2), Weapon(2, Wis, 2, 4, 80, 100, 30)));
        Add(5, Mountain, new Item(221, "banner_clan", "Clan Banner", "Banner (2H)", "Encouragement", Profession.Supporter, Price(5), Weapon(5, Wis, 3, 5, 80, 110, 30)));
        Add(9, Forest, new Item(222, "banner_drum", "Drum Banner", "Banner (2H)", "Command: Charge", Profession.Supporter, Price(9), Weapon(9, Wis, 4, 6, 80, 120, 35)));
        Add(14, Cave, new Item(223, "banner_storm", "Storm Banner", "Banner (2H)", "Tornado", Profession.Supporter, Price(14), Weapon(14, Wis, 5, 7, 80, 130, 35), DamageType.Thunder));
        // The highest shop tier in the catalogue: Price(20) is 860, and the stats come to Wisdom
        // 22, AttackMin 26, AttackMax 48.
        Add(20, Glacier, new Item(224, "banner_battle", "Battle Standard", "Banner (2H)", "Last Stand", Profession.Supporter, Price(20), Weapon(20, Wis, 6, 8, 80, 140, 40)));

        // Advanced professions, sold once the rune circle unlocked them.
        Add(6, Ruins, new Item(240, "mace_blessed", "Blessed Mace", "Mace (1H)", "Sacrifice", Profession.Paladin, Price(6), Weapon(6, Str, 5, 8, 95, 110, 60), DamageType.Holy));
        Add(8, Mountain, new Item(241, "hammer_warpriest", "Warpriest Hammer", "Hammer (2H)", "Last Stand", Profession.Warpriest, Price(8), Weapon(8, Wis, 7, 12, 80, 120, 90), DamageType.Holy));
        Add(6, Cave, new Item(242, "scythe_reaper", "Reaper Scythe", "Scythe (2H)", "Harvest", Profession.Reaper, Price(6), Weapon(6, Str, 6, 11, 85, 110, 60), DamageType.Dark));
        Add(12, Cave, new Item(243, "scythe_void", "Void Scythe", "Scythe (2H)", "Void Slash", Profession.Reaper, Price(12), Weapon(12, Str, 8, 13, 85, 130, 60), DamageType.Dark));
        // Tier 18 gives Strength 20, AttackMin 27, AttackMax 51, and a price of 780.
        Add(18, Ruins, new Item(244, "scythe_abyssal", "Abyssal Scythe", "Scythe (2H)", "Black Hole", Profession.Reaper, Price(18), Weapon(18, Str, 9, 15, 85, 150, 60), DamageType.Dark));
        Add(6, Cave, new Item(245, "staff_dark", "Dark Staff", "Dark Staff (2H)", "Nightmare", Profession.Warlock, Price(6), Weapon(6, Int, 4, 7, 80, 110, 20), new Dictionary<string, int> { { "Call of Darkness", 10 } }, DamageType.Dark));
        Add(12, Ruins, new Item(246, "staff_dread", "Staff of Dread", "Dark Staff (2H)", "Terrify", Profession.Warlock, Price(12), Weapon(12, Int, 6, 9, 80, 130, 20), DamageType.Dark));
        // The lowest attack speed in the catalogue, 50, paired with weight 120 and base damage 8
        // to 14 before tier scaling.
        Add(6, Mountain, new Item(247, "cannon_hand", "Hand Cannon", "Cannon (2H)", "Gas Grenade", Profession.Cannoneer, Price(6), Weapon(6, Dex, 8, 14, 50, 120, 120)));
        // The last entry; after this call the list holds every title and both dictionaries hold a
        // tier and a biome for each of them.
        Add(6, Forest, new Item(248, "whip_beast", "Beast Whip", "Whip (main-hand)", "Bloodseeker", Profession.Beastmaster, Price(6), Weapon(6, Dex, 4, 7, 110, 110, 20)));
    }
}
