/*
 * Builds and runs one card on the preparation screen: a battle, a recruit or an item to buy,
 * chosen by cardType. Awake fixes the per-card odds and any special event, and RollEvent then
 * rolls the card's content and fills its UI. RollEvent stores or restores the Unity random state
 * for this card slot, so a saved state rolls the same card again. CanClick checks whether a click
 * can succeed and shows a message if not. ButtonClick applies the result to MainManager and, on
 * success, rolls a fresh card. specialCard, _buyItem, _recruitDwarf, uIEnemys and _treasureMythril
 * are written by RollEvent and read by ButtonClick, so a card must be rolled before it is clicked.
 */
using DatabaseAccess;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class ButtonCreator : MonoBehaviour
{
    /// <summary>
    /// Picks which branch Awake, CanClick, ButtonClick, RollEvent and the tooltip methods take, and
    /// is the first key into MainManager.cardStates.
    /// </summary>
    public enum CardType
    {
        Battle = 0,
        Recruit = 1,
        Item = 2
    }

    /// <summary>
    /// Marks what the current roll produced. ButtonClick reads Treasure, CreateOrc reads
    /// ChieftainOrc and ChampionOrc, and the battle label depends on it. RollEvent resets it to
    /// None at the start of each roll.
    /// </summary>
    public enum SpecialCard
    {
        None = 0,
        ChieftainOrc = 1,
        ChampionOrc = 2,
        ShinyDwarf = 3,
        Artifact = 4,
        Treasure = 5,
        Consumable = 6,
    }

    /// <summary>
    /// Set in Awake from the game state. FirstRound is cleared again after the first item roll uses
    /// it, while Artifact and ChampionSelection turn the card into a free pick.
    /// </summary>
    public enum SpecialEvent
    {
        None = 0,
        FirstRound = 1,
        Artifact = 2,
        ChampionSelection = 3,
    }

    /// <summary>
    /// Chance that CreateDwarf or CreateShinyDwarf makes a female dwarf; 0.1 gives one in ten.
    /// </summary>
    public static float FEMALE_CHANCE = 0.1f;

    /// <summary>
    /// Base treasure chance. Awake scales it by the rune bonus, so a +50 bonus gives 0.03 × 1.5 =
    /// 0.045.
    /// </summary>
    public static float TREASURE_CHANCE_BASE = 0.03f;

    /// <summary>
    /// Ambush chance added per battle reroll. RollEvent applies it only after more than two
    /// rerolls.
    /// </summary>
    public static float AMBUSH_CHANCE_BASE = 0.002f;

    /// <summary>
    /// Base champion battle chance, scaled in Awake into _championChance.
    /// </summary>
    public static float CHAMPION_BATTLE_CHANCE_BASE = 0.01f;

    /// <summary>
    /// Base chieftain battle chance, scaled in Awake into _chieftainChance.
    /// </summary>
    public static float CHIEFTAIN_BATTLE_CHANCE_BASE = 0.05f;

    /// <summary>
    /// Chance that an artifact roll is swapped for a potion. It applies only when Awake has
    /// unlocked at least one consumable.
    /// </summary>
    public static float CONSUMABLE_CHANCE = 0.01f;

    public int numberOfSlots = 6;

    /// <summary>
    /// Slot number of this card. cardStates and the champion lists use it minus one, while
    /// lockedItems and lockedRecruits are indexed with it as is.
    /// </summary>
    public int buttonNumber;

    /// <summary>
    /// Set in the Inspector. An item card can also have it set again in RollEvent.
    /// </summary>
    public ButtonCreator.CardType cardType;

    public GameObject characterPrefab;

    public GameObject mythrilPrefab;

    public Transform characterPanel;

    public Transform mythrilPanel;

    public TMP_Text cardNameText;

    public UIManagerEventScene uIManager;

    public RerollButton rerollButton;

    public UIBuy uIBuy;

    public UIRecruit uIRecruit;

    public TMP_Text buttonText;

    public TMP_Text statsText;

    public GameObject tooltipEnemy;

    public GameObject tooltipDwarf;

    public GameObject tooltipItem;

    public GameObject textEndlessObject;

    /// <summary>
    /// Biome tied to the current roll: a random pick for battles, the item's biome for items, and
    /// Basic for locked recruits. ButtonClick copies it to MainManager.nextBiome when a battle is
    /// chosen.
    /// </summary>
    [HideInInspector]
    public MainManager.Biome biome;

    /// <summary>
    /// One entry per enemy group shown on the battle card. ButtonClick expands each entry into
    /// enemyAmount separate orcs.
    /// </summary>
    [HideInInspector]
    public List<UIEnemy> uIEnemys = new List<UIEnemy>();

    /// <summary>
    /// Read from MainManager only above level 10, so lower levels keep the field's current value.
    /// Any value above zero makes CreateOrc put elite orcs in the last two groups and labels the
    /// card ELITE.
    /// </summary>
    [HideInInspector]
    public int eliteLevel;

    [HideInInspector]
    public ButtonCreator.SpecialEvent specialEvent;

    [HideInInspector]
    public ButtonCreator.SpecialCard specialCard;

    /// <summary>
    /// One-shot flag. The next CreateDwarf multiplies the veteran chance by ten and then clears it.
    /// </summary>
    [HideInInspector]
    public bool isVeteranReroll = false;

    /// <summary>
    /// Selectable that the first two enemy portraits navigate up to, wired in SetupEnemyNavigation.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Selectable _enemyUpTarget;

    /// <summary>
    /// Dwarf offered by a recruit card. ButtonClick gives it a fresh id and adds it to the field or
    /// the tavern.
    /// </summary>
    private Dwarf _recruitDwarf;

    /// <summary>
    /// Item offered by an item card. RollEvent resets it to null before every roll.
    /// </summary>
    private Item _buyItem;

    /// <summary>
    /// Enemy positions, counted as CreateOrc's orcCounter, that become rare orcs on a chieftain
    /// card.
    /// </summary>
    private List<int> _rareOrcPosList;

    /// <summary>
    /// Portraits and mythril icons spawned by the last roll. The next roll destroys them before it
    /// builds new ones.
    /// </summary>
    private List<GameObject> _tmpObjects = new List<GameObject>();

    /// <summary>
    /// Mythril pieces of a treasure card, mapped from rarity to count. ButtonClick adds them to
    /// MainManager.mythrilAmount.
    /// </summary>
    private Dictionary<string, int> _treasureMythril = new Dictionary<string, int>();

    /// <summary>
    /// Potions that an artifact roll can turn into. Awake fills this list from the raid level.
    /// </summary>
    private List<Item> _availableConsumableItems = new List<Item>();

    /// <summary>
    /// Champion passives, indexed by buttonNumber minus one. The three champion lists are parallel,
    /// so a champion card needs buttonNumber 1 to 3.
    /// </summary>
    private static List<string> _championPassives = new List<string>
	{
		"Heart of Darkness",
		"Heart of Fire",
		"Heart of Thunder"
	};

    /// <summary>
    /// Beard ids for the three champions, in the same order as _championPassives.
    /// </summary>
    private static List<int> _championBeardIDs = new List<int>
	{
		2,
		0,
		1
	};

    /// <summary>
    /// Hair ids for the three champions, in the same order as _championPassives.
    /// </summary>
    private static List<int> _championHairIDs = new List<int>
	{
		0,
		1,
		3
	};

    private float _treasureChance;

    private float _championChance;

    private float _chieftainChance;

    /// <summary>
    /// Set once SetupEnemyNavigation has wired the portraits. Each battle roll clears it, so the
    /// new portraits get wired again.
    /// </summary>
    private bool _enemyNavigationFixed;

    public Selectable EnemyUpTarget
    {
        get { return _enemyUpTarget; }
    }

    /// <summary>
    /// Runs once per card before any roll. It reads MainManager and RuneCircleManager, which must
    /// already exist. Later checks override earlier ones, so an artifact or champion event replaces
    /// FirstRound on the card type it applies to.
    /// </summary>
    private void Awake()
    {
        specialEvent = ButtonCreator.SpecialEvent.None;
        specialCard = ButtonCreator.SpecialCard.None;
        biome = MainManager.Instance.GetBiome();
        // Each chance is its base times (1 + rune stat / 100). A +20 stat turns the treasure base
        // of 0.03 into 0.036.
        _treasureChance = TREASURE_CHANCE_BASE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.trasureChanceIncrease] / 100f);
        _championChance = CHAMPION_BATTLE_CHANCE_BASE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        _chieftainChance = CHIEFTAIN_BATTLE_CHANCE_BASE * (1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        // Tags the card for the first-round item. An item card's first roll uses the tag and then
        // clears it.
        if (MainManager.Instance.isFirstRound)
        {
            specialEvent = ButtonCreator.SpecialEvent.FirstRound;
        }
        if (MainManager.Instance.level > 10)
        {
            eliteLevel = MainManager.Instance.GetEliteLevel();
        }
        // Only item cards can become the artifact pick and only recruit cards the champion pick,
        // and both replace a FirstRound tag.
        if (cardType == ButtonCreator.CardType.Item && MainManager.Instance.IsArtifactEvent())
        {
            specialEvent = ButtonCreator.SpecialEvent.Artifact;
        }
        if (cardType == ButtonCreator.CardType.Recruit && MainManager.Instance.IsChampionSelectionEvent())
        {
            specialEvent = ButtonCreator.SpecialEvent.ChampionSelection;
        }
        // The potion pool grows with raid level and the thresholds add up: raid 5 offers only
        // Potion of Traits, and raid 9 offers all three.
        _availableConsumableItems.Clear();
        if (MainManager.Instance.raidLevel >= 3) {
            _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Traits", "epic"));
        }
        if (MainManager.Instance.raidLevel >= 6) {
            _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Rebirth", "legendary"));
        }
        if (MainManager.Instance.raidLevel >= 9) {
            _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Growth", "mythic"));
        }
    }

    /// <summary>
    /// True for the free-pick events, where the card is chosen rather than bought.
    /// </summary>
    public bool IsSelectionEvent()
    {
        if (specialEvent == ButtonCreator.SpecialEvent.Artifact || specialEvent == ButtonCreator.SpecialEvent.ChampionSelection)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks a click without changing game state. On failure it shows an info message anchored to
    /// this card and returns false. Battle cards always pass.
    /// </summary>
    public bool CanClick()
    {
        ButtonCreator.CardType cardType = this.cardType;
        if (cardType != ButtonCreator.CardType.Battle)
        {
            if (cardType != ButtonCreator.CardType.Item)
            {
                if (cardType == ButtonCreator.CardType.Recruit)
                {
                    // Room exists if the field holds fewer than 10 dwarves, or the tavern is
                    // unlocked and holds fewer than 10. ButtonClick uses the same order: field
                    // first, then tavern.
                    if (MainManager.Instance.playerDwarfs.Count < 10 || (MainManager.Instance.tavernDwarfs.Count < 10 && SaveDataManager.Instance.globalData.unlockedHalls.Contains("tavern")))
                    {
                        if (MainManager.Instance.HasEnoughGold(uIRecruit.GetRecruitCost()))
                        {
                            return true;
                        }
                        else
                        {
                            InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", this.gameObject, 0f);
                        }
                    }
                    else
                    {
                        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NO_DWARF_SPACE", this.gameObject, 0f);
                    }
                }
            }
            else
            {
                // Inventory space is checked first. An artifact pick is free, so it skips the gold
                // check.
                if (MainManager.Instance.playerItems.Count < MainManager.maxInventorySpace)
                {
                    if (this.specialEvent == ButtonCreator.SpecialEvent.Artifact)
                    {
                        return true;
                    }
                    else if (MainManager.Instance.HasEnoughGold(ItemHelpers.Instance.GetItemTotalCost(_buyItem)))
                    {
                        return true;
                    }
                    else
                    {
                        InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", this.gameObject, 0f);
                    }
                }
                else
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", this.gameObject, 0f);
                }
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies the card's effect. The first-round flag is cleared on any click, even one that
    /// fails. On success the card rolls again at once, so every read of this roll's fields must
    /// happen before the RollEvent at the end.
    /// </summary>
    public void ButtonClick()
    {
        if (MainManager.Instance.isFirstRound)
        {
            MainManager.Instance.isFirstRound = false;
        }
        bool success = false;
        switch (this.cardType)
        {
	        case ButtonCreator.CardType.Battle:
	        	switch (this.specialCard)
	        	{
		        	// A treasure card adds each rarity's count to the player's mythril and starts
		        	// no battle.
		        	case ButtonCreator.SpecialCard.Treasure:
		        	{
		        		foreach (KeyValuePair<string, int> pair in _treasureMythril)
		        		{
		        			MainManager.Instance.mythrilAmount[pair.Key] += pair.Value;
		        		}
		        		success = true;
		        		break;
		        	}
		        	// A normal battle replaces the whole enemy list with orcs built from the
		        	// groups shown on this card.
		        	default:
		        	{
		        		MainManager.Instance.ClearAllEnemies();
		        		// posCounter numbers every orc across all groups, so groups of 3 and 2 get
		        		// positions and ids 0 to 4.
		        		var posCounter = 0;
		        		foreach (var current in this.uIEnemys)
		        		{
		        			for (int i = 0; i < current.enemyAmount; i++)
		        			{
		        				Dwarf orcDwarf = new Dwarf(current.dwarf);
		        				// RollStats works on a new dictionary copied from the template's
		        				// stats, so the dictionary taken over from the template is left
		        				// unchanged.
		        				Dictionary<MainStat, int> rolledStats = new Dictionary<MainStat, int>(orcDwarf.stats);
		        				EnemyDatabase.Instance.RollStats(rolledStats);
		        				orcDwarf.stats = rolledStats;
		        				orcDwarf.Position = posCounter;
		        				orcDwarf.id = posCounter;
		        				// Only the first orc of each group keeps the group's loot item;
		        				// its copies drop it.
		        				if (orcDwarf.lootItem != null && i > 0)
		        				{
		        					orcDwarf.lootItem = null;
		        				}
		        				MainManager.Instance.enemyOrcs.Add(orcDwarf);
		        				posCounter++;
		        			}
		        		}
		        		// These fields hand the chosen fight to the battle setup: its biome and
		        		// whether it runs as Endless or Orc.
		        		MainManager.Instance.battleChosen = true;
		        		MainManager.Instance.nextBiome = this.biome;
		        		if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
		        		{
		        			MainManager.Instance.battleType = MainManager.BattleType.Endless;
		        		}
		        		else
		        		{
		        			MainManager.Instance.battleType = MainManager.BattleType.Orc;
		        		}
		        		break;
		        	}
	        	}
	        	break;
	        case ButtonCreator.CardType.Item:
            {
	        	// Inventory space is checked again here, because ButtonClick does not call
	        	// CanClick itself.
	        	if (MainManager.Instance.playerItems.Count < MainManager.maxInventorySpace)
	        	{
	        		// The artifact pick costs no gold. It saves progress and has the reroll button
	        		// replace the artifact event cards.
	        		if (this.specialEvent == ButtonCreator.SpecialEvent.Artifact)
	        		{
	        			SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_NO_SHOPPING, 1, false);
	        			MainManager.Instance. AddNewPlayerItem(this._buyItem, false, this.gameObject);
	        			if (!MainManager.Instance.isFirstRound)
	        			{
	        				QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, this._buyItem.title, 1);
	        			}
	        			SaveDataManager.Instance.SetLastArtifactPicked();
	        			SaveDataManager.Instance.SaveProgress(true);
	        			rerollButton.RerollAfterArtifactEvent(buttonNumber);
	        			success = true;
	        		}
	        		else if (MainManager.Instance.ReduceGold(ItemHelpers.Instance.GetItemTotalCost(_buyItem), false))
	        		{
	        			SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_NO_SHOPPING, 1, false);
	        			MainManager.Instance.AddNewPlayerItem(this._buyItem, false, this.gameObject);
	        			QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, this._buyItem.title, 1);
	        			success = true;
	        		}
	        	}
	        	break;
	        }
	        case ButtonCreator.CardType.Recruit:
            {
	        	// toTavern is set only when the field is full and the tavern has room, and it
	        	// sends the recruit there.
	        	bool toTavern = false;
	        	if (MainManager.Instance.playerDwarfs.Count < 10)
	        	{
	        		if (MainManager.Instance.ReduceGold(uIRecruit.GetRecruitCost()))
	        		{
	        			success = true;
	        		}
	        	}
	        	else if (SaveDataManager.Instance.globalData.unlockedHalls.Contains("tavern") && MainManager.Instance.tavernDwarfs.Count < 10)
	        	{
	        		if (MainManager.Instance.ReduceGold(uIRecruit.GetRecruitCost()))
	        		{
	        			success = true;
	        			// The field is full, so the recruit goes to the tavern.
	        			toTavern = true;
	        		}
	        	}
	        	if (success)
	        	{
	        		// The id is handed out only once the recruit is paid for, replacing the -1 it
	        		// was created with.
	        		this._recruitDwarf.id = MainManager.Instance.GetDwarfID();
	        		if (this.specialEvent == ButtonCreator.SpecialEvent.ChampionSelection)
	        		{
	        			MainManager.Instance.championChosen = true;
	        			MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_CHAMPION);
	        			MainManager.Instance.CheckDwarfForChampionItems(this._recruitDwarf);
	        		}
	        		if (toTavern)
	        		{
	        			MainManager.Instance.tavernDwarfs.Add(this._recruitDwarf);
	        		}
	        		else
	        		{
	        			MainManager.Instance.playerDwarfs.Add(this._recruitDwarf);
	        			// The achievement stat counts each recruit that brings the field above
	        			// five dwarves.
	        			if (MainManager.Instance.playerDwarfs.Count > 5)
	        			{
	        				SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_ELITE_DWARVES, 1, false);
	        			}
	        		}
	        		// After a champion is chosen, the reroll button replaces the champion cards
	        		// and progress is saved.
	        		if (this.specialEvent == ButtonCreator.SpecialEvent.ChampionSelection)
	        		{
	        			rerollButton.RerollAfterChampionSelectionEvent(buttonNumber);
	        			SaveDataManager.Instance.SaveProgress(true);
	        		}
	        	}
	        	break;
	        }
        }
        // A successful click rolls this card again with firstRoll false, so the random state used
        // for the new card is stored first.
        if (success)
        {
            this.RollEvent(false);
        }
    }

    /// <summary>
    /// Half the time the battle stays in the current biome. Otherwise it draws evenly from
    /// GetAvailableBiomes, which may return the current biome as well.
    /// </summary>
    private MainManager.Biome GetBattleBiome()
    {
        MainManager.Biome biome = MainManager.Instance.GetBiome();
        if (UnityEngine.Random.value < 0.5f)
        {
            return biome;
        }
        List<MainManager.Biome> availableBiomes = MainManager.Instance.GetAvailableBiomes();
        return availableBiomes[UnityEngine.Random.Range(0, availableBiomes.Count)];
    }

    /// <summary>
    /// Rolls this card's content and rebuilds its UI. With firstRoll true it restores the random
    /// state stored for this card type and slot, so the stored card comes back. Otherwise it stores
    /// the current state before any draw, so the card can be rebuilt later. Every random draw after
    /// that depends on the order of the calls below, so reordering them changes what a stored state
    /// produces.
    /// </summary>
    public void RollEvent(bool firstRoll = false)
    {
        this.specialCard = ButtonCreator.SpecialCard.None;
        this._buyItem = null;
        // For item cards, the artifact event forces an artifact. Otherwise a locked item for this
        // slot is kept, and a new item is rolled only if none is locked.
        if (this.cardType == ButtonCreator.CardType.Item)
        {
            if (this.specialEvent == ButtonCreator.SpecialEvent.Artifact)
            {
                this.specialCard = ButtonCreator.SpecialCard.Artifact;
            }
            else
            {
                this._buyItem = MainManager.Instance.lockedItems[this.buttonNumber];
                if (this._buyItem != null)
                {
                    this.cardType = ButtonCreator.CardType.Item;
                }
            }
        }
        // Portraits and icons from the previous roll are destroyed before new ones are spawned.
        foreach (GameObject current in this._tmpObjects)
        {
            UnityEngine.Object.Destroy(current);
        }
        this._tmpObjects.Clear();
        this.uIEnemys.Clear();
        this._treasureMythril.Clear();
        // The three tooltips are switched on while the card is rebuilt. The end of the method sets
        // each back to the visibility it had before.
        bool dwarfTooltipActive = this.tooltipDwarf.activeSelf;
        bool enemyTooltipActive = this.tooltipEnemy.activeSelf;
        bool itemTooltipActive = this.tooltipItem.activeSelf;
        this.tooltipDwarf.SetActive(true);
        this.tooltipEnemy.SetActive(true);
        this.tooltipItem.SetActive(true);
        if (firstRoll)
        {
            // Restoring the state before any random draw is what makes the first roll repeat the
            // stored card.
            UnityEngine.Random.state = MainManager.Instance.cardStates[this.cardType][this.buttonNumber - 1];
        }
        else
        {
            MainManager.Instance.cardStates[this.cardType][this.buttonNumber - 1] = UnityEngine.Random.state;
        }
        ButtonCreator.CardType cardType = this.cardType;
        if (cardType != ButtonCreator.CardType.Battle)
        {
            if (cardType != ButtonCreator.CardType.Recruit)
            {
                if (cardType == ButtonCreator.CardType.Item)
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "buy", false);
                    this.uIBuy.gameObject.SetActive(true);
                    // Odds that an unlocked item slot rolls an artifact instead of a shop item,
                    // taken for the current level.
                    float chanceForLevel = ArtifactDatabase.Instance.GetChanceForLevel((int)MainManager.Instance.level);
                    if (this._buyItem == null)
                    {
                        if (UnityEngine.Random.value < chanceForLevel)
                        {
                            this.specialCard = ButtonCreator.SpecialCard.Artifact;
                        }
                        else
                        {
                            this._buyItem = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", false, true);
                        }
                        // The first-round item replaces whatever was rolled above, so that draw is
                        // still used up. The event is then cleared, so later rolls of this card
                        // are normal.
                        if (this.specialEvent == ButtonCreator.SpecialEvent.FirstRound)
                        {
                            this._buyItem = ItemHelpers.Instance.GetUniqueFirstRoundItem();
                            this.specialEvent = ButtonCreator.SpecialEvent.None;
                        }
                    }
                    // An artifact card takes a random artifact for the level. With at least one
                    // potion unlocked and a 1% draw, it becomes a copy of a random potion instead.
                    if (this.specialCard == ButtonCreator.SpecialCard.Artifact)
                    {
                        this._buyItem = ArtifactDatabase.Instance.GetRandomArtifactForLevel((int)MainManager.Instance.level);
                        if (_availableConsumableItems.Count > 0 && UnityEngine.Random.value < CONSUMABLE_CHANCE) {
                        	this.specialCard = ButtonCreator.SpecialCard.Consumable;
                            this._buyItem = new Item(_availableConsumableItems[UnityEngine.Random.Range(0, _availableConsumableItems.Count)]);
                        }
                    }
                    // The item's type decides the card kind even for a locked item, and the biome
                    // comes from the matching database.
                    if (this._buyItem.type == "Artifact")
                    {
                        this.specialCard = ButtonCreator.SpecialCard.Artifact;
                        this.biome = ArtifactDatabase.Instance.CheckArtifactBiome(this._buyItem);
                    }
                    else
                    {
                        this.biome = ItemHelpers.Instance.CheckItemBiome(this._buyItem.title);
                    }
                    this.uIBuy.UpdateItem(this._buyItem);
                    this.uIRecruit.gameObject.SetActive(false);
                    // The artifact event relabels the button as a choice and the cost as free.
                    if (this.specialEvent == ButtonCreator.SpecialEvent.Artifact)
                    {
                        this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "choose", false);
                        this.uIBuy.ChangeItemCostText(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "free", false));
                    }
                    // The name is shown in the rarity's color and taken from the Artifacts or the
                    // Items localization table, depending on the item's type.
                    this.cardNameText.text = "<color=" + ItemHelpers.Instance.GetRarityColorHex(this._buyItem.rarity) + ">";
                    if (this._buyItem.type == "Artifact" || this._buyItem.type == "Consumable")
                    {
                        this.cardNameText.text += LocalizationManager.Instance.GetLocalizedString("Artifacts", this._buyItem.title, false);
                    }
                    else
                    {
                        this.cardNameText.text += LocalizationManager.Instance.GetLocalizedString("Items", this._buyItem.title, false);
                    }
                }
            }
            else
            {
                this.uIRecruit.gameObject.SetActive(true);
                this.uIBuy.gameObject.SetActive(false);
                this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "recruit", false);
                bool isChampion = false;
                // The champion event always builds the champion for this slot and never uses a
                // locked recruit.
                if (this.specialEvent == ButtonCreator.SpecialEvent.ChampionSelection)
                {
                    isChampion = true;
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "choose", false);
                    this._recruitDwarf = this.CreateChampionDwarf();
                }
                else
                {
                    // A locked recruit for this slot is shown again. CreateDwarf normally writes
                    // the stats text, so for a locked recruit it is redrawn from the stored stats.
                    this._recruitDwarf = MainManager.Instance.lockedRecruits[buttonNumber];
                    if (this._recruitDwarf == null)
                    {
                        this._recruitDwarf = this.CreateDwarf();
                    }
                    else
                    {
                        this.biome = MainManager.Biome.Basic;
                        UpdateRecruitStatsText(this._recruitDwarf);
                    }

                    // A dwarf with a passive item is labelled as a veteran.
                    if (_recruitDwarf.items.ContainsKey("Passive"))
                    {
                        this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "veteran", false);
                    }
                }
                this.uIRecruit.UpdateDwarf(this._recruitDwarf, isChampion);
                this.cardNameText.text = this._recruitDwarf.name;
            }
        }
        else
        {
            // Battle cards pick their biome first, because CreateOrc reads this.biome.
            this.biome = this.GetBattleBiome();
            this.uIBuy.gameObject.SetActive(false);
            this.uIRecruit.gameObject.SetActive(false);
            this.textEndlessObject.SetActive(false);
            // Treasure needs at least one battle reroll and the forge unlocked. The && stops
            // early, so the random draw happens only when rerolls are above zero.
            if (this.rerollButton.GetBattleRerolls() > 0 && UnityEngine.Random.Range(0f, 1f) < this._treasureChance && SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge"))
            {
                this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "TREASURE", false);
                this.cardNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "TREASURE_COLLECT", false);
                this.specialCard = ButtonCreator.SpecialCard.Treasure;
                this._treasureMythril = this.GetTreasureMythril();
                foreach (KeyValuePair<string, int> mythril in this._treasureMythril)
                {
                    // Each icon is parented to the mythril panel with its scale reset and its z
                    // set to the panel's. When the card-flip animation is on, it starts turned
                    // 180° around Y.
                    GameObject mythrilObject = UnityEngine.Object.Instantiate<GameObject>(this.mythrilPrefab);
                    mythrilObject.transform.SetParent(this.mythrilPanel);
                    mythrilObject.transform.localScale = new Vector3(1f, 1f, 1f);
                    Vector3 localPosition = mythrilObject.transform.localPosition;
                    localPosition.z = this.mythrilPanel.transform.localPosition.z;
                    mythrilObject.transform.localPosition = localPosition;
                    if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "on")
                    {
                        mythrilObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                    }
                    this._tmpObjects.Add(mythrilObject);
                    MythrilItem mythrilItem = mythrilObject.GetComponent<MythrilItem>();
                    mythrilItem.rarity = mythril.Key;
                    mythrilItem.amount = mythril.Value;
                    mythrilItem.tooltipInfoForge = this.uIManager.tooltipInfoForge;
                }
            }
            else
            {
                float ambushChance = 0f;
                bool isAmbush = false;
                // Ambush odds grow linearly with rerolls, starting only past two rerolls. Example:
                // 5 rerolls gives 0.002 × 5 = 1%. With a zero chance the range draw below still runs, so
                // the random sequence stays the same length.
                if (this.rerollButton.GetBattleRerolls() > 2)
                {
                    ambushChance = ButtonCreator.AMBUSH_CHANCE_BASE * this.rerollButton.GetBattleRerolls();
                }
                if (UnityEngine.Random.Range(0f, 1f) < ambushChance)
                {
                    isAmbush = true;
                    GetComponent<EventButton>().SetAmbushCard();
                }
                // In Eternal mode the card shows only the biome name and spawns no enemy groups,
                // so uIEnemys stays empty.
                if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
                {
                    this.textEndlessObject.SetActive(true);
                    this.cardNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", this.biome.ToString(), false);
                }
                else
                {
                    // numUniqueEnemies is the number of enemy groups shown; the second value from
                    // GetNumUniqueEnemies is not used.
                    int level = (int)MainManager.Instance.level;
                    (int numUniqueEnemies, int _) = EnemyDatabase.Instance.GetNumUniqueEnemies(level, this.eliteLevel);

                    int totalBounty = 0;
                    int enemyCount = 0;
                    // Chieftain and champion battles appear only above level 15.
                    if (level > 15)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < this._chieftainChance)
                        {
                            int chieftainCount = 1;
                            float chieftainRoll = UnityEngine.Random.value;
                            if (chieftainRoll < 0.1f)
                            {
                                chieftainCount = 3;
                            }
                            else if (chieftainRoll < 0.35f)
                            {
                                chieftainCount = 2;
                            }
                            var min = 0;
                            if (eliteLevel > 0)
                            {
                                min = 2;
                            }
                            // The count is capped to the free positions. Four groups on an elite
                            // card allow at most 2 chieftains.
                            chieftainCount = Mathf.Min(chieftainCount, numUniqueEnemies - min);
                            this._rareOrcPosList = this.GetUniqueRandomNumbers(min, numUniqueEnemies, chieftainCount);
                            this.specialCard = ButtonCreator.SpecialCard.ChieftainOrc;
                        }
                        // A champion battle needs a non-elite card and a chosen champion, and it
                        // replaces a chieftain result. CreateOrc checks ChampionOrc only after
                        // ChieftainOrc, so _rareOrcPosList is then ignored. The card is forced to
                        // six groups.
                        if (eliteLevel == 0 && MainManager.Instance.championChosen && UnityEngine.Random.Range(0f, 1f) < this._championChance)
                        {
                            this.specialCard = ButtonCreator.SpecialCard.ChampionOrc;
                            numUniqueEnemies = 6;
                        }
                    }
                    // Ids already used go into usedIds the first time and into usedIdsSecondary on
                    // a repeat. CreateOrc passes both lists to the enemy database.
                    var usedIds = new List<int>();
                    var usedIdsSecondary = new List<int>();
                    for (int k = 0; k < numUniqueEnemies; k++)
                    {
                        GameObject enemyObject = UnityEngine.Object.Instantiate<GameObject>(this.characterPrefab);
                        enemyObject.transform.SetParent(this.characterPanel);
                        enemyObject.transform.localScale = new Vector3(1f, 1f, 1f);
                        Vector3 enemyPosition = enemyObject.transform.localPosition;
                        enemyPosition.z = this.characterPanel.transform.localPosition.z;
                        enemyObject.transform.localPosition = enemyPosition;
                        if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "on")
                        {
                            enemyObject.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
                        }
                        this._tmpObjects.Add(enemyObject);
                        UIEnemy uIEnemy = enemyObject.GetComponentInChildren<UIEnemy>();
                        // The orcCounter argument counts down from numUniqueEnemies - 1 to 0. The
                        // group at position 0, the champion or elite orc, is therefore the last
                        // one added to uIEnemys.
                        Dwarf dwarf = this.CreateOrc(numUniqueEnemies - k - 1, usedIds, usedIdsSecondary);
                        if (usedIds.Contains(dwarf.id))
                        {
                            usedIdsSecondary.Add(dwarf.id);
                        }
                        else
                        {
                            usedIds.Add(dwarf.id);
                        }
                        (int amountMax, int amountMin) = EnemyDatabase.Instance.GetMaxSquadNum(level, this.eliteLevel, dwarf.id);
                        int squadSize = amountMax;
                        // Champion bodyguard groups, at positions 1 and 2, take the squad size for
                        // enemy id 1 divided by three and rounded up: a maximum of 7 gives 3.
                        if (this.specialCard == ButtonCreator.SpecialCard.ChampionOrc && (numUniqueEnemies - k - 1 == 1 || numUniqueEnemies - k - 1 == 2))
                        {
                            (amountMax, amountMin) = EnemyDatabase.Instance.GetMaxSquadNum(level, this.eliteLevel, 1);
                            squadSize = amountMax;
                            squadSize = Mathf.CeilToInt(squadSize / 3f);
                        }
                        uIEnemy.enemyAmount = squadSize;
                        this.uIEnemys.Add(uIEnemy);
                        uIEnemy.UpdateDwarf(dwarf);
                        // The bounty adds up each group's bounty times its size: 3 orcs worth 5
                        // and 2 worth 8 give 31 across 5 enemies.
                        totalBounty += uIEnemy.dwarf.bounty * uIEnemy.enemyAmount;
                        enemyCount += uIEnemy.enemyAmount;
                    }
                    // The new portraits need their navigation wired, so SetupEnemyNavigation is
                    // allowed to run again.
                    _enemyNavigationFixed = false;
                    this.cardNameText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "bounty description", false), totalBounty, enemyCount);
                }

                // The label goes by priority: ambush, then elite, then chieftain, then champion,
                // then a plain battle.
                if (isAmbush)
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "AMBUSH", false);
                }
                else if (this.eliteLevel > 0)
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ELITE", false);
                }
                else if (this.specialCard == ButtonCreator.SpecialCard.ChieftainOrc)
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHIEFTAIN", false);
                }
                else if (this.specialCard == ButtonCreator.SpecialCard.ChampionOrc)
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHAMPION", false);
                }
                else
                {
                    this.buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "battle", false);
                }
            }
        }
        this.tooltipDwarf.SetActive(dwarfTooltipActive);
        this.tooltipEnemy.SetActive(enemyTooltipActive);
        this.tooltipItem.SetActive(itemTooltipActive);
        // Any roll may change the reroll costs and the screen, so both are refreshed at the end.
        this.rerollButton.UpdateRerollCosts();
        this.uIManager.UpdateUI(true);
    }

    public void CheckHover()
    {
        this.uIRecruit.CheckHover();
        this.uIBuy.CheckHover();
    }

    public bool isEvent(ButtonCreator.SpecialEvent checkEvent)
    {
        return this.specialEvent == checkEvent;
    }

    /// <summary>
    /// Rolls a treasure as rarity counts. The base is 1 or 2 pieces, since the integer Range
    /// excludes 3. The three thresholds add up, so a roll below 0.01 adds 3, below 0.1 adds 2 and
    /// below 0.25 adds 1, giving 1 to 5 pieces. For example, base 2 with a roll of 0.05 gives 4.
    /// Each piece takes the rarity of a random shop item for the current tier.
    /// </summary>
    private Dictionary<string, int> GetTreasureMythril()
    {
        Dictionary<string, int> mythril = new Dictionary<string, int>();
        int pieceCount = UnityEngine.Random.Range(1, 3);
        float roll = UnityEngine.Random.Range(0f, 1f);
        if (roll < 0.01f)
        {
            pieceCount++;
        }
        if (roll < 0.1f)
        {
            pieceCount++;
        }
        if (roll < 0.25f)
        {
            pieceCount++;
        }
        for (int i = 0; i < pieceCount; i++)
        {
            string rarity = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", false, true).rarity;
            if (mythril.ContainsKey(rarity))
            {
                mythril[rarity] += 1;
            }
            else
            {
                mythril[rarity] = 1;
            }
        }
        return mythril;
    }

    /// <summary>
    /// Builds the fixed champion for this slot and writes its stats text in gold. The slot index
    /// picks the stat bonus, name, beard, hair, color, passive and gear set. Slot 0, for example,
    /// gets Stamina 65, Strength 25 and Weight 250. It also sets specialCard to ShinyDwarf.
    /// </summary>
    private Dwarf CreateChampionDwarf()
    {
        Dwarf result = null;
        this.specialCard = ButtonCreator.SpecialCard.ShinyDwarf;
        int championIndex = this.buttonNumber - 1;
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>
		{
			{
				MainStat.Stamina,
				50
			},
			{
				MainStat.Wisdom,
				15
			},
			{
				MainStat.Intelligence,
				15
			},
			{
				MainStat.Strength,
				15
			},
			{
				MainStat.Dexterity,
				15
			},
			{
				MainStat.Speed,
				15
			},
			{
				MainStat.Weight,
				150
			}
		};

        if (championIndex == 0)
        {
            stats[MainStat.Stamina] += 15;
            stats[MainStat.Strength] += 10;
            stats[MainStat.Weight] += 100;
        }
        else if (championIndex == 1)
        {
            stats[MainStat.Wisdom] += 10;
            stats[MainStat.Intelligence] += 10;
        }
        else if (championIndex == 2)
        {
            stats[MainStat.Dexterity] += 15;
            stats[MainStat.Speed] += 5;
        }
        string color = UIHelpers.goldColorString;
        this.statsText.text = "";
        foreach (KeyValuePair<MainStat, int> current in stats)
        {
            TMP_Text statsLabel = this.statsText;
            statsLabel.text = string.Concat(new string[]
			{
				statsLabel.text,
				color,
				LocalizationManager.Instance.GetLocalizedString("Classes and Stats", current.Key.ToString(), false),
				": ",
				stats[current.Key].ToString(),
				"</color>\n"
			});
        }
        string fullName = LocalizationManager.Instance.GetLocalizedString("Dwarves", DwarfDatabase.DwarfChampionNames[championIndex], false);
        result = new Dwarf(-1, ButtonCreator._championBeardIDs[championIndex], fullName, stats)
		{
			bodyId = 2,
			hairId = ButtonCreator._championHairIDs[championIndex],
			dwarfColor = new List<DwarfColor>
			{
				DwarfColor.violet,
				DwarfColor.crimson,
				DwarfColor.blue
			}[championIndex],
			items = 
			{
				["Passive"] = ItemPassiveDatabase.Instance.GetChampionPassive(ButtonCreator._championPassives[championIndex])
			}
		};
        if (championIndex == 0)
        {
            result.GiveItem(ItemHelpers.Instance.GetItem("Umbra Sentinel", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Umbra Flail", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Umbra Wings", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Umbra Visor", "epic", false));
        }
        else if (championIndex == 1)
        {
            result.GiveItem(ItemHelpers.Instance.GetItem("Dragon Staff", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Dragon Wings", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Dragon Gaze", "epic", false));
        }
        else if (championIndex == 2)
        {
            result.GiveItem(ItemHelpers.Instance.GetItem("Skybreaker", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Sky Wings", "epic", false));
            result.GiveItem(ItemHelpers.Instance.GetItem("Sky Visor", "epic", false));
        }

        return result;
    }

    /// <summary>
    /// Rolls an ordinary recruit or, by chance, a veteran, and writes its stats text. Base stats
    /// come from integer ranges with an exclusive upper bound, such as Stamina 15 to 19 and Weight
    /// 8 to 10 before it is multiplied by 10. The number of random draws depends on the path taken,
    /// so the same stored random state always yields the same dwarf.
    /// </summary>
    private Dwarf CreateDwarf()
    {
        statsText.text = "";
        int level = (int)(MainManager.Instance.level - 1);
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int> {
			{
				MainStat.Stamina,
				UnityEngine.Random.Range(15, 20)
			},
			{
				MainStat.Wisdom,
				UnityEngine.Random.Range(1, 4)
			},
			{
				MainStat.Intelligence,
				UnityEngine.Random.Range(1, 4)
			},
			{
				MainStat.Strength,
				UnityEngine.Random.Range(1, 4)
			},
			{
				MainStat.Dexterity,
				UnityEngine.Random.Range(1, 4)
			},
			{
				MainStat.Speed,
				UnityEngine.Random.Range(5, 13)
			},
			{
				MainStat.Weight,
				UnityEngine.Random.Range(8, 11)
			}
		};

        // The bonus chance grows with level: at level 50 it is 0.05 + (1 - 150/200) = 0.30. A 1%
        // draw adds 0.75, the result is capped at 0.9, and the tutorial sets it to zero.
        float bonusChance = 0.05f;
        bonusChance += 1f - 150f / (150 + level);
        if (UnityEngine.Random.Range(0f, 1f) < 0.01f)
        {
            bonusChance += 0.75f;
        }
        bonusChance = Mathf.Min(0.9f, bonusChance);
        if (MainManager.Instance.IsTutorial())
        {
            bonusChance = 0f;
        }
        int bonusPoints = 0;
        // Each stat gets 10 tries, plus one more per 50 levels, and each try adds a point with the
        // bonus chance. Speed gets only 5 tries.
        int bonusTries = 10;
        bonusTries += Mathf.FloorToInt(level / 50f);
        List<MainStat> list = new List<MainStat>(stats.Keys);
        foreach (MainStat current in list)
        {
            int tries = bonusTries;
            if (current == MainStat.Speed)
            {
                tries = 5;
            }
            for (int i = 0; i < tries; i++)
            {
                if (UnityEngine.Random.Range(0f, 1f) < bonusChance)
                {
                    stats[current] += 1;
                    bonusPoints++;
                }
            }
            // With 10 tries, between is 9, so a stat of 2 or less is red and 9 or more is green.
            // Stamina is red at 16 or less and green at 24 or more.
            string color = "<color=white>";
            float between = bonusTries * 0.9f;
            if (stats[current] <= between - 7f)
            {
                color = "<color=red>";
            }
            if (stats[current] >= between)
            {
                color = "<color=green>";
            }
            if (current == MainStat.Stamina)
            {
                color = "<color=white>";
                if (stats[current] <= 7 + between)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 15 + between)
                {
                    color = "<color=green>";
                }
            }
            if (current == MainStat.Speed)
            {
                color = "<color=white>";
                // Speed is capped at 14, and Weight is multiplied by 10 before it is colored and
                // shown, so the stored values are final here.
                stats[current] = Mathf.Min(14, stats[current]);
                if (stats[current] <= 7)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 12)
                {
                    color = "<color=green>";
                }
            }
            if (current == MainStat.Weight)
            {
                color = "<color=white>";
                stats[current] *= 10;
                if (stats[current] <= 100)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 150)
                {
                    color = "<color=green>";
                }
            }
            statsText.text = statsText.text + color + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", current.ToString(), false) + ": " + stats[current] + "</color>\n";
        }
        // Sex and beard are drawn before the veteran check on every path, so the draws that follow
        // always stay in the same order.
        bool isFemale = UnityEngine.Random.Range(0f, 1f) < ButtonCreator.FEMALE_CHANCE;
        int beardId = UnityEngine.Random.Range(0, 5);
        Dwarf newDwarf = null;
        bool useVeteran = false;
        // A veteran reroll multiplies the chance by ten once. If the pity check passes and the
        // chance is above zero, a veteran is certain.
        float chance = MainManager.Instance.GetVeteranChance();
        if (isVeteranReroll) {
            chance *= 10.0f;
            isVeteranReroll = false;
        }
        if (chance > 0 && MainManager.Instance.HasVeteranRerollPity()) {
            chance = 1.0f;
        }
        // A veteran replaces all rolled stats. With 10 tries this gives Stamina 50 to 59, the four
        // attributes 15 to 19, Speed 13 to 17 and Weight 180 to 270, shown in orange. Its bonus
        // points are discarded, but bonusChance still drives the gear rolls below.
        if (UnityEngine.Random.Range(0f, 1f) < chance)
        {
            MainManager.Instance.ResetVeteranRerollPity();
            specialCard = ButtonCreator.SpecialCard.ShinyDwarf;
            stats[MainStat.Stamina] = 20 + bonusTries + UnityEngine.Random.Range(20, 30);
            stats[MainStat.Wisdom] = 5 + bonusTries + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Intelligence] = 5 + bonusTries + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Strength] = 5 + bonusTries + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Dexterity] = 5 + bonusTries + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Speed] = 13 + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Weight] = (8 + bonusTries + UnityEngine.Random.Range(0, 10)) * 10;
            string veteranColor = "<color=orange>";
            this.statsText.text = "";
            foreach (KeyValuePair<MainStat, int> stat in stats)
            {
                this.statsText.text += veteranColor + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString(), false) + ": " + stat.Value + "</color>\n";
            }
            useVeteran = true;
            beardId = UnityEngine.Random.Range(0, 3);
            newDwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfVeteranName(isFemale), stats);
            newDwarf.bodyId = 2;
            if (isFemale)
            {
                newDwarf.hairId = UnityEngine.Random.Range(1, 3);
                newDwarf.dwarfColor = DwarfColor.rose;
            }
            else
            {
                newDwarf.hairId = UnityEngine.Random.Range(0, 5);
                List<DwarfColor> veteranColors = new List<DwarfColor>
				{
					DwarfColor.crimson,
					DwarfColor.violet,
					DwarfColor.blue
				};
                // With the beard DLC enabled, one extra color is added to the choices.
                if (MainManager.Instance.IsBeardDLCEnabled())
                {
                    veteranColors.Add(DwarfColor.white);
                }
                newDwarf.dwarfColor = veteranColors[UnityEngine.Random.Range(0, veteranColors.Count)];
            }
            newDwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
            newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal", false));
            newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal", false));
        }
        else
        {
            newDwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfName(isFemale), stats);
            newDwarf.bodyId = 1;
            if (isFemale)
            {
                newDwarf.hairId = UnityEngine.Random.Range(1, 3);
                newDwarf.dwarfColor = DwarfColor.pink;
            }
            else
            {
                newDwarf.hairId = UnityEngine.Random.Range(0, 5);
                List<DwarfColor> recruitColors = new List<DwarfColor>
				{
					DwarfColor.brown,
					DwarfColor.blonde,
					DwarfColor.black,
					DwarfColor.red,
					DwarfColor.grey
				};
                if (MainManager.Instance.IsBeardDLCEnabled())
                {
                    recruitColors.Add(DwarfColor.green);
                }
                newDwarf.dwarfColor = recruitColors[UnityEngine.Random.Range(0, recruitColors.Count)];
            }
            newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Helmet", "normal", false));
            newDwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Spear", "normal", false));
        }
        // Ten tries for a bonus shop item, each at a fifth of the bonus chance: 0.3 gives 6% a
        // try. A helmet or shoulders is kept only for Warrior, and items of the six listed
        // professions are skipped.
        for (int i = 0; i < 10; i++)
        {
            if (UnityEngine.Random.Range(0f, 1f) < bonusChance / 5f)
            {
                Item randomItemForShopTier = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", useVeteran, true);
                if ((randomItemForShopTier.type == "Helmet" || randomItemForShopTier.type == "Shoulders") && randomItemForShopTier.profession != Profession.Warrior)
                {
                    continue;
                }
                if (randomItemForShopTier.profession != Profession.Paladin && randomItemForShopTier.profession != Profession.Warpriest && randomItemForShopTier.profession != Profession.Reaper && randomItemForShopTier.profession != Profession.Warlock && randomItemForShopTier.profession != Profession.Cannoneer && randomItemForShopTier.profession != Profession.Beastmaster)
                {
                    newDwarf.GiveItem(randomItemForShopTier);
                }
            }
        }
        return newDwarf;
    }

    /// <summary>
    /// Redraws the stats text for a stored recruit with the same color thresholds as CreateDwarf.
    /// It neither caps Speed nor scales Weight, because the stored values already are. A dwarf with
    /// a passive is shown entirely in orange.
    /// </summary>
    private void UpdateRecruitStatsText(Dwarf dwarf)
    {
        int bonusTries = 10;
        bonusTries += Mathf.FloorToInt((int)MainManager.Instance.level / 50f);
        Dictionary<MainStat, int> stats = dwarf.stats;
        List<MainStat> list = new List<MainStat>(stats.Keys);
        statsText.text = "";
        if (dwarf.items.ContainsKey("Passive") && dwarf.items["Passive"] != null)
        {
            string veteranColor = "<color=orange>";
            foreach (KeyValuePair<MainStat, int> stat in stats)
            {
                this.statsText.text += veteranColor + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString(), false) + ": " + stats[stat.Key] + "</color>\n";
            }
            return;
        }
        foreach (MainStat current in list)
        {
            string color = "<color=white>";
            float between = bonusTries * 0.9f;
            if (stats[current] <= between - 7f)
            {
                color = "<color=red>";
            }
            if (stats[current] >= between)
            {
                color = "<color=green>";
            }
            if (current == MainStat.Stamina)
            {
                color = "<color=white>";
                if (stats[current] <= 7 + between)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 15 + between)
                {
                    color = "<color=green>";
                }
            }
            if (current == MainStat.Speed)
            {
                color = "<color=white>";
                if (stats[current] <= 7)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 12)
                {
                    color = "<color=green>";
                }
            }
            if (current == MainStat.Weight)
            {
                color = "<color=white>";
                if (stats[current] <= 100)
                {
                    color = "<color=red>";
                }
                if (stats[current] >= 150)
                {
                    color = "<color=green>";
                }
            }
            statsText.text = statsText.text + color + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", current.ToString(), false) + ": " + stats[current] + "</color>\n";
        }
    }

    /// <summary>
    /// Builds a veteran-grade dwarf from fixed stat ranges that do not depend on level. A female
    /// draw takes its beard from a separate range, and the dwarf gets a random passive and the
    /// veteran gear.
    /// </summary>
    private Dwarf CreateShinyDwarf()
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>
		{
			{
				MainStat.Stamina,
				UnityEngine.Random.Range(40, 50)
			},
			{
				MainStat.Wisdom,
				UnityEngine.Random.Range(10, 15)
			},
			{
				MainStat.Intelligence,
				UnityEngine.Random.Range(10, 15)
			},
			{
				MainStat.Strength,
				UnityEngine.Random.Range(10, 15)
			},
			{
				MainStat.Dexterity,
				UnityEngine.Random.Range(10, 15)
			},
			{
				MainStat.Speed,
				UnityEngine.Random.Range(12, 17)
			},
			{
				MainStat.Weight,
				UnityEngine.Random.Range(120, 190)
			}
		};

        int beardId = UnityEngine.Random.Range(101, 110);
        bool isFemale = UnityEngine.Random.Range(0f, 1f) < ButtonCreator.FEMALE_CHANCE;
        if (isFemale)
        {
            beardId = UnityEngine.Random.Range(151, 154);
        }
        Dwarf dwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfVeteranName(isFemale), stats)
		{
			bodyId = 2,
			items = 
			{
				["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem()
			}
		};
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal", false));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal", false));
        return dwarf;
    }

    /// <summary>
    /// orcCounter is the group's position counted from the end, with 0 for the last group. A random
    /// orc for the level and biome is always drawn first, and the special cases below may replace
    /// it. The elite checks run last, so they override chieftain and champion picks at positions 0
    /// and 1.
    /// </summary>
    private Dwarf CreateOrc(int orcCounter, List<int> orcIdsPrimary, List<int> orcIdsSecondary)
    {
        int currentLevel = (int)MainManager.Instance.level;
        Dwarf dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(currentLevel, this.biome, orcIdsPrimary, orcIdsSecondary);
        if (this.specialCard == ButtonCreator.SpecialCard.ChieftainOrc)
        {
            foreach (int rareOrcPos in this._rareOrcPosList)
            {
                if (orcCounter == rareOrcPos)
                {
                    dwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(currentLevel, this.biome);
                    break;
                }
            }
        }
        else if (this.specialCard == ButtonCreator.SpecialCard.ChampionOrc)
        {
            // Champion battles use 1.2 × level, rounded down, so level 20 becomes 24. Position 0
            // gets a champion of a random type and positions 1 and 2 get rare bodyguards.
            int level = Mathf.FloorToInt(currentLevel * 1.2f);
            if (orcCounter == 0)
            {
                Array values = Enum.GetValues(typeof(EnemyDatabase.ChampionOrc));
                int index = UnityEngine.Random.Range(0, values.Length);
                EnemyDatabase.ChampionOrc type = (EnemyDatabase.ChampionOrc)values.GetValue(index);
                dwarf = EnemyDatabase.Instance.GetChampionOrcForLevel(level, type);
            }
            else if (orcCounter == 1 || orcCounter == 2)
            {
                dwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(level, this.biome);
                dwarf.name = "Bodyguard";
            }
            else
            {
                dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(level, this.biome, orcIdsPrimary, orcIdsSecondary);
            }
        }
        if (this.eliteLevel > 0 && orcCounter == 0)
        {
            dwarf = EnemyDatabase.Instance.GetEliteOrcForLevel(currentLevel);
        }
        if (this.eliteLevel > 0 && orcCounter == 1)
        {
            // From level 100 on, the second elite slot is a reaper at multiples of 20 and a
            // warlock at levels 10 past them. Level 110 gives a warlock, while level 105 keeps the
            // orc drawn earlier. Below 100 it is an orc drawn at 1.25 × level.
            if (currentLevel >= 100)
            {
                if (currentLevel % 20 == 0)
                {
                    dwarf = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(currentLevel);
                }
                else if ((currentLevel + 10) % 20 == 0)
                {
                    dwarf = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(currentLevel);
                }
            }
            else
            {
                dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel((int)(currentLevel * 1.25f), this.biome, orcIdsPrimary, orcIdsSecondary);
            }
        }
        return dwarf;
    }

    /// <summary>
    /// Draws count distinct integers from the half-open range [rangeMin, rangeMax) by drawing until
    /// enough are unique. It throws if count is larger than the range, and returns an empty list
    /// when count is zero or less. For example, (2, 6, 2) yields two different values from 2 to 5,
    /// in no fixed order.
    /// </summary>
    private List<int> GetUniqueRandomNumbers(int rangeMin, int rangeMax, int count)
    {
        if (count > rangeMax - rangeMin)
        {
            throw new ArgumentException("Count cannot be greater than the range.");
        }
        HashSet<int> hashSet = new HashSet<int>();
        while (hashSet.Count < count)
        {
            int item = UnityEngine.Random.Range(rangeMin, rangeMax);
            hashSet.Add(item);
        }
        return new List<int>(hashSet);
    }

    /// <summary>
    /// Shows the tooltip of the recruit or item view; a battle card has none here.
    /// </summary>
    public void PopulateTooltip()
    {
        ButtonCreator.CardType cardType = this.cardType;
        if (cardType != ButtonCreator.CardType.Recruit)
        {
            if (cardType == ButtonCreator.CardType.Item)
            {
                this.uIBuy.PopulateTooltip();
            }
        }
        else
        {
            this.uIRecruit.PopulateTooltip();
        }
    }

    /// <summary>
    /// Hides the tooltip shown by PopulateTooltip; battle cards do nothing.
    /// </summary>
    public void HideTooltip()
    {
        ButtonCreator.CardType cardType = this.cardType;
        if (cardType != ButtonCreator.CardType.Recruit)
        {
            if (cardType == ButtonCreator.CardType.Item)
            {
                this.uIBuy.HideTooltip();
            }
        }
        else
        {
            this.uIRecruit.HideTooltip();
        }
    }

    /// <summary>
    /// Wires gamepad navigation for the enemy portraits once per battle roll. The first two
    /// portraits, or fewer if fewer exist, navigate up to _enemyUpTarget, and then the list applies
    /// its grid navigation to all of them.
    /// </summary>
    public void SetupEnemyNavigation()
    {
        if (_enemyNavigationFixed) return;
        _enemyNavigationFixed = true;

        int toUse = Math.Min(2, uIEnemys.Count);
        for (int i = 0; i < toUse; i++)
        {
            uIEnemys[i].SetNavigation(_enemyUpTarget, null, null, null, false);
        }
        uIEnemys.SetGridNavigation(2, true);
    }
}
