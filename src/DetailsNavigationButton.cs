using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A tab of the details window (Overview, StatusEffects, Details, History): it registers with the
/// window under its name, and a click shows its panel and marks it as the active tab.
/// </summary>
public class DetailsNavigationButton : GenericNavigationButton, IPointerClickHandler
{
    private static readonly Color ActiveColor = Color.white;
    private static readonly Color InactiveColor = Color.gray;

    public string navigationButtonName;
    public bool isActiveNavigation;
    public Image buttonImage;

    private DetailsScript _detailsScript;

    private void Awake()
    {
        _detailsScript = GetComponentInParent<DetailsScript>();
        _detailsScript.RegisterNavigationButton(this);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _detailsScript.NavigationButtonClicked(navigationButtonName);
        buttonImage.color = ActiveColor;
    }

    public void ResetButtonColor()
    {
        buttonImage.color = InactiveColor;
    }
}
