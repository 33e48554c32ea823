/*
 * Builds and shows the hover tooltip for an enemy unit: a colored title from its localized name,
 * and a rich-text body with profession, damage type, level, ultimate and passives, damage, attack
 * speed, positive main stats and bounty, plus icons for its two artifact slots. Common labels are
 * localized once in Awake, which also hides the tooltip. Update watches the hold-for-details key
 * and rebuilds the tooltip for the last enemy whenever the key goes down or comes up. This makes
 * the extra auto-attack, passive and ultimate detail text appear and vanish while hovering. Units
 * with zero bounty are refused.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TooltipEnemy : FindableBaseTooltip
{
    public GameObject artifact1;
    public GameObject artifact2;
    public GameObject borderObject;
    /// <summary>
    /// This label cache is filled once in Awake. Later lookups by these keys read the cache instead
    /// of the localization manager, so a language change afterwards does not reach them.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>() {};

    private TMP_Text _tooltipText;
    private TMP_Text _tooltipTitle;
    /// <summary>
    /// GenerateTooltip stores the enemy here so that Update can rebuild the same enemy's tooltip
    /// when the details key changes state.
    /// </summary>
    private Dwarf _lastEnemy;
    /// <summary>
    /// Holds the key state from the previous frame. Only a change of state triggers a rebuild, not
    /// every frame the key is held.
    /// </summary>
    private bool _detailsKeyPressed = false;

    protected override void Awake()
    {
        base.Awake();
        _tooltipText = borderObject.transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = borderObject.transform.Find("TooltipTitle").GetComponent<TMP_Text>();

        _localizedStrings.Add("damage", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "damage"));
        _localizedStrings.Add("attack speed", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "attack speed"));
        _localizedStrings.Add("bounty", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "bounty"));
        _localizedStrings.Add("lvl", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "lvl"));
        _localizedStrings.Add("no ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate"));
        _localizedStrings.Add("ultimate", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ultimate"));
        _localizedStrings.Add("passive", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "passive"));
        _localizedStrings.Add("HOLD_KEY_FOR_DETAILS_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOLD_KEY_FOR_DETAILS_INFO"));
        // The tooltip is hidden right after setup; GenerateTooltip is what shows it.
        gameObject.SetActive(false);
    }

    public void Update()
    {
        // Works as edge detection: a rebuild happens on the frame the key goes down and on the
        // frame it comes up. GenerateTooltip then reads the key itself to decide whether details
        // are shown.
        if (Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]))
        {
            if (!_detailsKeyPressed)
            {
                GenerateTooltip(_lastEnemy);
            }
            _detailsKeyPressed = true;
        }
        else
        {
            if (_detailsKeyPressed)
            {
                GenerateTooltip(_lastEnemy);
                _detailsKeyPressed = false;
            }

        }
    }

    public void GenerateTooltip(Dwarf dwarf)
    {
        // A zero bounty is logged and returns at once, leaving the shown text and _lastEnemy
        // unchanged.
        if (dwarf.bounty == 0)
        {
            Debug.Log("Called GenerateTooltip of TooltipEnemy without bounty");
            return;
        }
        _lastEnemy = dwarf;
        bool showDetail = Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);

        string stats = "";
        float attackSpeed = 0f;
        Dictionary<MainStat, int> mainStats = DwarfHelpers.Instance.GetTotalStats(dwarf, false, true);
        Dictionary<SecondaryStat, float> secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, mainStats);
        // Stats of 0 or below are left out of the list. Keys whose name contains Attack are also
        // left out, since damage and attack speed get their own lines.
        foreach (KeyValuePair<MainStat, int> stat in mainStats)
        {
            if (stat.Value > 0)
            {
                if (!stat.Key.ToString().Contains("Attack"))
                {
                    stats += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString());
                    stats += ":<indent=140>" + stat.Value + "</indent>\n";
                }
                else
                {
                    if (stat.Key.ToString().Contains("AttackSpeed"))
                    {
                        attackSpeed = stat.Value;
                    }
                }
            }
        }
        string fullTooltipString = "";
        // The secondary attack speed is divided by 100 and printed with two decimals, so for
        // example 125 shows as 1.25.
        attackSpeed = secondaryStats[SecondaryStat.attackSpeed] / 100;
        string ultimateString = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", dwarf.getUltimate());

        List<int> baseAttack = DwarfHelpers.Instance.GetBaseAttack(dwarf, mainStats, secondaryStats);
        string damageAsString = "";
        // Two or more entries are shown as a range of the first two, such as 12 - 18; otherwise
        // only the first entry is printed. GetBaseAttack must therefore return at least one value.
        if (baseAttack.Count > 1)
        {
            damageAsString = _localizedStrings["damage"] + ":<indent=140>" + baseAttack[0] + " - " + baseAttack[1] + "</indent>";
        }
        else
        {
            damageAsString = _localizedStrings["damage"] + ":<indent=140>" + baseAttack[0] + "</indent>";
        }
        string attackSpeedAsString = _localizedStrings["attack speed"] + ":<indent=140>" + attackSpeed.ToString("0.00") + "</indent>";

        string bounty = "<color=yellow><align=right>" + _localizedStrings["bounty"] + ": " + dwarf.bounty + "</color>";
        string level = _localizedStrings["lvl"] + ": " + dwarf.level;

        // With the details key held, auto-attack details are appended to the level line. They are
        // built from the second entry of the weapon type's BasicAttackInfo row.
        if (showDetail)
        {
            string weaponType = DwarfDatabase.BasicAttackInfo[dwarf.GetWeaponType()][1];
            level += DwarfHelpers.Instance.CreateAutoAttackDetails(weaponType);
        }

        string profession = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarf.GetProfession().ToString());
        profession += "\n" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Damage Type") + ": ";
        profession += LocalizationManager.Instance.GetLocalizedString(
            "Classes and Stats", 
            DwarfHelpers.Instance.GetDamageType(dwarf).ToString()
        );

        string name = "";
        Dictionary<string, int> passiveCounters = DwarfHelpers.Instance.GetPassives(dwarf);
        string passiveNames = "";
        string passiveDetails = "";
        int counter = 0;
        // Passive names are joined with commas. When details are shown, all detail blocks follow
        // the whole name line rather than each name. The closing and reopening line-height tags
        // take this block out of the 135% spacing used around it.
        if (passiveCounters.Count > 0)
        {
            passiveNames += "</line-height>";
            foreach (KeyValuePair<string, int> passive in passiveCounters)
            {
                if (counter != 0) { passiveNames += ", "; }
                
                passiveNames += LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key);

                if (showDetail)  { passiveDetails += DwarfHelpers.Instance.CreatePassiveDetails(passive); }

                counter++;
            }
            passiveNames = "\n<color=#00ffffff>" + _localizedStrings["passive"] + ": " + passiveNames + "</color>";
            if (showDetail) { passiveNames += passiveDetails; }
            passiveNames += "<line-height=135%>";
        }

        // There are three layouts. A unit with an ultimate and an id above 150 gets a cyan title
        // and profession, and one with an ultimate and a lower id gets red. One without an
        // ultimate gets red and puts its passives after the damage line instead of after the
        // ultimate.
        if (dwarf.getUltimate() != "None")
        {
            // The number in parentheses is the unit's max mana.
            string ultimate = "<color=#ff00ffff>" + _localizedStrings["ultimate"] + ": " + ultimateString + " (" + dwarf.getMaxMana() + ")</color>";
            if (showDetail) { ultimate += "</line-height>"
                + DwarfHelpers.Instance.CreateUltimateDetails(dwarf.getUltimate()) + "<line-height=135%>"; }

            if (dwarf.id > 150)
            {
                // The name is split at the first space only, into at most two parts, and each part
                // is localized from the Orcs table. A three-word name, for example, gives the
                // first word as one key and the other two together as the second key.
                String[] nameStrings = dwarf.name.Split(' ', 2);

                if (nameStrings.Length == 1)
                {
                    name = "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Orcs", nameStrings[0]) + "</color>";
                }
                else
                {
                    name = "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Orcs", nameStrings[0]) + " " + LocalizationManager.Instance.GetLocalizedString("Orcs", nameStrings[1]) + "</color>";
                }
                fullTooltipString =
                "<color=#00ffffff>" + profession + "</color>" + "\n" +
                level + "\n" +
                ultimate + passiveNames + "\n" +
                "<align=left>" + damageAsString + "\n" +
                "<line-height=135%>" + attackSpeedAsString + "\n" +
                "</line-height>" + stats + "\n" +
                bounty;
            }
            else
            {
                name = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Orcs", dwarf.name) + "</color>";
                fullTooltipString =
                "<color=red>" + profession + "</color>" + "\n" +
                level + "\n" +
                ultimate + passiveNames +"\n" +
                "<align=left>" + damageAsString + "\n" +
                "<line-height=135%>" + attackSpeedAsString + "\n" +
                "</line-height>" + stats + "\n" +
                bounty;
            }
        }
        else
        {
            name = "<color=red>" + LocalizationManager.Instance.GetLocalizedString("Orcs", dwarf.name) + "</color>";
            fullTooltipString =
                "<color=red>" + profession + "</color>" + "\n" +
                level + "<line-height=135%>\n</line-height>" +
                "<align=left>" + damageAsString + passiveNames + "\n" +
                "<line-height=135%>" + attackSpeedAsString + "\n" +
                "</line-height>" + stats + "\n" +
                bounty;
        }
        _tooltipTitle.text = string.Format("<b>{0}</b>", name);

        // The hint naming the hold key is added only when standalone tooltips are on and details
        // are not already shown. The key is printed as its keybinding value.
        if (MainManager.ShowStandaloneTooltip && !showDetail)
        {
            fullTooltipString += "\n<size=80%><align=left><color=#fadd8cff>" +
                                String.Format(_localizedStrings["HOLD_KEY_FOR_DETAILS_INFO"],
                                "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"] + "</color>");
            fullTooltipString += "</color></size>";
        }

        _tooltipText.text = fullTooltipString;
        // Both the Artifact1 and Artifact2 keys must be present in the unit's items; a null item
        // hides that slot.
        UpdateArtifacts(dwarf.items["Artifact1"], dwarf.items["Artifact2"]);
        gameObject.SetActive(true);
    }

    void UpdateArtifacts(Item item1, Item item2)
    {
        // An empty slot keeps its old sprite but is made fully transparent. A filled slot is reset
        // to white so its icon shows untinted.
        if (item1 != null)
        {
            artifact1.GetComponent<Image>().color = Color.white;
            artifact1.GetComponent<Image>().sprite = item1.icon;                
        }
        else
        {
            artifact1.GetComponent<Image>().color = Color.clear;
        }
        if (item2 != null)
        {
            artifact2.GetComponent<Image>().color = Color.white;
            artifact2.GetComponent<Image>().sprite = item2.icon;
        }
        else
        {
            artifact2.GetComponent<Image>().color = Color.clear;
        }
    }
}
