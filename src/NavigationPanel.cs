/*
 * Builds the row of hall navigation symbols for the current scene and turns keyboard keys, gamepad
 * actions and requests from the radial menu or touch icons into scene changes. Awake creates one
 * symbol per option returned by GetAllCurrentNavigationOptions. Each frame, Update gathers a
 * single requested option, lets CanNavigate veto it, and hands it to the matching symbol's
 * TryChangeNavigation. The control scheme decides visibility: touch makes the panel transparent
 * and non-interactive, and gamepad moves it off-screen and hides the Menu symbol. Index-based
 * cycling relies on Menu being the last symbol whenever the list is not empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rewired;

using UnityEngine;
using UnityEngine.UI;

using Platforms.Ui.Radial;

using Common;
using Platforms.Ui.TouchNavigation;
using Platforms.Ui;

public class NavigationPanel : MonoBehaviour
{
    [HideInInspector]
    public event EventHandler onNavigationChanged;
    /// <summary>
    /// The instance event above is raised only when SymbolClicked loads a scene. This static one
    /// fires on every SymbolClicked call, including visual-only ones, and carries the option that
    /// was requested.
    /// </summary>
    public static event Action<NavigationOption> OnNavigationChanged;

    public Dictionary<NavigationOption, bool> unlockedHalls = new Dictionary<NavigationOption, bool>();
    public GameObject symbolPrefab;
    private List<UISymbolNavigation> _navigationSymbols = new List<UISymbolNavigation>();
    public RerollButton rerollButton;
    public TooltipInfoNavigation tooltip;
    /// <summary>
    /// Each value indexes the sprite array loaded from icons_ui/icons_ui in Awake. An option
    /// without an entry here would throw when its symbol is built.
    /// </summary>
    public static Dictionary<NavigationOption, int> NAVIGATION_SPRITE_NUM = new Dictionary<NavigationOption, int>
    {
        { NavigationOption.CardDecks, 16 },
        { NavigationOption.BattleCards, 0 },
        { NavigationOption.ItemCards, 2 },
        { NavigationOption.RecruitCards, 1 },
        { NavigationOption.Menu, 9 },
        { NavigationOption.Formation, 14 },
        { NavigationOption.Forge, 13 },
        { NavigationOption.Tavern, 12 },
        { NavigationOption.Raid, 10 },
        { NavigationOption.Runes, 4 }, 
        { NavigationOption.Inventory, 3 },
        { NavigationOption.Storage, 24 }
    };

    /// <summary>
    /// Default hotkeys, as the keybindings in the player settings name them. Tavern and Menu have
    /// none.
    /// </summary>
    private static Dictionary<NavigationOption, List<KeyCode>> NAVIGATION_KEYCODE = new Dictionary<NavigationOption, List<KeyCode>>
    {
        { NavigationOption.CardDecks,   new List<KeyCode> { KeyCode.Keypad0 } },
        { NavigationOption.BattleCards, new List<KeyCode> { KeyCode.Keypad9 } },
        { NavigationOption.ItemCards,   new List<KeyCode> { KeyCode.Keypad8 } },
        { NavigationOption.RecruitCards,new List<KeyCode> { KeyCode.Keypad7 } },
        { NavigationOption.Tavern,      new List<KeyCode>() },
        { NavigationOption.Raid,        new List<KeyCode> { KeyCode.Keypad6 } },
        { NavigationOption.Formation,   new List<KeyCode> { KeyCode.Keypad5 } },
        { NavigationOption.Forge,       new List<KeyCode> { KeyCode.Keypad4 } },
        { NavigationOption.Runes,       new List<KeyCode> { KeyCode.Keypad3 } },
        { NavigationOption.Inventory,   new List<KeyCode> { KeyCode.Keypad2 } },
        { NavigationOption.Storage,     new List<KeyCode> { KeyCode.Keypad1 } },
    };

    /// <summary>
    /// Set only when the option list contains Menu. It stays null in Formation and Runes, where the
    /// list is empty.
    /// </summary>
    private UISymbolNavigation _menuNavigationSymbol;

    /// <summary>
    /// Captured in Awake as the shown position. ShowNavigation restores it and HideNavigation
    /// offsets from it.
    /// </summary>
    private Vector2 _startAnchoredPosition;

    private RectTransform _rectTransform;

    /// <summary>
    /// The latest option requested by RadialMenu or TouchIcon. HandleChangeRequest consumes it once
    /// in the next Update, so several requests in one frame leave only the last.
    /// </summary>
    private NavigationOption _changeRequest;
    /// <summary>
    /// Added in Awake so that OnControlSchemeChanged, first called from Start, can fade the panel.
    /// </summary>
    private CanvasGroup _canvasGroup;
    private void Awake()
    {
        NavigationOption currentNavigationOption;
        NavigationOption previousNavigationOption;

        // In the event scene the bookmark becomes the current navigation, and no previous option
        // is marked, so no symbol starts deactivated.
        if (gameObject.scene.name == "EventScene")
        {
        
            currentNavigationOption = MainManager.Instance.GetBookmark();
            previousNavigationOption = NavigationOption.Invalid;
            SceneControlManager.Instance.SetCurrentNavigation(currentNavigationOption);
        }
        else
        {
            currentNavigationOption = SceneControlManager.Instance.GetCurrentNavigation();
            previousNavigationOption = SceneControlManager.Instance.GetPreviousNavigation();
        }

        List<NavigationOption> allCurrentNavigationOptions =
            GetAllCurrentNavigationOptions(currentNavigationOption);


        // Every symbol's sprite comes from this one sheet, picked by its NAVIGATION_SPRITE_NUM
        // index.
        Sprite[] navigationIcons = Resources.LoadAll<Sprite>("icons_ui/icons_ui");
        foreach (NavigationOption navigationOption in allCurrentNavigationOptions)
        {
            GameObject currentSymbol = Instantiate(symbolPrefab, transform);
            currentSymbol.transform.localScale = new Vector3(1, 1, 1);
            UISymbolNavigation uiSymbolNavigation = currentSymbol.GetComponentInChildren<UISymbolNavigation>();
            uiSymbolNavigation.NavigationPanel = this;
            _navigationSymbols.Add(uiSymbolNavigation);

            _navigationSymbols[_navigationSymbols.Count - 1].symbolSprite =
                navigationIcons[NAVIGATION_SPRITE_NUM[navigationOption]];
            _navigationSymbols[_navigationSymbols.Count - 1].navigationOption = navigationOption;
            // Names follow the "<Option>Key" pattern, which is the same key TooltipInfoNavigation
            // looks up in the keybindings.
            _navigationSymbols[_navigationSymbols.Count - 1].SetSymbolName(navigationOption.ToString() + "Key");

            if (navigationOption == NavigationOption.Menu)
            {
                _menuNavigationSymbol = uiSymbolNavigation;
            }
            
            // The current option starts selected and the previous one starts deactivated. An
            // option that is both current and previous only gets selectOnStart.
            if (currentNavigationOption == navigationOption)
            {
                _navigationSymbols[_navigationSymbols.Count - 1].selectOnStart = true;
            } 
            else if (previousNavigationOption == navigationOption)
            {
                _navigationSymbols[_navigationSymbols.Count - 1].deactivateOnStart = true;                
            }
        }

        // The cast yields null if the panel has a plain Transform, and the next line needs a
        // RectTransform.
        _rectTransform = transform as RectTransform;
        _startAnchoredPosition = _rectTransform.anchoredPosition;

        _canvasGroup = gameObject.AddComponent<CanvasGroup>();
    }

    private void Start()
    {
        MainManager.OnControlSchemeChanged += OnControlSchemeChanged;

        RadialMenu.OnNavigationChangeRequested += OnNavigationChangeRequested;
        TouchIcon.OnNavigationChangeRequested  += OnNavigationChangeRequested;

        // Applies the scheme once at start, because the event only reports later changes. In
        // gamepad mode the panel is hidden again afterwards, which also covers Formation and
        // Runes, where OnControlSchemeChanged returns before hiding.
        OnControlSchemeChanged(MainManager.CurrentControlScheme);
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            ShowThenHideNavigation();
        }
    }
    
    private void OnDestroy()
    {
        MainManager.OnControlSchemeChanged -= OnControlSchemeChanged;

        RadialMenu.OnNavigationChangeRequested -= OnNavigationChangeRequested;
        TouchIcon.OnNavigationChangeRequested  -= OnNavigationChangeRequested;
    }

    private void OnNavigationChangeRequested(NavigationOption request)
    {
        _changeRequest = request;
    }

    private void OnControlSchemeChanged(EControlScheme scheme)
    {
        // Under touch the panel keeps its layout but is fully transparent and ignores pointer
        // input.
        _canvasGroup.alpha = scheme == EControlScheme.Touch ? 0 : 1;
        _canvasGroup.interactable = !(scheme == EControlScheme.Touch);
        
        // Keyboard-and-mouse and touch restore the shown position, while gamepad moves the panel
        // off-screen further down.
        if ( scheme != EControlScheme.Gamepad )
        {
            ShowNavigation();
        }
        
        if ( _menuNavigationSymbol == null )
        {
            return;
        }
        
        bool isGamepad = scheme == EControlScheme.Gamepad;
        if (isGamepad)
        {
            ShowThenHideNavigation();
        }
        // The Menu symbol is hidden under gamepad, where HandleControllerInput maps Rewired action
        // 2 to Menu instead.
        _menuNavigationSymbol.gameObject.SetActive(!isGamepad);
    }

    /// <summary>
    /// A hall entry appears only when its lowercased enum name, such as "raid" for Raid, is in the
    /// saved unlockedHalls list. Outside the tutorial the order is Raid, BattleCards, ItemCards,
    /// RecruitCards, Inventory, Forge, Storage, Tavern, Menu, with locked halls skipped. In the
    /// tutorial, unless Inventory is current, a fixed list of five is returned. Formation and Runes
    /// get an empty list, so those scenes build no symbols.
    /// </summary>
    public static List<NavigationOption> GetAllCurrentNavigationOptions(NavigationOption currentNavigation)
    {
        List<NavigationOption> navigationOptions = new List<NavigationOption>();
        if (MainManager.Instance.IsTutorial() && currentNavigation != NavigationOption.Inventory)
        {
            navigationOptions.Add(NavigationOption.BattleCards);
            navigationOptions.Add(NavigationOption.ItemCards);
            navigationOptions.Add(NavigationOption.RecruitCards);
            navigationOptions.Add(NavigationOption.Inventory);
            navigationOptions.Add(NavigationOption.Menu);
            return navigationOptions;
        }

        List<string> unlockedBuildings = SaveDataManager.Instance.globalData.unlockedHalls;
        if (unlockedBuildings.Contains(NavigationOption.Raid.ToString().ToLower()))
        {
            navigationOptions.Add(NavigationOption.Raid);
        }
        navigationOptions.Add(NavigationOption.BattleCards);
        navigationOptions.Add(NavigationOption.ItemCards);
        navigationOptions.Add(NavigationOption.RecruitCards);
        navigationOptions.Add(NavigationOption.Inventory);
        if (unlockedBuildings.Contains(NavigationOption.Forge.ToString().ToLower()))
        {
            navigationOptions.Add(NavigationOption.Forge);
        }
        if (unlockedBuildings.Contains(NavigationOption.Storage.ToString().ToLower()))
        {
            navigationOptions.Add(NavigationOption.Storage);
        }
        if (unlockedBuildings.Contains(NavigationOption.Tavern.ToString().ToLower()))
        {
            navigationOptions.Add(NavigationOption.Tavern);
        }
        navigationOptions.Add(NavigationOption.Menu);
        if (currentNavigation == NavigationOption.Formation || currentNavigation == NavigationOption.Runes)
        {
            navigationOptions.Clear();
        }
        return navigationOptions;
    }

    public bool CanNavigate(NavigationOption navigationDestination, bool progressTutorial = true)
    {
        // Can potentially pass in a NavigationOption.Invalid which means no changes had been requested.
        if (navigationDestination == NavigationOption.Invalid)
        {
            return false;
        }
        
        // The checks are exclusive. In the tutorial, only the tutorial manager decides. Otherwise
        // a present reroll button alone decides through CanPickCard. Only without one does the
        // forge get a say, and a missing ForgeManager allows navigation.
        if (MainManager.Instance.IsTutorial())
        {
            return TutorialManagerEventScene.Instance.CanNavigate(navigationDestination, progressTutorial);
        }

        if (rerollButton != null)
        {
            return rerollButton.CanPickCard();
        }

        return ForgeManager.Instance == null || ForgeManager.Instance.CanNavigate();
    }

    /// <summary>
    /// Deselects every other symbol unless Menu was chosen, so opening the menu keeps the current
    /// hall highlighted. With loadScene false only the visuals change and no scene loads. If no
    /// symbol matches, the destination stays Invalid and is passed to NavigateScene as is.
    /// </summary>
    public void SymbolClicked(NavigationOption navigationOption, bool loadScene = true)
    {
        NavigationOption navigationDestination = NavigationOption.Invalid;
        foreach (UISymbolNavigation navigationSymbol in _navigationSymbols)
        {
            if (navigationSymbol.navigationOption == navigationOption)
            {
                navigationDestination = navigationSymbol.navigationOption;
                if (!loadScene)
                {
                    navigationSymbol.SelectSymbol();
                }
            }
            else
            {
                if (navigationOption != NavigationOption.Menu)
                {
                    navigationSymbol.DeselectSymbol();
                }
            }
        }

        if (loadScene)
        {
            SceneControlManager.Instance.NavigateScene(navigationDestination);
            onNavigationChanged?.Invoke(this, EventArgs.Empty);
        }

        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            ShowThenHideNavigation();
        }

        OnNavigationChanged?.Invoke(navigationOption);
    }

    public void ShowTooltip(NavigationOption navigationOption)
    {
        tooltip.ShowTooltipForNavigation(navigationOption);
    }

    public void DisableTooltip()
    {
        tooltip.gameObject.SetActive(false);
    }

    public void UpdateNavigationVisuals()
    {
        // Nothing happens when there is no previous navigation. Otherwise the symbols are reset
        // and the current option is re-selected without loading a scene.
        if (SceneControlManager.Instance.GetPreviousNavigation() == NavigationOption.Invalid)
        {
            return;
        }
        foreach (UISymbolNavigation navigationSymbol in _navigationSymbols)
        {
            navigationSymbol.ResetPosition();
        }
        SymbolClicked(SceneControlManager.Instance.GetCurrentNavigation(), false);
    }

    private void Update()
    {
        // Only the panel in the scene SceneControlManager reports as current reacts to input.
        if (SceneControlManager.Instance.GetCurrentScene() != gameObject.scene.name)
        {
            return;
        }

        NavigationOption quickNavigation = NavigationOption.Invalid;
        // Later handlers override earlier ones. The keyboard runs first, then the gamepad, and
        // then a pending radial or touch request, which replaces both.
        HandleKeyboardInput(ref quickNavigation);
        HandleControllerInput(ref quickNavigation);
        bool changedRequested = HandleChangeRequest(ref quickNavigation, out bool progressTutorial);
        
        // An Invalid result means nothing was requested this frame, and Update stops here.
        if ( !CanNavigate(quickNavigation, progressTutorial) )
        {
            return;
        }
        
        // A requested option that has no symbol on this panel, such as a CardDecks hotkey, passes
        // CanNavigate but changes nothing.
        foreach (UISymbolNavigation navigationSymbol in _navigationSymbols)
        {
            if ( navigationSymbol.navigationOption == quickNavigation )
            {
                navigationSymbol.TryChangeNavigation();
            }
        }
        
        // Gamepad navigation re-hides the panel, except after an external request.
        if ( MainManager.CurrentControlScheme == EControlScheme.Gamepad && !changedRequested )
        {
            ShowThenHideNavigation();
        }
    }

    private bool CloseOpenPanels() 
    {
        GameObject go = GameObject.Find("DetailsPopout");
        if (go != null)
        {
        go.SetActive(false);
        return true;
        }
        go = GameObject.Find("ShopPopout");
        if (go != null)
        {
          go.SetActive(false);
          return true;
        }
        go = GameObject.Find("BrawlSettingsPopout");
        if (go != null)
        {
            go.SetActive(false);
            return true;
        }
        return false;
    }

    public UISymbolNavigation GetNavigationSymbol(NavigationOption navigationOption)
    {
        return _navigationSymbols.Find(n => n.navigationOption == navigationOption);
    }

    private void HandleKeyboardInput(ref NavigationOption quickNavigation)
    {
        // Hotkeys come from the fixed NAVIGATION_KEYCODE table, not from the saved keybindings. If
        // several are pressed, the last match in dictionary enumeration wins.
        if (!Input.anyKeyDown)
        {
            return;
        }

        if (MainManager.Instance.userIsTyping)
        {
            return;
        }
        
        foreach (KeyValuePair<NavigationOption, List<KeyCode>> navigationKeyCode in NAVIGATION_KEYCODE)
        {
            foreach (KeyCode key in navigationKeyCode.Value)
            {
                if (Input.GetKeyDown(key))
                {
                    quickNavigation = navigationKeyCode.Key;
                }
            }
        }

        // Implicit navigation input if there was no key set
        if (quickNavigation == NavigationOption.Invalid)
        {
            NavigationOption currentNavigation = SceneControlManager.Instance.GetCurrentNavigation();

            int directionDelta = 0;
            // The left arrow steps to the next index and the right arrow to the previous one.
            if ( Input.GetKeyDown(KeyCode.LeftArrow) )
            {
                directionDelta = 1;
            }
            else if ( Input.GetKeyDown(KeyCode.RightArrow) )
            {
                directionDelta = -1;
            }
            
            if ( directionDelta == 0 )
            {
                return;
            }

            // A current option that is not on the panel gives -1, so the left arrow lands on index
            // 0. The upper bound excludes the last symbol, Menu, so the arrows never select it and
            // do not wrap. With 9 symbols, index 7 plus 1 gives 8, which is rejected.
            int currentIndex = _navigationSymbols.FindIndex(n => n.navigationOption == currentNavigation);
            int nextIndex = currentIndex + directionDelta;
            
            if (nextIndex >= 0 && nextIndex < _navigationSymbols.Count - 1)
            {
                quickNavigation = _navigationSymbols[nextIndex].navigationOption;
            }
        }
    }
    
    private void HandleControllerInput(ref NavigationOption quickNavigation)
    {
        if ( MainManager.CurrentControlScheme != EControlScheme.Gamepad )
        {
            return;
        }

        if ( NavigationLayer.CurrentLayer != null && NavigationLayer.CurrentLayer.BlockQuickNavigation )
        {
            return;
        }

        // Releasing Rewired action 2 selects Menu and overrides any keyboard choice. The cycling
        // through actions 15 and 16 below runs only if the keyboard chose nothing.
        Player player = ReInput.players.GetPlayer(0);
        if ( player.GetButtonUp(2) )
        {
            quickNavigation = NavigationOption.Menu;
            return;
        }
        
        if ( quickNavigation != NavigationOption.Invalid )
        {
            return;
        }

        int directionDelta = 0;
        if ( player.GetButtonDown(15) )
        {
            directionDelta = 1;
        }
        else if (player.GetButtonDown(16) )
        {
            directionDelta = -1;
        }
        
        if ( directionDelta == 0 )
        {
            return;
        }

        NavigationOption currentNavigation = SceneControlManager.Instance.GetCurrentNavigation();
        
        int sizeWithoutMenu = _navigationSymbols.Count - 1;
        // The formation and rune scenes have no symbols to cycle through.
        if (sizeWithoutMenu <= 0)
        {
            return;
        }

        int currentIndex = _navigationSymbols.FindIndex(n => n.navigationOption == currentNavigation);
        // Wraps within the non-Menu symbols. With 8 symbols sizeWithoutMenu is 7, so index 6 plus
        // 1 gives (6+1+7)%7 = 0, and index 0 minus 1 gives 6. Adding sizeWithoutMenu keeps the
        // operand non-negative, even for a currentIndex of -1.
        int nextIndex = (currentIndex + directionDelta + sizeWithoutMenu) % sizeWithoutMenu;
            
        quickNavigation = _navigationSymbols[nextIndex].navigationOption;
    }
    
    private bool HandleChangeRequest(ref NavigationOption quickNavigation, out bool progressTutorial)
    {
        progressTutorial = true;
        if (_changeRequest == NavigationOption.Invalid)
        {
            return false;
        }
        
        quickNavigation = _changeRequest;
        // Cleared so the request is acted on only once.
        _changeRequest = NavigationOption.Invalid;

        if (MainManager.Instance.IsTutorial())
        {
            // In the tutorial an external request still navigates, but CanNavigate passes
            // progressTutorial as false to the tutorial check.
            progressTutorial = false;
        }
        return true;

    }

    private void ShowNavigation()
    {
        _rectTransform.anchoredPosition = _startAnchoredPosition;
    }
    
    private void HideNavigation()
    {
        // Moves the panel down by its height plus half the screen height, using integer division.
        // A 120-unit panel on a 1080-pixel screen shifts by 120 + 540 = 660.
        Vector2 hiddenOffset = new Vector2(0, _rectTransform.rect.height + Screen.height / 2);
        _rectTransform.anchoredPosition = _startAnchoredPosition - hiddenOffset;
    }
    
    /// <summary>
    /// Hides the panel; callers use it whenever gamepad input should leave the panel off-screen.
    /// </summary>
    private void ShowThenHideNavigation()
    {
        HideNavigation();
    }
}
