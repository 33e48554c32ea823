/*
 * Shows a simpler shop tooltip with one of three texts: the item-upgrade explanation with the
 * items the next shop tier newly unlocks, the retreat explanation, or the advanced shop notice.
 * Labels are localized once in Awake, and the panel hides itself in Start. Each Show method
 * replaces the text and activates the panel without forcing a layout rebuild, so sizing is left to
 * the normal layout pass.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;

public class TooltipShopInfo : BaseTooltip
{
    /// <summary>
    /// Filled once in Awake and read by the Show methods, so a later language change does not reach
    /// these labels.
    /// </summary>
    Dictionary<string,string> _localizedStrings = new Dictionary<string,string>();

    private TMP_Text tooltipText;

    private void Awake()
    {
        tooltipText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("upgrade info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade info"));
        _localizedStrings.Add("retreat info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "retreat info"));
        _localizedStrings.Add("advanced shop info", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "advanced shop info"));
        _localizedStrings.Add("upgrade item", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "upgrade item"));
        _localizedStrings.Add("retreat item", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "retreat item"));
        _localizedStrings.Add("unlocks", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "unlocks"));
    }

    public void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowUpgradeInfo()
    {
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["upgrade item"] + "</size>" + "\n\n";
        tooltipText.text += "<align=left>" + _localizedStrings["upgrade info"];

        // The same set difference as in the event-scene tooltip: the next tier's available items
        // minus the current tier's, so only newly unlocked items appear.
        List<string> currentAvailableItems = ItemHelpers.Instance.GetAvailableItemList((int) MainManager.Instance.shopTier, false, true);
        List<string> newAvailableItems = ItemHelpers.Instance.GetAvailableItemList((int) (MainManager.Instance.shopTier + 1), false, true).Except(currentAvailableItems).ToList<string>();
        // When the next tier adds nothing, the unlocks heading is left out and the text ends with
        // the upgrade explanation.
        if (newAvailableItems.Count > 0)
        {
            tooltipText.text += "\n\n" + _localizedStrings["unlocks"] + ":\n<color=green><indent=20>";
            foreach (string available in newAvailableItems)
            {
                tooltipText.text += LocalizationManager.Instance.GetLocalizedString("Items", available);
                tooltipText.text += "\n";
            }
            tooltipText.text += "</color>";
        }

        gameObject.SetActive(true);
    }
    public void ShowRetreatInfo()
    {
        // Only the localized heading and explanation are shown here, with no cost or item list.
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["retreat item"] + "</size>" + "\n\n";
        tooltipText.text += "<align=left>" + _localizedStrings["retreat info"];

        gameObject.SetActive(true);
    }
    public void ShowAdvancedShopInfo()
    {
        tooltipText.text = _localizedStrings["advanced shop info"];

        gameObject.SetActive(true);
    }
}
