/*
 * Lock icon on a modifier card: clicking it locks the parent card. Its tooltip uses the gamepad
 * text table when a gamepad is the current control scheme.
 */
using TMPro;
using UnityEngine;

public class IconLockForge : IconButton
{
    private ModifierCard _modifierCard = null;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _modifierCard = GetComponentInParent<ModifierCard>();

    }

    protected override void CreateTooltipText()
    {
        string tableLocalized = "Battle Preparation";

        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            tableLocalized = "Switch";

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(tableLocalized, "LOCK_CARD_INFO");
    }

    public override void SymbolClicked()
    {
        _modifierCard.LockCard();
    }
}
