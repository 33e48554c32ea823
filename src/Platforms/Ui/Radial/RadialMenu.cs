using System;
using UnityEngine;

namespace Platforms.Ui.Radial
{
    /// <summary>
    /// The radial hall menu: asks the navigation panel to change the hall.
    /// </summary>
    public class RadialMenu : MonoBehaviour
    {
        public static event Action<NavigationOption> OnNavigationChangeRequested;
    }
}
