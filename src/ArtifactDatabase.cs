/*
 * Keeps the catalogue of artifact and consumable templates on one persistent scene object, and
 * hands out new Item instances built from those templates. Random picks gather candidate titles
 * from level thresholds, biome membership, game mode or a unit's profession, choose one uniformly,
 * and pass it to CreateNewArtifact, which sets rarity-scaled special stats by title.
 * GetRandomArtifactForLevel keeps a short history of titles already offered for one level so that
 * up to three calls in a row give different results. The static tables biomeArtifacts and
 * basicArtifacts feed both the random selection and CheckArtifactBiome. The template lists stay
 * empty until Awake has run BuildDatabase, so lookups made before that find nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ArtifactDatabase : MonoBehaviour
{
	/// <summary>
	/// A second copy destroys its own GameObject and returns before building anything, so Instance
	/// and the template lists always come from the first copy. DontDestroyOnLoad keeps that copy
	/// alive across scene loads.
	/// </summary>
	private void Awake()
	{
		if (ArtifactDatabase.Instance != null)
		{
			UnityEngine.Object.Destroy(gameObject);
			return;
		}
		ArtifactDatabase.Instance = this;
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		this.BuildDatabase();
	}

	/// <summary>
	/// The "random" rarity resolves to "normal" below level 20, and otherwise comes from
	/// ItemHelpers for the current shop tier. forPlayer is used only on that path, and any explicit
	/// rarity is passed through unchanged. An unknown title returns null. A matching title goes to
	/// CreateNewArtifact, so the caller gets a new Item rather than the template held in the list.
	/// </summary>
	public Item GetArtifact(string itemName, string rarity = "random", bool forPlayer = false)
	{
		if (rarity == "random")
		{
			if (MainManager.Instance.level < 20)
			{
				rarity = "normal";
			}
			else
			{
				rarity = ItemHelpers.Instance.GetRarityForShopTier((int)MainManager.Instance.shopTier, forPlayer);
			}
		}
		// Matching is an exact, case-sensitive comparison of titles, and Find returns the first
		// match.
		Item item = this.artifacts.Find((Item artifact) => artifact.title == itemName);
		if (item == null)
		{
			return null;
		}
		return this.CreateNewArtifact(item, rarity);
	}

	/// <summary>
	/// Same title lookup as GetArtifact, but over consumables and with no stat switch. The rarity
	/// string is stored as given and is never checked against ItemHelpers.rarityValues. Callers
	/// must pass the display title, for example "Potion of Rebirth", not the second constructor
	/// string.
	/// </summary>
	public Item GetConsumable(string itemName, string rarity = "normal")
	{
		Item item = this.consumables.Find((Item consumable) => consumable.title == itemName);
		if (item == null)
		{
			return null;
		}
		Item copy = new Item(item);
		// Clearing leaves the returned copy with no special stats, whatever the template holds.
		copy.specialStats.Clear();
		copy.rarity = rarity;
		return copy;
	}

	/// <summary>
	/// Setting -1 makes the next GetRandomArtifactForLevel call see a changed level for any real
	/// level, so it starts a fresh history.
	/// </summary>
	public void ResetArtifactChoiceList()
	{
		this.currentArtifactNames.Clear();
		this._currentLevel = -1;
	}

	/// <summary>
	/// Returns a different title on each of up to three calls for the same level. Example: three
	/// calls at level 30 give three distinct titles. A fourth call finds three names in the
	/// history, clears it, and can repeat any of them. Rarity comes from the shop tier with no
	/// level-20 floor, unlike GetArtifact.
	/// </summary>
	public Item GetRandomArtifactForLevel(int level)
	{
		// The history is keyed on the level the caller passed in, before the first-round bonus
		// below is added.
		if (this._currentLevel != level || this.currentArtifactNames.Count >= 3)
		{
			this._currentLevel = level;
			this.currentArtifactNames.Clear();
		}
		MainManager.Biome biome = MainManager.Instance.GetBiome();
		bool getAllArtifacts = false;
		// In the first round the level is raised by the extraStartArtifact stat, truncated to int,
		// and the biome filter is skipped. The pool then holds every level-unlocked title, except
		// in the Basic biome, which still contributes none.
		if (MainManager.Instance.isFirstRound)
		{
			level += (int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact];
			getAllArtifacts = true;
		}
		List<string> list = this.GetAvailableArtifactListForBiome(level, biome, getAllArtifacts);
		// basicArtifacts always joins the pool. The history holds at most two names when this line
		// runs, so at least six basic titles survive the Except below, and Random.Range never gets
		// an empty range.
		list.AddRange(ArtifactDatabase.basicArtifacts);
		if (SaveDataManager.Instance.GetModeForClan() == "Death")
		{
			list.Add("Phoenix Feather");
		}
		// Except also removes duplicates, so each distinct title has the same chance however many
		// times it was added.
		list = list.Except(this.currentArtifactNames).ToList<string>();
		// The integer overload of Random.Range excludes its upper bound, so index always points
		// inside the list.
		int index = UnityEngine.Random.Range(0, list.Count);
		string itemName = list[index];
		this.currentArtifactNames.Add(itemName);
		// forPlayer is true here, unlike GetRandomArtifactForOrc, which passes false.
		string rarityForShopTier = ItemHelpers.Instance.GetRarityForShopTier((int)MainManager.Instance.shopTier, true);
		return this.CreateNewArtifact(this.artifacts.Find((Item artifact) => artifact.title == itemName), rarityForShopTier);
	}

	/// <summary>
	/// Unlocks titles cumulatively in tiers every 10 levels from 20 to 140, then keeps only those
	/// listed for the biome. Example: level 45 unlocks the 20, 30 and 40 tiers, nine titles. In
	/// Cave only Ring of Thunder and Scarab Brooch remain. Order follows the tiers.
	/// </summary>
	public List<string> GetAvailableArtifactListForBiome(int level, MainManager.Biome biome, bool getAllArtifacts = false)
	{
		List<string> list = new List<string>();
		// Basic returns an empty list before any level check, even when getAllArtifacts is true.
		if (biome == MainManager.Biome.Basic)
		{
			return list;
		}
		if (level >= 20)
		{
			list.Add("Amulet of Warding");
			list.Add("Ring of Blood");
			list.Add("Razorblade Ring");
		}
		if (level >= 30)
		{
			list.Add("Ring of Thunder");
			list.Add("Boots of Speed");
			list.Add("Gauntlet of Swiftness");
		}
		if (level >= 40)
		{
			list.Add("Holy Crystal");
			list.Add("Scarab Brooch");
			list.Add("Blueberries");
		}
		if (level >= 50)
		{
			list.Add("Cane of the Ancient");
			list.Add("Heart of Iron");
			list.Add("Ham Hock");
		}
		if (level >= 60)
		{
			list.Add("Archangel Figurine");
			list.Add("Kakapo Egg");
		}
		if (level >= 70)
		{
			list.Add("Dark Crystal");
			list.Add("Hot Coal");
		}
		if (level >= 80)
		{
			list.Add("Sanctified Amulet");
			list.Add("Tesla Coil");
		}
		if (level >= 90)
		{
			list.Add("Dice of Fate");
			list.Add("Frost Armor");
		}
		if (level >= 100)
		{
			list.Add("Pickaxe");
		}
		if (level >= 110)
		{
			list.Add("Orb of Mana");
		}
		if (level >= 120)
		{
			list.Add("Cursed Amulet");
		}
		if (level >= 130)
		{
			list.Add("Mana Manipulator");
		}
		if (level >= 140)
		{
			list.Add("Thorn Armor");
		}
		// With getAllArtifacts the tier list is returned unfiltered, so titles from every biome
		// can appear.
		if (getAllArtifacts)
		{
			return list;
		}
		// The dictionary indexer throws KeyNotFoundException for any biome other than Basic that
		// has no entry in biomeArtifacts.
		return (from artifactName in list
		where ArtifactDatabase.biomeArtifacts[biome].Contains(artifactName)
		select artifactName).ToList<string>();
	}

	/// <summary>
	/// Builds a pool from profession and level only, with no biome filter and no history. Three
	/// titles are always present, so the random index is always valid. Each title is added at most
	/// once, so picks are uniform. Level 20 and above takes rarity from the shop tier with
	/// forPlayer false, and lower levels get "normal".
	/// </summary>
	public Item GetRandomArtifactForOrc(int level, Dwarf orc)
	{
		Profession profession = orc.GetProfession();
		List<string> list = new List<string>();
		list.Add("Mug of Everlasting Bock");
		list.Add("Ring of Restoration");
		list.Add("Dragon Bacon");
		// Supporter and Priest never get Poison Vial, the two blade or blood rings, Cane of the
		// Ancient or Pickaxe. They alone get Scarab Brooch, Archangel Figurine and Sanctified
		// Amulet.
		if (profession != Profession.Supporter && profession != Profession.Priest)
		{
			list.Add("Poison Vial");
		}
		if (profession == Profession.Knight || profession == Profession.Warrior)
		{
			list.Add("Tungsten Ore");
		}
		if (profession == Profession.Mage || profession == Profession.Priest)
		{
			list.Add("Tome of Insight");
		}
		// These thresholds differ from GetAvailableArtifactListForBiome. The warding and blood
		// rings unlock at 25, not 20. Orb of Mana unlocks at 100 and Pickaxe at 110, the reverse
		// of the biome table.
		if (level >= 25)
		{
			list.Add("Amulet of Warding");
			if (profession != Profession.Supporter && profession != Profession.Priest)
			{
				list.Add("Ring of Blood");
				list.Add("Razorblade Ring");
			}
		}
		if (level >= 30)
		{
			list.Add("Ring of Thunder");
			list.Add("Boots of Speed");
		}
		if (level >= 40)
		{
			list.Add("Blueberries");
			if (profession == Profession.Supporter || profession == Profession.Priest)
			{
				list.Add("Scarab Brooch");
			}
		}
		if (level >= 50)
		{
			list.Add("Heart of Iron");
			list.Add("Ham Hock");
			if (profession != Profession.Supporter && profession != Profession.Priest)
			{
				list.Add("Cane of the Ancient");
			}
		}
		if (level >= 60 && (profession == Profession.Supporter || profession == Profession.Priest))
		{
			list.Add("Archangel Figurine");
		}
		// Hot Coal needs all three conditions: level 70 or higher, the Mage profession, and a
		// weapon dealing Fire damage.
		if (level >= 70 && profession == Profession.Mage && orc.GetDamageTypeFromWeapon() == DamageType.Fire)
		{
			list.Add("Hot Coal");
		}
		if (level >= 80)
		{
			if (profession == Profession.Supporter || profession == Profession.Priest)
			{
				list.Add("Sanctified Amulet");
			}
			list.Add("Tesla Coil");
		}
		if (level >= 90)
		{
			list.Add("Dice of Fate");
			list.Add("Frost Armor");
		}
		// Orb of Mana is offered only when getUltimate returns something other than the string
		// "None".
		if (level >= 100 && orc.getUltimate() != "None")
		{
			list.Add("Orb of Mana");
		}
		if (level >= 110 && profession != Profession.Supporter && profession != Profession.Priest)
		{
			list.Add("Pickaxe");
		}
		int index = UnityEngine.Random.Range(0, list.Count);
		string itemName = list[index];
		string rarity = "normal";
		if (level >= 20)
		{
			rarity = ItemHelpers.Instance.GetRarityForShopTier((int)MainManager.Instance.shopTier, false);
		}
		return this.CreateNewArtifact(this.artifacts.Find((Item artifact) => artifact.title == itemName), rarity);
	}

	/// <summary>
	/// Returns 0 up to and including level 20, and after that rises by 0.00025 per level up to a
	/// cap of 0.025. Example: level 40 gives 0.005 * 40 / 20 = 0.01, and level 100 reaches the cap
	/// exactly. Any higher level stays at 0.025.
	/// </summary>
	public float GetChanceForLevel(int level)
	{
		if (level <= 20)
		{
			return 0f;
		}
		return Mathf.Min(0.005f * level / 20f, 0.025f);
	}

	/// <summary>
	/// Tests the basic list first and then the five biome lists in a fixed order, returning the
	/// first that contains the title. Each title sits in at most one list, so that order matters
	/// only if a title is added to two. Null and non-artifact items log an error. They, and titles
	/// in no list such as Phoenix Feather or Ashbringer Ring, all return Basic.
	/// </summary>
	public MainManager.Biome CheckArtifactBiome(Item item)
	{
		if (item == null || item.type != "Artifact")
		{
			Debug.LogError("[CheckArtifactBiome] Item is null or not an artifact");
			return MainManager.Biome.Basic;
		}
		string title = item.title;
		if (ArtifactDatabase.basicArtifacts.Contains(title))
		{
			return MainManager.Biome.Basic;
		}
		if (ArtifactDatabase.biomeArtifacts[MainManager.Biome.Forest].Contains(title))
		{
			return MainManager.Biome.Forest;
		}
		if (ArtifactDatabase.biomeArtifacts[MainManager.Biome.MountainPass].Contains(title))
		{
			return MainManager.Biome.MountainPass;
		}
		if (ArtifactDatabase.biomeArtifacts[MainManager.Biome.Cave].Contains(title))
		{
			return MainManager.Biome.Cave;
		}
		if (ArtifactDatabase.biomeArtifacts[MainManager.Biome.Ruins].Contains(title))
		{
			return MainManager.Biome.Ruins;
		}
		if (ArtifactDatabase.biomeArtifacts[MainManager.Biome.Glacier].Contains(title))
		{
			return MainManager.Biome.Glacier;
		}
		return MainManager.Biome.Basic;
	}

	/// <summary>
	/// Builds a new Item from the template, clears its special stats and sets the rarity. The
	/// switch then writes a description key string and the special stats for that title. A title
	/// with no case keeps empty special stats and only gets the rarity. Every case adds battleUses,
	/// most of them as 0. InitChecksum is called only after the switch has set the final stats and
	/// rarity, so new stat writes belong above it.
	/// </summary>
	public Item CreateNewArtifact(Item item, string rarity)
	{
		Item artifact = new Item(item);
		artifact.specialStats.Clear();
		artifact.rarity = rarity;
		// rarityLevel is the rarity's value from ItemHelpers.rarityValues plus one, so every
		// formula below grows with rarity. If a rarity maps to 0, rarityLevel is 1: Razorblade Ring
		// gets critChance 8 + 2 = 10 and critDamage 20 + 5 = 25. A rarity missing from that table
		// makes the lookup throw before any stats are set.
		int rarityLevel = ItemHelpers.rarityValues[artifact.rarity] + 1;
		string title = artifact.title;
		// Each description string is a NORMAL or UNIQUE marker followed by the special stat keys
		// the case writes.
		switch (title)
		{
		case "Gold Ore":
			artifact.description = "NORMAL resistElemental weightPerc lvlUpGoldPerLvl";
			artifact.specialStats.Add("resistElemental", 11 + 4 * rarityLevel);
			artifact.specialStats.Add("weightPerc", 11 + 4 * rarityLevel);
			artifact.specialStats.Add("lvlUpGoldPerLvl", 40 + 10 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Tungsten Ore":
			artifact.description = "NORMAL speedPerc weightPerc lvlUpSTR";
			// Starts as a penalty and shrinks as rarity rises. Example: rarityLevel 1 gives -22 +
			// 2 = -20.
			artifact.specialStats.Add("speedPerc", -22 + 2 * rarityLevel);
			artifact.specialStats.Add("weightPerc", 24 + 6 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTR", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Phoenix Feather":
			artifact.description = "NORMAL damageIncreaseFire";
			artifact.specialStats.Add("damageIncreaseFire", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("immuneBurn", 1);
			artifact.specialStats.Add("battleUses", 0);
			// The template's stat modifiers are swapped for a single remainingUses entry of 3,
			// whatever rarity is given.
			artifact.statModifiers.Clear();
			artifact.statModifiers.Add("remainingUses", 3);
			break;
		case "Ring of Blood":
			artifact.description = "NORMAL chanceToBleed damageAgainstBleeding";
			artifact.specialStats.Add("chanceToBleed", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("damageAgainstBleeding", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Razorblade Ring":
			artifact.description = "NORMAL critChance critDamage";
			artifact.specialStats.Add("critChance", 8 + 2 * rarityLevel);
			artifact.specialStats.Add("critDamage", 20 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Ring of Restoration":
			artifact.description = "NORMAL lifeRegenPerc lvlUpSTA";
			artifact.specialStats.Add("lifeRegenPerc", 4 + rarityLevel);
			artifact.specialStats.Add("lvlUpSTA", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Amulet of Warding":
			artifact.description = "UNIQUE chanceToWard";
			artifact.specialStats.Add("chanceToWard", 40 + 10 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			// The stat modifiers are reset to three resistance keys, each starting at 0.
			artifact.statModifiers.Clear();
			artifact.statModifiers.Add("resistFire", 0);
			artifact.statModifiers.Add("resistIce", 0);
			artifact.statModifiers.Add("resistThunder", 0);
			break;
		case "Ring of Thunder":
			artifact.description = "UNIQUE resistThunder manaRestoreOnThunder";
			artifact.specialStats.Add("resistThunder", 80 + 20 * rarityLevel);
			artifact.specialStats.Add("manaRestoreOnThunder", 8 + 2 * rarityLevel);
			artifact.specialStats.Add("lightningRod", 1);
			artifact.specialStats.Add("immuneShock", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Mug of Everlasting Bock":
			artifact.description = "UNIQUE bockBeerHealPerc";
			artifact.specialStats.Add("bockBeerHealPerc", 45 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Tome of Insight":
			artifact.description = "NORMAL increasedExpPerc lvlUpINT";
			artifact.specialStats.Add("increasedExpPerc", 6 + 4 * rarityLevel);
			artifact.specialStats.Add("lvlUpINT", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Cane of the Ancient":
			artifact.description = "UNIQUE speedPerc damageReduction damageIncrease";
			// This speed penalty is fixed at -40 and does not scale with rarity.
			artifact.specialStats.Add("speedPerc", -40);
			artifact.specialStats.Add("damageReduction", 16 + 4 * rarityLevel);
			artifact.specialStats.Add("damageIncrease", 24 + 6 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Poison Vial":
			artifact.description = "NORMAL chanceToPoison lvlUpDEX";
			artifact.specialStats.Add("chanceToPoison", 2 + 3 * rarityLevel);
			artifact.specialStats.Add("poisonVial", 1);
			artifact.specialStats.Add("lvlUpDEX", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Trolltooth Necklace":
			artifact.description = "NORMAL resistNormal lvlUpSTA lvlUpSTR";
			artifact.specialStats.Add("resistNormal", 10 + 5 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTA", 1);
			artifact.specialStats.Add("lvlUpSTR", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Ashbringer Ring":
			artifact.description = "UNIQUE chanceToBurn";
			artifact.specialStats.Add("chanceToBurn", 15 + 5 * rarityLevel);
			artifact.specialStats.Add("ashbringer", 1);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Sanctified Amulet":
			artifact.description = "NORMAL healIncrease chanceToInspire";
			artifact.specialStats.Add("healIncrease", 10 + 5 * rarityLevel);
			artifact.specialStats.Add("chanceToInspire", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Archangel Figurine":
			artifact.description = "UNIQUE chanceToRemoveDebuff";
			artifact.specialStats.Add("chanceToRemoveDebuff", 16 + 4 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Boots of Speed":
			artifact.description = "UNIQUE bootsOfSpeed lvlUpDEX";
			artifact.specialStats.Add("bootsOfSpeed", 10 + 5 * rarityLevel);
			artifact.specialStats.Add("lvlUpDEX", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Orb of Mana":
			artifact.description = "UNIQUE orbOfMana";
			artifact.specialStats.Add("orbOfMana", 2 + rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Frostbringer Ring":
			artifact.description = "UNIQUE chanceToFreeze";
			artifact.specialStats.Add("chanceToFreeze", 9 + rarityLevel);
			artifact.specialStats.Add("frostbringer", 1);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Stormbringer Ring":
			artifact.description = "UNIQUE chanceToShock";
			artifact.specialStats.Add("chanceToShock", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("stormbringer", 1);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Dark Crystal":
			artifact.description = "UNIQUE darkCrystal";
			artifact.specialStats.Add("darkCrystal", 20 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Holy Crystal":
			artifact.description = "UNIQUE holyCrystal";
			artifact.specialStats.Add("holyCrystal", 16 + 4 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Dice of Fate":
			artifact.description = "NORMAL chanceToDice diceCritChance";
			artifact.specialStats.Add("chanceToDice", 25 + 5 * rarityLevel);
			// diceCritChance is fixed at 50. Only chanceToDice scales with rarity.
			artifact.specialStats.Add("diceCritChance", 50);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Scarab Brooch":
			artifact.description = "NORMAL scarabBrooch lvlUpWIS";
			artifact.specialStats.Add("scarabBrooch", 20 + 5 * rarityLevel);
			artifact.specialStats.Add("lvlUpWIS", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Heart of Iron":
			artifact.description = "NORMAL heartOfIron lvlUpSTA";
			// This value falls as rarity rises: rarityLevel 1 gives 33, rarityLevel 2 gives 30.
			// Check how heartOfIron is read before changing the sign.
			artifact.specialStats.Add("heartOfIron", 36 - 3 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTA", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Pickaxe":
			artifact.description = "NORMAL armorPenetration lvlUpSTR";
			artifact.specialStats.Add("armorPenetration", 16 + 4 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTR", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Blood Necklace":
			artifact.description = "UNIQUE chanceToBleed";
			artifact.specialStats.Add("chanceToBleed", 12 + 3 * rarityLevel);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Kakapo Egg":
			artifact.description = "UNIQUE healReceivedIncrease";
			artifact.specialStats.Add("healReceivedIncrease", 20 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 1);
			break;
		case "Dragon Bacon":
			artifact.description = "UNIQUE dragonBacon";
			artifact.specialStats.Add("dragonBacon", 8 + 2 * rarityLevel);
			artifact.specialStats.Add("battleUses", 2);
			break;
		case "Cursed Amulet":
			artifact.description = "UNIQUE damageIncreasePerDebuff";
			artifact.specialStats.Add("damageIncreasePerDebuff", 8 + 2 * rarityLevel);
			artifact.specialStats.Add("cursedAmulet", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Mana Manipulator":
			artifact.description = "NORMAL magicPenetration manaRegenIncrease";
			artifact.specialStats.Add("magicPenetration", 20 + 5 * rarityLevel);
			// This stays negative until rarityLevel reaches 14. With rarityLevel 1 it is -50, so a
			// better rarity makes the drop in mana regen smaller.
			artifact.specialStats.Add("manaRegenIncrease", -54 + 4 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Ankh":
			artifact.description = "NORMAL ankh lvlUpWIS";
			artifact.specialStats.Add("ankh", 16 + 4 * rarityLevel);
			artifact.specialStats.Add("lvlUpWIS", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Frost Armor":
			artifact.description = "NORMAL chanceToFreezeMeleeAttacker weightPerc";
			artifact.specialStats.Add("chanceToFreezeMeleeAttacker", 9 + rarityLevel);
			artifact.specialStats.Add("weightPerc", 15 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Hot Coal":
			artifact.description = "NORMAL chanceToBurnMeleeAttacker lvlUpINT";
			artifact.specialStats.Add("chanceToBurnMeleeAttacker", 17 + 3 * rarityLevel);
			artifact.specialStats.Add("lvlUpINT", 1);
			// burnDamage 80 and increasedBurnDuration -40 are fixed, and only the burn chance
			// scales with rarity.
			artifact.specialStats.Add("burnDamage", 80);
			artifact.specialStats.Add("increasedBurnDuration", -40);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Tesla Coil":
			artifact.description = "NORMAL chanceToShockMeleeAttacker";
			artifact.specialStats.Add("chanceToShockMeleeAttacker", 13 + 2 * rarityLevel);
			artifact.specialStats.Add("teslaCoil", 8);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Arkenstone":
			artifact.description = "UNIQUE chanceToDisintegrate";
			artifact.specialStats.Add("chanceToDisintegrate", 20 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			// The main stats are replaced with all five MainStat keys set to 0.
			artifact.stats.Clear();
			artifact.stats.Add(MainStat.Stamina, 0);
			artifact.stats.Add(MainStat.Wisdom, 0);
			artifact.stats.Add(MainStat.Strength, 0);
			artifact.stats.Add(MainStat.Intelligence, 0);
			artifact.stats.Add(MainStat.Dexterity, 0);
			break;
		case "Mythril Motherlode":
			artifact.description = "NORMAL mythrilAmount";
			artifact.specialStats.Add("mythrilAmount", 100);
			artifact.specialStats.Add("battleUses", 0);
			// The rarity is overwritten after rarityLevel was computed from the argument. The
			// argument still has to be a key in rarityValues, but the result is always legendary,
			// with a fixed amount of 100.
			artifact.rarity = "legendary";
			break;
		case "Mythril Lode":
			artifact.description = "NORMAL mythrilAmount";
			artifact.specialStats.Add("mythrilAmount", 10);
			artifact.specialStats.Add("battleUses", 0);
			// Same override as above: this one is always rare, with a fixed amount of 10.
			artifact.rarity = "rare";
			break;
		case "Black Lotus Ring":
			artifact.description = "UNIQUE poisonBurst";
			artifact.specialStats.Add("poisonBurst", 60 + 10 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			// The stat modifiers are reset to three keys, each starting at 0.
			artifact.statModifiers.Clear();
			artifact.statModifiers.Add("essence", 0);
			artifact.statModifiers.Add("battleEssence", 0);
			artifact.statModifiers.Add("damageIncrease", 0);
			break;
		case "Spider Idol (Lower Half)":
			artifact.description = "UNIQUE chanceToWeb lvlUpSTA lvlUpWIS";
			artifact.specialStats.Add("chanceToWeb", 3 + 2 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTA", 1);
			artifact.specialStats.Add("lvlUpWIS", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Spider Idol (Upper Half)":
			artifact.description = "UNIQUE chanceToPoison webDamage lvlUpSTA lvlUpDEX";
			artifact.specialStats.Add("chanceToPoison", 6 + 4 * rarityLevel);
			artifact.specialStats.Add("webDamage", 24 + 6 * rarityLevel);
			artifact.specialStats.Add("lvlUpSTA", 1);
			artifact.specialStats.Add("lvlUpDEX", 1);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Thorn Armor":
			artifact.description = "NORMAL maxHpIncrease thornDamage chanceToBleedOnReflect";
			artifact.specialStats.Add("maxHpIncrease", 8 + 2 * rarityLevel);
			artifact.specialStats.Add("thornDamage", 4 + rarityLevel);
			artifact.specialStats.Add("chanceToBleedOnReflect", 10);
			artifact.specialStats.Add("battleUses", 0);
			break;
		case "Blueberries":
			artifact.description = "UNIQUE blueberryAmount";
			artifact.specialStats.Add("blueberryAmount", 2 + rarityLevel);
			// Both the amount and battleUses scale with rarityLevel here, unlike Ham Hock, which has
			// a fixed 3 uses.
			artifact.specialStats.Add("battleUses", 2 + rarityLevel);
			break;
		case "Ham Hock":
			artifact.description = "UNIQUE hamHockAmount";
			artifact.specialStats.Add("hamHockAmount", 2 + rarityLevel);
			artifact.specialStats.Add("battleUses", 3);
			break;
		case "Gauntlet of Swiftness":
			artifact.description = "UNIQUE rangeIncrease";
			artifact.specialStats.Add("rangeIncrease", 10 + 5 * rarityLevel);
			artifact.specialStats.Add("battleUses", 0);
			break;
		}
		artifact.InitChecksum();
		return artifact;
	}

	/// <summary>
	/// Replaces the empty lists set by the field initializers. Every lookup in this class goes by
	/// title, so each title here must match the switch cases and the static name tables character
	/// for character. Artifact ids run from 1000 to 1044, and consumable ids from 2000 to 2003.
	/// </summary>
	private void BuildDatabase()
	{
		this.artifacts = new List<Item>
		{
			new Item(1000, "ore_gold", "Gold Ore", "Artifact", 3000),
			new Item(1001, "ore_tungsten", "Tungsten Ore", "Artifact", 4000),
			new Item(1002, "phoenix_feather", "Phoenix Feather", "Artifact", 3500),
			new Item(1003, "ring_blood", "Ring of Blood", "Artifact", 5000),
			new Item(1004, "ring_razorblade", "Razorblade Ring", "Artifact", 3000),
			new Item(1005, "ring_restoration", "Ring of Restoration", "Artifact", 4000),
			new Item(1006, "amulet_warding", "Amulet of Warding", "Artifact", 4500),
			new Item(1007, "ring_thunder", "Ring of Thunder", "Artifact", 3000),
			new Item(1008, "strong_beer", "Mug of Everlasting Bock", "Artifact", 6000),
			new Item(1009, "tome_of_insight", "Tome of Insight", "Artifact", 4500),
			new Item(1010, "cane_of_the_ancient", "Cane of the Ancient", "Artifact", 8000),
			new Item(1011, "vial_poison", "Poison Vial", "Artifact", 5000),
			new Item(1012, "necklace_trolltooth", "Trolltooth Necklace", "Artifact", 10000),
			new Item(1013, "ring_dragon", "Ashbringer Ring", "Artifact", 20000),
			new Item(1014, "amulet_sanctified", "Sanctified Amulet", "Artifact", 3000),
			new Item(1015, "boots_of_speed", "Boots of Speed", "Artifact", 5000),
			new Item(1016, "figurine_archangel", "Archangel Figurine", "Artifact", 5500),
			new Item(1017, "orb_of_mana", "Orb of Mana", "Artifact", 8000),
			new Item(1018, "ring_dragon_ice", "Frostbringer Ring", "Artifact", 20000),
			new Item(1019, "ring_dragon_storm", "Stormbringer Ring", "Artifact", 20000),
			new Item(1020, "crystal_dark", "Dark Crystal", "Artifact", 6000),
			new Item(1021, "crystal_holy", "Holy Crystal", "Artifact", 6000),
			new Item(1022, "brooch_scarab", "Scarab Brooch", "Artifact", 5000),
			new Item(1023, "dice_of_fate", "Dice of Fate", "Artifact", 7500),
			new Item(1024, "heart_of_iron", "Heart of Iron", "Artifact", 3500),
			new Item(1025, "pickaxe", "Pickaxe", "Artifact", 9000),
			new Item(1026, "amulet_blood", "Blood Necklace", "Artifact", 10000),
			new Item(1027, "egg_kakapo", "Kakapo Egg", "Artifact", 6000),
			new Item(1028, "amulet_cursed", "Cursed Amulet", "Artifact", 9000),
			new Item(1029, "dragon_bacon", "Dragon Bacon", "Artifact", 6000),
			new Item(1030, "mana_manipulator", "Mana Manipulator", "Artifact", 8000),
			new Item(1031, "ankh", "Ankh", "Artifact", 3500),
			new Item(1032, "armor_ice", "Frost Armor", "Artifact", 5000),
			new Item(1033, "hot_coal", "Hot Coal", "Artifact", 5000),
			new Item(1034, "tesla_coil", "Tesla Coil", "Artifact", 5000),
			new Item(1035, "arkenstone", "Arkenstone", "Artifact", 10000000),
			new Item(1036, "mythril_motherlode", "Mythril Motherlode", "Artifact", 10000000),
			new Item(1037, "ring_black_lotus", "Black Lotus Ring", "Artifact", 10000),
			new Item(1038, "idol_spider_lower", "Spider Idol (Lower Half)", "Artifact", 15000),
			new Item(1039, "idol_spider_upper", "Spider Idol (Upper Half)", "Artifact", 15000),
			new Item(1040, "armor_thorns", "Thorn Armor", "Artifact", 9000),
			new Item(1041, "blueberries", "Blueberries", "Artifact", 3500),
			new Item(1042, "ham_hock", "Ham Hock", "Artifact", 6500),
			new Item(1043, "gauntlet_of_swiftness", "Gauntlet of Swiftness", "Artifact", 4000),
			new Item(1044, "mythril_lode", "Mythril Lode", "Artifact", 100000)
		};
		this.consumables = new List<Item>
		{
			new Item(2000, "potion_of_regret", "Potion of Rebirth", "Consumable", 20000),
			new Item(2001, "potion_of_traits", "Potion of Traits", "Consumable", 10000),
			new Item(2002, "potion_of_growth", "Potion of Growth", "Consumable", 50000),
			new Item(2003, "potion_of_xp", "Potion of Experience", "Consumable", 10000)
		};
	}

	/// <summary>
	/// Templates only. Callers of the lookup methods get new Items built from these, not the
	/// entries themselves.
	/// </summary>
	public List<Item> artifacts = new List<Item>();

	public List<Item> consumables = new List<Item>();

	/// <summary>
	/// Set by the first Awake and never cleared by this class.
	/// </summary>
	public static ArtifactDatabase Instance;

	/// <summary>
	/// Titles already returned by GetRandomArtifactForLevel for _currentLevel. It holds at most
	/// three, because the next call clears it when three are present.
	/// </summary>
	private List<string> currentArtifactNames = new List<string>();

	/// <summary>
	/// Five biomes with five titles each, and no title appears under two biomes. Basic has no entry
	/// and is handled by early returns before this table is indexed.
	/// </summary>
	public static Dictionary<MainManager.Biome, List<string>> biomeArtifacts = new Dictionary<MainManager.Biome, List<string>>
	{
		{
			MainManager.Biome.Glacier,
			new List<string>
			{
				"Razorblade Ring",
				"Boots of Speed",
				"Kakapo Egg",
				"Hot Coal",
				"Blueberries"
			}
		},
		{
			MainManager.Biome.Forest,
			new List<string>
			{
				"Ring of Blood",
				"Heart of Iron",
				"Dice of Fate",
				"Cursed Amulet",
				"Thorn Armor"
			}
		},
		{
			MainManager.Biome.MountainPass,
			new List<string>
			{
				"Amulet of Warding",
				"Dark Crystal",
				"Ham Hock",
				"Pickaxe",
				"Gauntlet of Swiftness"
			}
		},
		{
			MainManager.Biome.Cave,
			new List<string>
			{
				"Ring of Thunder",
				"Scarab Brooch",
				"Cane of the Ancient",
				"Tesla Coil",
				"Mana Manipulator"
			}
		},
		{
			MainManager.Biome.Ruins,
			new List<string>
			{
				"Holy Crystal",
				"Archangel Figurine",
				"Sanctified Amulet",
				"Orb of Mana",
				"Frost Armor"
			}
		}
	};

	/// <summary>
	/// Always part of the level-based pool, and mapped to Basic by CheckArtifactBiome. Ankh is the
	/// only title that GetRandomArtifactForOrc never offers.
	/// </summary>
	public static List<string> basicArtifacts = new List<string>
	{
		"Gold Ore",
		"Tungsten Ore",
		"Ring of Restoration",
		"Mug of Everlasting Bock",
		"Tome of Insight",
		"Poison Vial",
		"Dragon Bacon",
		"Ankh"
	};

	/// <summary>
	/// The level the current history belongs to. It is -1 after ResetArtifactChoiceList, which
	/// forces a fresh history on the next call.
	/// </summary>
	private int _currentLevel;
}
