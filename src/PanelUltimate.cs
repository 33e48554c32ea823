using TMPro;
using UnityEngine;

/// <summary>
/// The ultimate of the dwarf in the details window: its name and its formulas,
/// shown or hidden with ToggleFormulas. A dwarf without one is told so.
/// </summary>
public class PanelUltimate : MonoBehaviour
{
    public TooltipInfo tooltipInfo;
    public TMP_Text ultimateNameText;
    public TMP_Text formulasText;

    public void UpdatePanel(Dwarf dwarf)
    {
        string ultimate = dwarf.getUltimate();
        if (ultimate == "None")
        {
            ultimateNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate description");
            formulasText.text = "";
            return;
        }

        ultimateNameText.text = "<color=#ff00ffff>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", ultimate) + "</color>";
        formulasText.text = DwarfHelpers.Instance.CreateUltimateDetails(ultimate);
    }

    public void ToggleFormulas()
    {
        formulasText.gameObject.SetActive(!formulasText.gameObject.activeSelf);
    }
}
