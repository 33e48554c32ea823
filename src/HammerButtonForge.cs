/*
 * Drives the forge's hammer button. It shows the current hammer cost, asks the forge manager to
 * run the forge when clicked, and turns forge status codes into an outline colour and a localized
 * tooltip. Update polls the manager's cost every frame and rewrites the label only when the cost
 * changes. ForgeConfigurationChanged sets the tooltip for a given status, and CreateTooltipText
 * falls back to the no-item state.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HammerButtonForge : IconButton
{
    private TMP_Text _costText = null;
    private int _hammerCost = 0;

    private UISymbol _uISymbol;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _uISymbol = GetComponent<UISymbol>();
        _costText = GetComponentInChildren<TMP_Text>();
        // _hammerCost is still 0 here, so the label shows zero until Update picks up the manager's
        // cost.
        _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Update();

        // The cached value avoids rebuilding the string every frame. For example, a cost moving
        // from 0 to 150 rewrites the label once, and not again until the cost changes.
        if (_hammerCost != ForgeManager.Instance.hammerCost) //if cost is different, update text
        {
            _hammerCost = ForgeManager.Instance.hammerCost;
            _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);
        }

    }

    protected override void CreateTooltipText()
    {
        ForgeConfigurationChanged(false, "FORGE_NO_ITEM_PLACED");
    }

    public override void SymbolClicked()
    {
        // The manager returns a status code. Any code without "SUCCESS" in it is shown to the
        // player as an info message, and the tooltip is hidden either way.
        string returnString = ForgeManager.Instance.HammerButton(true);

        if (!returnString.Contains("SUCCESS"))
            InfoMessageManager.Instance.ShowInfoMessage(returnString, gameObject);


        tooltip.gameObject.SetActive(false);

    }

    public void ForgeConfigurationChanged(bool canForge, string reasonString)
    {
        if (canForge)
            _uISymbol.SetOutlineColor(Color.green);
        else
            _uISymbol.SetOutlineColor(Color.red);

        string localizationTable = "Battle Preparation";

        // Only the disassemble and upgrade success texts read from this table. The other cases
        // always use "Battle Preparation".
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
            localizationTable = "Switch";

        // A reason string that matches none of these cases leaves the previous tooltip text
        // unchanged.
        switch (reasonString)
        {
            case "FORGE_DISASSEMBLE_SUCCESS":
                _tooltipText = string.Format(LocalizationManager.Instance.GetLocalizedString(localizationTable, "FORGE_DISASSEMBLE_SUCCESS"), ForgeManager.Instance.GetMythrilAmountFromDisassembly());
                break;
            case "FORGE_NOT_ENOUGH_INGREDIENTS":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NOT_ENOUGH_INGREDIENTS");
                break;
            case "FORGE_NOT_ENOUGH_GOLD":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NOT_ENOUGH_GOLD");
                break;
            case "FORGE_REFORGE_SUCCESS":
                (string resultRarity, string ingredientRarity, float buffPercentage) = ForgeManager.Instance.GetReforgeRarities();

                    string rarityText = "<color=" + ItemHelpers.Instance.GetRarityColorHex(ingredientRarity) + ">"
                        + string.Format(LocalizationManager.Instance.GetLocalizedString("Items", ingredientRarity)) + "</color>";


                // The buff is a fraction, shown as a whole percent rounded up. For example, 0.125
                // becomes 12.5 and shows as 13.
                _tooltipText = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "reforge info"),
                    rarityText,
                    Mathf.CeilToInt(buffPercentage*100));
                break;
            case "FORGE_UPGRADE_SUCCESS":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString(localizationTable, "FORGE_UPGRADE_SUCCESS");
                break;

            case "FORGE_WRONG_CONFIGURATION":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_WRONG_CONFIGURATION");
                break;
            case "FORGE_NO_ITEM_PLACED":
                _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_NO_ITEM_PLACED");
                break;
        }
    }

    public override Selectable FindSelectableOnDown()
    {
        // Pressing down from this button jumps to the inventory storage slot that was selected
        // last. Base navigation is used only when that entry is null.
        TargetAreaUIItemStorage uIItemStorageSelectable = ForgeManager.Instance.uIInventoryStorage.InstantiatedSelectables[UIInventory.LastSelectedInventorySlotId];

        if (uIItemStorageSelectable != null)
            return uIItemStorageSelectable;

        return base.FindSelectableOnDown();
    }
}
