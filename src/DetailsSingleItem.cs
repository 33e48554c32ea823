using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One item slot of the details window: the item's icon and name, its tooltip on hover. A
/// two-handed weapon also fills the off-hand slot, shown faded there.
/// </summary>
public class DetailsSingleItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image itemImage;
    public TMP_Text itemText;

    private Item _item;
    private TooltipItem _tooltipItem;

    private void Awake()
    {
        _tooltipItem = FindableManager.Singleton.GetFindable<TooltipItem>();
    }

    public void UpdateItem(Item item, Dwarf dwarf, bool twoHandInOffhand = false)
    {
        _item = item;
        itemImage.enabled = item != null;
        if (item == null)
        {
            itemText.text = "";
            return;
        }

        itemImage.sprite = item.icon;
        itemImage.color = twoHandInOffhand ? new Color(1f, 1f, 1f, 0.5f) : Color.white;
        itemText.text = "<color=" + ItemHelpers.Instance.GetRarityColorHex(item.rarity) + ">"
            + LocalizationManager.Instance.GetLocalizedString(item.type == "Artifact" || item.type == "Consumable" ? "Artifacts" : "Items", item.title) + "</color>";
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_item != null)
        {
            _tooltipItem.GenerateTooltip(_item);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltipItem.gameObject.SetActive(false);
    }
}
