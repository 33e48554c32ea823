/*
 * Builds rich-text tooltips for the rune screen. Each public Generate method writes a colored
 * title into the TooltipTitle child and a body into the TooltipText child, then ShouldBeActive
 * shows the object and registers it as the active tooltip. Awake caches the children and a
 * dictionary of localized strings that the rune, slot and arm bodies reuse, and it hides the
 * object until a Generate call. Tier numbers map to rarity colors through GetColorTagForTier, and
 * cost lines are colored by asking RuneCircle about the cost.
 */
using TMPro;
using UnityEngine;

public class TooltipInfoRunes : FindableBaseTooltip
{
    // general
    private TMP_Text _tooltipText;
    private TMP_Text _tooltipTitle;
    /// <summary>
    /// Localized texts are looked up once in Awake and keyed by their lookup key; the Generate
    /// methods read them back by the same keys.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _localizedStrings = new System.Collections.Generic.Dictionary<string, string>();

    /// <summary>
    /// Gates ShouldBeActive: when false, a Generate call still fills the texts but sets the object
    /// inactive.
    /// </summary>
    private bool _showTooltip = true;
    /// <summary>
    /// When false, ActiveTooltipChanged does not pass the change on to the base class; Awake sets
    /// it false on the secondary tooltip.
    /// </summary>
    public bool HideWhenNotActiveTooltip = true;

    // serialize
    [SerializeField] private bool _isFindable = true;
    /// <summary>
    /// Optional second tooltip; Awake turns off its HideWhenNotActiveTooltip so it ignores
    /// active-tooltip changes.
    /// </summary>
    [SerializeField] private TooltipInfoRunes _secondaryTooltip;

    public TooltipInfoRunes SecondaryTooltip { get => _secondaryTooltip; }

    /// <summary>
    /// Only findable tooltips run the base Awake. The children must be named exactly TooltipText
    /// and TooltipTitle, or Find returns null and the GetComponent call throws.
    /// </summary>
    protected override void Awake()
    {
        if (_isFindable)
            base.Awake();

        _tooltipText = transform.Find("TooltipText").GetComponent<TMP_Text>();
        _tooltipTitle = transform.Find("TooltipTitle").GetComponent<TMP_Text>();

        // Localizing:
        _localizedStrings.Add("requirements", LocalizationManager.Instance.GetLocalizedString("Runes", "requirements"));
        _localizedStrings.Add("LOCK_ITEM_INFO", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "LOCK_ITEM_INFO"));
        _localizedStrings.Add("sell for", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "sell for"));
        _localizedStrings.Add("RUNE_VARIATIONS_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_VARIATIONS_INFO"));
        _localizedStrings.Add("RUNE_SPECIFIC_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SPECIFIC_INFO"));
        _localizedStrings.Add("RUNE_BUY_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_BUY_INFO"));

        _localizedStrings.Add("RUNE_VARIATIONS_INFO_2", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_VARIATIONS_INFO_2"));

        // The selection hint is chosen once, from the control scheme in use when Awake runs, so a
        // later scheme switch does not change the cached text.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            _localizedStrings.Add("RUNE_SELECTION_INFO", LocalizationManager.Instance.GetLocalizedString("Switch", "RUNE_SELECTION_INFO"));
        }
        else
        {
            _localizedStrings.Add("RUNE_SELECTION_INFO", LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SELECTION_INFO"));
        }

        if (_secondaryTooltip != null)
            _secondaryTooltip.HideWhenNotActiveTooltip = false;

        // Starts hidden; only ShouldBeActive, which is called at the end of each Generate method,
        // shows the tooltip again.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Coroutine that hides the tooltip after 0.1 seconds of scaled time.
    /// </summary>
    private System.Collections.IEnumerator DisableDelayed()
    {
        yield return new WaitForSeconds(0.1f);

        gameObject.SetActive(false);
    }


    /// <summary>
    /// Fills the tooltip for a concrete rune. pointsInvestedSlot drives the title suffix and the
    /// stat scaling, while upgradeCost and source add the sell, buy, lock and selection hints below
    /// the description.
    /// </summary>
    public void GenerateTooltipRune(Rune rune, int pointsInvestedSlot, int upgradeCost, int pointsRequired = 0, int pointsInvestedArm = 0, RuneArm runeArm = null, string source = "")
    {
        // Title
        string content = GetColorTagForTier(rune.tier) + LocalizationManager.Instance.GetLocalizedString("Runes", rune.title);
        // Title suffix: a positive count shows one less, so 3 gives " +2"; 0 shows the localized
        // inactive word; negative values such as -2 add nothing.
        if (pointsInvestedSlot > 0)
            content += " +" + (pointsInvestedSlot - 1).ToString();
        else if (pointsInvestedSlot == 0)
            content += " " + LocalizationManager.Instance.GetLocalizedString("Runes", "inactive");

        content += "</color>";
        _tooltipTitle.text = content;

        //Rest
        content = GetColorTagForTier(rune.tier);

        // Runes bound to a single damage type are labelled with it; DamageType.All falls back to
        // the rune's profession.
        if (rune.damageType != DamageType.All)
            content += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.damageType.ToString());
        else
            content += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", rune.profession.ToString());


        content +=
            "\n" +
            LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + rune.tier.ToString()) +
            " - " +
            LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeType.ToString()) +
            "\n"
        ;

        content += "</color>";

        // The category line uses one color for unique runes and another for the rest.
        if (rune.isUnique)
            content += "<color=#e1cd68ff>";
        else
            content += "<color=#8392c9ff>";

        content +=
            LocalizationManager.Instance.GetLocalizedString("Runes", "Category") + ": "
            +
            LocalizationManager.Instance.GetLocalizedString("Runes", rune.runeSubType.ToString())
            +
            "\n";

        content += "</color>\n";

        if (rune.isUnique)
            content += LocalizationManager.Instance.GetLocalizedString("Runes", "UNIQUE.") + " ";


        // Stats are scaled by the slot's invested points, and only their values, in enumeration
        // order, feed the placeholders of the localized description.
        var scaledStats = rune.GetScaledStats(pointsInvestedSlot);
        var scaledValues = new System.Collections.Generic.List<float>();

        foreach (var stat in scaledStats)
        {
            scaledValues.Add(stat.Value);
        }

        string description = LocalizationManager.Instance.GetLocalizedString("Runes", rune.title + " description");
        // Inheritance's description takes a rarity name derived from its first scaled value
        // instead of a number.
        if (rune.title == "Inheritance")
        {
            content += string.Format(description, GetLocalizedRarity(scaledValues[0]));
        }
        else
        {
            // Up to three values are formatted with two decimals, so 1.5 becomes "1.50". With
            // none, or with more than three, the description is used unformatted.
            switch (scaledValues.Count)
            {
                case 3:
                    content += string.Format(description, scaledValues[0].ToString("0.00"), scaledValues[1].ToString("0.00"), scaledValues[2].ToString("0.00"));
                    break;
                case 2:
                    content += string.Format(description, scaledValues[0].ToString("0.00"), scaledValues[1].ToString("0.00"));
                    break;
                case 1:
                    content += string.Format(description, scaledValues[0].ToString("0.00"));
                    break;
                default:
                    content += description;
                    break;
            }
        }

        // Judgement appends a smaller grey note: the Smite description formatted with a colored
        // [Strength + Wisdom] formula.
        if (rune.title == "Judgement")
        {
            string formula = UIHelpers.formulaColorString +
                "[" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Strength") + " + " +
                LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Wisdom") +
                "]</color>";

            content += "<size=80%><color=grey>\n\n" + string.Format(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Smite description"), formula) + "</color></size>";
        }



        // Zero cost with zero invested points adds the refund value and a lock hint that names the
        // key bound to LockKey; UIRuneSlot's hover call passes exactly these values.
        if (upgradeCost == 0 && pointsInvestedSlot == 0)
        {
            content +=
                "\n\n<align=right>" +
                "<color=#40c4ffff>" + _localizedStrings["sell for"] + ": " + RuneCircle.Instance.GetRuneRefundValue(rune) + "</color>";

            content += "\n<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["LOCK_ITEM_INFO"], SaveDataManager.Instance.playerSettings.keybindings["LockKey"]);
        }


        // Unlocked and buyable runes get extra hints. Buyable ones first show the buy cost from
        // RuneCircle inside the buy hint.
        if (source == "UnlockedRune" || source == "BuyableRune")
        {
            content += "\n\n";


            if (source == "BuyableRune")
            {
                string colorTag = "<color=#40c4ffff>";

                string cost = colorTag + RuneCircle.Instance.GetRuneBuyCost(rune) + "</color>";

                content += "<size=80%><align=left><color=#fadd8cff>" + string.Format(_localizedStrings["RUNE_BUY_INFO"], cost) + "</color></size>\n";
            }

            // Specific runes get their own hint. Other subtypes get the variations hint, with the
            // alternate text when pointsInvestedSlot is -2.
            if (rune.runeSubType == RuneSubType.Specific)
            {
                content += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_SPECIFIC_INFO"] + "</color></size>";
            }
            else
            {
                if (pointsInvestedSlot != -2)
                    content += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_VARIATIONS_INFO"] + "</color></size>";
                else
                    content += "<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_VARIATIONS_INFO_2"] + "</color></size>";

            }
        }

        // The selection hint appears only for the "RuneSlot" source and only while
        // MainManager.ShowStandaloneTooltip is set.
        if (source == "RuneSlot" && MainManager.ShowStandaloneTooltip)
            content += "\n\n<size=80%><align=left><color=#fadd8cff>" + _localizedStrings["RUNE_SELECTION_INFO"] + "</color></size>";

        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// Applies _showTooltip to the object and, when the tooltip is shown, registers this as the
    /// active tooltip through the base class.
    /// </summary>
    private void ShouldBeActive()
    {
        gameObject.SetActive(_showTooltip);

        if (_showTooltip)
            SetAsActiveTooltip();
    }

    /// <summary>
    /// Maps a scaled stat to a rarity name: it subtracts 3, rounds, and localizes the key of the
    /// first ItemHelpers.rarityValues entry with that value, so 5.4 becomes 2. With no match it
    /// returns the literal "normal" rather than a localized string.
    /// </summary>
    private string GetLocalizedRarity(float scaledStat)
    {
        int statAsInt = Mathf.RoundToInt(scaledStat - 3);

        foreach (var rarity in ItemHelpers.rarityValues)
        {
            if (statAsInt == rarity.Value)
                return LocalizationManager.Instance.GetLocalizedString("Items", rarity.Key);
        }
        return "normal";
    }

    /// <summary>
    /// Tooltip for a slot without a rune. With no points in the slot it lists the arm requirement
    /// and the unlock cost; a negative upgradeCost marks the slot finished; otherwise it shows the
    /// upgrade cost.
    /// </summary>
    public void GenerateTooltipEmpty(int pointsRequired, RuneArm runeArm, int tier, RuneType runeType, int pointsInvestedSlot, int upgradeCost)
    {
        int investedPoints = runeArm.GetInvestedPoints();
        string content = GetColorTagForTier(tier) + LocalizationManager.Instance.GetLocalizedString("Runes", "Empty Rune Slot");
        if (pointsInvestedSlot > 0)
            content += " +" + (pointsInvestedSlot - 1).ToString();
        content += "</color>";
        _tooltipTitle.text = content;

        content = "";
        content +=
            LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString()) +
            "\n" +
            LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString());


        content += "\n\n<align=left>";

        if (pointsInvestedSlot == 0)
        {
            content += _localizedStrings["requirements"] + ":\n";

            // Red while the arm has fewer points than required, so 6 invested of 10 required shows
            // a red 6/10; equal or more shows green.
            if (pointsRequired > investedPoints)
                content += "<color=red> - ";
            else
                content += "<color=green> - ";

            content += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", investedPoints, pointsRequired);
            content += "</color>\n";
            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        }
        else if (upgradeCost < 0)
        {
            content += "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Slot finished");
        }
        else
        {
            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);
        }

        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// Tiers 0 to 4 map to the normal, good, rare, epic and legendary rarity colors; callers must
    /// close the returned tag with &lt;/color&gt;.
    /// </summary>
    private string GetColorTagForTier(int tier)
    {
        string content = "<color=";
        switch (tier)
        {
            case 4:
                content += ItemHelpers.Instance.GetRarityColorHex("legendary");
                break;
            case 3:
                content += ItemHelpers.Instance.GetRarityColorHex("epic");
                break;
            case 2:
                content += ItemHelpers.Instance.GetRarityColorHex("rare");
                break;
            case 1:
                content += ItemHelpers.Instance.GetRarityColorHex("good");
                break;
            case 0:
                content += ItemHelpers.Instance.GetRarityColorHex("normal");
                break;
        }
        content += ">";

        return content;
    }

    /// <summary>
    /// Tooltip for buying a random rune; when unavailable it shows only the unavailable text and no
    /// cost.
    /// </summary>
    public void GenerateTooltipBuyRune(RuneType runeType, int tier, bool isUnavailable, int cost)
    {
        string content = GetColorTagForTier(tier) + LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune");
        content += "</color>";
        _tooltipTitle.text = content;

        content = "";
        content +=
            LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString()) +
            " - " +
            LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString()) +
            "\n\n";

        if (isUnavailable)
        {
            content += LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune unavailable");
        }
        else
        {
            content += LocalizationManager.Instance.GetLocalizedString("Runes", "Random Rune description");
            content += "\n\n<align=left>";

            content += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Rune cost"), cost);
        }

        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// Tooltip for a rune path. The description's placeholder gets pointScaling times
    /// investedPoints rounded to an int, so 0.4 × 7 = 2.8 becomes 3.
    /// </summary>
    public void GenerateTooltipRuneArm(RuneArmProperty property, int investedPoints, int upgradeCost, float pointScaling)
    {
        string content = GetColorTagForTier(0) + LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + property.ToString());
        content += "</color>";
        _tooltipTitle.text = content;

        int roundedBonus = Mathf.RoundToInt(pointScaling * investedPoints);

        content = "";
        content += string.Format(
            LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + property.ToString() + " description"),
            roundedBonus
            );

        content += "\n\n<align=left>";

        // At 15 or more points the path shows as finished and no cost line is added.
        if (investedPoints >= 15)
        {
            content += "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Path finished");
        }
        else
        {
            content += _localizedStrings["requirements"] + ":\n";

            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);
        }



        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// Tooltip for an advanced profession, always titled in the tier 4 color. Until points are
    /// invested it lists both required rune paths and the unlock cost.
    /// </summary>
    public void GenerateTooltipAdvancedProfession(Profession profession, int investedPoints, int upgradeCost, RuneArm runeArmReq1, RuneArm runeArmReq2)
    {
        string content = GetColorTagForTier(4) + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", profession.ToString());
        content += "</color>";
        _tooltipTitle.text = content;

        content = "";

        content += LocalizationManager.Instance.GetLocalizedString("Runes", profession.ToString() + " description");

        content += "\n\n<align=left>";

        if (investedPoints == 0)
        {
            content += _localizedStrings["requirements"] + ":\n";

            content += GetRuneArmRequirementString(runeArmReq1) + "\n";
            content += GetRuneArmRequirementString(runeArmReq2) + "\n";

            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        }
        else
        {
            content += "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Runes", "Profession unlocked");
        }

        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// Tooltip for a slot's upgrade button. A negative upgradeCost returns early with only the
    /// finished text; otherwise it shows the unlock or upgrade info, the arm requirement and the
    /// matching cost line.
    /// </summary>
    public void GenerateTooltipUpgradeButton(int pointsRequired, RuneArm runeArm, int tier, RuneType runeType, int pointsInvestedSlot, int upgradeCost)
    {
        int investedPoints = runeArm.GetInvestedPoints();

        string content = GetColorTagForTier(tier);

        content +=
            LocalizationManager.Instance.GetLocalizedString("Runes", "Tier " + tier.ToString())
            +
            " - ";

        content +=
            LocalizationManager.Instance.GetLocalizedString("Runes", runeType.ToString());

        content += "</color>";

        _tooltipTitle.text = content;

        content = "";

        if (upgradeCost < 0)
        {
            content += LocalizationManager.Instance.GetLocalizedString("Runes", "Rune Slot finished");
            _tooltipText.text = content;
            ShouldBeActive();
            return;
        }

        // Positive counts format the upgrade info with the raw count, not minus one as in the
        // titles; zero uses the unlock info; negative counts add neither.
        if (pointsInvestedSlot > 0)
        {
            content += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SLOT_UPGRADE_INFO"), pointsInvestedSlot);
        }
        else if (pointsInvestedSlot == 0)
        {
            content += LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_SLOT_UNLOCK_INFO");
        }

        content += "\n\n<align=left>";

        content += _localizedStrings["requirements"] + ":\n";

        if (pointsRequired > investedPoints)
            content += "<color=red> - ";
        else
            content += "<color=green> - ";

        content += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", investedPoints, pointsRequired);
        content += "</color>\n";

        if (pointsInvestedSlot == 0)
        {
            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Unlock cost") + ": ", upgradeCost);
        }
        else
        {
            content += GetUpgradeCostString(LocalizationManager.Instance.GetLocalizedString("Runes", "Upgrade cost") + ": ", upgradeCost);
        }

        _tooltipText.text = content;
        ShouldBeActive();
    }

    /// <summary>
    /// The cost line is green when RuneCircle.BuyRuneCircleUpgrade(upgradeCost, false) returns true
    /// and red otherwise; the prefix and the cost follow, as in "Upgrade cost: 5".
    /// </summary>
    private string GetUpgradeCostString(string prefix, int upgradeCost)
    {
        string content = "";

        if (RuneCircle.Instance.BuyRuneCircleUpgrade(upgradeCost, false))
            content += "<color=green> - ";
        else
            content += "<color=red> - ";

        content += prefix + upgradeCost.ToString() + "</color>";

        return content;
    }

    /// <summary>
    /// Requirement line for a prerequisite path: green at 15 or more invested points, while 9
    /// points gives a red 9/15.
    /// </summary>
    private string GetRuneArmRequirementString(RuneArm runeArm)
    {
        string content = "";

        if (runeArm.GetInvestedPoints() >= 15)
            content += "<color=green> - ";
        else
            content += "<color=red> - ";

        content += string.Format(LocalizationManager.Instance.GetLocalizedString("Runes", "Path of " + runeArm.property.ToString()) + ": {0}/{1}", runeArm.GetInvestedPoints(), 15);
        content += "</color>";

        return content;
    }

    /// <summary>
    /// Secondary tooltips, which have HideWhenNotActiveTooltip false, skip the base handling of a
    /// changed active tooltip; all others run it.
    /// </summary>
    protected override void ActiveTooltipChanged()
    {
        if (HideWhenNotActiveTooltip)
            base.ActiveTooltipChanged();
    }
}
