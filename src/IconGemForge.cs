/*
 * Icon on a modifier card that lists the stat modifiers available in the current biome, and picks
 * this card's modifier when clicked. Awake reads the biome once and joins the localized option
 * names into one string. Every tooltip build reuses that string under a title coloured by the
 * biome.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IconGemForge : IconButton
{
    private ModifierCard _modifierCard = null;
    private MainManager.Biome _biome;
    private string _modifierOptionString;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _modifierCard = GetComponentInParent<ModifierCard>();
        _biome = MainManager.Instance.GetBiome();
        

        _modifierOptionString = "";
        List<string> modifierOptionsForBiome = ItemHelpers.statModifierOptionsForBiome[_biome];

        // A separator is added only before entries after the first. For example, options A, B and
        // C give "A, B, C", and an empty list gives an empty string.
        for (int i=0;i<modifierOptionsForBiome.Count;i++)
        {
            if (i != 0)
                _modifierOptionString += ", ";
            _modifierOptionString += (LocalizationManager.Instance.GetLocalizedString("Classes and Stats",modifierOptionsForBiome[i]));
        }
    }

    protected override void CreateTooltipText()
    {
        // ToHtmlStringRGBA returns eight hex digits without a leading '#', so the tag adds it.
        string colorHex = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[_biome]);
        string colorString = "<color=#" + colorHex + ">";

        _tooltipText = "<align=center><size=120%><line-height=80%>" + colorString;
        _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_CARD");
        _tooltipText += "</size>\n"+LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());
        _tooltipText += "</line-height></color></align><size=80%>\n\n";
        _tooltipText += _modifierOptionString;


    }

    protected override void ShowTooltip()
    {
        // The text is rebuilt before each showing rather than relying on an earlier build.
        CreateTooltipText();
        base.ShowTooltip();

    }

    public override void SymbolClicked()
    {
        _modifierCard.ChooseModifier(false);
    }
}
