/*
 * Start hides this results-screen button unless loot exists, the "forge" hall is unlocked and the
 * battle type is Orc; a press hands the whole job to the LootLayoutCreator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Disassemble all loot on the results screen, only after regular battles with loot and the forge
/// hall unlocked.
/// </summary>
public class ButtonDisassembleAllResults : IconButton
{
    public LootLayoutCreator lootLayoutCreator;
    private void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // base.Start runs only in Play Mode, after the same guard that skips the visibility checks
        // in the editor.
        base.Start();
        // If any one of the three conditions fails, the button is hidden for the rest of the
        // scene.
        if (lootLayoutCreator.isLootEmpty || !SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge")
                || MainManager.Instance.battleType != MainManager.BattleType.Orc)
        {
            gameObject.SetActive(false);
        }
    }

    protected override void CreateTooltipText()
    {
        string localizeSourceName = "Battle Results";
        // On gamepad the same key is read from the "Switch" table, which gives controller-specific
        // wording.
        if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            localizeSourceName = "Switch";
        }
        _tooltipText = LocalizationManager.Instance.GetLocalizedString(localizeSourceName, "DISASSEMBLE_ALL_DESCRIPTION");
    }

    public override void SymbolClicked()
    {
        lootLayoutCreator.DisassembleAllButton();
    }
}
