using Common.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Icon with a tooltip: a left click on an interactable icon calls SymbolClicked, the pointer
/// over it shows _tooltipText in the tooltip and leaving hides it. The text is built once in Start
/// through CreateTooltipText; subclasses that need a fresh text on every show rebuild it in their
/// ShowTooltip override.
/// </summary>
public class IconButton : RewiredSelectable, IPointerClickHandler
{
    public TooltipBase tooltip;

    protected string _tooltipText = "";

    protected override void Awake()
    {
        base.Awake();
        if (tooltip == null)
        {
            tooltip = FindableManager.Singleton.GetFindable<TooltipBase>();
        }
    }

    protected override void Start()
    {
        base.Start();
        CreateTooltipText();
    }

    protected virtual void CreateTooltipText()
    {
    }

    /// <summary>
    /// An empty text means this icon has nothing to tell, so no tooltip opens.
    /// </summary>
    protected virtual void ShowTooltip()
    {
        if (string.IsNullOrEmpty(_tooltipText))
        {
            return;
        }

        tooltip.ShowText(_tooltipText);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left && IsInteractable())
        {
            SymbolClicked();
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        ShowTooltip();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        tooltip.gameObject.SetActive(false);
    }
}
