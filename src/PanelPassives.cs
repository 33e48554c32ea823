/*
 * Builds the passives text from DwarfHelpers.GetPassives: each passive's localized name and value
 * in cyan, then its details and a line break; a dwarf with no passives gets a localized notice
 * instead.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The passives of the dwarf in the details window, each with its strength and description.
/// </summary>
public class PanelPassives : MonoBehaviour
{
    public TMP_Text passivesText;

    public void UpdatePanel(Dwarf dwarf)
    {
        Dictionary<string, int> passives = DwarfHelpers.Instance.GetPassives(dwarf);
        if (passives.Count == 0)
        {
            passivesText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no passives");
            return;
        }

        string text = "";
        foreach (KeyValuePair<string, int> passive in passives)
        {
            text += "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", passive.Key) + " (" + passive.Value + ")</color>"
                + DwarfHelpers.Instance.CreatePassiveDetails(passive) + "\n";
        }
        // TrimEnd drops the break after the last passive, so the text ends without an empty line.
        passivesText.text = text.TrimEnd('\n');
    }
}
