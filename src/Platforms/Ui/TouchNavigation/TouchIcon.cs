using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Platforms.Ui.TouchNavigation
{
    /// <summary>
    /// A hall icon of the touch navigation: a tap asks the navigation panel, which listens for
    /// these requests, to change to the icon's hall.
    /// </summary>
    public class TouchIcon : MonoBehaviour, IPointerClickHandler
    {
        public static event Action<NavigationOption> OnNavigationChangeRequested;

        public NavigationOption navigationOption;

        public void OnPointerClick(PointerEventData eventData)
        {
            OnNavigationChangeRequested?.Invoke(navigationOption);
        }
    }
}
