/*
 * Builds a post-battle summary panel for each participating dwarf and, in the same pass during
 * Awake, applies the battle's results to that dwarf: death records, revival through a feather
 * artifact, experience and level-ups, gold from artifacts, stat growth, and growth of the
 * Arkenstone, Amulet of Warding and Black Lotus Ring. All inputs come from the shared MainManager
 * singleton. Each dwarf's battle-stats dictionary is changed as the steps run, so later steps see
 * the entries that earlier steps added.
 */
using System.Collections.Generic;
using System.Linq;
using OPS.AntiCheat.Field;
using UnityEngine;

public class LayoutCreator : MonoBehaviour
{
    /// <summary>
    /// The prefab is instantiated once per participating dwarf and must have a DwarfItem somewhere
    /// in its children.
    /// </summary>
    public GameObject dwarfPanelPrefab;

    private void Awake()
    {
        // Population dwarf item list
        List<Dwarf> dwarfs = MainManager.Instance.playerDwarfs
            .OrderBy(o => o.Position)
            .ToList()
            .GetRange(0, MainManager.Instance.GetNumParticipatingDwarves()); // Checks first X dwarf slots
        // On game over, revival and the artifact battle markers are skipped, but experience and
        // stat growth are still applied below.
        bool shouldIgnoreExpAndRevive = MainManager.Instance.isGameOver();

        foreach (Dwarf dwarf in dwarfs)
        {
            GameObject dwarfpanel = Instantiate(dwarfPanelPrefab);
            // SetParent keeps the world transform by default, so the local scale is reset next to
            // undo any scaling inherited from the parent.
            dwarfpanel.transform.SetParent(transform);
            dwarfpanel.transform.localScale = new Vector3(1f, 1f, 1f);
            DwarfItem dwarfItem = dwarfpanel.GetComponentInChildren<DwarfItem>();
            // The panel holds the same dictionary object that MainManager stores, so the entries
            // added below also show up there. Dictionary.Add throws on an existing key, so these
            // marker keys must not already be present.
            dwarfItem.battleStats = MainManager.Instance.battleStats[dwarf.id];

            // Each lookup returns null when the dwarf lacks that artifact, and every later use is
            // guarded by a null check.
            Item arkenstone = DwarfHelpers.Instance.GetArtifact(dwarf, "Arkenstone");
            Item ward = DwarfHelpers.Instance.GetArtifact(dwarf, "Amulet of Warding");
            Item lotus = DwarfHelpers.Instance.GetArtifact(dwarf, "Black Lotus Ring");

            if (dwarf.hasFallen)
            {
                dwarfItem.battleDeath = MainManager.Instance.battleDeaths[dwarf.id];
                MainManager.PlatformHandler.UpdateOnlineStats("deathsDwarves");

                // If already died the arkenstone loses efficience for the rest of the fights
                if (arkenstone != null)
                {
                    // Example: a stat of 7 becomes ceil(6.3) = 7, while a stat of 20 becomes 18,
                    // so small stats barely shrink.
                    AdjustArkenstoneStatIncrease(arkenstone, 0.9f);
                }
            }

            // A battle counts only if it yielded experience. The loot screen uses the same
            // zero-exp test to show its retreat message.
            bool countedThisBattle = MainManager.Instance.totalBattleStats["exp"] > 0;

            // Try to recover after battle
            int levelUps;
            if (!shouldIgnoreExpAndRevive)
            {
                // A successful Revive consumes the feather. If the feather has a remainingUses
                // modifier, that count is decremented and the feather is removed at zero or below;
                // without the modifier it is removed at once. The feather is not null-checked, so
                // this relies on Revive only succeeding when one is equipped.
                if (dwarf.Revive())
                {
                    dwarfItem.battleStats.Add("Phoenix Feather", 1);
                    Item feather = DwarfHelpers.Instance.GetArtifact(dwarf, "Phoenix Feather");
                    if (feather.statModifiers.ContainsKey("remainingUses"))
                    {
                        feather.statModifiers["remainingUses"] -= 1;
                        if (feather.statModifiers["remainingUses"] <= 0)
                        {
                            DwarfHelpers.Instance.RemoveItemFromDwarf(dwarf, feather);
                        }
                    }
                    else
                    {
                        DwarfHelpers.Instance.RemoveItemFromDwarf(dwarf, feather);
                    }
                }

                if (countedThisBattle)
                {
                    // Indexing battleEssence requires the lotus to carry that key. The marker is
                    // added only when essence was gathered in this battle.
                    if (lotus != null && lotus.statModifiers["battleEssence"] > 0)
                    {
                        dwarfItem.battleStats.Add("Black Lotus Ring", 1);
                    }
                    if (arkenstone != null)
                    {
                        dwarfItem.battleStats.Add("Arkenstone", 1);
                    }
                }
            }

            // A mismatch only logs a message and reports to SaveDataManager; the dwarf is still
            // processed normally afterwards.
            if (!dwarf.CompareChecksum())
            {
                Debug.Log("Data manipulation detected for dwarf: " + dwarf.name);
                SaveDataManager.Instance.CheatDetected();
            }
            // GainExpBattle returns the number of level-ups, which GrantGoldFromArtifact later
            // uses to work out which levels were passed.
            levelUps = dwarf.GainExpBattle((int)MainManager.Instance.totalBattleStats["exp"]);
            // The Quick Learner passive gives one extra exp per kill, adds any resulting level-ups
            // to the count and raises beerExp. It requires a kills entry in the battle stats.
            if (dwarf.items.ContainsKey("Passive") && dwarf.items["Passive"].title == "Quick Learner")
            {
                int kills = (int)dwarfItem.battleStats["kills"];
                levelUps += dwarf.GainExp(kills);
                MainManager.Instance.beerExp += kills;
            }
            dwarfItem.battleStats.Add("levelUps", levelUps);

            // Both artifact slot keys must exist in items, although the values stored under them
            // may be null.
            GrantGoldFromArtifact(dwarf.items["Artifact1"], dwarf, levelUps);
            GrantGoldFromArtifact(dwarf.items["Artifact2"], dwarf, levelUps);

            dwarf.UpdateBattleStats(dwarfItem.battleStats);
            dwarf.GrantStatGrowth(
                DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarf, dwarfItem.battleStats)
                );
            // Artifact growth applies only to dwarves whose battle counted, who are still standing
            // and who were not revived.
            if (countedThisBattle && !dwarf.hasFallen && !dwarf.wasRevived)
            {
                if (arkenstone != null)
                {
                    Dictionary<MainStat, int> arkenstoneStats = GetArkenstoneStatIncrease(dwarf, dwarfItem.battleStats);
                    arkenstone.GrantStatGrowth(arkenstoneStats);
                }
                if (ward != null)
                {
                    Dictionary<string, int> wardingStatModifiers = GetWardingStatModifierIncrease(dwarf, dwarfItem.battleStats);
                    ward.GrantStatModifier(wardingStatModifiers);
                }
                if (lotus != null)
                {
                    lotus.statModifiers["essence"] += lotus.statModifiers["battleEssence"];
                    // Diminishing curve that approaches 200 but never reaches it: essence 0 gives
                    // 0, essence 1000 gives ceil(200*0.5) = 100, and essence 3000 gives
                    // ceil(200*0.75) = 150.
                    int damageIncrease = Mathf.CeilToInt(200 * (1 - 1000.0f / (1000 + lotus.statModifiers["essence"])));
                    lotus.statModifiers["damageIncrease"] = damageIncrease;
                    // The checksum is refreshed after the modifiers change, just as
                    // AdjustArkenstoneStatIncrease does after it edits stats.
                    lotus.InitChecksum();
                }
            }
            if (lotus != null)
            {
                // battleEssence is reset for every lotus holder, whether or not it was converted
                // above, so essence gathered in an uncounted battle, or by a fallen or revived
                // dwarf, is lost.
                lotus.statModifiers["battleEssence"] = 0;
            }
            dwarfItem.UpdateDwarf(dwarf);
        }
    }

    /// <summary>
    /// Turns each warding status count from the battle stats into a resistance modifier, truncated
    /// to int. Statuses that did not occur are left out rather than set to zero.
    /// </summary>
    private Dictionary<string, int> GetWardingStatModifierIncrease(Dwarf dwarf, Dictionary<string, double> battleStats)
    {
        Dictionary<string, int> wardingStatModifiers = new Dictionary<string, int>();
        if (battleStats.ContainsKey("Amulet of Warding Burning")) wardingStatModifiers["resistFire"] = (int)battleStats["Amulet of Warding Burning"];
        if (battleStats.ContainsKey("Amulet of Warding Frozen")) wardingStatModifiers["resistIce"] = (int)battleStats["Amulet of Warding Frozen"];
        if (battleStats.ContainsKey("Amulet of Warding Shocked")) wardingStatModifiers["resistThunder"] = (int)battleStats["Amulet of Warding Shocked"];
        return wardingStatModifiers;
    }

    /// <summary>
    /// Starts every attribute listed in AttributesToShort at zero, then raises each main attribute
    /// of the dwarf by levelIncreaseFromEndless in Endless battles, or by 1 otherwise. The early
    /// empty result for a zero-exp battle or a fallen dwarf applies only when battleStats holds
    /// more than one entry.
    /// </summary>
    private Dictionary<MainStat, int> GetArkenstoneStatIncrease(Dwarf dwarf, Dictionary<string, double> battleStats)
	{
		Dictionary<MainStat, int> statIncrease = new Dictionary<MainStat, int>();
        if (battleStats.Count > 1)
        {
            if (MainManager.Instance.totalBattleStats["exp"] == 0 || dwarf.hasFallen)
            {
                return statIncrease;
            }
        }

        foreach (KeyValuePair<MainStat, string> entry in DwarfDatabase.AttributesToShort)
        {
            statIncrease.Add(entry.Key, 0);
        }

        foreach (MainStat attribute in dwarf.GetMainAttributes())
        {
            if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                statIncrease[attribute] += (int)MainManager.Instance.levelIncreaseFromEndless;
            }
            else
            {
                statIncrease[attribute]++;
            }
        }
		return statIncrease;
	}

    private void AdjustArkenstoneStatIncrease(Item arkenstone, float multiplier)
    {
        // The keys are copied into a new list first, because writing into the dictionary while
        // iterating its Keys can invalidate the enumerator.
        foreach (MainStat stat in new List<MainStat>(arkenstone.stats.Keys))
        {
            // Only positive stats are scaled, so zero and negative entries stay as they are.
            if (arkenstone.stats[stat] > 0)
            {
                arkenstone.stats[stat] = Mathf.CeilToInt(arkenstone.stats[stat] * multiplier);
            }
        }
        arkenstone.InitChecksum();
    }

    /// <summary>
    /// Adds gold for each level passed, multiplied by the level number. For example, a dwarf now at
    /// level 10 after 3 level-ups, with 5 gold per level, gets 7*5 + 8*5 + 9*5 = 120 gold. With
    /// zero level-ups nothing is added.
    /// </summary>
    private void GrantGoldFromArtifact(Item item, Dwarf dwarf, int levelUps)
    {
        if (item == null) return;

        // Only gold per dwarf level so far
        if (item.specialStats.ContainsKey("lvlUpGoldPerLvl"))
        {
            for (int i = dwarf.level - levelUps; i < dwarf.level; i++)
            {
                MainManager.Instance.AddGold(i * item.specialStats["lvlUpGoldPerLvl"]);
            }
        }
    }
}
