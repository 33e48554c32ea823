using TMPro;

/// <summary>
/// The plain text tooltip: icons show their description in it, the recruit cards their dwarf.
/// </summary>
public class TooltipBase : FindableBaseTooltip
{
    private TMP_Text _tooltipText;

    protected override void Awake()
    {
        base.Awake();
        _tooltipText = GetComponentInChildren<TMP_Text>();
        // Starts hidden; ShowText activates it.
        gameObject.SetActive(false);
    }

    public void ShowText(string text)
    {
        _tooltipText.text = text;
        gameObject.SetActive(true);
        SetAsActiveTooltip();
    }
}
