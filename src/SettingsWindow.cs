/*
 * Runs the settings panel: it reads player settings from SaveDataManager, changes them through
 * SaveDataManager's switch methods and redraws each option's label, most of them by using the
 * stored value as a key into the "Main Menu" localization table. Start loads the saved volumes
 * into the sliders, picks which language control to show from whether the title scene is loaded,
 * then refreshes every label. A resolution picked in ChangeResolution is only held in
 * _resolutionWidth and _resolutionHeight and reaches the screen when SavePlayerSettings runs,
 * while the display mode switches at once. Update polls the fullscreen flag so the labels follow
 * display changes made outside this window.
 */
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Steamworks;
using UnityEngine.Localization;

public class SettingsWindow : MonoBehaviour
{
  /// <summary>
  /// Each label shows the current value of one player setting; UpdateAllOptionTexts fills them all,
  /// and the matching Change method refreshes one after a toggle.
  /// </summary>
  public TMP_Text autosellText;
  public TMP_Text showDmgText;
  public TMP_Text showHPText;
  public TMP_Text screenShakeText;
  public TMP_Text displayText;
  public TMP_Text showItemDetailsText;
  public TMP_Text menuSoundsText;
  public TMP_Text effectDetailsText;
  public TMP_Text resolutionText;
  public TMP_Text musicValue;
  public TMP_Text soundValue;
  public TMP_Text eventPromptText;
  public TMP_Text vsyncText;
  public TMP_Text showTutorialText;
  public TMP_Text leaderboardsText;
  public TMP_Text battlePreparationText;
  public TMP_Text visualCuesText;
  public TMP_Text cursorSizeText;
  public TMP_Text cursorColorText;
  public TMP_Text fpsText;
  public TMP_Text rumbleText;
  public TMP_Text controllerDetectText;
  public TMP_Text enablePetText;
  public TMP_Text enableBeardsText;
  public TMP_Text enablePlaylistModeText;
  public TMP_Text petColorText;

  /// <summary>
  /// Slider values are shown as value times 100 rounded to a whole number, so 0.257 shows 26.
  /// </summary>
  public Slider volumeMusicSlider;
  public Slider volumeSoundSlider;

  /// <summary>
  /// Only one of these two is active at a time; Start chooses which.
  /// </summary>
  public GameObject languageFixedSetting;
  public GameObject languageSetting;

  /// <summary>
  /// Fullscreen state last drawn by CheckDisplayText; Update compares it with Screen.fullScreen to
  /// spot display changes.
  /// </summary>
  private bool _isFullScreen = false;
  /// <summary>
  /// Pending resolution, copied from the real screen size by CheckDisplayText and applied to the
  /// screen only in SavePlayerSettings.
  /// </summary>
  private int _resolutionWidth = 0;
  private int _resolutionHeight = 0;

  /// <summary>
  /// Maps each selectable width to its height; every key must also be in _resolutionWidthList, and
  /// CheckDisplayText adds the current screen size to both when its width is missing.
  /// </summary>
  private Dictionary<int, int> _resolutions = new Dictionary<int, int>()
  {
    { 960, 540},
    { 1280, 720},
    { 1920, 1080},
    { 2560, 1440},
    { 3840, 2160}
  };
  /// <summary>
  /// Cycle order for ChangeResolution; a width added by CheckDisplayText goes to the end, so a
  /// 1600-wide window makes the cycle run 3840, 1600, 960.
  /// </summary>
  private List<int> _resolutionWidthList = new List<int>()
  {
    960,
    1280,
    1920,
    2560,
    3840
  };

  private void Start()
  {
    // The sliders take the stored volumes first so the two Change calls below save and apply those
    // same values rather than the sliders' defaults.
    volumeMusicSlider.value = SaveDataManager.Instance.playerSettings.volumeMusic;
    volumeSoundSlider.value = SaveDataManager.Instance.playerSettings.volumeSound;

    ChangeMusicVolume();
    ChangeSoundVolume();

    // Outside the title scene the language cannot be changed, so the fixed display replaces the
    // selector.
    if (!SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
    {
      // Not at the title screen, so use language that cannot be changed
      languageFixedSetting.SetActive(true);
      languageSetting.SetActive(false);
    } else
    {
      // At the title screen, can use language to change
      languageFixedSetting.SetActive(false);
      languageSetting.SetActive(true);
    }

    UpdateAllOptionTexts();
  }

  /// <summary>
  /// Snaps volumes under 0.005 to zero and shows the localized "off", otherwise shows the
  /// percentage; it then stores the value, sets the music volume and starts or stops music
  /// playback.
  /// </summary>
  public void ChangeMusicVolume()
  {
    // Below this a nonzero volume would print as 0, so it is forced to exactly zero to match the
    // "off" label and the playback check below.
    if (volumeMusicSlider.value < 0.005f)
    {
      volumeMusicSlider.value = 0.0f;
      musicValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
    }
    else
    {
      musicValue.text = (volumeMusicSlider.value * 100f).ToString("0");
    }
    SaveDataManager.Instance.playerSettings.volumeMusic = volumeMusicSlider.value;
    SoundManager.Instance.SetMusicVolume(volumeMusicSlider.value);
    // Music is stopped at zero volume rather than left playing silently, and restarted as soon as
    // the slider rises above zero.
    if (volumeMusicSlider.value > 0)
    {
      SoundManager.Instance.PlayMusic(true);
    }
    else
    {
      SoundManager.Instance.PlayMusic(false);
    }
    
  }

  /// <summary>
  /// Same snapping and saving as ChangeMusicVolume, but for sound effects, with no playback to
  /// start or stop.
  /// </summary>
  public void ChangeSoundVolume()
  {
    if (volumeSoundSlider.value < 0.005f)
    {
      volumeSoundSlider.value = 0.0f;
      soundValue.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "off");
    }
    else
    {
      soundValue.text = (volumeSoundSlider.value * 100f).ToString("0");
    }
    SaveDataManager.Instance.playerSettings.volumeSound = volumeSoundSlider.value;
    SoundManager.Instance.SetSoundVolume(volumeSoundSlider.value);
  }

  /// <summary>
  /// The toggle methods already write into playerSettings; this applies the pending resolution,
  /// keeping the current fullscreen mode, and then saves the settings.
  /// </summary>
  public void SavePlayerSettings()
  {

    Debug.Log("Saving Player Settings...");
    Screen.SetResolution(_resolutionWidth, _resolutionHeight, Screen.fullScreen);

    SaveDataManager.Instance.SavePlayerSettings(false);
  }

  /// <summary>
  /// Each toggle follows one pattern: SaveDataManager advances the setting, then the new stored
  /// value is used as the localization key for the label, so every value a setting can take must
  /// exist as a key in the "Main Menu" table.
  /// </summary>
  public void ChangeAutosell()
  {
    SaveDataManager.Instance.AutosellOnOff();
    autosellText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.autosell);
  }

  public void ChangeVisualCues()
  {
    SaveDataManager.Instance.VisualCuesOnOff();
    visualCuesText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.visualCues);
  }

  public void ChangeEffectDetails()
  {
    SaveDataManager.Instance.SwitchEffectDetails();
    effectDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.effectDetails);
  }

  /// <summary>
  /// The cursor is re-applied at once so the new size is visible without waiting for another cursor
  /// change.
  /// </summary>
  public void ChangeCursorSize()
  {
    SaveDataManager.Instance.SwitchCursorSize();
    cursorSizeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.cursorSize);
    // Update the cursor
    CursorManager.Instance.SetNormalCursor();
  }

  public void ChangeCursorColor()
  {
    SaveDataManager.Instance.SwitchCursorColor();
    // The label is a TextMeshPro mark highlight in the stored colour; the six characters only give
    // the highlight its width.
    cursorColorText.text = "<mark=" + SaveDataManager.Instance.playerSettings.cursorColor + ">######</mark>";
    // Update the cursor
    CursorManager.Instance.SetNormalCursor();
  }

  public void ChangeFPS()
  {
    SaveDataManager.Instance.SwitchFPS();
    fpsText.text = SaveDataManager.Instance.playerSettings.fps.ToString();
    // The frame rate cap takes effect immediately, not on save.
    Application.targetFrameRate = SaveDataManager.Instance.playerSettings.fps;
  }

  /// <summary>
  /// Advances the pending resolution to the next width in the list, wrapping to the first; 1920
  /// gives index 2, then 3, so 2560 x 1440, and 3840 gives index 4, then 5, which wraps to 960 x
  /// 540. A width not in the map starts from -1 and so also lands on the first entry.
  /// </summary>
  public void ChangeResolution()
  {
    int currentWidthIndex = -1;
    if (_resolutions.ContainsKey(_resolutionWidth))
    {
      currentWidthIndex = _resolutionWidthList.IndexOf(_resolutionWidth);
    }
    currentWidthIndex++;
    if (currentWidthIndex >= _resolutionWidthList.Count)
    {
      currentWidthIndex = 0;
    }
    _resolutionWidth = _resolutionWidthList[currentWidthIndex];
    _resolutionHeight = _resolutions[_resolutionWidth];

    resolutionText.text = _resolutionWidth.ToString() + " x " + _resolutionHeight.ToString();
  }

  public void ChangeEventPrompt()
  {
    SaveDataManager.Instance.EventPromptOnOff();
    eventPromptText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.eventPrompt);
  }

  public void ChangeBattlePreparation()
  {
    SaveDataManager.Instance.BattlePreparationOnOff();
    battlePreparationText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.battlePreparation);
  }

  public void ChangeVSync()
  {
    SaveDataManager.Instance.VSyncOnOff();
    vsyncText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.vsync);

    // MainManager applies the new VSync value straight away.
    MainManager.Instance.CheckVSync();
  }

  public void ChangeShowDmg() 
  {
    SaveDataManager.Instance.SwitchShowDmg();
    showDmgText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showDmg);
  }

  public void ChangeShowTutorial()
  {
    SaveDataManager.Instance.ShowTutorialOnOff();
    showTutorialText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showTutorial);
  }

  public void ChangeLeaderboards()
  {
    SaveDataManager.Instance.LeaderboardsOnOff();
    leaderboardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.leaderboards);
  }

  public void ChangeShowHP()
  {
    SaveDataManager.Instance.HealthbarsOnOff();
    showHPText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.healthbars);
  }

  public void ChangeShowItemDetails()
  {
    SaveDataManager.Instance.ShowItemDetailsOnOff();
    showItemDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showItemDetails);
  }

  public void ChangeMenuSounds()
  {
    SaveDataManager.Instance.MenuSoundsOnOff();
    menuSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.menuSounds);
  }

  public void ChangeScreenShake()
  {
    SaveDataManager.Instance.ScreenShakeOnOff();
    screenShakeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.screenShake);
  }

  public void ChangeRumble()
  {
    SaveDataManager.Instance.ControllerRumbleOnOff();
    rumbleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.controllerRumble);
  }

  public void ChangeControllerDetection()
  {
    SaveDataManager.Instance.ControllerDetectionOnOff();
    controllerDetectText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.detectController);
  }

  public void ChangeEnablePet()
  {
    SaveDataManager.Instance.EnablePetOnOff();
    enablePetText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePet);
  }

  public void ChangeEnableBeards()
  {
    SaveDataManager.Instance.EnableBeardsOnOff();
    enableBeardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enableBeards);
  }

  public void ChangeEnablePlaylistMode()
  {
    SaveDataManager.Instance.EnablePlaylistModeOnOff();
    enablePlaylistModeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePlaylistMode);
  }

  public void ChangePetColor()
  {
    SaveDataManager.Instance.SwitchWyvernHatchlingColor();
    // The label is built from the stored colour after the switch, not from the one shown before.
    petColorText.text = GetPetColorString(SaveDataManager.Instance.playerSettings.wyvernHatchlingColor);
  }

  /// <summary>
  /// Flips between fullscreen and windowed at Screen.currentResolution, so a resolution picked but
  /// not yet saved is not applied here.
  /// </summary>
  public void ChangeDisplay()
  {
    bool fullScreen;
    if (Screen.fullScreen)
    {
      fullScreen = false;
    } else
    {
      fullScreen = true;
    }
    Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, fullScreen);

    // If Screen.fullScreen still holds the old mode here, Update redraws the labels once it
    // differs from _isFullScreen.
    CheckDisplayText();
  }

  /// <summary>
  /// Redraws every option label from playerSettings; it also runs CheckDisplayText, which resets
  /// the pending resolution to the real screen size and so drops an unsaved pick.
  /// </summary>
  public void UpdateAllOptionTexts()
  {
    Mode currentMode = SaveDataManager.Instance.playerSettings.mode;
    // If the title scene is not loaded, we need to load the mode that will be set once the game begins
    if (!SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded)
    {
      SaveDataManager.Instance.GetModeForClan();
    }
    autosellText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.autosell);


    showDmgText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showDmg);
    showHPText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.healthbars);
    screenShakeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.screenShake);

    eventPromptText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.eventPrompt);
    vsyncText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.vsync);
    showTutorialText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showTutorial);
    leaderboardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.leaderboards);
    battlePreparationText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.battlePreparation);
    effectDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.effectDetails);
    showItemDetailsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.showItemDetails);
    menuSoundsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.menuSounds);
    visualCuesText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.visualCues);
    cursorSizeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.cursorSize);
    cursorColorText.text = "<mark=" + SaveDataManager.Instance.playerSettings.cursorColor + ">######</mark>";

    rumbleText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.controllerRumble);
    controllerDetectText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.detectController);

    enablePetText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePet);
    petColorText.text = GetPetColorString(SaveDataManager.Instance.playerSettings.wyvernHatchlingColor);

    enableBeardsText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enableBeards);
    enablePlaylistModeText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", SaveDataManager.Instance.playerSettings.enablePlaylistMode);

    fpsText.text = SaveDataManager.Instance.playerSettings.fps.ToString();
    CheckDisplayText();
    // The volume methods are re-run to redraw their labels, which also stores the volumes again
    // and starts or stops music to match.
    ChangeSoundVolume();
    ChangeMusicVolume();
  }

  /// <summary>
  /// Returns a string of the color tags that will be used to display the pet color
  /// </summary>
  private string GetPetColorString(WyvernHatchlingColor wyvernColor)
  {
    // The random option shows one single-character mark for each other colour in DwarfDatabase, so
    // four other colours give a four-block strip; any other value shows one six-character block in
    // the saved colour.
    if (wyvernColor == WyvernHatchlingColor.random)
    {
      string colorStr = "";
      foreach(string color in DwarfDatabase.WyvernHatchlingColors.Values)
      {
        if (color != DwarfDatabase.WyvernHatchlingColors[WyvernHatchlingColor.random])
        {
          colorStr += "<mark=" + color + ">#</mark>";
        }
      }
      return colorStr;
    } else
    {
      return "<mark=" + DwarfDatabase.WyvernHatchlingColors[SaveDataManager.Instance.playerSettings.wyvernHatchlingColor] + ">######</mark>";
    }
  }

  /// <summary>
  /// Copies the actual window size into the pending resolution, registers an unknown width so
  /// ChangeResolution can cycle through it, redraws the resolution and display-mode labels and
  /// records the fullscreen state for Update.
  /// </summary>
  private void CheckDisplayText()
  {
    _resolutionHeight = Screen.height;
    _resolutionWidth = Screen.width;

    // A new width keeps the first height it was seen with, since later calls only add widths that
    // are missing.
    if (!_resolutions.ContainsKey(_resolutionWidth))
    {
      _resolutions.Add(_resolutionWidth, _resolutionHeight);
      _resolutionWidthList.Add(_resolutionWidth);
    }
    resolutionText.text = _resolutionWidth.ToString() + " x " + _resolutionHeight.ToString();

    if (Screen.fullScreen)
    {
      _isFullScreen = true;
      displayText.text =  LocalizationManager.Instance.GetLocalizedString("Main Menu", "fullscreen");
    } else
    {
      _isFullScreen = false;
      displayText.text =  LocalizationManager.Instance.GetLocalizedString("Main Menu", "windowed");
    }
  }

  private void Update()
  {
    // Check if the display changed
    if (Screen.fullScreen != _isFullScreen)
    {
      CheckDisplayText();
    }
  }

  public void QuitGame()
  {
    // Application.Quit has no effect when running inside the Unity editor.
    Application.Quit();
  }

  public void OpenDiscordURL()
  {
    Application.OpenURL("https://community.example/invite");
  }

  public void OpenQQURL()
  {
    Application.OpenURL("http://group.example/join?code=GROUP_CODE");
  }
}
