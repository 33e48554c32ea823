/*
 * Displays one rune in an inventory slot and turns pointer input into selling, locking, or moving
 * runes between this slot and the shared slot named SelectedRune. UpdateItem is the single place
 * that sets the slot's rune and refreshes its sprite, size, lock icon and outline color, and every
 * click branch goes through it. Hovering fills the shared rune tooltip taken from RuneCircle, and
 * leaving hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIRuneSlot : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public int id = -1;
    public Rune rune;
    public Image borderImage;
    public GameObject lockImageObject;
    private Image spriteImage;
    private UIRuneSlot selectedRune; // slot for a selected rune
    private TooltipInfoRunes _tooltip;

    private Material _outlineMaterial;    

    private void Awake()
    {
        spriteImage = GetComponent<Image>();
        // Every slot, including the SelectedRune slot itself, looks up that object by name here,
        // so it must exist in the scene when Awake runs.
        selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();

        // Create new material instance so no shared material issues
        _outlineMaterial = Instantiate(spriteImage.material);
        spriteImage.material = _outlineMaterial;

        // Slots start empty until UpdateItem is called with a rune.
        UpdateItem(null);
    }

    private void Start()
    {
        _tooltip = RuneCircle.Instance.tooltip;
    }

    public void UpdateItem(Rune rune)
    {
        this.rune = rune;

        if (this.rune != null)
        {
            // A rune put into the selected slot gets placementPosition -1, which keeps it among
            // the runes UIRuneInventory lists as unplaced (position below zero).
            if(this == selectedRune)
            {
                this.rune.placementPosition = -1;
            }

            spriteImage.color = Color.white;

            spriteImage.sprite = this.rune.GetSprite();

            float spriteWidth = spriteImage.sprite.bounds.size.x;
            float spriteHeight = spriteImage.sprite.bounds.size.y;
            // Sprite bounds are in world units, and multiplying by 100 gives the rect size, so
            // 0.64 by 0.32 becomes 64 by 32.
            spriteImage.rectTransform.sizeDelta = new Vector2(spriteWidth * 100, spriteHeight * 100);

            // The lock icon is only updated on slots that have a border image assigned.
            if (borderImage != null)
            {
                if (this.rune.locked)
                {
                    lockImageObject.SetActive(true);
                }
                else
                {
                    lockImageObject.SetActive(false);
                }
            }

            // The outline color on this slot's own material marks the rune type; unlisted types
            // get a clear outline.
            switch (rune.runeType)
            {
                case RuneType.Offensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.red);
                    break;
                case RuneType.Defensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.green);
                    break;
                case RuneType.Support:
                    _outlineMaterial.SetColor("_OutlineColor", Color.yellow);
                    break;
                case RuneType.Ultimate:
                    _outlineMaterial.SetColor("_OutlineColor", Color.magenta);
                    break;
                default:
                    _outlineMaterial.SetColor("_OutlineColor", Color.clear);
                    break;
            }            
        }
        else
        {
            spriteImage.color = Color.clear;
            if (borderImage != null)
            {
                lockImageObject.SetActive(false);
                borderImage.color = Color.grey;
            }
        }
    }

    /// <summary>
    /// Empty or locked slots refuse. Otherwise the rune is sold through RuneCircle, removed from
    /// the inventory list, and the slot is cleared. Returns whether a sale happened.
    /// </summary>
    public bool SellThisRune()
    {
        if (rune != null && !rune.locked)
        {
            SoundManager.Instance.PlaySound("sell", false, 0.8f, 1.2f);
            RuneCircle.Instance.SellRune(rune);
            RuneCircleManager.Instance.inventoryRunes.Remove(rune);
            UpdateItem(null);
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Branches are checked in order: right-click sells unless autosell is "off"; left-click
        // with the lock key held toggles the lock; left-click with the selling cursor sells; any
        // other click swaps with, or moves into, the selected slot.
        if (eventData.button == PointerEventData.InputButton.Right)
        {
            if (SaveDataManager.Instance.playerSettings.autosell == "off")
                return;

            SellThisRune();
        }
        else if (eventData.button == PointerEventData.InputButton.Left && Input.GetKey(SaveDataManager.Instance.playerSettings.keybindings["LockKey"]))
        {
            if (rune != null)
            {
                rune.locked = !rune.locked;
                UpdateItem(rune);
            }
        }
        else if (eventData.button == PointerEventData.InputButton.Left && RuneCircle.Instance.IsSellingCursor())
        {
            SellThisRune();
        }
        else if (rune != null)
        {
            SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
            if(selectedRune.rune != null)
            {
                // Swap: the clicked rune goes into the selected slot and the previously selected
                // rune comes here. refRune is that rune as found in the inventory list, or null if
                // the list does not hold it.
                Rune refRune = RuneCircleManager.Instance.inventoryRunes.Find(r => r == selectedRune.rune);
                selectedRune.UpdateItem(rune);
                UpdateItem(refRune);
            }
            else
            {
                selectedRune.UpdateItem(rune);
                UpdateItem(null);
            }
        }
        else
        {
            // Clicking an empty slot drops the selected rune here and empties the selected slot;
            // with nothing selected, nothing happens.
            if (selectedRune.rune != null)
            {
                SoundManager.Instance.PlaySound("equip", true, 0.8f, 1.2f);
                UpdateItem(selectedRune.rune);
                selectedRune.UpdateItem(null);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (rune != null)
        {
            // Passing 0 invested points and 0 cost makes TooltipInfoRunes show the inactive title
            // plus the sell value and lock hint.
            _tooltip.GenerateTooltipRune(rune, 0, 0);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Hides the shared tooltip even when no rune was shown on enter.
        _tooltip.gameObject.SetActive(false);
    }
}
