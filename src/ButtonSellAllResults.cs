/*
 * Sell-all icon on the results screen; Start hides it when there is no loot or the battle wasn't
 * Orc, and a press is passed to LootLayoutCreator.SellAllButton.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Sell all loot, shown only after regular battles that dropped loot.
/// </summary>
public class ButtonSellAllResults : IconButton
{
    public LootLayoutCreator lootLayoutCreator;
    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        base.Start();
        // Unlike disassembly, selling needs no unlocked hall.
        if (lootLayoutCreator.isLootEmpty || MainManager.Instance.battleType != MainManager.BattleType.Orc)
        {
            gameObject.SetActive(false);
        }

    }

    protected override void CreateTooltipText()
    {
        string localizeSourceName = "Battle Results";
        // Gamepad players get the "Switch" table's version of the description.
        if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            localizeSourceName = "Switch";
        }
        _tooltipText = LocalizationManager.Instance.GetLocalizedString(localizeSourceName, "SELL_ALL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        lootLayoutCreator.SellAllButton();
    }

}
