/*
 * Raid passive icon that shows its name and description in TooltipRaidInfo on hover, hides it on
 * exit or disable, and ignores presses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Common.UI;

public class RaidPassive : RewiredSelectable
{
    public string passiveString;
    public List<int> scalingNumbers;
    public TooltipRaidInfo tooltip;
    public override void OnPointerEnter(PointerEventData eventData)
    {
        // passiveString is the localization key and scalingNumbers fill the description's
        // placeholders.
        tooltip.GenerateTooltip(passiveString, scalingNumbers);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling the icon while it is hovered would otherwise leave the tooltip open.
        tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        //Shouldn't be clickable
    }
}
