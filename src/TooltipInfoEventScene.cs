/*
 * Shows the event scene's info tooltip with one of four texts: reroll cost and description, the
 * ambush notice, the shop-tier upgrade summary, or the advanced shop notice. Awake localizes the
 * fixed labels once, and Start hides the panel. Each Show method replaces the whole text, then
 * activates the panel and forces an immediate layout rebuild. The upgrade text lists the items the
 * next shop tier newly makes available, followed by a table of current rarity chances with the
 * change the next tier brings.
 */
using Common;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TooltipInfoEventScene : BaseTooltip
{
    /// <summary>
    /// Labels are cached once in Awake, so a language change afterwards does not reach them.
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
        _localizedStrings.Add("gold cost", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"));
        _localizedStrings.Add("reroll", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/Buttons/RerollButton/ButtonText (TMP)"));
        _localizedStrings.Add("upgrade", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/PopoutContainer/ShopInfoPopout/UpgradeButton/ButtonText (TMP)"));
        _localizedStrings.Add("AMBUSH_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "AMBUSH_INFO"));
        // The reroll description comes from the Switch table when a gamepad is the current scheme
        // at Awake. A later scheme change does not update the cached text.
        string localizationTable = "Battle Preparation";
        if(MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            localizationTable = "Switch";
        }
        _localizedStrings.Add("reroll description", LocalizationManager.Instance.GetLocalizedString(localizationTable, "reroll description"));
    }

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowRerollInfo(int rerollCost)
    {
        tooltipText.text = "<align=center><size=125%>" + _localizedStrings["reroll"] + "\n\n";
        // The gold cost label is a format string that takes the cost as its first argument.
        tooltipText.text += string.Format(_localizedStrings["gold cost"], rerollCost) + "\n\n";
        tooltipText.text += "</size></align><align=left>" + _localizedStrings["reroll description"];

        UpdateLayoutAndActivate();
    }

    public void ShowAmbushInfo()
    {
        tooltipText.text = _localizedStrings["AMBUSH_INFO"];

        UpdateLayoutAndActivate();
    }

    public void ShowUpgradeItemInfo(int upgradeCost)
    {
        tooltipText.text = "<align=center><size=125%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": <color=#40c4ffff>" + MainManager.Instance.shopTier + "</color>\n";
        tooltipText.text += _localizedStrings["upgrade"] + "</size>\n\n";
        tooltipText.text += string.Format(_localizedStrings["gold cost"], upgradeCost) + "</align><align=left>\n";

        // The unlocks are the next tier's item list minus the current tier's, so items already on
        // sale are not repeated. For example, if the current tier offers A and B and the next
        // offers A, B and C, only C is listed.
        List<string> currentAvailableItems = ItemHelpers.Instance.GetAvailableItemList((int) MainManager.Instance.shopTier, false, true);
        List<string> newAvailableItems = ItemHelpers.Instance.GetAvailableItemList((int) (MainManager.Instance.shopTier + 1), false, true).Except(currentAvailableItems).ToList<string>();
        // With no new items, the unlocks heading and its list are skipped entirely.
        if (newAvailableItems.Count > 0)
        {
            tooltipText.text += "\n" + _localizedStrings["unlocks"] + ":\n<color=green><indent=20>";
            foreach (string available in newAvailableItems)
            {
                tooltipText.text += LocalizationManager.Instance.GetLocalizedString("Items", available);
                tooltipText.text += "\n";
            }
            tooltipText.text += "</color>";
        }
        tooltipText.text += "</indent>\n" + GetRarityChances();

        UpdateLayoutAndActivate();
    }

    public void ShowAdvancedShopInfo()
    {        
        tooltipText.text = _localizedStrings["advanced shop info"];

        UpdateLayoutAndActivate();
    }

    /// <summary>
    /// The chances from ItemHelpers are handled as cumulative, each rarity's value counting itself
    /// and every rarity above it. The share of a single rarity is its value minus the next higher
    /// one, and mythic is used as is. For example, good 40 and rare 15 give good alone 25.
    /// </summary>
    private string GetRarityChances()
    {
        string rarityString = "";
        Dictionary<string, float> currentChances = 
            ItemHelpers.Instance.GetRarityChanceForShopTier((int)MainManager.Instance.shopTier);
        Dictionary<string, float> nextTierChances =
            ItemHelpers.Instance.GetRarityChanceForShopTier((int)(MainManager.Instance.shopTier + 1));
        Dictionary<string, string> deltaStr = new Dictionary<string, string>();
        Dictionary<string, float> currentSpecificChances = new Dictionary<string, float>
        {
            { "good", currentChances["good"] - currentChances["rare"] },
            { "rare", currentChances["rare"] - currentChances["epic"] },
            { "epic", currentChances["epic"] - currentChances["legendary"] },
            { "legendary", currentChances["legendary"] - currentChances["mythic"] },
            { "mythic", currentChances["mythic"] }
        };
        Dictionary<string, float> nextTierSpecificChances = new Dictionary<string, float>
        {
            { "good", nextTierChances["good"] - nextTierChances["rare"] },
            { "rare", nextTierChances["rare"] - nextTierChances["epic"] },
            { "epic", nextTierChances["epic"] - nextTierChances["legendary"] },
            { "legendary", nextTierChances["legendary"] - nextTierChances["mythic"] },
            { "mythic", nextTierChances["mythic"] }
        };
        foreach (KeyValuePair<string, float> data in currentSpecificChances)
        {
            // This is the signed change per rarity from the current tier to the next. For example,
            // rare alone going from 10 to 12.5 prints (+2.50%), and a drop prints its own minus
            // sign.
            float deltaConverted = nextTierSpecificChances[data.Key] - data.Value;
            string deltaPercentageDisplayString;
            if (deltaConverted >= 0)
            {
                deltaPercentageDisplayString = "(+" + deltaConverted.ToString("0.00") + "%)";
            }
            else
            {
                deltaPercentageDisplayString = "(" + deltaConverted.ToString("0.00") + "%)";
            }
            deltaStr.Add(data.Key, deltaPercentageDisplayString);
        }
        // Normal is whatever remains below good, that is 100 minus the cumulative good chance. Its
        // change is printed as a minus followed by the rise of good, so good going from 40 to 45
        // shows 60.00% (-5.00%).
        rarityString = LocalizationManager.Instance.GetLocalizedString("Items", "normal") + ":<indent=120>";
        rarityString += (100f - currentChances["good"]).ToString("0.00") 
                        + "% (-"
                        + (nextTierChances["good"] - currentChances["good"]).ToString("0.00") + "%)</indent>\n";
        // Each rarity line is tinted with that rarity's color hex from ItemHelpers and localized
        // from the Items table.
        rarityString += "<color=" + ItemHelpers.Instance.GetRarityColorHex("good") + ">";
        rarityString += LocalizationManager.Instance.GetLocalizedString("Items", "good") + ":<indent=120>";
        rarityString += currentSpecificChances["good"].ToString("0.00") + "% " + deltaStr["good"] + "</color></indent>\n";
        rarityString += "<color=" + ItemHelpers.Instance.GetRarityColorHex("rare") + ">";
        rarityString += LocalizationManager.Instance.GetLocalizedString("Items", "rare") + ":<indent=120>";
        rarityString += currentSpecificChances["rare"].ToString("0.00") + "% " + deltaStr["rare"] + "</color></indent>\n";
        rarityString += "<color=" + ItemHelpers.Instance.GetRarityColorHex("epic") + ">";
        rarityString += LocalizationManager.Instance.GetLocalizedString("Items", "epic") + ":<indent=120>";
        rarityString += currentSpecificChances["epic"].ToString("0.00") + "% " + deltaStr["epic"] + "</color></indent>\n";
        rarityString += "<color=" + ItemHelpers.Instance.GetRarityColorHex("legendary") + ">";
        rarityString += LocalizationManager.Instance.GetLocalizedString("Items", "legendary") + ":<indent=120>";
        rarityString += currentSpecificChances["legendary"].ToString("0.00") + "% " + deltaStr["legendary"] + "</color></indent>\n";
        rarityString += "<color=" + ItemHelpers.Instance.GetRarityColorHex("mythic") + ">";
        rarityString += LocalizationManager.Instance.GetLocalizedString("Items", "mythic") + ":<indent=120>";
        rarityString += currentSpecificChances["mythic"].ToString("0.00") + "% " + deltaStr["mythic"] + "</color></indent>\n";
        return rarityString;
    }

    private void UpdateLayoutAndActivate()
    {
        // The panel is activated and then rebuilt at once, so its size fits the new text now
        // rather than at the next layout pass.
        gameObject.SetActive(true);
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
    }
}
