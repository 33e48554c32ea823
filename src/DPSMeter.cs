using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle HUD: one bar per unit with the damage it has dealt so far and its damage per second of
/// battle time. The player's dwarves fill one column and the enemies the other; a bar is filled
/// by its share of the highest damage in its column. Raid bosses also list the damage of each of
/// their abilities, which DamageHandler adds up on their combat.
/// </summary>
public class DPSMeter : MonoBehaviour
{
    // A bar has a child Image "Fill", filled by its share, and a text.
    public GameObject dpsBarPrefab;
    public Transform playerColumn;
    public Transform enemyColumn;

    private class DPSBar
    {
        public GameObject root;
        public Image fill;
        public TMP_Text text;
        public DwarfStats dwarfStats;
        public DwarfCombat dwarfCombat;
        public string label;
        public bool isPlayer;
        // Set for every enemy bar made through CreateDPSBarOrc (regular squads and endless waves):
        // the bar leaves the meter when its unit falls, so endless waves do not pile bars up.
        public bool removeOnDeath;
        // A raid boss's abilities by localisation key, with the damage each has dealt.
        public Dictionary<string, Func<float>> abilities = new Dictionary<string, Func<float>>();
        public double damage;
    }

    private List<DPSBar> _bars = new List<DPSBar>();

    private static List<string> ABILITY_TABLES = new List<string> { "Ultimates and Passives", "Battle Results" };

    public void CreateDPSBar(DwarfStats dwarfStats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        CreateBar(dwarfStats, dwarfCombat, dwarfData.name, true);
    }

    public void CreateDPSBarOrc(DwarfStats dwarfStats, Dwarf dwarfData, DwarfCombat dwarfCombat)
    {
        CreateBar(dwarfStats, dwarfCombat, GetEnemyName(dwarfData.name), false).removeOnDeath = true;
    }

    public void CreateDPSBarDemon(DwarfStats dwarfStats, Dwarf dwarfData, DemonCombat demonCombat)
    {
        DPSBar bar = CreateBar(dwarfStats, demonCombat, GetEnemyName(dwarfData.name), false);
        bar.abilities.Add("disintegrate", () => demonCombat.disintegrateDamage);
        bar.abilities.Add("living_flame", () => demonCombat.livingFlameDamage);
        bar.abilities.Add(dwarfStats.ultimate, () => demonCombat.ultimateDamage);
    }

    public void CreateDPSBarDragon(DwarfStats dwarfStats, Dwarf dwarfData, DragonCombat dragonCombat)
    {
        DPSBar bar = CreateBar(dwarfStats, dragonCombat, GetEnemyName(dwarfData.name), false);
        bar.abilities.Add("dragoncurse", () => dragonCombat.curseOfTheDragonDamage);
        bar.abilities.Add("dragonstorm", () => dragonCombat.dragonStormDamage);
        bar.abilities.Add("stormbite", () => dragonCombat.stormBiteDamage);
        bar.abilities.Add("frozentomb", () => dragonCombat.frozenTombDamage);
        bar.abilities.Add("manaburn", () => dragonCombat.manaBurnDamage);
        bar.abilities.Add(dwarfStats.ultimate, () => dragonCombat.ultimateDamage);
    }

    private DPSBar CreateBar(DwarfStats dwarfStats, DwarfCombat dwarfCombat, string label, bool isPlayer)
    {
        GameObject root = Instantiate(dpsBarPrefab, isPlayer ? playerColumn : enemyColumn);
        DPSBar bar = new DPSBar
        {
            root = root,
            fill = root.transform.Find("Fill").GetComponent<Image>(),
            text = root.GetComponentInChildren<TMP_Text>(),
            dwarfStats = dwarfStats,
            dwarfCombat = dwarfCombat,
            label = label,
            isPlayer = isPlayer
        };
        _bars.Add(bar);
        return bar;
    }

    /// <summary>
    /// Enemy names are "Orcs" localisation keys; two-word names are localized word by word.
    /// </summary>
    private static string GetEnemyName(string enemyName)
    {
        string[] words = enemyName.Split(' ', 2);
        string localized = LocalizationManager.Instance.GetLocalizedString("Orcs", words[0]);
        if (words.Length > 1)
        {
            localized += " " + LocalizationManager.Instance.GetLocalizedString("Orcs", words[1]);
        }
        return localized;
    }

    private static string GetAbilityName(string key)
    {
        string localized = LocalizationManager.Instance.SearchLocalizedString(key, ABILITY_TABLES);
        return localized == "other" ? key : localized;
    }

    private void Update()
    {
        foreach (DPSBar bar in _bars.FindAll(bar => bar.removeOnDeath && bar.dwarfStats.isDead))
        {
            Destroy(bar.root);
            _bars.Remove(bar);
        }

        double playerTop = 0;
        double enemyTop = 0;
        foreach (DPSBar bar in _bars)
        {
            CombatStats.BattleStats stats = bar.dwarfCombat.combatStats.battleStats;
            bar.damage = stats.damageAutoAttack + stats.damageUltimate + stats.damageDoT + stats.damageReflected + stats.damageBattlerune + stats.damageOther;
            if (bar.isPlayer)
            {
                playerTop = Math.Max(playerTop, bar.damage);
            }
            else
            {
                enemyTop = Math.Max(enemyTop, bar.damage);
            }
        }

        // Bars are made a moment after the battle starts, so the battle time is never 0 here.
        float battleTime = BattleManager.Instance.GetBattleDuration();
        foreach (DPSBar bar in _bars)
        {
            double top = bar.isPlayer ? playerTop : enemyTop;
            bar.fill.fillAmount = top > 0 ? (float)(bar.damage / top) : 0f;
            string text = bar.label + "  " + UIHelpers.NumberToDisplayString(bar.damage) + " (" + UIHelpers.NumberToDisplayString(bar.damage / battleTime) + "/s)";
            foreach (KeyValuePair<string, Func<float>> ability in bar.abilities)
            {
                text += "\n<size=80%>" + GetAbilityName(ability.Key) + ": " + UIHelpers.NumberToDisplayString(ability.Value()) + "</size>";
            }
            bar.text.text = text;
        }
    }
}
