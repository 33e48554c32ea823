using System;
using UnityEngine;

namespace Platforms.Ui.Radial
{
    /// <summary>
    /// The radial hall menu: the navigation panel listens for its requests to change the hall. The
    /// menu itself is not in this build, so nothing raises the event.
    /// </summary>
    public class RadialMenu : MonoBehaviour
    {
        public static event Action<NavigationOption> OnNavigationChangeRequested;
    }
}
