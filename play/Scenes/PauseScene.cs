/*
 * Builds the pause menu's canvas in code around a SettingsWindow, whose fields are filled with the
 * objects made here. Create makes the two volume sliders through Slider and one labelled button
 * per setting through Setting, each wired to the matching Change method. It then sets up the
 * language objects, the save button and a controller focus layer, adds the pause tooltip with its
 * info icons, and finally the navigation panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The pause scene (the menu): the settings window with a button for each setting it changes,
    /// the music and sound sliders, the save button, the help icons of the pause menu tooltip, and
    /// the navigation panel back to the halls.
    /// </summary>
    public static class PauseScene
    {
        /// <summary>
        /// The SettingsWindow is made before its children, because every slider, label and button
        /// is parented to its transform.
        /// </summary>
        public static void Create(Scene scene)
        {
            Transform canvas = Make.Add<Canvas>("PauseCanvas").transform;

            SettingsWindow settings = Make.Add<SettingsWindow>("SettingsWindow", canvas);
            Transform window = settings.transform;
            // Each slider's value text is a separate object next to it; the slider only reports
            // changes through the callback.
            settings.volumeMusicSlider = Slider("MusicSlider", window, settings.ChangeMusicVolume);
            settings.musicValue = Make.Text("MusicValue", window);
            settings.volumeSoundSlider = Slider("SoundSlider", window, settings.ChangeSoundVolume);
            settings.soundValue = Make.Text("SoundValue", window);

            // Setting returns the label inside the button, and that label is stored in the
            // window's field for the setting, so "VSync" gives a "VSyncButton" whose child
            // "VSyncText" becomes vsyncText.
            settings.autosellText = Setting("Autosell", window, settings.ChangeAutosell);
            settings.eventPromptText = Setting("EventPrompt", window, settings.ChangeEventPrompt);
            settings.battlePreparationText = Setting("BattlePreparation", window, settings.ChangeBattlePreparation);
            settings.vsyncText = Setting("VSync", window, settings.ChangeVSync);
            settings.showDmgText = Setting("ShowDmg", window, settings.ChangeShowDmg);
            settings.showHPText = Setting("ShowHP", window, settings.ChangeShowHP);
            settings.showTutorialText = Setting("ShowTutorial", window, settings.ChangeShowTutorial);
            settings.leaderboardsText = Setting("Leaderboards", window, settings.ChangeLeaderboards);
            settings.screenShakeText = Setting("ScreenShake", window, settings.ChangeScreenShake);
            settings.rumbleText = Setting("Rumble", window, settings.ChangeRumble);
            settings.controllerDetectText = Setting("ControllerDetection", window, settings.ChangeControllerDetection);
            settings.showItemDetailsText = Setting("ShowItemDetails", window, settings.ChangeShowItemDetails);
            settings.menuSoundsText = Setting("MenuSounds", window, settings.ChangeMenuSounds);
            settings.effectDetailsText = Setting("EffectDetails", window, settings.ChangeEffectDetails);
            settings.visualCuesText = Setting("VisualCues", window, settings.ChangeVisualCues);
            settings.enablePetText = Setting("EnablePet", window, settings.ChangeEnablePet);
            settings.petColorText = Setting("PetColor", window, settings.ChangePetColor);
            settings.enableBeardsText = Setting("EnableBeards", window, settings.ChangeEnableBeards);
            settings.enablePlaylistModeText = Setting("EnablePlaylistMode", window, settings.ChangeEnablePlaylistMode);
            settings.cursorSizeText = Setting("CursorSize", window, settings.ChangeCursorSize);
            settings.cursorColorText = Setting("CursorColor", window, settings.ChangeCursorColor);
            settings.fpsText = Setting("Fps", window, settings.ChangeFPS);
            settings.resolutionText = Setting("Resolution", window, settings.ChangeResolution);
            settings.displayText = Setting("Display", window, settings.ChangeDisplay);

            // Outside the title scene the language is shown, not changed.
            settings.languageSetting = Make.Obj("LanguageSetting", window);
            // Both language objects are created active here.
            settings.languageFixedSetting = Make.Obj("LanguageFixedSetting", window);
            Make.Button("SaveSettingsButton", window, settings.SavePlayerSettings, "Save");
            // The layer has no fixed first selection and links buttons downward with wrap-around;
            // its start choice is the first usable of a Button added to the language setting here
            // and the music slider.
            Platform.FocusLayer(settings.gameObject, null, EDirection.Down, settings.languageSetting.AddComponent<Button>(), settings.volumeMusicSlider);

            // One tooltip object is shared by all four info icons, each giving its own method to
            // fill it.
            TooltipPauseMenu tooltip = Make.Add<TooltipPauseMenu>("TooltipPauseMenu", canvas);
            Make.Text("TooltipPauseMenuText", tooltip.transform);
            Halls.InfoIcon("ModeInfoIcon", window, tooltip.GenerateModeTooltip, tooltip);
            Halls.InfoIcon("AutosellInfoIcon", window, tooltip.GenerateAutosellTooltip, tooltip);
            Halls.InfoIcon("EventPromptInfoIcon", window, tooltip.GenerateEventPromptTooltip, tooltip);
            Halls.InfoIcon("BattlePreparationInfoIcon", window, tooltip.GenerateBattlePreparationTooltip, tooltip);

            Halls.Navigation(scene, canvas);
        }

        /// <summary>
        /// The listener drops the slider's value and calls onChange with no arguments.
        /// </summary>
        private static Slider Slider(string name, Transform parent, UnityEngine.Events.UnityAction onChange)
        {
            Slider slider = Make.Add<Slider>(name, parent);
            slider.onValueChanged.AddListener(value => onChange());
            return slider;
        }

        // A setting's button, whose label shows the setting's value.
        private static TMP_Text Setting(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
        {
            // The button is named name plus "Button", and the returned text is its child, so the
            // button's label is the setting's text.
            Button button = Make.Button(name + "Button", parent, onClick);
            return Make.Text(name + "Text", button.transform);
        }
    }
}
