using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene-persistent singleton for what the shop offers and what items are worth: rarities and
/// their odds per shop tier, items built at a rarity, prices, rarity colours and forge mythril.
/// </summary>
public class ItemHelpers : MonoBehaviour
{
    public static ItemHelpers Instance;

    // Rarity order; the value scales an item's stats and price.
    public static Dictionary<string, int> rarityValues = new Dictionary<string, int>
    {
        { "normal", 0 },
        { "good", 1 },
        { "rare", 2 },
        { "epic", 3 },
        { "legendary", 4 },
        { "mythic", 5 }
    };

    // The stat modifiers ("Classes and Stats" keys, SecondaryStat names) the forge can add to an
    // item, per biome.
    public static Dictionary<MainManager.Biome, List<string>> statModifierOptionsForBiome = new Dictionary<MainManager.Biome, List<string>>
    {
        { MainManager.Biome.Forest, new List<string> { "critChance", "chanceToBleed", "lifeRegen", "dodgeChance" } },
        { MainManager.Biome.MountainPass, new List<string> { "damageReduction", "blockChance", "resistNormal", "armorPenetration" } },
        { MainManager.Biome.Cave, new List<string> { "chanceToShock", "resistThunder", "manaRegen", "chanceToPoison" } },
        { MainManager.Biome.Ruins, new List<string> { "chanceToBurn", "resistFire", "damageIncrease", "healIncrease" } },
        { MainManager.Biome.Glacier, new List<string> { "chanceToFreeze", "resistIce", "chanceToChill", "critDamage" } },
        { MainManager.Biome.Basic, new List<string> { "critChance", "damageIncrease", "damageReduction", "attackSpeed" } }
    };

    private static readonly Dictionary<string, Color> RarityColors = new Dictionary<string, Color>
    {
        { "normal", new Color(0.85f, 0.85f, 0.85f) },
        { "good", new Color(0.30f, 0.85f, 0.30f) },
        { "rare", new Color(0.25f, 0.55f, 1f) },
        { "epic", new Color(0.70f, 0.30f, 0.95f) },
        { "legendary", new Color(1f, 0.60f, 0.10f) },
        { "mythic", new Color(0.95f, 0.20f, 0.25f) }
    };

    private static readonly List<Profession> AdvancedProfessions = new List<Profession>
    {
        Profession.Paladin, Profession.Warpriest, Profession.Reaper, Profession.Warlock, Profession.Cannoneer, Profession.Beastmaster
    };

    private static readonly List<string> ChampionSets = new List<string> { "Umbra Set", "Dragon Set", "Sky Set" };

    // Starter gear for the item cards of a run's first round, one of each per round.
    private static readonly List<string> FirstRoundItems = new List<string>
    {
        "Iron Axe", "Iron Sword", "Wooden Shield", "Rusty Dagger", "Short Bow", "Fire Staff", "Frost Staff", "Novice Staff"
    };

    private List<string> _firstRoundItemsGiven = new List<string>();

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

    /// <summary>
    /// The catalogue item with that title at the rarity; "random" rolls the rarity from the shop
    /// tier. Null for an unknown title.
    /// </summary>
    public Item GetItem(string title, string rarity, bool forPlayer)
    {
        Item item = ItemDatabase.Instance.GetItemBase(title);
        if (item == null)
        {
            return null;
        }
        if (rarity == "random")
        {
            rarity = GetRarityForShopTier((int)MainManager.Instance.shopTier, forPlayer);
        }
        return ApplyRarity(item, rarity);
    }

    /// <summary>
    /// A fresh item like the given one at the rarity, built from its catalogue entry, so buying a
    /// shown item never hands out the shown instance.
    /// </summary>
    public Item CreateNewItem(Item item, string rarity)
    {
        if (item.type == "Artifact")
        {
            return ArtifactDatabase.Instance.CreateNewArtifact(item, rarity);
        }
        Item baseItem = ItemDatabase.Instance.GetItemBase(item.title);
        if (baseItem == null)
        {
            Item copy = new Item(item) { rarity = rarity, locked = false };
            copy.InitChecksum();
            return copy;
        }
        return ApplyRarity(baseItem, rarity);
    }

    // Main attributes and attack numbers grow by a quarter per rarity step, rounded up.
    private static Item ApplyRarity(Item baseItem, string rarity)
    {
        Item item = new Item(baseItem) { rarity = rarity };
        float multiplier = 1f + 0.25f * rarityValues[rarity];
        foreach (MainStat stat in new List<MainStat>(item.stats.Keys))
        {
            if (stat != MainStat.Weight && stat != MainStat.Speed && stat != MainStat.AttackSpeed && stat != MainStat.AttackMana)
            {
                item.stats[stat] = Mathf.CeilToInt(item.stats[stat] * multiplier);
            }
        }
        item.InitChecksum();
        return item;
    }

    /// <summary>
    /// Titles the shop offers at that tier: the basic professions' gear and/or the gear of the
    /// advanced professions (only once the rune circle unlocked one).
    /// </summary>
    public List<string> GetAvailableItemList(int shopTier, bool includeAdvanced, bool includeBasic)
    {
        bool advancedUnlocked = includeAdvanced && RuneCircleManager.Instance.IsAnyAdvancedProfessionUnlocked();
        List<string> titles = new List<string>();
        foreach (Item item in ItemDatabase.Instance.items)
        {
            int tier = ItemDatabase.Instance.shopTiers[item.title];
            if (tier < 1 || tier > shopTier)
            {
                continue;
            }
            bool isAdvanced = AdvancedProfessions.Contains(item.profession);
            if ((isAdvanced && advancedUnlocked) || (!isAdvanced && includeBasic))
            {
                titles.Add(item.title);
            }
        }
        return titles;
    }

    public Item GetRandomItemForShopTier(int shopTier, string rarity, bool includeAdvanced, bool includeBasic)
    {
        List<string> titles = GetAvailableItemList(shopTier, includeAdvanced, includeBasic);
        if (titles.Count == 0)
        {
            titles = GetAvailableItemList(shopTier, false, true);
        }
        return GetItem(titles[Random.Range(0, titles.Count)], rarity, true);
    }

    /// <summary>
    /// A normal starter item that no other card of this first round shows.
    /// </summary>
    public Item GetUniqueFirstRoundItem()
    {
        List<string> left = FirstRoundItems.Except(_firstRoundItemsGiven).ToList();
        if (left.Count == 0)
        {
            _firstRoundItemsGiven.Clear();
            left = new List<string>(FirstRoundItems);
        }
        string title = left[Random.Range(0, left.Count)];
        _firstRoundItemsGiven.Add(title);
        return GetItem(title, "normal", true);
    }

    public void ResetFirstRoundItems()
    {
        _firstRoundItemsGiven.Clear();
    }

    /// <summary>
    /// Cumulative chances in percent: each rarity's entry is the chance of that rarity or better,
    /// so "normal" is always 100.
    /// </summary>
    public Dictionary<string, float> GetRarityChanceForShopTier(int shopTier)
    {
        int tier = Mathf.Max(1, shopTier);
        return new Dictionary<string, float>
        {
            { "normal", 100f },
            { "good", Mathf.Min(95f, 10f + 4f * (tier - 1)) },
            { "rare", Mathf.Clamp(3f * (tier - 2), 0f, 80f) },
            { "epic", Mathf.Clamp(2f * (tier - 5), 0f, 60f) },
            { "legendary", Mathf.Clamp(tier - 9f, 0f, 40f) },
            { "mythic", Mathf.Clamp(0.5f * (tier - 14), 0f, 20f) }
        };
    }

    /// <summary>
    /// Rolls a rarity with the tier's odds. Enemies roll two tiers lower than the player.
    /// </summary>
    public string GetRarityForShopTier(int shopTier, bool forPlayer)
    {
        Dictionary<string, float> chances = GetRarityChanceForShopTier(forPlayer ? shopTier : shopTier - 2);
        float roll = Random.Range(0f, 100f);
        foreach (string rarity in new[] { "mythic", "legendary", "epic", "rare", "good" })
        {
            if (roll < chances[rarity])
            {
                return rarity;
            }
        }
        return "normal";
    }

    public string GetRarityColorHex(string rarity)
    {
        return "#" + ColorUtility.ToHtmlStringRGBA(GetRarityColor(rarity));
    }

    public Color GetRarityColor(string rarity)
    {
        return RarityColors.TryGetValue(rarity, out Color color) ? color : Color.white;
    }

    /// <summary>
    /// The buying price: the base price once more per rarity step.
    /// </summary>
    public int GetItemTotalCost(Item item)
    {
        rarityValues.TryGetValue(item.rarity, out int rarityValue);
        return item.price * (1 + rarityValue);
    }

    public int GetItemSellValue(Item item)
    {
        return GetItemTotalCost(item) / 4;
    }

    public bool IsChampionItem(Item item)
    {
        return ChampionSets.Contains(item.itemSet);
    }

    public MainManager.Biome CheckItemBiome(string title)
    {
        return ItemDatabase.Instance.itemBiomes.TryGetValue(title, out MainManager.Biome biome) ? biome : MainManager.Biome.Basic;
    }

    /// <summary>
    /// The mythril rarities disassembling the item yields: one of its own rarity, and from rare up
    /// one of the rarity below too.
    /// </summary>
    public List<string> GetMythrilDropList(Item item)
    {
        List<string> drops = new List<string> { item.rarity };
        int rarityValue = rarityValues[item.rarity];
        if (rarityValue >= 2)
        {
            drops.Add(rarityValues.First(pair => pair.Value == rarityValue - 1).Key);
        }
        return drops;
    }
}
