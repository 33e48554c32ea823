using UnityEngine;

/// <summary>
/// The tooltip beside the pointer. Only its position priorities are here, for a navigation layer's
/// override of where a tooltip prefers to sit; no code moves a tooltip with the pointer.
/// </summary>
public class TooltipFollowMouse : MonoBehaviour
{
    public enum TooltipPositionPriority
    {
        Right,
        Left,
        Top,
        Bottom
    }
}
