using UnityEngine;

/// <summary>
/// A button of a navigation panel (INavigationPanel).
/// </summary>
public class GenericNavigationButton : MonoBehaviour
{
}
