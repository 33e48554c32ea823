/*
 * Drives the post-battle loot screen. Awake adds any raid reward potion to MainManager's shared
 * loot list, builds the mythril panels and one UILootItem slot per looted item, and picks the
 * result message from the battle type, the experience gained and the loot. The sell and
 * disassemble buttons empty that shared list and blank the slots, and Update rewrites the value
 * text whenever GetLootValue changes.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class LootLayoutCreator : MonoBehaviour
{
    public TMP_Text lootText;
    public GameObject lootItemPrefab;
    public GameObject mythrilPrefab;
    public Transform mythrilPanel;
    public TooltipInfoForge tooltipInfoForge;
    /// <summary>
    /// Cleared only when real items were looted; mythril on its own leaves it true.
    /// </summary>
    [HideInInspector] public bool isLootEmpty = true;

    /// <summary>
    /// The button handlers check these entries against null, which also skips slots whose Unity
    /// objects have been destroyed.
    /// </summary>
    private List<UILootItem> _lootSlots = new();
    private List<GameObject> _mythrilItems = new();
    private string _lootString = "";
    private int _lootValue;
    [SerializeField] private UnityEngine.UI.Selectable _nextSelectableAfterAllSelected;
    [SerializeField] private Platforms.Ui.NavigationLayer _navigationLayer;

    private void Awake()
    {
        // The raid potion must be added before the loot list is read below, so that it gets a slot
        // and is included in the counts.
        AddRaidLoot();

        _navigationLayer.OnLayerSelected += OnLayerSelected;

        List<Item> lootItems = MainManager.Instance.loot;
        // Besides returning the total amount, CheckMythril also creates the mythril panels.
        int mythrilAmount = CheckMythril();
        bool mythrilIsLoot = false;
        if(mythrilAmount > 0)
        {
            mythrilIsLoot = true;
        }

        // The message is chosen in this order: brawl, then retreat when no exp was gained, then no
        // loot, then loot.
        if (MainManager.Instance.battleType == MainManager.BattleType.Brawl)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "brawl over");
        // If dwarfs retreated
        }
        else if (MainManager.Instance.totalBattleStats["exp"] == 0)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "battle retreat");
        }
        else if (lootItems.Count == 0 && !mythrilIsLoot)
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "no loot");
        }
        else
        {
            _lootString = LocalizationManager.Instance.GetLocalizedString("Battle Results", "loot");
            if (lootItems.Count > 0) isLootEmpty = false;
        }

        if(lootItems.Count + mythrilAmount > 0)
        {
            MainManager.PlatformHandler.UpdateOnlineStats("lootAcquired", lootItems.Count + mythrilAmount);
        }
        
        // Apply items
        foreach(Item lootItem in lootItems)
        {
            GameObject lootItemPanel = Instantiate(lootItemPrefab);
            lootItemPanel.transform.SetParent(transform);
            lootItemPanel.transform.localScale = new Vector3(1f, 1f, 1f);
            UILootItem uiLootItem = lootItemPanel.GetComponentInChildren<UILootItem>();
            uiLootItem.UpdateItem(lootItem);
            _lootSlots.Add(uiLootItem);
            // Only artifacts advance Collect quests, and they are tracked by title.
            if (lootItem.type == "Artifact")
            {
                QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, lootItem.title);
            }
        }

        _lootValue = MainManager.Instance.GetLootValue();
        lootText.text = _lootString;
        // The value suffix is added here only when positive. Update rewrites it with the suffix
        // whenever the value changes, even when it drops to zero.
        if (_lootValue > 0)
        {  
            lootText.text += " (<color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "value") + ": " + _lootValue.ToString() + "</color>)";
        }
    }

    private void AddRaidLoot()
    {
        // No raid reward is given when the battle produced no gold. Each raid type adds one fixed
        // consumable at a fixed rarity.
        if (MainManager.Instance.GetGoldIncreaseFromBattle() == 0) return;
        // Add loot artifact to list
        if (MainManager.Instance.battleType == MainManager.BattleType.RaidTroll)
        {
            Item item = ArtifactDatabase.Instance.GetConsumable("Potion of Traits", "epic");
            MainManager.Instance.loot.Add(item);
        }
        else if (MainManager.Instance.battleType == MainManager.BattleType.RaidSpider)
        {
            Item item = ArtifactDatabase.Instance.GetConsumable("Potion of Rebirth", "legendary");
            MainManager.Instance.loot.Add(item);
        }
        else if (MainManager.Instance.battleType == MainManager.BattleType.RaidDragon)
        {
            Item item = ArtifactDatabase.Instance.GetConsumable("Potion of Growth", "mythic");
            MainManager.Instance.loot.Add(item);
        }
    }

    private void OnDestroy()
    {
        _navigationLayer.OnLayerSelected -= OnLayerSelected;
    }

    private void Update()
    {
        int lootValue = MainManager.Instance.GetLootValue();
        if (lootValue != _lootValue)
        {
            _lootValue = lootValue;
            lootText.text = _lootString + " (<color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "value") + ": " + _lootValue.ToString() + "</color>)";
        }
    }

    /// <summary>
    /// Rebuilds the mythril panels from scratch: it destroys the previous panels, then creates one
    /// per nonzero rarity entry and returns the sum of all amounts.
    /// </summary>
    public int CheckMythril()
    {
        string mythrilRarity = "";
        int mythrilAmount = 0;

        foreach (GameObject mythrilItem in _mythrilItems)
        {
            Destroy(mythrilItem);
        }
        _mythrilItems.Clear();

        foreach (var mythrilEntry in MainManager.Instance.lootMythril)
        {
            if (mythrilEntry.Value != 0)
            {
                mythrilAmount += mythrilEntry.Value;
                mythrilRarity = mythrilEntry.Key;

                GameObject mythrilItemPanel = Instantiate(mythrilPrefab);
                mythrilItemPanel.transform.SetParent(mythrilPanel);
                mythrilItemPanel.transform.localScale = new Vector3(1f, 1f, 1f);
                mythrilItemPanel.GetComponentInChildren<MythrilItem>().rarity = mythrilRarity;
                mythrilItemPanel.GetComponentInChildren<MythrilItem>().amount = mythrilEntry.Value;
                mythrilItemPanel.GetComponentInChildren<MythrilItem>().tooltipInfoForge = tooltipInfoForge;
                _mythrilItems.Add(mythrilItemPanel);
            }
        }
        return mythrilAmount;
    }

    public void SellAllButton()
    {
        // Order matters: the loot value is read and paid out before the loot list is cleared.
        MainManager.Instance.AddGold(MainManager.Instance.GetLootValue());
        MainManager.Instance.loot.Clear();
        foreach (UILootItem lootSlot in _lootSlots)
        {
            if (lootSlot == null)
            {
                continue;
            }
            lootSlot.UpdateItem(null);
            lootSlot.interactable = false;
        }

        _nextSelectableAfterAllSelected.Select();
    }

    public void DisassembleAllButton()
    {
        // Mythril is rolled from the loot before the list is cleared, because DisassembleLoot
        // iterates that list.
        DisassembleLoot();
        MainManager.Instance.loot.Clear();
        foreach (UILootItem lootSlot in _lootSlots)
        {
            if (lootSlot == null)
            {
                continue;
            }
            lootSlot.UpdateItem(null);
            lootSlot.interactable = false;
        }

        _nextSelectableAfterAllSelected.Select();
    }

    public void DisassembleLoot()
    {
        foreach (Item item in MainManager.Instance.loot)
        {
            // Normal items yield one normal mythril about half the time. Other items add one
            // mythril for each entry in their drop list, and each of those rarity keys must
            // already exist in lootMythril.
            if (item.rarity == "normal")
            {
                if (Random.Range(0f, 1f) < 0.5f)
                {
                    MainManager.Instance.lootMythril["normal"] += 1;
                }
            }
            else
            {
                List<string> mythrilDropList = ItemHelpers.Instance.GetMythrilDropList(item);
                foreach (string mythril in mythrilDropList)
                {
                    MainManager.Instance.lootMythril[mythril] += 1;
                }
            }
        }
        // Redraws the panels with the updated counts.
        CheckMythril();
    }

    // Only select the first slot automatically
    private void OnLayerSelected()
    {
        // Focuses the first loot slot when the navigation layer is selected, and does nothing when
        // there are no slots.
        if(_lootSlots == null){return;}
        if(_lootSlots.Count <=0){return;}
        _lootSlots[0].Select();
    }
}
