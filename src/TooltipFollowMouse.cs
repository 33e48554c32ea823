using UnityEngine;

/// <summary>
/// Keeps a tooltip beside the pointer; a navigation layer can override where it prefers to sit.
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
