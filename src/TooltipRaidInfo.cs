/*
 * Tooltip for raid passives: it writes a red, centered, localized title and then a left-aligned
 * description, with any scaling numbers colored blue and formatted into it. It is shown on
 * generation, and Start hides it at scene start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TMPro;

public class TooltipRaidInfo : BaseTooltip
{
    private TMP_Text tooltipText;

    void Awake()
    {
        tooltipText = GetComponentInChildren<TMP_Text>();
    }

    void Start()
    {
        // Awake caches the text before this hides the object.
        gameObject.SetActive(false);
    }

    public void GenerateTooltip(string passiveString, List<int> scalingNumbers)
    {
        tooltipText.text = "<align=center><size=125%><color=red>" + LocalizationManager.Instance.GetLocalizedString(
                "Raid", passiveString) + "</color></size>\n\n";
        string localizedPassiveDescriptionKey = passiveString + " description";
        // A null list yields null, and the comparison is false, so a null list and an empty list
        // both take the plain branch.
        if (scalingNumbers?.Count > 0)
        {
            tooltipText.text += "<align=left>";

            // Each number is wrapped in the blue color tag, so [5, 10] becomes two tagged strings
            // for {0} and {1}.
            string[] numberStrings = scalingNumbers.Select(
                number => $"{UIHelpers.blueColorString}{number}</color>")
                .ToArray();
            string localizedString = LocalizationManager.Instance.GetLocalizedString(
                "Raid", localizedPassiveDescriptionKey);
            // The string[] binds as the params object[] array; a description with more
            // placeholders than numbers throws FormatException.
            tooltipText.text += string.Format(localizedString, numberStrings);
        }
        else
        {
            tooltipText.text += "<align=left>" + LocalizationManager.Instance.GetLocalizedString(
                "Raid", localizedPassiveDescriptionKey);
        }

        gameObject.SetActive(true);
    }

}
