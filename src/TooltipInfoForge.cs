using TMPro;

/// <summary>
/// Tooltip of the mythril pieces (treasure cards, loot): the rarity, the amount and what mythril
/// is for.
/// </summary>
public class TooltipInfoForge : BaseTooltip
{
    private TMP_Text _tooltipText;

    private void Awake()
    {
        _tooltipText = GetComponentInChildren<TMP_Text>();
    }

    private void Start()
    {
        // Hidden once Awake has found its text; ShowMythrilInfo activates it.
        gameObject.SetActive(false);
    }

    public void ShowMythrilInfo(string rarity, int amount)
    {
        _tooltipText.text = "<align=center><size=125%><color=" + ItemHelpers.Instance.GetRarityColorHex(rarity) + ">"
            + LocalizationManager.Instance.GetLocalizedString("Items", rarity) + " "
            + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "mythril") + "</color></size>\n"
            + "x" + amount + "</align>\n\n"
            + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "MYTHRIL_INFO");
        gameObject.SetActive(true);
    }
}
