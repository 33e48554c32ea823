/*
 * Button that cancels the current forge through the forge manager, with a localized cancel hint as
 * its tooltip.
 */
using TMPro;
using UnityEngine;

public class IconCancelForge : IconButton
{
    protected override void Awake()
    {

    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CANCEL_FORGE_INFO");
    }

    public override void SymbolClicked()
    {
        ForgeManager.Instance.CancelForge();
    }

}
