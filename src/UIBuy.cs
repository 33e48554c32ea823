using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The item offered on an item card: icon and border in its rarity colour, type and price, and
/// the item tooltip while the card is hovered. The card shows the item's name itself.
/// </summary>
public class UIBuy : MonoBehaviour
{
    public Image itemImage;
    public Image rarityBorder;
    public TMP_Text typeText;
    public TMP_Text costText;
    public TooltipItem tooltip;

    private Item _item;
    private bool _costReplaced;
    private bool _isHovered;

    public void UpdateItem(Item item)
    {
        _item = item;
        _costReplaced = false;
        itemImage.sprite = item.icon;
        rarityBorder.color = ItemHelpers.Instance.GetRarityColor(item.rarity);
        typeText.text = LocalizationManager.Instance.GetLocalizedString("Items", item.type);
        costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(ItemHelpers.Instance.GetItemTotalCost(item)) + "</color>";
    }

    /// <summary>
    /// Replaces the price with another text ("free" for an artifact choice); the tooltip then
    /// leaves the price out as well.
    /// </summary>
    public void ChangeItemCostText(string text)
    {
        costText.text = text;
        _costReplaced = true;
    }

    public void PopulateTooltip()
    {
        _isHovered = true;
        if (_costReplaced)
        {
            tooltip.GenerateTooltip(_item);
        }
        else
        {
            tooltip.GenerateBuyTooltip(_item, ItemHelpers.Instance.GetItemTotalCost(_item));
        }
    }

    /// <summary>
    /// After the card rolled anew under the pointer, the tooltip shows the new item.
    /// </summary>
    public void CheckHover()
    {
        if (_isHovered && gameObject.activeInHierarchy)
        {
            PopulateTooltip();
        }
    }

    public void HideTooltip()
    {
        _isHovered = false;
        tooltip.gameObject.SetActive(false);
    }
}
