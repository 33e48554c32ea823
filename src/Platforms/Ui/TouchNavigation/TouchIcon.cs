using System;
using UnityEngine;

namespace Platforms.Ui.TouchNavigation
{
    /// <summary>
    /// A hall icon of the touch navigation: the navigation panel listens for its requests to change
    /// the hall. The icons are not in this build, so nothing raises the event.
    /// </summary>
    public class TouchIcon : MonoBehaviour
    {
        public static event Action<NavigationOption> OnNavigationChangeRequested;
    }
}
