/*
 * Builds every enemy the game fights as a new Dwarf. Awake fills the template lists once on the
 * first instance, and each public getter picks a template by biome, level, kind or raid. The
 * getter then hands it to Create, which scales base stats and bounty to the level and gives the
 * template's gear from ItemOrcDatabase. CreateOrc then adds artifacts and a possible loot item,
 * while trolls and raid bosses get their fixed passive or legendary artifacts instead. Getters
 * rely on Awake having run, and on the ItemOrcDatabase, ArtifactDatabase, ItemHelpers and
 * MainManager instances existing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton that builds enemies: orcs by biome and level, chieftains (rare
/// orcs), elite orcs, champion orcs, trolls and the raid bosses. Every getter returns a new Dwarf,
/// geared from ItemOrcDatabase and scaled to the level, so callers may change it freely. Names are
/// "Orcs" localisation keys.
/// Ids: regular orcs below 100, elite orcs 100 (reaper and warlock 101), chieftains and champions
/// above 150 (their names are two localised words), trolls 300 and up, spiders 310, dragons 320 and
/// up, demons 330.
/// </summary>
public class EnemyDatabase : MonoBehaviour
{
    public enum ChampionOrc
    {
        Worldbreaker,
        Nightbringer,
        Bloodreaper,
        Firefang
    }

    /// <summary>
    /// Raid rewards per boss kind as exp then gems: troll 50/5, spider 60/6, dragon 80/8, demon
    /// 100/10, so gems stay a tenth of exp. These are public static fields, so any code can change
    /// them for every later reader.
    /// </summary>
    public static EnemyInfo TrollInfo = new EnemyInfo(50, 5);
    public static EnemyInfo SpiderInfo = new EnemyInfo(60, 6);
    public static EnemyInfo DragonInfo = new EnemyInfo(80, 8);
    public static EnemyInfo DemonInfo = new EnemyInfo(100, 10);

    /// <summary>
    /// Set by the first instance to wake, and only that instance builds the template lists.
    /// </summary>
    public static EnemyDatabase Instance;

    /// <summary>
    /// Three elite templates share this id, so it marks a squad rule in GetMaxSquadNum rather than
    /// one template.
    /// </summary>
    private const int ELITE_ID = 100;
    private const int ELITE_SPECIALIST_ID = 101;

    /// <summary>
    /// Level-1 blueprint of one enemy kind; Create reads it without changing it, so one template
    /// serves every copy built from it.
    /// </summary>
    private class EnemyTemplate
    {
        public int id;
        public string name;
        /// <summary>
        /// Bounty at level 1; Create raises it 10% per level above 1.
        /// </summary>
        public int bounty;
        /// <summary>
        /// Only GetRandomOrcForLevel reads this; the other kinds are built at any level.
        /// </summary>
        public int minLevel;
        /// <summary>
        /// Trolls and raid bosses get an empty array, since nothing picks them by biome.
        /// </summary>
        public MainManager.Biome[] biomes;
        /// <summary>
        /// Item titles looked up in ItemOrcDatabase in this order when the enemy is created.
        /// </summary>
        public string[] items;
    }

    /// <summary>
    /// Each of these starts empty and is replaced with its full contents in BuildDatabase.
    /// </summary>
    private List<EnemyTemplate> _orcs = new List<EnemyTemplate>();
    private List<EnemyTemplate> _chieftains = new List<EnemyTemplate>();
    private List<EnemyTemplate> _elites = new List<EnemyTemplate>();
    private Dictionary<ChampionOrc, EnemyTemplate> _champions = new Dictionary<ChampionOrc, EnemyTemplate>();

    // The unscaled stats of an orc at level 1, before gear.
    private static readonly Dictionary<MainStat, int> OrcBaseStats = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 15 },
        { MainStat.Wisdom, 3 },
        { MainStat.Strength, 5 },
        { MainStat.Intelligence, 3 },
        { MainStat.Dexterity, 4 },
        { MainStat.Speed, 8 },
        { MainStat.Weight, 100 }
    };

    /// <summary>
    /// Troll, spider, dragon and demon stats use the same keys as orcs, so Create scales them
    /// alike; only Speed is left unscaled.
    /// </summary>
    private static readonly Dictionary<MainStat, int> TrollBaseStats = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 300 },
        { MainStat.Wisdom, 10 },
        { MainStat.Strength, 40 },
        { MainStat.Intelligence, 5 },
        { MainStat.Dexterity, 10 },
        { MainStat.Speed, 5 },
        { MainStat.Weight, 2000 }
    };

    private static readonly Dictionary<MainStat, int> SpiderBaseStats = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 200 },
        { MainStat.Wisdom, 10 },
        { MainStat.Strength, 30 },
        { MainStat.Intelligence, 5 },
        { MainStat.Dexterity, 40 },
        { MainStat.Speed, 10 },
        { MainStat.Weight, 800 }
    };

    private static readonly Dictionary<MainStat, int> DragonBaseStats = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 400 },
        { MainStat.Wisdom, 30 },
        { MainStat.Strength, 20 },
        { MainStat.Intelligence, 60 },
        { MainStat.Dexterity, 10 },
        { MainStat.Speed, 5 },
        { MainStat.Weight, 3000 }
    };

    private static readonly Dictionary<MainStat, int> DemonBaseStats = new Dictionary<MainStat, int>
    {
        { MainStat.Stamina, 500 },
        { MainStat.Wisdom, 30 },
        { MainStat.Strength, 30 },
        { MainStat.Intelligence, 70 },
        { MainStat.Dexterity, 10 },
        { MainStat.Speed, 5 },
        { MainStat.Weight, 3000 }
    };

    /// <summary>
    /// Keeps one database across scene loads: a second copy, such as one in a reloaded scene,
    /// destroys its own GameObject and leaves Instance and its lists as they were.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            // Carries the object into later scenes, so the lists are built once per game.
            DontDestroyOnLoad(gameObject);
            BuildDatabase();
        }
    }

    /// <summary>
    /// The trailing params let each list entry name any number of gear titles inline.
    /// </summary>
    private static EnemyTemplate Template(int id, string name, int bounty, int minLevel, MainManager.Biome[] biomes, params string[] items)
    {
        return new EnemyTemplate { id = id, name = name, bounty = bounty, minLevel = minLevel, biomes = biomes, items = items };
    }

    private void BuildDatabase()
    {
        // Biome.Basic is not listed; the biome getters map Basic to Forest before filtering.
        MainManager.Biome[] all = { MainManager.Biome.Forest, MainManager.Biome.MountainPass, MainManager.Biome.Cave, MainManager.Biome.Ruins, MainManager.Biome.Glacier };
        MainManager.Biome[] forest = { MainManager.Biome.Forest };
        MainManager.Biome[] mountain = { MainManager.Biome.MountainPass };
        MainManager.Biome[] cave = { MainManager.Biome.Cave };
        MainManager.Biome[] ruins = { MainManager.Biome.Ruins };
        MainManager.Biome[] glacier = { MainManager.Biome.Glacier };

        // Every biome in the full set contains Orc Warrior at minLevel 1, so at level 1 or above a
        // biome's filter in GetRandomOrcForLevel finds at least one kind.
        _orcs = new List<EnemyTemplate>
        {
            Template(0, "Orc Warrior", 10, 1, all, "Skullsplitter"),
            Template(1, "Orc Archer", 10, 1, new[] { MainManager.Biome.Forest, MainManager.Biome.MountainPass, MainManager.Biome.Cave }, "Dark Piercing Bow", "Dark Poison Quiver"),
            Template(2, "Orc Shaman", 12, 3, new[] { MainManager.Biome.Forest, MainManager.Biome.Ruins }, "Shamanic Rain Staff"),
            Template(3, "Orc Shieldbearer", 15, 5, new[] { MainManager.Biome.MountainPass, MainManager.Biome.Ruins, MainManager.Biome.Glacier }, "Reinforced Barrier Shield", "Sharp Pike"),
            Template(4, "Orc Pyromancer", 12, 5, new[] { MainManager.Biome.MountainPass, MainManager.Biome.Ruins }, "Orcish Pyro Staff"),
            Template(5, "Orc Hunter", 12, 8, new[] { MainManager.Biome.Forest, MainManager.Biome.Glacier }, "Dark Staggering Bow", "Dark Ice Quiver"),
            Template(6, "Orc Stormcaller", 14, 10, cave, "Orcish Tornado Staff"),
            Template(7, "Orc Acolyte", 12, 10, new[] { MainManager.Biome.Cave, MainManager.Biome.Glacier }, "Acolyte Staff"),
            Template(8, "Orc Assassin", 15, 15, new[] { MainManager.Biome.Cave, MainManager.Biome.Ruins }, "Elite Dancing Dagger", "Elite Poison Dirk"),
            Template(9, "Orc Firecaller", 14, 20, ruins, "Orcish Eruption Staff"),
            Template(10, "Orc Bone Archer", 14, 20, new[] { MainManager.Biome.Ruins, MainManager.Biome.Glacier }, "Bone Bow", "Dark Fire Quiver"),
            Template(11, "White Orc", 18, 40, glacier, "Skullsplitter", "White Orc Helmet", "White Orc Shoulders"),
            Template(12, "Orc Frostcaller", 16, 40, glacier, "Orcish Staff of Frost")
        };

        // Two chieftains per biome, ids 151 to 160; GetMaxSquadNum treats any id above 150 as a
        // lone enemy.
        _chieftains = new List<EnemyTemplate>
        {
            Template(151, "Chieftain Ugluk", 60, 1, forest, "Skullsplitter", "Strong White Orc Helmet"),
            Template(152, "Shaman Ghashnak", 60, 1, forest, "Acolyte Staff", "White Orc Helmet"),
            Template(153, "Chieftain Gorbag", 60, 1, mountain, "Reinforced Barrier Shield", "Sharp Pike", "Strong White Orc Helmet"),
            Template(154, "Hunter Lugdush", 60, 1, mountain, "Bone Bow", "Dark Fire Quiver"),
            Template(155, "Stormcaller Azog", 60, 1, cave, "Orcish Tornado Staff", "Orcish Night Hood"),
            Template(156, "Assassin Snaga", 60, 1, cave, "Elite Dancing Dagger", "Elite Poison Dirk"),
            Template(157, "Firecaller Bolg", 60, 1, ruins, "Orcish Eruption Staff", "White Orc Shoulders"),
            Template(158, "Reaper Grishnakh", 60, 1, ruins, "Orcish Crimson Scythe", "Strong White Orc Shoulders"),
            Template(159, "Frostlord Muzgash", 60, 1, glacier, "Orcish Staff of Winter", "White Orc Helmet"),
            Template(160, "Warlord Shagrat", 60, 1, glacier, "Skullsplitter", "Strong White Orc Helmet", "Strong White Orc Shoulders")
        };

        // The first three share ELITE_ID and are picked at random by GetEliteOrcForLevel; the last
        // two are reached only by name through their own getters.
        _elites = new List<EnemyTemplate>
        {
            Template(ELITE_ID, "Elite Orc Warrior", 40, 1, all, "Skullsplitter", "Strong White Orc Helmet", "Strong White Orc Shoulders"),
            Template(ELITE_ID, "Elite Orc Mage", 40, 1, all, "Orcish Staff of Winter", "White Orc Helmet", "White Orc Shoulders"),
            Template(ELITE_ID, "Elite Orc Assassin", 40, 1, all, "Elite Dancing Dagger", "Elite Poison Dirk", "Strong White Orc Helmet"),
            Template(ELITE_SPECIALIST_ID, "Elite Orc Reaper", 50, 1, all, "Orcish Crimson Scythe", "Strong White Orc Helmet", "Strong White Orc Shoulders"),
            Template(ELITE_SPECIALIST_ID, "Elite Orc Warlock", 50, 1, all, "Orcish Nightstaff", "Orcish Night Hood", "Orcish Night Shoulders")
        };

        // Keyed by the enum so GetChampionOrcForLevel picks a champion directly; ids 201 to 204
        // are above 150, so each comes alone.
        _champions = new Dictionary<ChampionOrc, EnemyTemplate>
        {
            { ChampionOrc.Worldbreaker, Template(201, "Champion Worldbreaker", 150, 1, all, "Orcish Worldbreaker", "Strong White Orc Helmet", "Strong White Orc Shoulders") },
            { ChampionOrc.Nightbringer, Template(202, "Champion Nightbringer", 150, 1, all, "Orcish Nightstaff", "Orcish Night Hood", "Orcish Night Shoulders") },
            { ChampionOrc.Bloodreaper, Template(203, "Champion Bloodreaper", 150, 1, all, "Orcish Crimson Scythe", "Strong White Orc Helmet", "Strong White Orc Shoulders") },
            { ChampionOrc.Firefang, Template(204, "Champion Firefang", 150, 1, all, "Firefang", "Burning Blade Dagger", "White Orc Helmet") }
        };
    }

    /// <summary>
    /// Builds the enemy: base stats grown 6% per level above 1 and multiplied by statMultiplier
    /// (speed stays), the template's gear, and a bounty growing 10% per level.
    /// </summary>
    private Dwarf Create(EnemyTemplate template, int level, Race race, Dictionary<MainStat, int> baseStats, float statMultiplier)
    {
        // Levels below 1 count as 1, so neither the stats nor the bounty can shrink below their
        // base.
        level = Mathf.Max(1, level);
        // Example: level 11 with multiplier 2 gives (1 + 0.06 × 10) × 2 = 3.2.
        float levelScaling = (1f + 0.06f * (level - 1)) * statMultiplier;
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
        foreach (KeyValuePair<MainStat, int> entry in baseStats)
        {
            // With 3.2, Stamina 15 becomes 48 and Weight 100 becomes 320, while Speed 8 stays 8 at
            // every level and multiplier.
            stats.Add(entry.Key, entry.Key == MainStat.Speed ? entry.Value : Mathf.RoundToInt(entry.Value * levelScaling));
        }
        // Random.Range with ints excludes the upper bound, so bodyId is 0, 1 or 2.
        Dwarf enemy = new Dwarf(template.id, Random.Range(0, 3), template.name, stats)
        {
            race = race,
            bodyId = Random.Range(0, 3),
            level = level,
            bounty = Mathf.Max(1, Mathf.RoundToInt(template.bounty * (1f + 0.1f * (level - 1))))
        };
        foreach (string title in template.items)
        {
            // Each title must exist in ItemOrcDatabase, because its lookup result goes straight
            // into a new Item.
            enemy.GiveItem(new Item(ItemOrcDatabase.Instance.GetItemBase(title)));
        }
        enemy.InitChecksum();
        return enemy;
    }

    private Dwarf CreateOrc(EnemyTemplate template, int level, float statMultiplier, int artifacts, float lootChance)
    {
        // Orcs differ only through statMultiplier: 1 regular, 1.5 elite, 1.75 reaper and warlock,
        // 2 chieftain, 3 champion.
        Dwarf orc = Create(template, level, Race.Orc, OrcBaseStats, statMultiplier);
        for (int i = 0; i < artifacts; i++)
        {
            // Artifacts are chosen after the gear is given and receive the built orc, so the
            // choice can depend on its level and equipment.
            orc.GiveItem(ArtifactDatabase.Instance.GetRandomArtifactForOrc(level, orc));
        }
        // Random.value lies in [0, 1], so a chance of 0.1 gives loot about one time in ten.
        if (Random.value < lootChance)
        {
            // The loot item depends on the current shop tier, not on the orc's level.
            orc.lootItem = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", false, true);
        }
        return orc;
    }

    /// <summary>
    /// Rerolls each stat of a squad member by up to 10% either way, so the members of one squad
    /// differ.
    /// </summary>
    public void RollStats(Dictionary<MainStat, int> stats)
    {
        // The keys are copied into a list first, so the loop does not enumerate the dictionary it
        // writes to.
        foreach (MainStat stat in new List<MainStat>(stats.Keys))
        {
            // Example: Stamina 48 becomes a value from 43 to 53 after rounding; a stat of 0 stays
            // 0.
            stats[stat] = Mathf.RoundToInt(stats[stat] * Random.Range(0.9f, 1.1f));
        }
    }

    /// <summary>
    /// The number of different squads a battle has, and the number without the extra elite squad.
    /// </summary>
    public (int numUnique, int numUniqueBase) GetNumUniqueEnemies(int level, int eliteLevel = 0)
    {
        // Example: level 30 gives 2 + 2 = 4; level 45 and up reaches the cap of 5; an elite level
        // above 0 adds one more, up to 6.
        int numUniqueBase = Mathf.Clamp(2 + level / 15, 2, 5);
        return (eliteLevel > 0 ? numUniqueBase + 1 : numUniqueBase, numUniqueBase);
    }

    /// <summary>
    /// The largest and smallest squad of one enemy kind: regular orcs grow with the level, elite
    /// squads with the elite level, chieftains and champions come alone.
    /// </summary>
    public (int max, int min) GetMaxSquadNum(int level, int eliteLevel = 0, int orcId = 0)
    {
        // Elite squads grow by one member every 4 elite levels, for example elite level 8 gives 3,
        // the cap.
        if (orcId == ELITE_ID)
        {
            return (Mathf.Min(3, 1 + eliteLevel / 4), 1);
        }
        // Reapers and warlocks grow more slowly, every 6 elite levels, for example elite level 6
        // gives 2, the cap.
        if (orcId == ELITE_SPECIALIST_ID)
        {
            return (Mathf.Min(2, 1 + eliteLevel / 6), 1);
        }
        // Checked after the elite ids so chieftains, champions, trolls and other ids above 150
        // come one at a time.
        if (orcId > 150)
        {
            return (1, 1);
        }
        // Example: level 20 gives max 3 and min 1, since 3 / 2 rounds down; level 56 and up
        // reaches max 8 and min 4.
        int max = Mathf.Clamp(1 + level / 8, 1, 8);
        return (max, Mathf.Max(1, max / 2));
    }

    /// <summary>
    /// A regular orc of the biome, unlocked at that level. Kinds not in usedIds are preferred,
    /// then kinds not in usedIdsSecondary (used once so far), so a battle repeats kinds only
    /// when it must.
    /// </summary>
    public Dwarf GetRandomOrcForLevel(int level, MainManager.Biome biome, List<int> usedIds, List<int> usedIdsSecondary)
    {
        if (biome == MainManager.Biome.Basic)
        {
            // Basic has no templates of its own, so it borrows the forest kinds.
            biome = MainManager.Biome.Forest;
        }
        List<EnemyTemplate> candidates = _orcs.Where(orc => orc.biomes.Contains(biome) && orc.minLevel <= level).ToList();
        if (candidates.Count == 0)
        {
            // If the biome has no kind unlocked yet, any unlocked kind from any biome may appear.
            candidates = _orcs.Where(orc => orc.minLevel <= level).ToList();
        }
        List<EnemyTemplate> unused = candidates.Where(orc => !usedIds.Contains(orc.id)).ToList();
        if (unused.Count == 0)
        {
            // Used only when every candidate is already in usedIds. If every candidate is also in
            // usedIdsSecondary, the full candidate list is kept.
            unused = candidates.Where(orc => !usedIdsSecondary.Contains(orc.id)).ToList();
        }
        if (unused.Count > 0)
        {
            candidates = unused;
        }
        // Example: Ruins at level 5 with usedIds holding 0 leaves Shaman, Shieldbearer and
        // Pyromancer, one chosen evenly.
        EnemyTemplate template = candidates[Random.Range(0, candidates.Count)];
        // From level 20, one regular orc in ten gets an artifact.
        int artifacts = level >= 20 && Random.value < 0.1f ? 1 : 0;
        return CreateOrc(template, level, 1f, artifacts, 0.1f);
    }

    /// <summary>
    /// A chieftain of the biome: stronger, with an artifact and always carrying loot.
    /// </summary>
    public Dwarf GetRandomRareOrcForLevelAndBiome(int level, MainManager.Biome biome)
    {
        if (biome == MainManager.Biome.Basic)
        {
            biome = MainManager.Biome.Forest;
        }
        // Chieftains are matched by biome only, with no level gate.
        List<EnemyTemplate> candidates = _chieftains.Where(orc => orc.biomes.Contains(biome)).ToList();
        // Double stats, one artifact and a loot chance of 1.
        return CreateOrc(candidates[Random.Range(0, candidates.Count)], level, 2f, 1, 1f);
    }

    public Dwarf GetChampionOrcForLevel(int level, ChampionOrc type)
    {
        // Triple stats, two artifacts and a loot chance of 1; the type must be a key of
        // _champions.
        return CreateOrc(_champions[type], level, 3f, 2, 1f);
    }

    public Dwarf GetEliteOrcForLevel(int level)
    {
        // Filtering on ELITE_ID leaves out the reaper and warlock, so this returns a warrior, mage
        // or assassin.
        List<EnemyTemplate> candidates = _elites.Where(orc => orc.id == ELITE_ID).ToList();
        return CreateOrc(candidates[Random.Range(0, candidates.Count)], level, 1.5f, 1, 1f);
    }

    public Dwarf GetEliteOrcReaperForLevel(int level)
    {
        // Looked up by template name, since the reaper and warlock share one id.
        return CreateOrc(_elites.Find(orc => orc.name == "Elite Orc Reaper"), level, 1.75f, 1, 1f);
    }

    public Dwarf GetEliteOrcWarlockForLevel(int level)
    {
        return CreateOrc(_elites.Find(orc => orc.name == "Elite Orc Warlock"), level, 1.75f, 1, 1f);
    }

    // Trolls stand on one line (Position 0) and carry the Battlecry passive.
    private Dwarf CreateTroll(int id, string name, int level, params string[] items)
    {
        // Every troll uses bounty 500, troll base stats and multiplier 1, so trolls of one level
        // differ only in gear.
        Dwarf troll = Create(Template(id, name, 500, 1, new MainManager.Biome[0], items), level, Race.Troll, TrollBaseStats, 1f);
        troll.Position = 0;
        // Written after the gear is given, so it sets whatever the Passive slot held.
        troll.items["Passive"] = new Item(4000, "troll_battlecry", "Battlecry", "Passive", 0);
        return troll;
    }

    public Dwarf GetForestTroll(int level)
    {
        return CreateTroll(300, "Forest Troll", level, "Trollish Warblade", "Trollish Helmet", "Trollish Chain Shoulders");
    }

    public Dwarf GetMountainTroll(int level)
    {
        return CreateTroll(301, "Mountain Troll", level, "Trollish Main Spear", "Trollish Secondary Spear", "Trollish Steel Shoulders");
    }

    public Dwarf GetCaveTroll(int level)
    {
        return CreateTroll(302, "Cave Troll", level, "Trollish Axe", "Trollish Helmet", "Trollish Steel Shoulders");
    }
    private Dwarf CreateRaidBoss(int id, string name, int bounty, int level, Race race, Dictionary<MainStat, int> baseStats, string[] items, params string[] artifacts)
    {
        // Raid bosses use multiplier 1; their bounty comes from each getter, 600 to 1000.
        Dwarf boss = Create(Template(id, name, bounty, 1, new MainManager.Biome[0], items), level, race, baseStats, 1f);
        boss.Position = 0;
        foreach (string title in artifacts)
        {
            // Each listed artifact is fetched as legendary; spiders and the demon pass none.
            boss.GiveItem(ArtifactDatabase.Instance.GetArtifact(title, "legendary"));
        }
        return boss;
    }

    public Dwarf GetSpider(string name, int level)
    {
        // Every spider shares id 310, so its name is the only difference between a black and a
        // shadow spider.
        return CreateRaidBoss(310, name, 600, level, Race.Spider, SpiderBaseStats, new[] { "Spider Fang" });
    }

    public Dwarf GetFlameWyvern(int level)
    {
        return CreateRaidBoss(320, "Flame Wyvern", 800, level, Race.Dragon, DragonBaseStats, new[] { "Heart of the Flame Wyvern" }, "Ashbringer Ring");
    }

    public Dwarf GetIceWyvern(int level)
    {
        return CreateRaidBoss(321, "Ice Wyvern", 800, level, Race.Dragon, DragonBaseStats, new[] { "Heart of the Ice Wyvern" }, "Frostbringer Ring");
    }

    public Dwarf GetStormWyvern(int level)
    {
        return CreateRaidBoss(322, "Storm Wyvern", 800, level, Race.Dragon, DragonBaseStats, new[] { "Heart of the Storm Wyvern" }, "Stormbringer Ring");
    }

    public Dwarf GetForgeDemon(int level)
    {
        return CreateRaidBoss(330, "Forge Demon", 1000, level, Race.Demon, DemonBaseStats, new[] { "Heart of the Forge Demon" });
    }

    /// <summary>
    /// The squad of a raid at the level, its boss first: each kind's raids grow from one boss to
    /// the whole kind.
    /// </summary>
    public List<Dwarf> GetRaidEnemies(RaidTitle raidTitle, int level)
    {
        // The boss that names the raid comes first and is followed by weaker kin, such as the
        // forest troll before the mountain and cave trolls. Unknown titles give an empty list.
        switch (raidTitle)
        {
            case RaidTitle.TrollCave:
                return new List<Dwarf> { GetCaveTroll(level) };
            case RaidTitle.TrollMountain:
                return new List<Dwarf> { GetMountainTroll(level), GetCaveTroll(level) };
            case RaidTitle.TrollForest:
                return new List<Dwarf> { GetForestTroll(level), GetMountainTroll(level), GetCaveTroll(level) };
            case RaidTitle.SpiderBlack:
                return new List<Dwarf> { GetSpider("Black Spider", level) };
            case RaidTitle.SpiderShadow:
                return new List<Dwarf> { GetSpider("Shadow Spider", level) };
            case RaidTitle.SpiderTrinity:
                // All three spiders are built at the same level, but their body ids are rolled
                // separately.
                return new List<Dwarf> { GetSpider("Shadow Spider", level), GetSpider("Black Spider", level), GetSpider("Black Spider", level) };
            case RaidTitle.DragonFire:
                return new List<Dwarf> { GetFlameWyvern(level) };
            case RaidTitle.DragonIce:
                return new List<Dwarf> { GetIceWyvern(level) };
            case RaidTitle.DragonStorm:
                return new List<Dwarf> { GetStormWyvern(level) };
            case RaidTitle.DemonForge:
                return new List<Dwarf> { GetForgeDemon(level) };
            default:
                return new List<Dwarf>();
        }
    }
}
