using Common.UI;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One slot of a UIInventoryStorage: shows its item's icon in the rarity colour, its title and
/// rarity; a click (or a gamepad confirm) hands the slot to its storage.
/// </summary>
public class TargetAreaUIItemStorage : RewiredSelectable, IPointerClickHandler
{
    public Image itemImage;
    public TMP_Text titleText;
    public TMP_Text rarityText;

    [UnityEngine.HideInInspector] public Item item;
    [UnityEngine.HideInInspector] public int slotId;

    private UIInventoryStorage _storage;

    public void UpdateSlot(UIInventoryStorage storage, int id, Item slotItem)
    {
        _storage = storage;
        slotId = id;
        item = slotItem;
        itemImage.sprite = item.icon;
        itemImage.color = ItemHelpers.Instance.GetRarityColor(item.rarity);
        titleText.text = item.title;
        rarityText.text = LocalizationManager.Instance.GetLocalizedString("Items", item.rarity);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (IsInteractable())
        {
            SymbolClicked();
        }
    }

    public override void SymbolClicked()
    {
        _storage.SlotClicked(this);
    }
}
