using System.Collections.Generic;
using System.Linq;
using Platforms.Ui;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The controller and platform pieces the scene builders put on their objects: focus layers
    /// with button navigation, the gamepad layout, the leaderboard opener, and the title canvas's
    /// mobile reference resolutions and save conflict dialog.
    /// </summary>
    public static class Platform
    {
        /// <summary>
        /// A focus layer over the buttons below window: it selects first (or, with a list of
        /// entries, the first usable of them), remembers the selection, and links its buttons
        /// along direction with wrap-around.
        /// </summary>
        public static NavigationLayer FocusLayer(GameObject window, Selectable first, EDirection direction, params Selectable[] entries)
        {
            NavigationLayer layer = window.AddComponent<NavigationLayer>();
            layer.FirstSelected = first;
            Make.Set(layer, "_rememberLastSelection", true);
            if (entries.Length > 0)
            {
                Make.Set(window.AddComponent<NavigationLayerSelectionHelper>(), "_chooseSelectableOnStart", entries.ToList());
            }
            FixButtonNavigation navigation = window.AddComponent<FixButtonNavigation>();
            Make.Set(navigation, "_direction", direction);
            Make.Set(navigation, "_wrapAround", true);
            return layer;
        }

        /// <summary>
        /// Under the gamepad, moved goes down by offset and controllerHints shows.
        /// </summary>
        public static void GamepadLayout(Transform canvas, Transform moved, Vector3 offset, GameObject controllerHints)
        {
            ControllerUiLayoutOverrider overrider = canvas.gameObject.AddComponent<ControllerUiLayoutOverrider>();
            Make.Set(overrider, "_sceneOverrides", new[]
            {
                new ControllerUiLayoutOverrider.UiLayoutOverrideEntry { Target = moved, Offset = offset, localSpace = true }
            });
            ControllerUiLayoutOverrider.InputDeviceChangeEntry hints = new ControllerUiLayoutOverrider.InputDeviceChangeEntry();
            Make.Set(hints, "_controlScheme", Common.EControlScheme.Gamepad);
            Make.Set(hints, "objectsToDisable", new GameObject[0]);
            Make.Set(hints, "objectsToEnable", new[] { controllerHints });
            Make.Set(overrider, "_inputDeviceOverrides", new[] { hints });
        }

        public static void Leaderboard(Transform canvas, GameObject highscorePanel, GameObject clanBanner)
        {
            LeaderboardHandler handler = canvas.gameObject.AddComponent<LeaderboardHandler>();
            Make.Set(handler, "_highScorePanel", highscorePanel);
            Make.Set(handler, "_clanBannerPanel", clanBanner);
            Make.Button("LeaderboardButton", canvas, handler.OpenLeaderboard, "Leaderboard");
        }

        /// <summary>
        /// The canvas scaler picks its reference by the screen's aspect on a phone; the save
        /// conflict dialog shows the local and the cloud save as two buttons.
        /// </summary>
        public static void MobileCanvas(Transform canvas)
        {
            canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(960f, 540f);
            MobileReferenceResolutionChanger changer = canvas.gameObject.AddComponent<MobileReferenceResolutionChanger>();
            Make.Set(changer, "_mobileReferenceResolutionLargerThanTwo", new Vector2(1056f, 480f));

            MobileSaveGameConflictResolver resolver = Make.Add<MobileSaveGameConflictResolver>("SaveConflictResolver", canvas);
            GameObject dialog = Make.Obj("SaveConflictDialog", resolver.transform, false);
            Make.Set(resolver, "_canvas", dialog);
            Make.Set(resolver, "_mobileSaveGameDisplayLocal", SaveDisplay("LocalSaveButton", dialog.transform, "Local"));
            Make.Set(resolver, "_mobileSaveGameDisplayCloud", SaveDisplay("CloudSaveButton", dialog.transform, "Cloud"));
        }

        private static MobileSaveGameDisplay SaveDisplay(string name, Transform parent, string title)
        {
            MobileSaveGameDisplay display = Make.Add<MobileSaveGameDisplay>(name, parent);
            display.targetGraphic = display.gameObject.AddComponent<Image>();
            Make.Set(display, "_title", (TextMeshProUGUI)Make.Text(name + "Title", display.transform, title));
            Make.Set(display, "_description", (TextMeshProUGUI)Make.Text(name + "Description", display.transform));
            return display;
        }
    }
}
