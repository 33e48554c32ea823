using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of the clan's items as slots, one copy of slotPrefab under slotParent per item in
/// the list's order (named slotName and the place, from 1); slots left over are hidden. A click
/// on a slot is passed on to the hall through ItemClicked.
/// </summary>
public class UIInventoryStorage : MonoBehaviour
{
    public TargetAreaUIItemStorage slotPrefab;
    public Transform slotParent;
    public string slotName = "Slot";

    public event Action<Item> ItemClicked;

    public List<TargetAreaUIItemStorage> InstantiatedSelectables { get; } = new List<TargetAreaUIItemStorage>();

    public void ShowItems(List<Item> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (i == InstantiatedSelectables.Count)
            {
                TargetAreaUIItemStorage slot = Instantiate(slotPrefab, slotParent);
                slot.name = slotName + (i + 1);
                InstantiatedSelectables.Add(slot);
            }
            InstantiatedSelectables[i].gameObject.SetActive(true);
            InstantiatedSelectables[i].UpdateSlot(this, i, items[i]);
        }
        for (int i = items.Count; i < InstantiatedSelectables.Count; i++)
        {
            InstantiatedSelectables[i].gameObject.SetActive(false);
        }
    }

    public void SlotClicked(TargetAreaUIItemStorage slot)
    {
        UIInventory.LastSelectedInventorySlotId = slot.slotId;
        ItemClicked?.Invoke(slot.item);
    }
}
