using UnityEngine;

/// <summary>
/// Common base of the tooltip panels; each subclass fills and shows its own text.
/// </summary>
public abstract class BaseTooltip : MonoBehaviour
{
}
