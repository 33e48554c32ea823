/*
 * Builds the inventory hall's UI in code and wires its components to one another. Create registers
 * the element sheet, adds the canvas, then the tooltips, so that their references exist before the
 * panels that need them. Details builds the whole DetailsPopout under the canvas and returns its
 * DetailsScript, which the character panel keeps with the tooltip and the entry template from
 * DwarfEntryPrefab. ItemSlot is shared by the six equipment slots, and the guide, navigation panel
 * and halls map come last.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The inventory hall: the dwarf panel ("CharacterPanel") with an entry for each dwarf of the
    /// field, the details window (DetailsPopout) that an entry opens with its tabs, item slots,
    /// panels, stats and rename popout, the tooltips it uses, the inventory guide, the navigation
    /// panel and the halls map.
    /// </summary>
    public static class InventoryScene
    {
        /// <summary>
        /// Each name becomes an Image child of the dwarf figure, added to its parts list in this
        /// order, so the list's indices follow this array.
        /// </summary>
        private static readonly string[] DwarfParts = { "Body", "Face", "Hair", "Helmet", "Shoulders", "WeaponMainhand", "WeaponOffhand", "Shield" };

        /// <summary>
        /// The canvas is made before anything else because every later object is parented to it or
        /// under it.
        /// </summary>
        public static void Create(Scene scene)
        {
            // The element symbols, in DetailsScript's order: physical, fire, ice, thunder, dark, holy.
            Halls.RegisterSheet("abilities/symbols_elements", 6);

            Transform canvas = Make.Add<Canvas>("InventoryCanvas").transform;

            // Each tooltip is its own object on the canvas with text children made here;
            // tooltipBase is handed to the character panel and tooltipInfo to the details window.
            TooltipBase tooltipBase = Make.Add<TooltipBase>("InventoryTooltipBase", canvas);
            Make.Text("InventoryTooltipBaseText", tooltipBase.transform);
            TooltipItem tooltipItem = Make.Add<TooltipItem>("InventoryTooltipItem", canvas);
            Make.Text("TooltipItemTitle", tooltipItem.transform);
            Make.Text("TooltipItemText", tooltipItem.transform);
            TooltipBaseStats tooltipBaseStats = Make.Add<TooltipBaseStats>("TooltipBaseStats", canvas);
            Make.Text("TooltipBaseStatsText", tooltipBaseStats.transform);
            TooltipInfo tooltipInfo = Make.Add<TooltipInfo>("TooltipInfo", canvas);
            Make.Text("TooltipInfoText", tooltipInfo.transform);

            // All three fields are set right after the panel is added; detailsScript is the popout
            // that Details builds below.
            UIInventoryDwarf characterPanel = Make.Add<UIInventoryDwarf>("CharacterPanel", canvas);
            characterPanel.tooltip = tooltipBase;
            characterPanel.dwarfPrefab = DwarfEntryPrefab();
            characterPanel.detailsScript = Details(canvas, tooltipInfo);

            TutorialManagerInventory tutorial = Make.Add<TutorialManagerInventory>("TutorialManagerInventory");
            // The info panel is created inactive, with its single text child as the guide's
            // message.
            tutorial.infoPanelInventory = Make.Obj("TutorialInfoPanelInventory", canvas, false);
            Make.Text("TutorialInfoTextInventory", tutorial.infoPanelInventory.transform, "Click a dwarf to see the details.");

            // Navigation gets the scene as well as the canvas; the map is added after it, on the
            // same canvas.
            Halls.Navigation(scene, canvas);
            Halls.Map(canvas);
        }

        /// <summary>
        /// The entry template carries an Image and a Button on one object, with the Image as the
        /// button's target graphic and one text child for the label.
        /// </summary>
        private static GameObject DwarfEntryPrefab()
        {
            GameObject prefab = Make.Prefab("InventoryDwarf");
            prefab.AddComponent<Image>();
            prefab.AddComponent<Button>().targetGraphic = prefab.GetComponent<Image>();
            Make.Text("InventoryDwarfText", prefab.transform);
            return prefab;
        }

        /// <summary>
        /// Each field of the DetailsScript is filled from an object made here, so the window is
        /// complete once this returns; the tabs, panels and rename popout are all children of the
        /// popout's own transform.
        /// </summary>
        private static DetailsScript Details(Transform canvas, TooltipInfo tooltipInfo)
        {
            DetailsScript details = Make.Add<DetailsScript>("DetailsPopout", canvas);
            Transform window = details.transform;
            details.tooltipInfo = tooltipInfo;
            // An empty array rather than no array, so the script gets a list with nothing to
            // enable.
            details.ObjectsToEnableOnMobile = new GameObject[0];
            details.dwarfNameTMP = Make.Text("DwarfNameText", window);

            // Previous and next call straight into the script, while Close only deactivates the
            // popout object without calling the script.
            Make.Button("PrevDwarfButton", window, details.PrevDwarf, "<");
            Make.Button("NextDwarfButton", window, details.NextDwarf, ">");
            Make.Button("CloseDetailsButton", window, () => details.gameObject.SetActive(false), "Close");

            // The four tab names match the four panel names below (OverviewPanel,
            // StatusEffectsPanel, DetailsPanel, HistoryPanel); each tab gets its name, an Image
            // kept as buttonImage, and a label showing that name.
            foreach (string tab in new[] { "Overview", "StatusEffects", "Details", "History" })
            {
                DetailsNavigationButton button = Make.Add<DetailsNavigationButton>(tab + "Tab", window);
                button.navigationButtonName = tab;
                button.buttonImage = button.gameObject.AddComponent<Image>();
                Make.Text(tab + "TabText", button.transform, tab);
            }

            // Overview: the figure, the item slots, the profession, the attack and the passives.
            Transform overview = Make.Obj("OverviewPanel", window).transform;
            details.overviewPanel = overview.gameObject;
            details.detailsDwarfBase = Make.Add<DetailsDwarfBase>("DwarfFigure", overview);
            foreach (string part in DwarfParts)
            {
                details.detailsDwarfBase.parts.Add(Make.Image(part, details.detailsDwarfBase.transform));
            }
            // All six slots come from ItemSlot, so each one has an Image on itself and a text
            // child named after it.
            details.detailsMainHand = ItemSlot("MainHandSlot", overview);
            details.detailsHelmet = ItemSlot("HelmetSlot", overview);
            details.detailsShoulders = ItemSlot("ShouldersSlot", overview);
            details.detailsOffHand = ItemSlot("OffHandSlot", overview);
            details.detailsArtifact1 = ItemSlot("Artifact1Slot", overview);
            details.detailsArtifact2 = ItemSlot("Artifact2Slot", overview);
            details.professionTMP = Make.Text("ProfessionText", overview);

            // The symbol's Image is added to its own object, and the element label is its child.
            details.attackElementSymbol = Make.Add<SymbolAttackElement>("AttackElement", overview);
            details.attackElementSymbol.symbolImage = details.attackElementSymbol.gameObject.AddComponent<Image>();
            details.attackElementSymbol.elementText = Make.Text("AttackElementText", details.attackElementSymbol.transform);

            details.panelAutoAttack = Make.Add<PanelAutoAttack>("PanelAutoAttack", overview);
            details.panelAutoAttack.attackNameText = Make.Text("AutoAttackName", details.panelAutoAttack.transform);
            details.panelAutoAttack.formulasText = Make.Text("AutoAttackFormulas", details.panelAutoAttack.transform);
            // The two Formulas buttons each call their own toggle on the script rather than one on
            // the panel.
            Make.Button("AutoAttackFormulasButton", details.panelAutoAttack.transform, details.ToggleAutoAttackFormulas, "Formulas");

            details.panelUltimate = Make.Add<PanelUltimate>("PanelUltimate", overview);
            details.panelUltimate.ultimateNameText = Make.Text("UltimateName", details.panelUltimate.transform);
            details.panelUltimate.formulasText = Make.Text("UltimateFormulas", details.panelUltimate.transform);
            Make.Button("UltimateFormulasButton", details.panelUltimate.transform, details.ToggleUltimateFormulas, "Formulas");

            details.panelPassives = Make.Add<PanelPassives>("PanelPassives", overview);
            details.panelPassives.passivesText = Make.Text("PassivesText", details.panelPassives.transform);

            Transform statusEffects = Make.Obj("StatusEffectsPanel", window).transform;
            details.statusEffectsPanel = statusEffects.gameObject;
            details.panelStatusEffects = Make.Add<PanelStatusEffects>("PanelStatusEffects", statusEffects);
            details.panelStatusEffects.statusEffectsText = Make.Text("StatusEffectsText", details.panelStatusEffects.transform);

            // Details: the main and secondary stats, whose rows are links to their tooltips.
            Transform stats = Make.Obj("DetailsPanel", window).transform;
            details.detailsPanel = stats.gameObject;
            details.mainStatsTitleTMP = Make.Text("MainStatsTitle", stats);
            details.mainStatsTextTMP = Make.Text("MainStatsText", stats);
            details.secondaryStatsTitleTMP = Make.Text("SecondaryStatsTitle", stats);
            details.secondaryStatsTextTMP = Make.Text("SecondaryStatsText", stats);

            // History: the battle stats and the growth.
            Transform history = Make.Obj("HistoryPanel", window).transform;
            details.historyPanel = history.gameObject;
            details.battleStatsTitleTMP = Make.Text("BattleStatsTitle", history);
            details.battleStatsTextTMP = Make.Text("BattleStatsText", history);
            details.growthStatTitleTMP = Make.Text("GrowthStatsTitle", history);
            details.growthStatTextTMP = Make.Text("GrowthStatsText", history);

            // Renaming: the button opens the popout and marks the player as typing.
            details.renamePopout = Make.Obj("RenamePopout", window, false);
            // The popout is activated first, then OpenNewNameWindow runs, so the window is already
            // showing when the script acts.
            Make.Button("RenameButton", window, () =>
            {
                details.renamePopout.SetActive(true);
                details.OpenNewNameWindow();
            }, "Rename");
            TMP_InputField input = Make.Add<TMP_InputField>("RenameInput", details.renamePopout.transform);
            input.textComponent = Make.Text("RenameInputText", input.transform);
            // onEndEdit passes the field's final text to ReadStringNameInput once editing ends,
            // not on each keystroke.
            input.onEndEdit.AddListener(details.ReadStringNameInput);
            // The OK button is both wired to NewNameOK and stored as SelectionAfterAccept.
            details.SelectionAfterAccept = Make.Button("RenameOKButton", details.renamePopout.transform, details.NewNameOK, "OK");
            Make.Button("RenameCancelButton", details.renamePopout.transform, details.NewNameCancel, "Cancel");
            return details;
        }

        /// <summary>
        /// For example "HelmetSlot" gives a slot object with its own Image and a child text
        /// "HelmetSlotText".
        /// </summary>
        private static DetailsSingleItem ItemSlot(string name, Transform parent)
        {
            DetailsSingleItem slot = Make.Add<DetailsSingleItem>(name, parent);
            slot.itemImage = slot.gameObject.AddComponent<Image>();
            slot.itemText = Make.Text(name + "Text", slot.transform);
            return slot;
        }
    }
}
