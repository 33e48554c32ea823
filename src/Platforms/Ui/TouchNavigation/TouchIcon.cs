using System;
using UnityEngine;

namespace Platforms.Ui.TouchNavigation
{
    /// <summary>
    /// A hall icon of the touch navigation: asks the navigation panel to change the hall.
    /// </summary>
    public class TouchIcon : MonoBehaviour
    {
        public static event Action<NavigationOption> OnNavigationChangeRequested;
    }
}
