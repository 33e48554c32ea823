using TMPro;

/// <summary>
/// Explains a stat of the details window: its name and what it does.
/// </summary>
public class TooltipInfo : BaseTooltip
{
    private TMP_Text _tooltipText;

    private void Awake()
    {
        _tooltipText = GetComponentInChildren<TMP_Text>();
    }

    private void Start()
    {
        // Hidden once Awake has found its text; GenerateStatInfoTooltip activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// linkId is the link of a stat row (a MainStat or SecondaryStat name, or a row such as
    /// "health" or "base attack").
    /// </summary>
    public void GenerateStatInfoTooltip(string linkId)
    {
        _tooltipText.text = "<b>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", linkId) + "</b>\n"
            + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", linkId + " info");
        gameObject.SetActive(true);
    }
}
