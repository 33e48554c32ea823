/*
 * Shows the runes not placed in the rune circle as pages of twenty slots. Awake builds the slot
 * objects, each enable reloads the current page from RuneCircleManager's inventory, and disabling
 * restores the original headline text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UIRuneInventory : MonoBehaviour
{
    public TMP_Text headlineText;
    public GameObject slotPrefab;
    public Transform slotPanel;
    private int _currentStoragePage;
    private UIRuneSlot _selectedRune;

    private string _originalHeadline;

    public List<UIRuneSlot> uIRuneSlots = new List<UIRuneSlot>();

    private void Awake()
    {
        // Twenty slots are created; their ids 0 to 19 are positions on the page, not inventory
        // indexes.
        for (int i = 0; i < 20; i++)
        {
            GameObject go = Instantiate(slotPrefab);
            go.transform.SetParent(slotPanel);
            // SetParent keeps the world transform by default, so the local scale is reset to one
            // after parenting.
            go.transform.localScale = new Vector3(1f, 1f, 1f);
            uIRuneSlots.Add(go.GetComponentInChildren<UIRuneSlot>());
            uIRuneSlots[uIRuneSlots.Count - 1].id = i;
        }

        _selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();

        _originalHeadline = headlineText.text;
    }

    private void Start()
    {
        // The field already defaults to 0, so the first OnEnable, which runs before Start, also
        // loads page 0.
        _currentStoragePage = 0;
    }

    private void OnEnable()
    {
        LoadRuneSlots(_currentStoragePage);
    }

    private void OnDisable()
    {
        headlineText.text = _originalHeadline;
    }

    public void LoadRuneSlots(int storagePage)
    {
        // The runes not placed in the circle, 20 a page.
        List<Rune> runes = RuneCircleManager.Instance.inventoryRunes.FindAll(r => r.placementPosition < 0);
        for (int i = 0; i < uIRuneSlots.Count; i++)
        {
            // Inventory index for a slot: with 20 slots, page 1 slot 3 reads runes[23]. Slots past
            // the end of the list are cleared with null.
            int index = storagePage * uIRuneSlots.Count + i;
            UpdateSlot(i, index < runes.Count ? runes[index] : null);
        }
    }

    public void UpdateSlot(int slot, Rune rune)
    {
        uIRuneSlots[slot].UpdateItem(rune);
    }

    public bool AddNewRune(Rune rune)
    {
        // Fills the first empty slot on the current page and returns false when all twenty hold a
        // rune.
        int slot = uIRuneSlots.FindIndex(i => i.rune == null);

        if (slot != -1)
        {
            UpdateSlot(slot, rune);
            return true;
        }

        return false;
    }

    public void RemoveItem(Rune rune)
    {
        // Finds the slot holding this exact rune reference and clears it.
        UpdateSlot(uIRuneSlots.FindIndex(i => i.rune == rune), null);
    }
}
