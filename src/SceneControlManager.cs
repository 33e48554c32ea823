using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Holds the scenes' build ids and moves between them: the card decks are views of the event
/// scene, while the halls are scenes loaded on top of it, one at a time.
/// </summary>
public class SceneControlManager : MonoBehaviour
{
    public const int TITLESCENE_ID = 0;
    public const int EVENT_ID = 1;
    public const int BATTLE_ID = 2;
    public const int RESULT_ID = 3;
    public const int INVENTORY_ID = 4;
    public const int FORGE_ID = 5;
    public const int STORAGE_ID = 6;
    public const int TAVERN_ID = 7;
    public const int FORMATION_ID = 8;
    public const int RUNECIRCLE_ID = 9;
    public const int SKILLS_ID = 10;
    public const int CLAN_ID = 11;
    public const int PAUSE_ID = 12;

    public static readonly Dictionary<int, string> SceneNames = new Dictionary<int, string>
    {
        { TITLESCENE_ID, "TitleScene" },
        { EVENT_ID, "EventScene" },
        { BATTLE_ID, "BattleScene" },
        { RESULT_ID, "ResultScene" },
        { INVENTORY_ID, "InventoryScene" },
        { FORGE_ID, "ForgeScene" },
        { STORAGE_ID, "StorageScene" },
        { TAVERN_ID, "TavernScene" },
        { FORMATION_ID, "FormationScene" },
        { RUNECIRCLE_ID, "RuneCircleScene" },
        { SKILLS_ID, "SkillsScene" },
        { CLAN_ID, "ClanScene" },
        { PAUSE_ID, "PauseScene" }
    };

    // Halls open as scenes over the event scene; the other options are views inside it.
    private static readonly Dictionary<NavigationOption, int> s_hallScenes = new Dictionary<NavigationOption, int>
    {
        { NavigationOption.Inventory, INVENTORY_ID },
        { NavigationOption.Forge, FORGE_ID },
        { NavigationOption.Storage, STORAGE_ID },
        { NavigationOption.Tavern, TAVERN_ID },
        { NavigationOption.Formation, FORMATION_ID },
        { NavigationOption.Runes, RUNECIRCLE_ID },
        { NavigationOption.Menu, PAUSE_ID }
    };

    public static SceneControlManager Instance;

    public static bool IsQuitting;

    public static event System.Action<NavigationOption> OnNavigationChanged;

    private NavigationOption _currentNavigation = NavigationOption.Invalid;
    private NavigationOption _previousNavigation = NavigationOption.Invalid;
    private int _currentHallId = -1;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        IsQuitting = false;
        // A quit asked for by the player (not the editor stopping play) is marked, so platform
        // resources are released only then.
        Application.wantsToQuit += MarkQuitting;
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Application.wantsToQuit -= MarkQuitting;
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    // A scene loaded on its own has closed every hall (the clan hall over the title too).
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (mode == LoadSceneMode.Single)
        {
            _currentHallId = -1;
        }
    }

    private static bool MarkQuitting()
    {
        IsQuitting = true;
        return true;
    }

    public NavigationOption GetCurrentNavigation()
    {
        return _currentNavigation;
    }

    public NavigationOption GetPreviousNavigation()
    {
        return _previousNavigation;
    }

    public void SetCurrentNavigation(NavigationOption navigationOption)
    {
        if (navigationOption == _currentNavigation)
        {
            return;
        }

        _previousNavigation = _currentNavigation;
        _currentNavigation = navigationOption;
        OnNavigationChanged?.Invoke(navigationOption);
    }

    public void NavigateScene(NavigationOption navigationOption)
    {
        if (s_hallScenes.TryGetValue(navigationOption, out int hallId))
        {
            if (hallId != _currentHallId)
            {
                UnloadAndLoadScene(_currentHallId, hallId);
            }
        }
        else
        {
            UnloadCurrentScene();
        }

        SetCurrentNavigation(navigationOption);
    }

    public string GetCurrentScene()
    {
        return _currentHallId >= 0 ? SceneNames[_currentHallId] : SceneManager.GetActiveScene().name;
    }

    public bool IsSceneLoaded(string sceneName)
    {
        return SceneManager.GetSceneByName(sceneName).isLoaded;
    }

    public int GetNumberOfCurrentScenes()
    {
        return SceneManager.sceneCount;
    }

    /// <summary>
    /// No hall is open over the event scene any more (the map's entrance): its deck is the
    /// current navigation again.
    /// </summary>
    public void ResetIDs()
    {
        _currentHallId = -1;
        SetCurrentNavigation(MainManager.Instance.GetBookmark());
    }

    public void UnloadCurrentScene()
    {
        if (_currentHallId >= 0 && SceneManager.GetSceneByBuildIndex(_currentHallId).isLoaded)
        {
            SceneManager.UnloadSceneAsync(_currentHallId);
        }

        _currentHallId = -1;
    }

    public void UnloadAndLoadScene(int fromSceneId, int toSceneId)
    {
        if (fromSceneId >= 0 && fromSceneId != EVENT_ID && SceneManager.GetSceneByBuildIndex(fromSceneId).isLoaded)
        {
            SceneManager.UnloadSceneAsync(fromSceneId);
        }

        SceneManager.LoadScene(toSceneId, LoadSceneMode.Additive);
        _currentHallId = toSceneId;
        // A hall loaded by its id, as the halls map does, is the current navigation.
        NavigationOption hall = s_hallScenes.FirstOrDefault(pair => pair.Value == toSceneId).Key;
        if (hall != NavigationOption.Invalid)
        {
            SetCurrentNavigation(hall);
        }
    }

    public void UnloadAndLoadScene(string fromSceneName, string toSceneName)
    {
        UnloadAndLoadScene(SceneIdOf(fromSceneName), SceneIdOf(toSceneName));
    }

    private static int SceneIdOf(string sceneName)
    {
        return SceneNames.First(pair => pair.Value == sceneName).Key;
    }
}
