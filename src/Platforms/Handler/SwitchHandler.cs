/*
 * Declares a platform handler that inherits all behavior from PlatformHandler unchanged.
 */
using TMPro;
using UnityEngine.UI;

namespace Platforms.Handler
{
    public class SwitchHandler : PlatformHandler
    {
    }
}
