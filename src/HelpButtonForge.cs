/*
 * Toggles the forge help popout: a click fades it out when it is active and fades it in otherwise.
 * The tooltip is the localized help description.
 */
using TMPro;
using UnityEngine;

public class HelpButtonForge : IconButton
{
    public GameObject helpPopout = null;

    private ObjectFadeInOutAnimations _helpPopoutAnimations;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _helpPopoutAnimations = helpPopout.GetComponent<ObjectFadeInOutAnimations>();
    }

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HELP_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        if (helpPopout.activeSelf) _helpPopoutAnimations.PanelFadeOut();
        else _helpPopoutAnimations.PanelFadeIn();
    }
}
