/*
 * A selectable slot that shows one Item, either as battle loot or as a shop offer. Awake loads the
 * rarity border sprites and starts the slot empty. UpdateItem sets the icon, mirrors off-hand
 * items and re-centres the sprite's pivot on its visible pixels. Hovering shows the item or buy
 * tooltip and brightens the border, and leaving restores both. Clicking buys the item, refunding
 * the gold if it cannot be added, or collects loot. Either way it spawns a fading copy of the
 * icon, and collected loot is removed from the loot list and its slot destroyed.
 */
using System.Collections.Generic;
using Common.UI;
using OPS.AntiCheat;
using OPS.AntiCheat.Field;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UILootItem : RewiredSelectable, IPointerClickHandler
{
    public Item item;
    public Image spriteImage;
    public ImageItem imageItemPrefab;
    [HideInInspector] public float dropChance = 0; //set by ParchmentUi()
    Image borderImage;
    Sprite _adjustedSprite;
    TooltipItem _tooltip;
    bool _isShadow = false;
    [HideInInspector] public bool canCollect = true;
    /// <summary>
    /// Keyed by rarity name. Any item rarity not listed in Awake throws KeyNotFoundException in
    /// UpdateItem.
    /// </summary>
    Dictionary<string, Sprite> rarityBorderSprites = new Dictionary<string, Sprite>();
    [HideInInspector] public int price = -1;
    [HideInInspector] public bool canBuy = false;
    [HideInInspector] public int shopTier = 0;

    Color _currentColor = Color.grey;

    protected override void Awake()
    {
        // In edit mode Awake stops here, leaving the border table empty.
        if (!Application.isPlaying)
        {
            return;
        }
        // The sheet must hold at least seven sprites. Index 0 serves both the "random" and the
        // "empty" border.
        Sprite[] slotSprites = Resources.LoadAll<Sprite>("misc/item_slots");
        rarityBorderSprites.Add("random", slotSprites[0]);
        rarityBorderSprites.Add("empty", slotSprites[0]);
        rarityBorderSprites.Add("normal", slotSprites[1]);
        rarityBorderSprites.Add("good", slotSprites[2]);
        rarityBorderSprites.Add("rare", slotSprites[3]);
        rarityBorderSprites.Add("epic", slotSprites[4]);
        rarityBorderSprites.Add("legendary", slotSprites[5]);
        rarityBorderSprites.Add("mythic", slotSprites[6]);
        borderImage = GetComponent<Image>();
        if (_tooltip == null)
        {
            // A tooltip assigned earlier through SetTooltip is kept. Otherwise the shared one is
            // fetched from FindableManager.
            _tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipItem>();
        }
        UpdateItem(null);
    }

    public void SetTooltip(TooltipItem tooltip)
    {
        _tooltip = tooltip;
    }

    public void SetToShadow()
    {
        spriteImage.color = Color.black; // Image must be already set to rarity differentiator color
        // A shadow slot ignores hover, so it shows no tooltip and no highlight.
        _isShadow = true;
    }

    public void SetSpriteColor(Color color)
    {
        spriteImage.color = color;
    }

    public void SetBorderColor(Color color)
    {
        // Remembered so that OnPointerExit can restore this colour after the hover highlight.
        _currentColor = color;
        borderImage.color = color;
    }

    public void UpdateItem(Item item)
    {
        this.item = item;
        if (this.item != null) // item found
        {
            //set draw direction (left/right) for spriteImage
            var localScale = spriteImage.rectTransform.localScale;
            // Off-hand items are mirrored horizontally by a negative x scale; all other items are
            // reset to normal scale.
            if (item.type.Contains("(off-hand)"))
            {
                localScale.x = -1f;
            }
            else
            {
                localScale.x = 1f;
            }

            spriteImage.rectTransform.localScale = localScale;
            spriteImage.color = Color.white;
            spriteImage.sprite = this.item.icon;

            borderImage.sprite = rarityBorderSprites[this.item.rarity];
            _currentColor = ItemHelpers.Instance.GetRarityColor(this.item.rarity);
            borderImage.color = _currentColor;


            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            // The rect size is the sprite's bounds multiplied by 100. For example, bounds of 0.32
            // by 0.48 give a rect of 32 by 48.
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);

            AdjustItemSprite();
        }
        else // no item
        {
            borderImage.sprite = rarityBorderSprites["empty"];
            spriteImage.color = Color.clear;
            _currentColor = Color.clear;
            borderImage.color = _currentColor;
        }
    }

    void AdjustItemSprite()
    {
        // Adjust the pivot to the center of the sprite, in case the sprite is not centered

        Sprite sprite = spriteImage.sprite;
        Texture2D texture = sprite.texture;

        // A texture without read access cannot be scanned, so the original sprite and pivot are
        // kept.
        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        Rect spriteRect = sprite.rect;
        // The pixels come row by row from the rect's bottom-left corner, so pixel (x, y) is at x +
        // y * width.
        Color[] pixels = texture.GetPixels((int)spriteRect.x, (int)spriteRect.y, (int)spriteRect.width, (int)spriteRect.height);

        Vector2Int minBounds = new Vector2Int((int)spriteRect.width, (int)spriteRect.height);
        Vector2Int maxBounds = new Vector2Int(0, 0);

        for (int y = 0; y < spriteRect.height; y++)
        {
            for (int x = 0; x < spriteRect.width; x++)
            {
                int index = x + y * (int)spriteRect.width;
                // Pixels with alpha above 0.01 widen the bounding box of the visible content.
                if (pixels[index].a > 0.01f) // Not fully transparent
                {
                    if (x < minBounds.x) minBounds.x = x;
                    if (x > maxBounds.x) maxBounds.x = x;
                    if (y < minBounds.y) minBounds.y = y;
                    if (y > maxBounds.y) maxBounds.y = y;
                }
            }
        }

        // For example, on a sprite 32 pixels wide with visible pixels at x 4 to 20, the centre is
        // 12 and the pivot x is 12 / 32 = 0.375. A fully transparent sprite leaves min at (width,
        // height) and max at 0, which gives a pivot of 0.5.
        Vector2 spriteCenter = new Vector2((minBounds.x + maxBounds.x) / 2f, (minBounds.y + maxBounds.y) / 2f);
        Vector2 adjustedPivot = new Vector2(spriteCenter.x / spriteRect.width, spriteCenter.y / spriteRect.height);

        Sprite newSprite = Sprite.Create(
            texture,
            spriteRect,
            adjustedPivot,
            sprite.pixelsPerUnit
        );

        // The one built on the previous call is no longer shown, so it is destroyed.
        if (_adjustedSprite != null)
        {
            Destroy(_adjustedSprite);
        }
        _adjustedSprite = newSprite;
        spriteImage.sprite = newSprite;
        RectTransform rt = spriteImage.GetComponent<RectTransform>();
        // The rect's pivot is set to the same point, so the visible content sits at the slot's
        // anchored position.
        rt.pivot = adjustedPivot;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (_isShadow)
        {
            return;
        }

        if (item != null)
        {
            // Shop slots show the buy tooltip with the price. Loot slots show the regular item
            // tooltip, with drop chance and shop tier.
            if (canBuy)
            {
                _tooltip.GenerateBuyTooltip(item, price);
            }
            else
            {
                _tooltip.GenerateTooltip(item, false, false, 0, false, dropChance, shopTier);
            }
        }
        //highlight border
        if (borderImage != null)
        {
            // Extract HSV values
            Color.RGBToHSV(borderImage.color, out float h, out float s, out float v);

            // Reduce S keeping H
            v = Mathf.Clamp01(v + 0.25f);
            // Brightness goes up and saturation goes down by 0.25 each, clamped to 0..1. For
            // example, s 0.8 and v 0.6 become s 0.55 and v 0.85.
            s = Mathf.Clamp01(s - 0.25f);

            // Convert back to RGB
            Color newColor = Color.HSVToRGB(h, s, v);
            // The original alpha is kept, so a clear border on an empty slot stays invisible.
            newColor.a = borderImage.color.a;
            borderImage.color = newColor;
        }
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (_isShadow)
        {
            return;
        }
        // The tooltip is hidden even if no item was shown.
        _tooltip.gameObject.SetActive(false);
        //undo highlight border
        if (borderImage != null)
        {
            borderImage.color = _currentColor;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!canCollect) return;
        if (item == null) return;

        if (MainManager.Instance.IsTutorial())
        {
            // The tutorial is told about the click before the purchase or pickup, whether or not
            // that then succeeds.
            TutorialManagerResults.Instance.ButtonClicked("item"); // Item is taken/bought in tutorial
        }

        bool addedSuccessfully = true;
        if (canBuy)
        {
            // Gold is taken first; if the item then cannot be added, the gold is given back.
            if (MainManager.Instance.ReduceGold(price))
            {
                // Artifacts and consumables are added as this same Item. Other types are passed
                // through CreateNewItem with the offer's rarity, and that result is added instead.
                if (item.type.Contains("Artifact") || item.type.Contains("Consumable"))
                {
                    addedSuccessfully = MainManager.Instance.AddNewPlayerItem(item, true, gameObject);
                }
                else
                {
                    Item newItem = ItemHelpers.Instance.CreateNewItem(item, item.rarity);
                    addedSuccessfully = MainManager.Instance.AddNewPlayerItem(newItem, true, gameObject);
                }
                if (!addedSuccessfully)
                {
                    MainManager.Instance.AddGold(price);
                }
            }
            else
            {
                // Not enough gold means nothing is added, so no animation plays and the slot
                // stays.
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
                addedSuccessfully = false;
            }
        }
        else
        {
            // Loot is added to the player here, before the animation.
            addedSuccessfully = MainManager.Instance.AddNewPlayerItem(item, true, gameObject);
        }

        if (addedSuccessfully)
        {
            ImageItem newItem = Instantiate(
                        imageItemPrefab,
                        transform.position,
                        Quaternion.identity
                    );
            Canvas canvas = GetComponentInParent<Canvas>();
            // The flying copy is parented to the nearest Canvas and moved to the end of its
            // children, so it is drawn above the other UI.
            newItem.transform.SetParent(canvas.transform);
            newItem.transform.SetAsLastSibling();
            newItem.UpdateItemSprite(item);

            newItem.FadeUp();
            SoundManager.Instance.PlaySound("equip", false, 0.8f, 1.2f);


        }

        // Shop slots stay, so the same offer can be bought again; loot that could not be added
        // stays too.
        if (canBuy || !addedSuccessfully)
        {
            return; //don't remove item from shop
        }

        // Taken loot is removed from the loot list.
        MainManager.Instance.loot.Remove(item);
        _tooltip.gameObject.SetActive(false);

        // A neighbour is selected before this object is destroyed, so controller focus has
        // somewhere to go. The search order is right, left, down, then up.
        SelectNextSelectable();

        // Destroy this item object
        Destroy(gameObject);
    }
    public override void SymbolClicked()
    {
		// Passes null as the event data, which OnPointerClick never reads.
		OnPointerClick(null);
    }

    void SelectNextSelectable()
    {
        var sa = FindSelectableOnRight();
        if (sa == null) { sa = FindSelectableOnLeft(); }
        if (sa == null) { sa = FindSelectableOnDown(); }
        if (sa == null) { sa = FindSelectableOnUp(); }
        if (sa == null) { return; }
        sa.Select();
    }
}
