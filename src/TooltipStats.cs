/*
 * Builds the rich-text tooltips for a dwarf's battle results and writes them into the text
 * component found under this object. Awake caches the localized labels once and hides the tooltip.
 * GenerateDwarfTooltip writes a summary card: name, profession, main attributes, level, stat
 * gains, core totals and any death. GenerateBarTooltip writes the breakdown for one stat bar, with
 * sources sorted by their share of the total. Both methods read the labels cached in Awake, so
 * they must not run before it, and both reveal the object when they finish.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using TMPro;
using System;
using DG.Tweening;
using OPS.AntiCheat.Detector;
using OPS.AntiCheat.Prevention;
using OPS.AntiCheat.Field;


public class TooltipStats : FindableBaseTooltip
{
    TMP_Text tooltipText;
    /// <summary>
    /// Maps a fixed internal key to its label from the "Battle Results" table. A few keys differ
    /// from the table entry they load, such as "battlerune" from "BATTLERUNE" and "cause of death"
    /// from "CAUSE_OF_DEATH". Looking up a key that is not added here throws KeyNotFoundException.
    /// </summary>
    Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    protected override void Awake()
    {
        base.Awake();
        // Caches the first TMP_Text on this object or its children; both Generate methods
        // overwrite its whole text.
        tooltipText = GetComponentInChildren<TMP_Text>();

        // Labels are resolved once, when the object wakes, so later language changes do not
        // refresh them. Add throws on a duplicate key, so each key may appear only once in this
        // list.
        _localizedStrings.Add("fallen", LocalizationManager.Instance.GetLocalizedString("Battle Results", "fallen"));
        _localizedStrings.Add("revived", LocalizationManager.Instance.GetLocalizedString("Battle Results", "revived"));
        _localizedStrings.Add("level", LocalizationManager.Instance.GetLocalizedString("Battle Results", "level"));
        _localizedStrings.Add("dps", LocalizationManager.Instance.GetLocalizedString("Battle Results", "dps"));
        _localizedStrings.Add("damage dealt", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dealt"));
        _localizedStrings.Add("damage received", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage received"));
        _localizedStrings.Add("healing done", LocalizationManager.Instance.GetLocalizedString("Battle Results", "healing done"));
        _localizedStrings.Add("kills", LocalizationManager.Instance.GetLocalizedString("Battle Results", "kills"));
        _localizedStrings.Add("damage", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage"));
        _localizedStrings.Add("total", LocalizationManager.Instance.GetLocalizedString("Battle Results", "total"));
        _localizedStrings.Add("basic attack", LocalizationManager.Instance.GetLocalizedString("Battle Results", "basic attack"));
        _localizedStrings.Add("ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ultimate"));
        _localizedStrings.Add("battlerune", LocalizationManager.Instance.GetLocalizedString("Battle Results", "BATTLERUNE"));
        _localizedStrings.Add("artifact", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ARTIFACT"));
        _localizedStrings.Add("rune", LocalizationManager.Instance.GetLocalizedString("Battle Results", "RUNE"));
        _localizedStrings.Add("other", LocalizationManager.Instance.GetLocalizedString("Battle Results", "OTHER"));
        _localizedStrings.Add("damage over time", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage over time"));
        _localizedStrings.Add("damage reflected", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage reflected"));
        _localizedStrings.Add("defense", LocalizationManager.Instance.GetLocalizedString("Battle Results", "defense"));
        _localizedStrings.Add("damage taken", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage taken"));
        _localizedStrings.Add("damage reduced", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage reduced"));
        _localizedStrings.Add("damage dodged", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dodged"));
        _localizedStrings.Add("damage blocked", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage blocked"));
        _localizedStrings.Add("support", LocalizationManager.Instance.GetLocalizedString("Battle Results", "support"));
        _localizedStrings.Add("basic heal", LocalizationManager.Instance.GetLocalizedString("Battle Results", "basic heal"));
        _localizedStrings.Add("ultimate heal", LocalizationManager.Instance.GetLocalizedString("Battle Results", "ultimate heal"));
        _localizedStrings.Add("shield", LocalizationManager.Instance.GetLocalizedString("Battle Results", "shield"));
        _localizedStrings.Add("regenerated health", LocalizationManager.Instance.GetLocalizedString("Battle Results", "regenerated health"));
        _localizedStrings.Add("cause of death", LocalizationManager.Instance.GetLocalizedString("Battle Results", "CAUSE_OF_DEATH"));

        // The tooltip starts hidden, and only the Generate methods below show it again.
        gameObject.SetActive(false);
    }

    public void GenerateDwarfTooltip(DwarfItem dwarfItem)
    {
        Dictionary<string, double> stats = dwarfItem.battleStats;

        // The placeholders {0}, {1} and {2} are filled by the string.Format call further down. Any
        // text appended before that call passes through Format too, so literal braces there must
        // be doubled.
        string text = "<color=#add8e6ff><line-height=90%><size=125%><b>{0}</b></size>";
        string profession = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarfItem.dwarf.GetProfession().ToString());

        if (dwarfItem.battleDeath != null)
        {
            // timeOfDeath is parsed as whole seconds, and Int32.Parse throws if the value is not
            // an integer string. For example, 125 gives FloorToInt(2.08) = 2 minutes and 125 % 60
            // = 5 seconds, displayed as "2:05".
            int timeOfDeath = Int32.Parse(dwarfItem.battleDeath["timeOfDeath"]);
            int minutes = Mathf.FloorToInt(timeOfDeath / 60f);
            int seconds = timeOfDeath % 60;
            string deathTime = string.Format("{0}:{1}", minutes, seconds.ToString("00"));
            // The timed status line appears only for a fallen or a revived dwarf. A death record
            // with neither flag adds no line here, but its cause is still printed at the end.
            if (dwarfItem.dwarf.hasFallen)
            {
                text = text + "\n<color=red>" + _localizedStrings["fallen"] + " (" + deathTime + ")</color>";
            }
            else if (dwarfItem.dwarf.wasRevived)
            {
                text = text + "\n<color=green>" + _localizedStrings["revived"] + " (" + deathTime + ")</color>";
            }
        }

        text = text + "\n</line-height><size=80%>" + "{1} - {2}</size></color>\n";

        text = string.Format(text, dwarfItem.dwarf.name, profession, GetMainAttributeDisplay(dwarfItem.dwarf));
        // Shows the current level with the number of level-ups from this battle. The "levelUps"
        // entry must exist, or the indexer throws.
        text = text + _localizedStrings["level"] + ": " + dwarfItem.dwarf.level.ToString() + " (+" + stats["levelUps"].ToString() + ")" + "\n\n";

        text = text + "<align=left>";

        //stats increase
        Dictionary<MainStat, int> statIncrease = DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(dwarfItem.dwarf, stats);
        // The colour tag is opened only when there are increases at all. Entries with a value of 0
        // are skipped, so a dictionary holding only zeros still leaves an empty coloured block
        // followed by a blank line.
        if (statIncrease.Count > 0)
        {
            text = text + "<color=green>";

            foreach (var increase in statIncrease)
            {
                if (increase.Value != 0)
                {
                    text = text + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", increase.Key.ToString());
                    text = text + ":<indent=120>+" + increase.Value.ToString() + "</indent>\n";
                }
            }

            text = text + "</color>\n";
        }

        // calculate DPS
        double dps = stats["damageDealt"] / MainManager.Instance.lastBattleTime;

        // DPS is damageDealt divided by the last battle time. For example, 3000 damage over 60
        // seconds gives 50. The division is done in double, so a battle time of 0 yields infinity
        // or NaN instead of throwing.
        text = text + _localizedStrings["dps"] + ":<indent=150>" + NumberToDisplayString(dps) + "</indent>\n";
        text = text + _localizedStrings["damage dealt"] + ":<indent=150>" + NumberToDisplayString(stats["damageDealt"]) + "</indent>\n";
        text = text + _localizedStrings["damage received"] + ":<indent=150>" + NumberToDisplayString(stats["damageReceived"]) + "</indent>\n";
        text = text + _localizedStrings["healing done"] + ":<indent=150>" + NumberToDisplayString(stats["healDone"]) + "</indent>\n";
        // This line has no trailing newline, so the cause-of-death block starts with two newlines
        // to leave one blank line.
        text = text + _localizedStrings["kills"] + ":<indent=150>" + NumberToDisplayString(stats["kills"]) + "</indent>";

        if (dwarfItem.battleDeath != null)
        {
            // The cause of death is appended as stored in the death record, without going through
            // the localization lookup.
            text = text + "\n\n<color=red>" + _localizedStrings["cause of death"] + ":</color>\n" + dwarfItem.battleDeath["causeOfDeath"];
        }

        tooltipText.text = text;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Delegates to UIHelpers so that every number in both tooltips is formatted the same way.
    /// </summary>
    string NumberToDisplayString(double number)
    {
        return UIHelpers.NumberToDisplayString(number);
    }

    /// <summary>
    /// Writes the breakdown for one of four stat keys. Any other key only logs a message, but the
    /// tooltip is still shown, with empty text.
    /// </summary>
    public void GenerateBarTooltip(string statToDisplay, DwarfItem dwarfItem)
    {
        string text = "";
        switch (statToDisplay)
        {
            case "kills":
            {
                // The kill count is concatenated directly as a double, unlike the other totals,
                // which go through NumberToDisplayString.
                text = text + "<size=110%><color=red>" + _localizedStrings["kills"] + ": " + dwarfItem.battleStats["kills"] + "</color></size>";

                break;
            }

            case "damageDealt":
            {
                double total = dwarfItem.battleStats["damageDealt"];

                text = text + "<size=110%><color=#ffff00ff>" + _localizedStrings["damage"] + ": " + NumberToDisplayString(total) + "</color></size>\n";

                text = text + "<align=left>";

                // The breakdown is skipped when the total is below 1. This also keeps the ratio
                // divisions below from ever dividing by zero.
                if (total >= 1)
                {
                    // Each line is stored with its share of the total, so all lines can be sorted
                    // by share once every source has been collected.
                    List<(double ratio, string text)> textsToAdd = new();

                    if (dwarfItem.battleStats["damageAutoAttack"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["damageAutoAttack"] / total;
                        // P0 formats the ratio as a whole percentage in the current culture. For
                        // example, 0.456 becomes about 46 percent. Each share is computed
                        // independently against the total.
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["basic attack"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageAutoAttack"]) + percentage + "</indent>\n"));
                    }

                    if (dwarfItem.battleStats["damageUltimate"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["damageUltimate"] / total;
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["ultimate"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageUltimate"]) + percentage + "</indent>\n"));
                    }

                    if (dwarfItem.battleStats["damageBattlerune"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["damageBattlerune"] / total;
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["battlerune"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["damageBattlerune"]) + percentage + "</indent>\n"));
                    }

                    // Extra damage sources are stored in battleStats under the key prefix
                    // "addDS1337 ". That prefix is 10 characters long, so Substring(10) leaves the
                    // source name.
                    foreach (var item in dwarfItem.battleStats)
                    {
                        if (item.Key.StartsWith("addDS1337 "))
                        {
                            string key = item.Key.Substring(10);
                            // The source name is searched across several localization tables. When
                            // the search comes back as the literal "other", it is replaced by the
                            // cached OTHER label.
                            string localizedKey = LocalizationManager.Instance.SearchLocalizedString(key, new List<string> { "Artifacts", "Classes and Stats", "Runes", "Battle Results", "Ultimates and Passives", "Items" });
                            if (localizedKey == "other")
                            {
                                localizedKey = _localizedStrings["other"];
                            }
                            // A parenthesised suffix is cut off, so a label such as "Name (x)" is
                            // shown as "Name".
                            int index = localizedKey.IndexOf('(');
                            if (index >= 0)
                            {
                                localizedKey = localizedKey.Substring(0, index).Trim();
                            }
                            double ratio = item.Value / total;
                            string percentage = $" ({ratio:P0})";
                            textsToAdd.Add((ratio, localizedKey + ":<indent=150>" + NumberToDisplayString(item.Value) + percentage + "</indent>\n"));
                        }
                    }

                    // Sorts by share, largest first. OrderByDescending is stable, so equal shares
                    // keep their insertion order: the fixed sources first, then the order in which
                    // battleStats enumerates.
                    foreach (var item in textsToAdd.OrderByDescending(x => x.ratio).ToList())
                    {
                        text = text + item.text;
                    }
                }

                break;
            }

            case "damageReceived":
            {
                double total = dwarfItem.battleStats["damageReceived"];

                text = text + "<size=110%><color=#ff8000ff>" + _localizedStrings["defense"] + ": " + NumberToDisplayString(total) + "</color></size>\n";

                text = text + "<align=left>";

                if (total >= 1)
                {
                    // Damage actually taken is listed first. Its sub-entries below are measured
                    // against this taken amount, not against the received total.
                    double taken = dwarfItem.battleStats["defenseTaken"];
                    if (taken > 0)
                    {
                        text = text + _localizedStrings["damage taken"] + ":<indent=150>" + NumberToDisplayString(taken) + "</indent>\n";

                        List<(double ratio, string text)> textsToAdd = new();

                        foreach (var item in dwarfItem.battleStats)
                        {
                            // Keys with the prefix "defTE1337 " (10 characters) carry the per-stat
                            // parts of damage taken. They are looked up only in the "Classes and
                            // Stats" table and get no "other" or parenthesis handling.
                            if (item.Key.StartsWith("defTE1337 "))
                            {
                                string key = item.Key.Substring(10);
                                string localizedKey = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", key);
                                double ratio = item.Value / taken;
                                string percentage = $" ({ratio:P0})";
                                textsToAdd.Add((ratio, localizedKey + ":<indent=150>" + NumberToDisplayString(item.Value) + percentage + "</indent>\n"));
                            }
                        }

                        if (textsToAdd.Count > 0)
                        {
                            foreach (var item in textsToAdd.OrderByDescending(x => x.ratio).ToList())
                            {
                                // Four leading spaces visually nest these lines under the
                                // damage-taken line.
                                text = text + "    " + item.text;
                            }
                        }
                    }

                    // Reduced, dodged and blocked amounts are each shown only when positive. They
                    // appear in this fixed order and carry no percentage.
                    if (dwarfItem.battleStats["defenseReduction"] > 0)
                    {
                        text = text + _localizedStrings["damage reduced"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseReduction"]) + "</indent>\n";
                    }

                    if (dwarfItem.battleStats["defenseDodged"] > 0)
                    {
                        text = text + _localizedStrings["damage dodged"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseDodged"]) + "</indent>\n";
                    }

                    if (dwarfItem.battleStats["defenseBlocked"] > 0)
                    {
                        text = text + _localizedStrings["damage blocked"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["defenseBlocked"]) + "</indent>\n";
                    }
                }

                break;
            }

            case "healDone":
            {
                double total = dwarfItem.battleStats["healDone"];

                text = text + "<size=110%><color=#00bc00ff>" + _localizedStrings["support"] + ": " + NumberToDisplayString(total) + "</color></size>\n";

                text = text + "<align=left>";

                if (total >= 1)
                {
                    List<(double ratio, string text)> textsToAdd = new();

                    // Mirrors the damage case, with heal and shield parts. Each share is measured
                    // against healDone.
                    if (dwarfItem.battleStats["supportHealAutoAttack"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["supportHealAutoAttack"] / total;
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["basic heal"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportHealAutoAttack"]) + percentage + "</indent>\n"));
                    }

                    if (dwarfItem.battleStats["supportHealUltimate"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["supportHealUltimate"] / total;
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["ultimate heal"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportHealUltimate"]) + percentage + "</indent>\n"));
                    }

                    if (dwarfItem.battleStats["supportShield"] > 0)
                    {
                        double ratio = dwarfItem.battleStats["supportShield"] / total;
                        string percentage = $" ({ratio:P0})";
                        textsToAdd.Add((ratio, _localizedStrings["shield"] + ":<indent=150>" + NumberToDisplayString(dwarfItem.battleStats["supportShield"]) + percentage + "</indent>\n"));
                    }

                    foreach (var item in dwarfItem.battleStats)
                    {
                        // Extra support sources use the prefix "addSS1337 " (10 characters).
                        // Unlike the damage case, their labels keep any parenthesised suffix.
                        if (item.Key.StartsWith("addSS1337 "))
                        {
                            string key = item.Key.Substring(10);
                            string localizedKey = LocalizationManager.Instance.SearchLocalizedString(key, new List<string> { "Artifacts", "Classes and Stats", "Runes", "Battle Results", "Ultimates and Passives", "Items" });
                            if (localizedKey == "other")
                            {
                                localizedKey = _localizedStrings["other"];
                            }
                            double ratio = item.Value / total;
                            string percentage = $" ({ratio:P0})";
                            textsToAdd.Add((ratio, localizedKey + ":<indent=150>" + NumberToDisplayString(item.Value) + percentage + "</indent>\n"));
                        }
                    }

                    foreach (var item in textsToAdd.OrderByDescending(x => x.ratio).ToList())
                    {
                        text = text + item.text;
                    }
                }

                break;
            }

            default:
            {
                // An unknown key leaves the text empty, and the tooltip is still activated below.
                Debug.Log("unknown statToDisplay: " + statToDisplay);
                break;
            }

        }

        tooltipText.text = text;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Joins the localized short names of the dwarf's main attributes. The index inserts ", " only
    /// between entries, so two attributes give "A, B", one gives just "A", and none gives an empty
    /// string.
    /// </summary>
    string GetMainAttributeDisplay(Dwarf dwarf)
    {
        string mainAttributes = "";
        string attr;
        int index = 0;
        foreach (var attribute in dwarf.GetMainAttributes())
        {
            if (index > 0)
            {
                mainAttributes = mainAttributes + ", ";
            }
            attr = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfDatabase.AttributesToShort[attribute]);
            mainAttributes = mainAttributes + attr;
            index++;
        }
        return mainAttributes;
    }
}
