using TMPro;
using UnityEngine;

/// <summary>
/// The auto attack of the dwarf in the details window: its name, and the formulas of the weapon's
/// attack, shown or hidden with ToggleFormulas.
/// </summary>
public class PanelAutoAttack : MonoBehaviour
{
    public TooltipInfo tooltipInfo;
    public TMP_Text attackNameText;
    public TMP_Text formulasText;

    public void UpdatePanel(Dwarf dwarf)
    {
        string[] attackInfo = DwarfDatabase.BasicAttackInfo[dwarf.GetWeaponType()];
        attackNameText.text = LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", attackInfo[0]);
        formulasText.text = DwarfHelpers.Instance.CreateAutoAttackDetails(attackInfo[1]);
    }

    public void ToggleFormulas()
    {
        formulasText.gameObject.SetActive(!formulasText.gameObject.activeSelf);
    }
}
