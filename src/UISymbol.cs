using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hall symbol with an outline (the forge's hammer): the outline's colour tells whether the
/// symbol can be used now.
/// </summary>
public class UISymbol : MonoBehaviour
{
    public Image outline;

    public void SetOutlineColor(Color color)
    {
        outline.color = color;
    }
}
