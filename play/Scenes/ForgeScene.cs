/*
 * Builds the forge hall's interface in code and hands each part to a ForgeManager. Create makes
 * the canvas and manager first, then the tooltips, because the hammer and every icon need the
 * shared tooltip. After that it builds the two item storages, the hammer, the modifier card, the
 * icons with their popouts, and finally the navigation panel. The private helpers each build one
 * kind of part and return its component, so Create can fill in the fields specific to that type.
 */
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The forge hall, opened over the event scene: the clan's inventory as slots, the forge with
    /// the placed items, the hammer with its cost and outline, the modifier card with its gem and
    /// lock, the clan's mythril ore, the cancel, close, recipe, help and animation icons with the recipe
    /// and help popouts, the hall's tooltips and the navigation panel.
    /// </summary>
    public static class ForgeScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Make.Add<Canvas>("ForgeCanvas").transform;
            ForgeManager forgeManager = Make.Add<ForgeManager>("ForgeManager");

            // The plain tooltip comes first because the hammer and every icon built later receive
            // this same instance.
            TooltipBase tooltip = Make.Add<TooltipBase>("ForgeTooltip", canvas);
            Make.Text("ForgeTooltipText", tooltip.transform);
            // The item tooltip gets two text children, title then body, and only this tooltip is
            // handed to the manager.
            TooltipItem tooltipItem = Make.Add<TooltipItem>("ForgeTooltipItem", canvas);
            Make.Text("TooltipItemTitle", tooltipItem.transform);
            Make.Text("TooltipItemText", tooltipItem.transform);
            forgeManager.tooltipItem = tooltipItem;
            TooltipInfoForge tooltipInfoForge = Make.Add<TooltipInfoForge>("ForgeTooltipInfoForge", canvas);
            Make.Text("ForgeTooltipInfoForgeText", tooltipInfoForge.transform);

            // The inventory and the forge show their items in the same slots.
            TargetAreaUIItemStorage slotPrefab = SlotPrefab();
            // Both storages share one slot prefab object and differ only in their object name and
            // slot name.
            forgeManager.uIInventoryStorage = Storage("ForgeInventory", "InventorySlot", canvas, slotPrefab);
            forgeManager.forgeStorage = Storage("Forge", "ForgeSlot", canvas, slotPrefab);

            forgeManager.mythrilPanel = Make.Obj("MythrilPanel", canvas).transform;
            // The mythril ore uses the event scene's prefab instead of building a separate one for
            // this hall.
            forgeManager.mythrilPrefab = EventScene.MythrilPrefab();
            forgeManager.tooltipInfoForge = tooltipInfoForge;

            // The hammer takes the first text below it as its cost.
            HammerButtonForge hammer = Make.Add<HammerButtonForge>("HammerButton", canvas);
            // The hammer's Image, added on its own object, becomes its target graphic, as Icon
            // does for the other buttons.
            hammer.targetGraphic = hammer.gameObject.AddComponent<Image>();
            hammer.tooltip = tooltip;
            Make.Text("HammerCostText", hammer.transform);
            // The outline image is a child of the hammer, and the UISymbol added to the hammer
            // holds it.
            hammer.gameObject.AddComponent<UISymbol>().outline = Make.Image("HammerOutline", hammer.transform);
            forgeManager.hammerButton = hammer;

            ModifierCard card = Make.Add<ModifierCard>("ModifierCard", canvas);
            card.modifierText = Make.Text("ModifierText", card.transform);
            // Both lock sprites are loaded from Resources paths; a path with no sprite gives null
            // here.
            card.lockedSprite = Resources.Load<Sprite>("icons_ui/lock_closed");
            card.unlockedSprite = Resources.Load<Sprite>("icons_ui/lock_open");
            Icon<IconGemForge>("GemButton", card.transform, tooltip);
            // The card's lockImage is the same Image that Icon set as the lock button's target
            // graphic.
            card.lockImage = Icon<IconLockForge>("LockButton", card.transform, tooltip).GetComponent<Image>();
            forgeManager.modifierCard = card;

            Icon<IconCancelForge>("CancelButton", canvas, tooltip);
            Icon<IconGemClose>("CloseButton", canvas, tooltip);

            IconForgeAnimations animations = Icon<IconForgeAnimations>("ForgeAnimationsButton", canvas, tooltip);
            animations.spriteAnimationOn = Resources.Load<Sprite>("icons_ui/forge_animation_on");
            animations.spriteAnimationOff = Resources.Load<Sprite>("icons_ui/forge_animation_off");

            HelpButtonForge help = Icon<HelpButtonForge>("HelpButton", canvas, tooltip);
            help.helpPopout = HelpPopout(canvas);

            IconRecipesForge recipes = Icon<IconRecipesForge>("RecipesButton", canvas, tooltip);
            recipes.recipesPopout = RecipesPopout(canvas, forgeManager);

            // Navigation runs last and only registers a sceneLoaded handler, so the symbols are
            // named once this scene has finished loading.
            Halls.Navigation(scene, canvas);
        }

        /// <summary>
        /// Gives any IconButton type an Image as its target graphic and the shared tooltip, then
        /// returns the typed component so the caller can set its own fields.
        /// </summary>
        private static T Icon<T>(string name, Transform parent, TooltipBase tooltip) where T : IconButton
        {
            T icon = Make.Add<T>(name, parent);
            icon.targetGraphic = icon.gameObject.AddComponent<Image>();
            icon.tooltip = tooltip;
            return icon;
        }

        /// <summary>
        /// The slot parent is the storage's own transform, so slots are created as its children.
        /// </summary>
        private static UIInventoryStorage Storage(string name, string slotName, Transform parent, TargetAreaUIItemStorage slotPrefab)
        {
            UIInventoryStorage storage = Make.Add<UIInventoryStorage>(name, parent);
            storage.slotPrefab = slotPrefab;
            storage.slotParent = storage.transform;
            storage.slotName = slotName;
            return storage;
        }

        /// <summary>
        /// Builds the prefab once per Create; the prefab has an Image target graphic plus icon,
        /// title and rarity children.
        /// </summary>
        private static TargetAreaUIItemStorage SlotPrefab()
        {
            GameObject prefab = Make.Prefab("ItemSlot");
            TargetAreaUIItemStorage slot = prefab.AddComponent<TargetAreaUIItemStorage>();
            slot.targetGraphic = prefab.AddComponent<Image>();
            slot.itemImage = Make.Image("ItemIcon", prefab.transform);
            slot.titleText = Make.Text("ItemTitle", prefab.transform);
            slot.rarityText = Make.Text("ItemRarity", prefab.transform);
            return slot;
        }

        /// <summary>
        /// Every popout gets a CanvasGroup, fade animations and CloseableWindow, so the help and
        /// recipe popouts share the same fade and close behaviour.
        /// </summary>
        private static GameObject Popout(string name, Transform parent)
        {
            GameObject popout = Make.Obj(name, parent, false);
            popout.AddComponent<CanvasGroup>();
            popout.AddComponent<ObjectFadeInOutAnimations>();
            popout.AddComponent<CloseableWindow>();
            return popout;
        }

        // The recipe book: one entry per recipe, the result and then up to three ingredients. It is
        // open when the hall starts, so ForgeManager fills it before closing it.
        private static GameObject RecipesPopout(Transform parent, ForgeManager forgeManager)
        {
            // The loot sprites are registered before any recipe slot is created.
            ResultScene.RegisterLootSprites();
            GameObject popout = Popout("RecipesPopout", parent);
            // The popout is made active here, as the comment above requires, so ForgeManager finds
            // it open.
            popout.SetActive(true);
            forgeManager.recipesPopout = popout;
            // Counting from 1 through Count names the entries Recipe1 to RecipeN. With three
            // recipes, that is three entries with four slots each, twelve slots in all. With no
            // recipes, no entries are made.
            for (int i = 1; i <= DwarfDatabase.ForgeRecipeItems.Count; i++)
            {
                ForgeRecipeEntry entry = Make.Add<ForgeRecipeEntry>("Recipe" + i, popout.transform);
                entry.resultItem = RecipeSlot("Recipe" + i + "Result", entry.transform);
                entry.ingredientItem1 = RecipeSlot("Recipe" + i + "Ingredient1", entry.transform);
                entry.ingredientItem2 = RecipeSlot("Recipe" + i + "Ingredient2", entry.transform);
                entry.ingredientItem3 = RecipeSlot("Recipe" + i + "Ingredient3", entry.transform);
                forgeManager.recipeEntries.Add(entry);
            }
            return popout;
        }

        /// <summary>
        /// The icon child's name is the slot's name plus "Icon", for example
        /// Recipe2Ingredient1Icon.
        /// </summary>
        private static UILootItem RecipeSlot(string name, Transform parent)
        {
            UILootItem slot = Make.Add<UILootItem>(name, parent);
            slot.targetGraphic = slot.gameObject.AddComponent<Image>();
            slot.spriteImage = Make.Image(name + "Icon", slot.transform);
            return slot;
        }

        // The guide's three pages, turned with its buttons.
        private static GameObject HelpPopout(Transform parent)
        {
            GameObject popout = Popout("HelpPopout", parent);
            InstructionInfo info = popout.AddComponent<InstructionInfo>();
            info.titleText = Make.Text("HelpTitle", popout.transform);
            info.infoText = Make.Text("HelpText", popout.transform);
            // The three buttons call InstructionInfo's own methods, so page turning stays inside
            // that component.
            Make.Button("HelpPrevButton", popout.transform, info.ButtonPrev, "<");
            Make.Button("HelpNextButton", popout.transform, info.ButtonNext, ">");
            Make.Button("HelpOkButton", popout.transform, info.ButtonOk, "Ok");
            return popout;
        }
    }
}
