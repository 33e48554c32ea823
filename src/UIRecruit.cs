/*
 * Fills a recruit card from the Dwarf passed to UpdateDwarf, which must run before any tooltip is
 * built because CreateTooltipText reads the stored dwarf. The cost shown is cached in _shownCost,
 * and Update rewrites the text whenever GetRecruitCost, read from MainManager, no longer matches.
 * Champions skip that check because their cost text stays the localized free label.
 * PopulateTooltip sets the hover flag and HideTooltip clears it, so CheckHover rebuilds the
 * tooltip for a new dwarf only while the pointer is still over an active card.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The dwarf offered on a recruit card: profession and cost on the card (the card writes the name
/// and stats), and the dwarf's full picture in the tooltip while the card is hovered. A champion is
/// chosen for free.
/// </summary>
public class UIRecruit : MonoBehaviour
{
    public TMP_Text professionText;
    public TMP_Text costText;
    public TooltipBase tooltip;

    private Dwarf _dwarf;
    private bool _isChampion;
    private bool _isHovered;
    private int _shownCost;

    public int GetRecruitCost()
    {
        // A champion costs nothing, so the gold line of its tooltip reads 0.
        if (_isChampion)
        {
            return 0;
        }

        return MainManager.Instance.GetNewDwarfCost();
    }

    public void UpdateDwarf(Dwarf dwarf, bool isChampion)
    {
        _dwarf = dwarf;
        _isChampion = isChampion;
        professionText.text = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarf.GetProfession().ToString());
        if (isChampion)
        {
            costText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "free");
        }
        else
        {
            UpdateCostText();
        }
    }

    private void Update()
    {
        // The price rises with every dwarf the clan takes in, also from the other cards.
        if (!_isChampion && _shownCost != GetRecruitCost())
        {
            UpdateCostText();
        }
    }

    private void UpdateCostText()
    {
        // Caching the price before writing it lets Update compare against it, so the text is
        // rewritten only when the price differs rather than every frame.
        _shownCost = GetRecruitCost();
        costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_shownCost) + "</color>";
    }

    public void PopulateTooltip()
    {
        _isHovered = true;
        tooltip.ShowText(CreateTooltipText());
    }

    /// <summary>
    /// After the card rolled anew under the pointer, the tooltip shows the new dwarf.
    /// </summary>
    public void CheckHover()
    {
        // Without the activeInHierarchy check, a card hidden while hovered, with no HideTooltip
        // call, would bring its tooltip back.
        if (_isHovered && gameObject.activeInHierarchy)
        {
            PopulateTooltip();
        }
    }

    public void HideTooltip()
    {
        _isHovered = false;
        tooltip.gameObject.SetActive(false);
    }

    private string CreateTooltipText()
    {
        Dictionary<MainStat, int> totalStats = DwarfHelpers.Instance.GetTotalStats(_dwarf);
        List<int> baseAttack = DwarfHelpers.Instance.GetBaseAttack(_dwarf, totalStats);
        // The name is gold for a champion and orange when the dwarf's items hold a "Passive" key,
        // even one with a null item. Otherwise it is white.
        string nameColor = _isChampion ? UIHelpers.goldColorString : _dwarf.items.ContainsKey("Passive") ? "<color=orange>" : "<color=white>";

        string text = "<align=center><size=125%>" + nameColor + _dwarf.name + "</color></size>\n"
            + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", _dwarf.GetProfession().ToString()) + " · "
            + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfHelpers.Instance.GetDamageType(_dwarf).ToString()) + "</align>\n";
        text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "health") + ":<indent=140>" + DwarfHelpers.Instance.GetMaxHP(_dwarf, totalStats) + "</indent>\n";
        // baseAttack holds either one value or a range. Two entries such as 4 and 7 show as "4 -
        // 7", and a single entry shows alone.
        text += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "damage") + ":<indent=140>"
            + (baseAttack.Count > 1 ? baseAttack[0] + " - " + baseAttack[1] : baseAttack[0].ToString()) + "</indent>\n";
        foreach (KeyValuePair<MainStat, int> stat in totalStats)
        {
            // The attack stats are summed up in the damage line above.
            if (stat.Key.ToString().Contains("Attack"))
            {
                continue;
            }
            text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ":<indent=140>" + stat.Value + "</indent>\n";
        }

        // An ultimate named "None" means the dwarf has none, so no ultimate line is written.
        if (_dwarf.getUltimate() != "None")
        {
            text += "<color=#ff00ffff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ultimate") + ": "
                + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", _dwarf.getUltimate()) + "</color>\n";
        }
        foreach (KeyValuePair<string, int> passive in DwarfHelpers.Instance.GetPassives(_dwarf))
        {
            text += "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "passive") + ": "
                + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key) + "</color>\n";
        }

        foreach (KeyValuePair<string, Item> slot in _dwarf.items)
        {
            // Empty slots and the "Passive" slot are left out of the item list.
            if (slot.Value == null || slot.Key == "Passive")
            {
                continue;
            }
            Item item = slot.Value;
            // Artifacts and consumables take their titles from the "Artifacts" table, and every
            // other item type takes them from "Items".
            string table = item.type == "Artifact" || item.type == "Consumable" ? "Artifacts" : "Items";
            text += "<color=" + ItemHelpers.Instance.GetRarityColorHex(item.rarity) + ">" + LocalizationManager.Instance.GetLocalizedString(table, item.title) + "</color>\n";
        }

        // The price is read when the text is built, so an open tooltip keeps it until
        // PopulateTooltip runs again, unlike costText, which Update refreshes.
        text += "\n<color=yellow>" + string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"), UIHelpers.NumberToDisplayString(GetRecruitCost())) + "</color>";
        return text;
    }
}
