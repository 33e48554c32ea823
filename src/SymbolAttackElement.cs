using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The element of a dwarf's attack in the details window: its symbol and its name.
/// </summary>
public class SymbolAttackElement : MonoBehaviour
{
    public Image symbolImage;
    public TMP_Text elementText;

    public void UpdateSymbol(Sprite sprite, string elementName)
    {
        symbolImage.sprite = sprite;
        elementText.text = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", elementName);
    }
}
