using Common.UI;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

namespace Platforms.Ui
{
    /// <summary>
    /// Ignore is 0, so a field that was never set keeps the default tooltip behaviour.
    /// </summary>
    public enum TooltipVisibleState
    {
        Ignore, // Default behaviour
        ForceActive, // Override everything
        ForceInactive
    }
}
