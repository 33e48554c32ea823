using Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One hall symbol of the navigation panel: its icon, and the hotkey bound under its symbol name.
/// A click (or submit) changes to its hall when the panel allows it; the pointer over it shows the
/// hall's tooltip. The selected symbol stands raised and bright, the others lowered and dimmed.
/// </summary>
public class UISymbolNavigation : RewiredSelectable, IPointerClickHandler
{
    private const float SELECTED_RAISE = 10f;
    private static readonly Color DeselectedColor = new Color(0.6f, 0.6f, 0.6f, 1f);

    public Sprite symbolSprite;
    public NavigationOption navigationOption;
    public bool selectOnStart;
    public bool deactivateOnStart;
    public Image symbolImage;
    public TMP_Text hotkeyText;

    private NavigationPanel _navigationPanel;
    private Vector2 _startPosition;

    public NavigationPanel NavigationPanel
    {
        set => _navigationPanel = value;
    }

    protected override void Start()
    {
        base.Start();
        _startPosition = ((RectTransform)transform).anchoredPosition;
        symbolImage.sprite = symbolSprite;
        if (selectOnStart)
        {
            SelectSymbol();
        }
        else if (deactivateOnStart)
        {
            DeselectSymbol();
        }
    }

    /// <summary>
    /// The symbol name is the key of its hotkey in the player's keybindings ("InventoryKey").
    /// </summary>
    public void SetSymbolName(string symbolName)
    {
        if (SaveDataManager.Instance.playerSettings.keybindings.TryGetValue(symbolName, out KeyCode key))
        {
            hotkeyText.text = key.ToString();
        }
        else
        {
            hotkeyText.text = "";
        }
    }

    public void SelectSymbol()
    {
        symbolImage.color = Color.white;
        ((RectTransform)transform).anchoredPosition = _startPosition + new Vector2(0f, SELECTED_RAISE);
    }

    public void DeselectSymbol()
    {
        symbolImage.color = DeselectedColor;
        ResetPosition();
    }

    public void ResetPosition()
    {
        ((RectTransform)transform).anchoredPosition = _startPosition;
    }

    /// <summary>
    /// Changes to this symbol's hall; the hall already shown is not opened again (the menu is).
    /// </summary>
    public void TryChangeNavigation()
    {
        if (navigationOption != NavigationOption.Menu && SceneControlManager.Instance.GetCurrentNavigation() == navigationOption)
        {
            return;
        }
        _navigationPanel.SymbolClicked(navigationOption);
        // The new current symbol stands selected, the others as they started.
        _navigationPanel.UpdateNavigationVisuals();
    }

    public override void SymbolClicked()
    {
        if (_navigationPanel.CanNavigate(navigationOption))
        {
            TryChangeNavigation();
        }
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
        _navigationPanel.ShowTooltip(navigationOption);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        _navigationPanel.DisableTooltip();
    }
}
