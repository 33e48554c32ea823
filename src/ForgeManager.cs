using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The forge hall: a click on an inventory slot lays its item on the forge (up to three), and the
/// hammer then works what lies there, paying hammerCost gold:
/// - one item alone is disassembled into mythril ore, one piece of each rarity of its mythril
///   drop list;
/// - one item with the modifier card is reforged one rarity higher, using one ore of its own
///   rarity, and gains the card's stat modifier;
/// - the ingredients of a forge recipe are upgraded into the recipe's item, which unlocks the
///   recipe for all clans.
/// The hammer's reason term (FORGE_…) is checked again after every change and shown on the hammer.
/// </summary>
public class ForgeManager : MonoBehaviour
{
    public static ForgeManager Instance;

    private const int MAX_PLACED_ITEMS = 3;
    // Gold per placed item and rarity step: a normal item costs 50, a good one 100 …
    private const int HAMMER_COST_PER_RARITY = 50;
    private const int REFORGE_ORE_AMOUNT = 1;
    // The stat modifier a reforge adds grows by 5% per rarity step of the result.
    private const float REFORGE_BUFF_PER_RARITY = 0.05f;

    public int hammerCost;

    public UIInventoryStorage uIInventoryStorage;
    public UIInventoryStorage forgeStorage;
    public HammerButtonForge hammerButton;
    public ModifierCard modifierCard;
    public GameObject mythrilPrefab;
    public Transform mythrilPanel;
    public TooltipInfoForge tooltipInfoForge;
    public GameObject recipesPopout;
    public List<ForgeRecipeEntry> recipeEntries = new List<ForgeRecipeEntry>();
    public TooltipItem tooltipItem;

    private List<Item> _placedItems = new List<Item>();
    private List<GameObject> _mythrilItems = new List<GameObject>();

    private void Awake()
    {
        Instance = this;
        foreach (ForgeRecipeEntry entry in recipeEntries)
        {
            entry.tooltip = tooltipItem;
        }
    }

    /// <summary>
    /// The recipe book is filled while its popout is still open, then closed.
    /// </summary>
    private void Start()
    {
        uIInventoryStorage.ItemClicked += PlaceItem;
        UpdateRecipes();
        recipesPopout.SetActive(false);
        UpdateForge();
    }

    // Leaving the hall by its close button does not ask CanNavigate, so what still lies on the
    // forge goes back to the inventory.
    private void OnDestroy()
    {
        MainManager.Instance.playerItems.AddRange(_placedItems);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public bool CanNavigate()
    {
        return _placedItems.Count == 0;
    }

    public void PlaceItem(Item item)
    {
        if (_placedItems.Count >= MAX_PLACED_ITEMS)
        {
            return;
        }
        MainManager.Instance.playerItems.Remove(item);
        _placedItems.Add(item);
        UpdateForge();
    }

    public void CancelForge()
    {
        MainManager.Instance.playerItems.AddRange(_placedItems);
        _placedItems.Clear();
        modifierCard.PutAway();
        UpdateForge();
    }

    /// <summary>
    /// Shows the inventory, the forge and the clan's ore and tells the hammer whether (and why not) it can forge.
    /// </summary>
    public void UpdateForge()
    {
        uIInventoryStorage.ShowItems(MainManager.Instance.playerItems);
        forgeStorage.ShowItems(_placedItems);
        UpdateMythril();
        string reason = HammerButton(false);
        hammerButton.ForgeConfigurationChanged(reason.Contains("SUCCESS"), reason);
    }

    /// <summary>
    /// The reason term for what lies on the forge; with execute a successful configuration is
    /// forged and paid for.
    /// </summary>
    public string HammerButton(bool execute)
    {
        string reason = CheckConfiguration(out string recipe);
        if (!execute || !reason.Contains("SUCCESS"))
        {
            return reason;
        }

        MainManager.Instance.ReduceGold(hammerCost);
        Item item = _placedItems[0];
        switch (reason)
        {
            case "FORGE_DISASSEMBLE_SUCCESS":
                foreach (string rarity in ItemHelpers.Instance.GetMythrilDropList(item))
                {
                    MainManager.Instance.mythrilAmount[rarity] += 1;
                }
                break;
            case "FORGE_REFORGE_SUCCESS":
                (string resultRarity, string ingredientRarity, float buffPercentage) = GetReforgeRarities();
                MainManager.Instance.mythrilAmount[ingredientRarity] -= REFORGE_ORE_AMOUNT;
                Item reforged = ItemHelpers.Instance.CreateNewItem(item, resultRarity);
                reforged.statModifiers = new Dictionary<string, int>(item.statModifiers);
                reforged.GrantStatModifier(new Dictionary<string, int> { { modifierCard.statModifier, Mathf.CeilToInt(buffPercentage * 100) } });
                MainManager.Instance.playerItems.Add(reforged);
                break;
            case "FORGE_UPGRADE_SUCCESS":
                Item result = ItemHelpers.Instance.GetItem(recipe, "normal", true) ?? ArtifactDatabase.Instance.GetArtifact(recipe, "normal", true);
                MainManager.Instance.AddNewPlayerItem(result, true, gameObject);
                if (!IsRecipeUnlocked(recipe))
                {
                    SaveDataManager.Instance.globalData.unlockedFunctionalities.Add(recipe);
                    SaveDataManager.Instance.SaveGlobalData();
                    UpdateRecipes();
                }
                break;
        }

        _placedItems.Clear();
        modifierCard.PutAway();
        SaveDataManager.Instance.SaveProgress(false);
        UpdateForge();
        return reason;
    }

    // One piece per rarity the clan has ore of, with its amount.
    private void UpdateMythril()
    {
        foreach (GameObject mythrilItem in _mythrilItems)
        {
            Destroy(mythrilItem);
        }
        _mythrilItems.Clear();

        foreach (KeyValuePair<string, int> mythril in MainManager.Instance.mythrilAmount)
        {
            if (mythril.Value > 0)
            {
                GameObject mythrilItem = Instantiate(mythrilPrefab, mythrilPanel);
                MythrilItem item = mythrilItem.GetComponent<MythrilItem>();
                item.rarity = mythril.Key;
                item.amount = mythril.Value;
                item.tooltipInfoForge = tooltipInfoForge;
                _mythrilItems.Add(mythrilItem);
            }
        }
    }

    // One entry per recipe, in the recipe list's order; a locked recipe is a silhouette.
    private void UpdateRecipes()
    {
        List<string> recipes = DwarfDatabase.ForgeRecipeItems.Keys.ToList();
        for (int i = 0; i < recipeEntries.Count; i++)
        {
            recipeEntries[i].UpdateRecipeEntry(recipes[i], IsRecipeUnlocked(recipes[i]));
        }
    }

    public bool IsRecipeUnlocked(string recipe)
    {
        return SaveDataManager.Instance.globalData.unlockedFunctionalities.Contains(recipe);
    }

    public int GetMythrilAmountFromDisassembly()
    {
        return _placedItems.Count == 1 ? ItemHelpers.Instance.GetMythrilDropList(_placedItems[0]).Count : 0;
    }

    /// <summary>
    /// The placed item's next rarity, the rarity of the ore it takes (its own) and the stat
    /// modifier's size as a fraction.
    /// </summary>
    public (string resultRarity, string ingredientRarity, float buffPercentage) GetReforgeRarities()
    {
        string ingredientRarity = _placedItems[0].rarity;
        int resultValue = ItemHelpers.rarityValues[ingredientRarity] + 1;
        string resultRarity = ItemHelpers.rarityValues.FirstOrDefault(pair => pair.Value == resultValue).Key;
        return (resultRarity, ingredientRarity, REFORGE_BUFF_PER_RARITY * resultValue);
    }

    private string CheckConfiguration(out string recipe)
    {
        recipe = null;
        hammerCost = HAMMER_COST_PER_RARITY * _placedItems.Sum(item => 1 + ItemHelpers.rarityValues[item.rarity]);

        string reason;
        if (_placedItems.Count == 0)
        {
            reason = "FORGE_NO_ITEM_PLACED";
        }
        else if (_placedItems.Count > 1)
        {
            List<string> titles = _placedItems.Select(item => item.title).OrderBy(title => title).ToList();
            recipe = DwarfDatabase.ForgeRecipeItems.FirstOrDefault(pair => pair.Value.OrderBy(title => title).SequenceEqual(titles)).Key;
            if (recipe != null)
            {
                reason = "FORGE_UPGRADE_SUCCESS";
            }
            else if (DwarfDatabase.ForgeRecipeItems.Values.Any(ingredients => IsPartOf(titles, ingredients)))
            {
                reason = "FORGE_NOT_ENOUGH_INGREDIENTS";
            }
            else
            {
                reason = "FORGE_WRONG_CONFIGURATION";
            }
        }
        else if (!modifierCard.isChosen)
        {
            reason = "FORGE_DISASSEMBLE_SUCCESS";
        }
        else if (_placedItems[0].rarity == "mythic")
        {
            reason = "FORGE_WRONG_CONFIGURATION";
        }
        else if (MainManager.Instance.mythrilAmount[_placedItems[0].rarity] < REFORGE_ORE_AMOUNT)
        {
            reason = "FORGE_NOT_ENOUGH_INGREDIENTS";
        }
        else
        {
            reason = "FORGE_REFORGE_SUCCESS";
        }

        if (reason.Contains("SUCCESS") && MainManager.Instance.GetCurrentGold() < hammerCost)
        {
            reason = "FORGE_NOT_ENOUGH_GOLD";
        }
        return reason;
    }

    // Whether every placed title is one of the recipe's ingredients, each used once.
    private static bool IsPartOf(List<string> titles, List<string> ingredients)
    {
        List<string> left = new List<string>(ingredients);
        return titles.All(title => left.Remove(title));
    }
}
