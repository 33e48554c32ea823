/*
 * Shows a tooltip with the localized description of a navigation option followed by its bound
 * hotkey. Awake loads every string once into a lookup keyed by enum name, plus three hotkey
 * labels. Start hides the object, and ShowTooltipForNavigation fills in the text and reactivates
 * it. NavigationPanel calls it and later hides the tooltip again with SetActive(false).
 */
using System.Collections.Generic;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class TooltipInfoNavigation : BaseTooltip
{
    /// <summary>
    /// Keys are NavigationOption names such as "BattleCards", plus the three fixed hotkey labels.
    /// An option with no entry, such as Invalid, throws KeyNotFoundException in
    /// ShowTooltipForNavigation.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private TMP_Text _tooltipText;

    private void Awake()
    {
        _tooltipText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("Inventory",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "inventory description"));
        _localizedStrings.Add("Menu",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "menu description"));
        _localizedStrings.Add("Formation",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "formation description"));
        _localizedStrings.Add("Forge",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "forge description"));
        _localizedStrings.Add("Storage",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "storage description"));
        _localizedStrings.Add("Tavern",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "tavern description"));
        _localizedStrings.Add("BattleCards",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "BATTLE_HALL_DESCRIPTION"));
        _localizedStrings.Add("ItemCards",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "ITEM_HALL_DESCRIPTION"));
        _localizedStrings.Add("RecruitCards",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "RECRUIT_HALL_DESCRIPTION"));
        _localizedStrings.Add("Raid",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "RAID_HALL_DESCRIPTION"));
        _localizedStrings.Add("Runes",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "runes description"));
        _localizedStrings.Add("CardDecks",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "CARD_DECKS_DESCRIPTION"));
        _localizedStrings.Add("HOTKEY",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY"));
        _localizedStrings.Add("HOTKEY_NOT_SET",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "HOTKEY_NOT_SET"));
        _localizedStrings.Add("HOTKEY_SET_INFO",
            LocalizationManager.Instance.GetLocalizedString("Battle Preparation",
                "HOTKEY_SET_INFO"));
    }

    public void Start()
    {
        // Awake has already run at this point, so the strings are loaded before the tooltip is
        // hidden until its first use.
        gameObject.SetActive(false);
    }

    public void ShowTooltipForNavigation(NavigationOption navigationOption)
    {
        _tooltipText.text = _localizedStrings[navigationOption.ToString()];
        string navigationKey = navigationOption.ToString() + "Key";
        string keycode = _localizedStrings["HOTKEY_NOT_SET"];
        // Keybindings are keyed by "<Option>Key", the names NavigationPanel gives its symbols.
        // Without a binding, the localized not-set text is shown instead.
        if (SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(navigationKey))
        {
            keycode = SaveDataManager.Instance.playerSettings.keybindings[navigationKey].ToString();
        }

        // The hotkey line goes below a blank line as TextMeshPro rich text, at 80% size and in a
        // fixed colour.
        _tooltipText.text += "\n\n<size=80%><color=#fadd8cff>" + _localizedStrings["HOTKEY"] + ": " + keycode +
                             " " + _localizedStrings["HOTKEY_SET_INFO"] + "</color>";

        UpdateLayoutAndActivate();
    }

    private void UpdateLayoutAndActivate()
    {
        // The object is activated first so that the forced rebuild sizes it to the new text within
        // the same frame, rather than on the next layout pass.
        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
    }
}
