/*
 * Turns one Item into the tooltip's rich-text title and body, then shows the tooltip.
 * GenerateTooltip does the building and also keeps every argument it was given, so Update can
 * rebuild the same tooltip when the details key changes state. GetShownSpecialStats picks which
 * special stats an item lists, and FormatSigned prints stat values with their sign. Awake must run
 * before any build, since it finds the two text fields and hides the tooltip.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Item tooltip: the name in its rarity colour, rarity and type, profession, ultimate, stats,
/// special stats and passives, and optionally the price, sell value, drop chance and shop tier.
/// Holding the details key adds the ultimate and passive descriptions.
/// </summary>
public class TooltipItem : FindableBaseTooltip
{
    /// <summary>
    /// Found by child name in Awake, so the prefab's children must carry these exact names.
    /// </summary>
    private TMP_Text _tooltipTitle;
    private TMP_Text _tooltipText;

    /// <summary>
    /// The arguments of the last GenerateTooltip call, kept so that Update can rebuild the same
    /// tooltip with or without details.
    /// </summary>
    private Item _lastItem;
    private bool _lastShowSellValue;
    private bool _lastShowLockInfo;
    private int _lastPrice;
    private bool _lastForceDetails;
    private float _lastDropChance;
    private int _lastShopTier;
    /// <summary>
    /// The details key state seen last frame; only a change from this value triggers a rebuild.
    /// </summary>
    private bool _detailsKeyPressed;

    protected override void Awake()
    {
        base.Awake();
        _tooltipTitle = transform.Find("TooltipItemTitle").GetComponent<TMP_Text>();
        _tooltipText = transform.Find("TooltipItemText").GetComponent<TMP_Text>();
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Rebuilt only on the press and release of the details key, as the enemy tooltip does.
        bool pressed = Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);
        if (pressed != _detailsKeyPressed)
        {
            _detailsKeyPressed = pressed;
            // Rebuilds from the cached arguments; GenerateTooltip reads the key again itself, so
            // the new state decides whether details are shown.
            GenerateTooltip(_lastItem, _lastShowSellValue, _lastShowLockInfo, _lastPrice, _lastForceDetails, _lastDropChance, _lastShopTier);
        }
    }

    public void GenerateBuyTooltip(Item item, int price)
    {
        // A shop tooltip: no sell value or lock hint, and the price appears only when it is above
        // zero.
        GenerateTooltip(item, false, false, price);
    }

    /// <summary>
    /// price, dropChance (in percent) and shopTier are shown only when above zero.
    /// </summary>
    public void GenerateTooltip(Item item, bool showSellValue = false, bool showLockInfo = false, int price = 0, bool forceDetails = false, float dropChance = 0f, int shopTier = 0)
    {
        _lastItem = item;
        _lastShowSellValue = showSellValue;
        _lastShowLockInfo = showLockInfo;
        _lastPrice = price;
        _lastForceDetails = forceDetails;
        _lastDropChance = dropChance;
        _lastShopTier = shopTier;

        // Details appear when the caller forces them or when the key is held at the moment of
        // building.
        bool showDetail = forceDetails || Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"]);
        // Consumables count as artifacts here, so their title comes from the "Artifacts" table and
        // their description label is shown.
        bool isArtifact = item.type == "Artifact" || item.type == "Consumable";
        string colorTag = "<color=" + ItemHelpers.Instance.GetRarityColorHex(item.rarity) + ">";

        _tooltipTitle.text = "<b>" + colorTag + LocalizationManager.Instance.GetLocalizedString(isArtifact ? "Artifacts" : "Items", item.title) + "</color></b>";

        string text = colorTag + LocalizationManager.Instance.GetLocalizedString("Items", item.rarity) + "</color> "
            + LocalizationManager.Instance.GetLocalizedString("Items", item.type) + "\n";
        if (isArtifact && !string.IsNullOrEmpty(item.description))
        {
            // The description's leading label (NORMAL, UNIQUE) tells how often the artifact may be
            // carried.
            text += LocalizationManager.Instance.GetLocalizedString("Artifacts", item.description.Split(' ')[0]) + "\n";
        }
        if (item.profession != Profession.All)
        {
            text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", item.profession.ToString()) + "\n";
        }

        // Set once there is an ultimate or a passive; it decides whether the hold-key hint is
        // added at the end.
        bool hasDetails = false;
        // The string "None" marks an item without an ultimate.
        if (item.ultimate != "None")
        {
            hasDetails = true;
            text += "<color=#ff00ffff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ultimate") + ": "
                + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", item.ultimate) + "</color>";
            if (showDetail)
            {
                text += DwarfHelpers.Instance.CreateUltimateDetails(item.ultimate);
            }
            text += "\n";
        }

        foreach (KeyValuePair<MainStat, int> stat in item.stats)
        {
            // Zero stats are left out, so an item with only zero stats lists none.
            if (stat.Value != 0)
            {
                // The indent lines values up in a column; FormatSigned turns 5 into "+5" and -3
                // into "-3".
                text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ":<indent=140>" + FormatSigned(stat.Value) + "</indent>\n";
            }
        }

        foreach (KeyValuePair<string, int> special in GetShownSpecialStats(item))
        {
            // Capitalised names are passives (as DwarfHelpers counts them), the others stats.
            if (char.IsUpper(special.Key[0]))
            {
                hasDetails = true;
                text += "<color=#00ffffff>" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", special.Key) + " (" + special.Value + ")</color>";
                if (showDetail)
                {
                    text += DwarfHelpers.Instance.CreatePassiveDetails(special);
                }
                text += "\n";
            }
            else
            {
                text += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", special.Key) + ":<indent=140>" + FormatSigned(special.Value) + "</indent>\n";
            }
        }

        if (price > 0)
        {
            text += "\n<color=yellow>" + string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"), UIHelpers.NumberToDisplayString(price)) + "</color>";
        }
        if (showSellValue)
        {
            text += "\n<color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "sell for") + ": " + UIHelpers.NumberToDisplayString(ItemHelpers.Instance.GetItemSellValue(item)) + "</color>";
        }
        // The "0.##" format drops trailing zeros, so 12.5 shows as "12.5%" and 3.0 as "3%".
        if (dropChance > 0f)
        {
            text += "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "drop chance") + ": " + dropChance.ToString("0.##") + "%";
        }
        if (shopTier > 0)
        {
            text += "\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "shop tier") + ": " + shopTier;
        }
        if (showLockInfo)
        {
            text += "\n<size=80%>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "LOCK_ITEM_INFO") + "</size>";
        }
        // The hint appears only when there is something to expand, details are not already shown,
        // and the standalone-tooltip flag is set.
        if (hasDetails && !showDetail && MainManager.ShowStandaloneTooltip)
        {
            text += "\n<size=80%><color=#fadd8cff>" + String.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOLD_KEY_FOR_DETAILS_INFO"),
                "<color=#faa68cff>" + SaveDataManager.Instance.playerSettings.keybindings["HoldForDetailsKey"] + "</color>") + "</color></size>";
        }

        // Sections end in "\n", so trimming keeps an empty line from showing at the bottom.
        _tooltipText.text = text.TrimEnd('\n');
        gameObject.SetActive(true);
        SetAsActiveTooltip();
    }

    /// <summary>
    /// An artifact's description names its shown stats after a leading label ("NORMAL critChance
    /// critDamage"); the other special stats are counters it keeps (battleUses …). Other items
    /// show every special stat.
    /// </summary>
    private static List<KeyValuePair<string, int>> GetShownSpecialStats(Item item)
    {
        List<KeyValuePair<string, int>> shown = new List<KeyValuePair<string, int>>();
        // Without a description, every special stat is shown in the dictionary's order.
        if (string.IsNullOrEmpty(item.description))
        {
            shown.AddRange(item.specialStats);
            return shown;
        }

        string[] tokens = item.description.Split(' ');
        // Starts at 1 to skip the leading label, and the description's order is kept. Example:
        // "NORMAL critChance critDamage" with specialStats {critChance: 5, battleUses: 2} yields
        // only critChance 5, because critDamage is absent and battleUses is not named.
        for (int i = 1; i < tokens.Length; i++)
        {
            if (item.specialStats.TryGetValue(tokens[i], out int value))
            {
                shown.Add(new KeyValuePair<string, int>(tokens[i], value));
            }
        }
        return shown;
    }

    private static string FormatSigned(int value)
    {
        // Zero has no sign and prints as "0"; only a special stat of zero can reach this, since
        // main stats of zero are skipped.
        return value > 0 ? "+" + value : value.ToString();
    }
}
