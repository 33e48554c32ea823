using System;
using Platforms.Ui.TouchNavigation;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The parts the event scene and the halls share: the navigation panel with its hall symbols
    /// and their tooltip, and the halls map that the halls key opens.
    /// </summary>
    public static class Halls
    {
        // The highest index NavigationPanel.NAVIGATION_SPRITE_NUM uses in the icon sheet.
        private const int NAVIGATION_ICON_COUNT = 25;

        /// <summary>
        /// The panel makes its symbols when it wakes; each symbol's object is then named after its
        /// option and "Tab" (BattleCardsTab, InventoryTab …), as the typed commands find it.
        /// </summary>
        public static NavigationPanel Navigation(Scene scene, Transform canvas, RerollButton rerollButton = null)
        {
            RegisterSheet("icons_ui/icons_ui", NAVIGATION_ICON_COUNT);

            TooltipInfoNavigation tooltip = Make.Add<TooltipInfoNavigation>("TooltipInfoNavigation", canvas);
            Make.Text("TooltipInfoNavigationText", tooltip.transform);

            NavigationPanel panel = Make.Add<NavigationPanel>("NavigationPanel", canvas);
            panel.tooltip = tooltip;
            panel.rerollButton = rerollButton;
            panel.symbolPrefab = SymbolPrefab();

            Action<Scene, LoadSceneMode> nameSymbols = null;
            nameSymbols = (loaded, mode) =>
            {
                if (loaded != scene)
                {
                    return;
                }
                SceneManager.sceneLoaded -= nameSymbols;
                bool phone = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
                foreach (UISymbolNavigation symbol in panel.GetComponentsInChildren<UISymbolNavigation>(true))
                {
                    symbol.name = symbol.navigationOption + "Tab";
                    // A phone hides the panel and changes halls with touch icons, one a symbol.
                    if (phone)
                    {
                        Make.Add<TouchIcon>(symbol.navigationOption + "TouchIcon", canvas).navigationOption = symbol.navigationOption;
                    }
                }
            };
            SceneManager.sceneLoaded += nameSymbols;
            return panel;
        }

        private static GameObject SymbolPrefab()
        {
            GameObject prefab = Make.Prefab("NavigationSymbol");
            UISymbolNavigation symbol = Make.Add<UISymbolNavigation>("Symbol", prefab.transform);
            symbol.symbolImage = symbol.gameObject.AddComponent<Image>();
            symbol.targetGraphic = symbol.symbolImage;
            symbol.hotkeyText = Make.Text("SymbolHotkey", symbol.transform);
            return prefab;
        }

        /// <summary>
        /// The halls map: a container that the halls key toggles, and the map with a button for
        /// each hall, the menu and the entrance (back to the event scene).
        /// </summary>
        public static MapContainer Map(Transform canvas)
        {
            MapContainer container = Make.Add<MapContainer>("MapContainer", canvas);
            GameObject map = Make.Obj("Map", container.transform, false);
            map.AddComponent<CanvasGroup>();
            map.AddComponent<ObjectFadeInOutAnimations>();
            MapFunctions functions = map.AddComponent<MapFunctions>();
            container.mapObject = map;

            functions.inventoryButtonText = MapButton("MapInventoryButton", "Inventory", map.transform, functions.ButtonInventory);
            functions.forgeButtonText = MapButton("MapForgeButton", "Forge", map.transform, functions.ButtonForge);
            functions.storageButtonText = MapButton("MapStorageButton", "Storage", map.transform, functions.ButtonStorage);
            functions.tavernButtonText = MapButton("MapTavernButton", "Tavern", map.transform, functions.ButtonTavern);
            functions.formationButtonText = MapButton("MapFormationButton", "Formation", map.transform, functions.ButtonFormation);
            functions.skillsButtonText = MapButton("MapSkillsButton", "Skills", map.transform, functions.ButtonSkills);
            functions.menuButtonText = MapButton("MapMenuButton", "Menu", map.transform, functions.ButtonMenu);
            MapButton("MapEntranceButton", "Entrance", map.transform, functions.ButtonEntrance);
            return container;
        }

        private static TMP_Text MapButton(string name, string label, Transform map, UnityEngine.Events.UnityAction onClick)
        {
            Button button = Make.Button(name, map, onClick);
            return Make.Text(name + "Text", button.transform, label);
        }

        /// <summary>
        /// A sprite sheet that the code indexes: count blank sprites under path/, in order.
        /// </summary>
        public static void RegisterSheet(string path, int count)
        {
            if (Resources.LoadAll<Sprite>(path).Length >= count)
            {
                return;
            }
            for (int i = 0; i < count; i++)
            {
                Sprite sprite = Resources.Load<Sprite>(path + "_" + i);
                Runtime.RegisterResource(path + "/" + i, sprite);
            }
        }

        public static void AddTrigger(GameObject target, EventTriggerType eventType, UnityEngine.Events.UnityAction action)
        {
            EventTrigger trigger = target.GetComponent<EventTrigger>() ?? target.AddComponent<EventTrigger>();
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = eventType };
            entry.callback.AddListener(data => action());
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// An info icon whose hover shows a tooltip and whose leave hides it.
        /// </summary>
        public static void InfoIcon(string name, Transform parent, UnityEngine.Events.UnityAction show, BaseTooltip tooltip)
        {
            Tooltip(Make.Image(name, parent).gameObject, show, tooltip);
        }

        // Pointing at the target shows the tooltip, leaving hides it.
        public static void Tooltip(GameObject target, UnityEngine.Events.UnityAction show, BaseTooltip tooltip)
        {
            AddTrigger(target, EventTriggerType.PointerEnter, show);
            AddTrigger(target, EventTriggerType.PointerExit, () => tooltip.gameObject.SetActive(false));
        }
    }
}
