/*
 * Shows one forge recipe as a row of four item slots: the result first, then the ingredients
 * listed for it in the recipe table. Awake fixes the slot order, and Start makes every slot
 * non-collectable and attaches the shared tooltip. UpdateRecipeEntry fills the slots, and blacks
 * them out when the recipe is locked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ForgeRecipeEntry : MonoBehaviour
{
    public UILootItem resultItem = null;
    public UILootItem ingredientItem1 = null;
    public UILootItem ingredientItem2 = null;
    public UILootItem ingredientItem3 = null;

    /// <summary>
    /// Filled in Awake in the order result, ingredient 1, 2, 3, so index 0 holds the result.
    /// </summary>
    private List<UILootItem> _itemSlots = new List<UILootItem>();

    [HideInInspector] public TooltipItem tooltip;

    private void Awake()
    {
        _itemSlots.Add(resultItem);
        _itemSlots.Add(ingredientItem1);
        _itemSlots.Add(ingredientItem2);
        _itemSlots.Add(ingredientItem3);
    }

    private void Start()
    {
        foreach (UILootItem slot in _itemSlots)
        {
            slot.canCollect = false;
            slot.SetTooltip(tooltip);
        }
    }

    public void UpdateRecipeEntry(string recipeItemName, bool isUnlocked)
    {
        // Entry i of this list feeds slot i, so a recipe may list at most three ingredients. Slots
        // past the list's end keep whatever they showed before.
        List<string> recipeList = new List<string>();

        recipeList.Add(recipeItemName);
        recipeList.AddRange(DwarfDatabase.ForgeRecipeItems[recipeItemName]);

        for (int i = 0; i < recipeList.Count; i++)
        {
            string itemName = recipeList[i];
            Item item = ItemDatabase.Instance.GetItemBase(itemName); //first check for regular items

            if (item == null)
                item = ArtifactDatabase.Instance.GetArtifact(itemName,"normal",false); //then check for artifacts

            item.rarity = "normal";
            _itemSlots[i].UpdateItem(item); //add slot

            if (!isUnlocked)
                _itemSlots[i].SetToShadow(); //set black silhouette
        }
    }
}
