using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The status effects the dwarf's gear can cause (its "chanceTo…" special stats, added up over
/// all items), each with its chance in percent.
/// </summary>
public class PanelStatusEffects : MonoBehaviour
{
    private const string CHANCE_PREFIX = "chanceTo";

    public TMP_Text statusEffectsText;

    public void UpdatePanel(Dwarf dwarf)
    {
        SortedDictionary<string, int> chances = new SortedDictionary<string, int>();
        foreach (Item item in dwarf.items.Values)
        {
            if (item == null)
            {
                continue;
            }
            foreach (KeyValuePair<string, int> special in item.specialStats)
            {
                if (special.Key.StartsWith(CHANCE_PREFIX))
                {
                    chances[special.Key] = (chances.TryGetValue(special.Key, out int chance) ? chance : 0) + special.Value;
                }
            }
        }

        string text = "";
        foreach (KeyValuePair<string, int> chance in chances)
        {
            text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", chance.Key) + ": <color=#5d95ffff>" + chance.Value + "%</color>\n";
        }
        statusEffectsText.text = text.TrimEnd('\n');
    }
}
