/*
 * Holds the state of one clan run as a persistent singleton: the dwarf roster, items, gold, level,
 * raid progress, battle results, loot and mythril, and derives costs, rewards, chances and
 * milestone checks from them. Awake registers the instance, detects the platform and starts its
 * handler, so other scripts should use it only after that. Start then applies saved display and
 * controller settings. Each Update drives the platform handler and, through Rewired input,
 * switches the control scheme and raises events that UI listeners use for cursor and tooltip
 * changes. ResetClan starts a new run by resetting values, applying rune bonuses, then rebuilding
 * dwarfs, items and game state in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;
using OPS.AntiCheat.Field;
using Common;
using Platforms.Handler;
using Rewired;
using Platforms.Settings;
using Platforms.Ui;

/// <summary>
/// A negative execution order runs this Awake before scripts at the default order, so Instance and
/// PlatformHandler are set when their Awake or Start reads them.
/// </summary>
[DefaultExecutionOrder(-10)]
public class MainManager : MonoBehaviour
{
    public enum ActiveFormation : int
    {
        FreeForAll,
        StrengthInNumbers,
        Phalanx,
        HoldTheLine
    }

    public enum Biome : int
    {
        Forest,
        MountainPass,
        Cave,
        Ruins,
        Glacier,
        Basic
    }

    public enum BattleType : int
    {
        Orc,
        RaidTroll,
        RaidDragon,
        Brawl,
        Endless,
        RaidSpider,
        RaidDemon
    }

    public enum BattleMode : int
    {
        Card,
        Eternal
    }

    public enum Difficulty : int
    {
        Easy,
        Normal,
        Hard
    }

    /// <summary>
    /// IsBlackMarketUnlocked treats every value except None as unlocked.
    /// </summary>
    public enum BlackMarketMode : int
    {
        None,
        Arkenstone,
        Free
    }

    public static float RETIREMENT_EXP_PERC = 0.9f;
    /// <summary>
    /// Share of the last battle's exp that SetLastBattleExp adds to beerExp, before the rune
    /// multiplier; 40 exp gives 20.
    /// </summary>
    public static float BEER_EXP_PERC = 0.5f;

    /// <summary>
    /// Protected field types come from the OPS anti-cheat library; tampering is reported through
    /// the FieldCheatDetector event hooked in Awake.
    /// </summary>
    public static ProtectedBool IS_PLAYTEST = false;
    /// <summary>
    /// Copied into the per-run season field by InitNewGameState, so each new run records the season
    /// it started in.
    /// </summary>
    public static ProtectedInt32 SEASON = 4;

    /// <summary>
    /// Set by the first Awake; any later copy of this component destroys its own GameObject.
    /// </summary>
    public static MainManager Instance;

    /// <summary>
    /// Roster used by battles, naming and recruit pricing; several methods find dwarfs in it by id.
    /// </summary>
    public List<Dwarf> playerDwarfs = new List<Dwarf>();
    public List<Dwarf> tavernDwarfs = new List<Dwarf>();
    public List<Dwarf> enemyOrcs = new List<Dwarf>();
    public List<Dwarf> enemyTrolls = new List<Dwarf>();
    public List<Dwarf> enemySpiders = new List<Dwarf>();
    public List<Dwarf> enemyDragons = new List<Dwarf>();
    public List<Dwarf> enemyDemons = new List<Dwarf>();
    public List<Item> playerItems = new List<Item>();
    public List<Item> storageItems = new List<Item>();
    /// <summary>
    /// Holds titles, not items, so AddNewPlayerItem can refuse a second copy of a champion item by
    /// name.
    /// </summary>
    public List<string> championItems = new List<string>();
    public ProtectedBool championChosen = false;
    /// <summary>
    /// Slots keyed 1 to 3, where a null value means the slot is empty; InitNewGameState recreates
    /// all three keys.
    /// </summary>
    public Dictionary<int, Item> lockedItems = new Dictionary<int, Item>();
    public Dictionary<int, Dwarf> lockedRecruits = new Dictionary<int, Dwarf>();
    /// <summary>
    /// Starts at 1 plus the extraStartBattles rune bonus; biomes, raids, costs, gems and artifact
    /// picks all derive from it.
    /// </summary>
    public ProtectedInt32 level = 1;
    public ProtectedInt32 raidLevel = 0;
    public ProtectedInt32 shopTier = 1;
    public ProtectedInt32 beerExp = 0;
    /// <summary>
    /// Keyed by dwarf id, then by stat name; SetBattleStats requires every inner dictionary to hold
    /// a "kills" entry.
    /// </summary>
    public Dictionary<int, Dictionary<string, double>> battleStats = new Dictionary<int, Dictionary<string, double>>();
    public Dictionary<int, Dictionary<string, string>> battleDeaths = new Dictionary<int, Dictionary<string, string>>();
    public Dictionary<string, double> totalBattleStats = new Dictionary<string, double>();
    /// <summary>
    /// Keyed by the six rarity names from normal to mythic, all set to zero by InitNewGameState.
    /// </summary>
    public Dictionary<string, int> mythrilAmount = new Dictionary<string, int>();
    public Dictionary<string, int> lootMythril = new Dictionary<string, int>();
    public List<Item> loot = new List<Item>();
    public bool battleChosen = false;
    public bool isAmbushBattle = false;
    public BattleType battleType = BattleType.Orc;
    public Difficulty difficulty = Difficulty.Normal;
    public BattleMode battleMode = BattleMode.Card;
    public float lastBattleTime = 0f;
    public int battleRerolls = 0;
    public ActiveFormation activeFormation;
    [HideInInspector]
    public bool isFirstRound;
    [HideInInspector]
    public Biome currentBiome;
    [HideInInspector]
    public Biome nextBiome;
    [HideInInspector]
    public bool gameHasStarted;
    [HideInInspector]
    public Dictionary<ButtonCreator.CardType, List<Random.State>> cardStates =
        new Dictionary<ButtonCreator.CardType, List<Random.State>>();
    [HideInInspector]
    public int lastStoragePage = 0;

    /// <summary>
    /// Gold kept in anti-cheat fields; _goldBeforeLastBattle is the snapshot taken by
    /// IndicateBattleOver and compared in GetGoldIncreaseFromBattle.
    /// </summary>
    private ProtectedDouble _gold;
    private ProtectedDouble _goldBeforeLastBattle;
    /// <summary>
    /// Suffixes for duplicate names in GetDwarfName; the list starts at II because the bare name
    /// counts as the first.
    /// </summary>
    private List<string> _romanNumbers = new List<string>() { "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI" };
    /// <summary>
    /// Last issued dwarf id; callers increment it before creating a dwarf, so ids start at 1.
    /// </summary>
    private int dwarfID;
    /// <summary>
    /// Biome held before the last UpdateBiome, letting ResetBiome undo one step.
    /// </summary>
    private Biome _lastBiome;
    /// <summary>
    /// Seeds the "exp" total when SetBattleStats rebuilds totalBattleStats.
    /// </summary>
    private ProtectedInt32 lastBattleExp = 0;
    /// <summary>
    /// Recruit reroll pity counter; HasVeteranRerollPity consumes it at 50.
    /// </summary>
    private int _recruitRerolls = 0;
    private List<int> _mostKillsDwarfIDs = new List<int>();
    public bool userIsTyping = false;

    /// <summary>
    /// Zero means no tutorial is running; IsTutorial checks for a value above zero.
    /// </summary>
    private int _tutorialNumber;
    
    [SerializeField]
    private EPlatform _EditorPlatformOverride;
    
    /// <summary>
    /// Searched in order by GetDefaultSettings; the first entry listing the current platform wins.
    /// </summary>
    [SerializeField] 
    private PlatformSetting[] _defaultPlatformSettings;

    public int tutorialNumber
    {
        get => _tutorialNumber;
        // Listeners hear only real changes, so setting the same step twice raises no event.
        set
        {
            if (value == _tutorialNumber)
            {
                return;
            }

            _tutorialNumber = value;
            OnTutorialNumberChange?.Invoke(value);
        }
    }

    public static event System.Action<int> OnTutorialNumberChange;

    private static EPlatform _currentPlatform;
    public static EPlatform CurrentPlatform => _currentPlatform;
    
    private static PlatformHandler _platformHandler;
    public static PlatformHandler PlatformHandler => _platformHandler;

    /// <summary>
    /// Set by the CurrentControlScheme setter and cleared at the start of each UpdateControlScheme,
    /// so it stays true until the next such call.
    /// </summary>
    private static bool _controlSchemeChanged = false;
    private static EControlScheme _controlScheme;
    private static EControlScheme _previousControlScheme;

    /// <summary>
    /// Controls indicating whether a gamepad specific hint should be visible (e.g. the "Y" indicator for sorting)
    /// </summary>
    private static bool _showTooltipForController = false;

    /// <summary>
    /// The value used to override showTooltipForController when an action requires it.
    /// </summary>
    private static TooltipVisibleState _showTooltipForControllerForcedState = TooltipVisibleState.Ignore;

    public static EControlScheme PreviousControlScheme => _previousControlScheme;
    public static EControlScheme CurrentControlScheme
    {
        get
        {
            return _controlScheme;
        }
        // The previous scheme is stored before the overwrite, and both events fire after it, so
        // the tooltip event already reflects the new scheme.
        set
        {
            if (value == _controlScheme)
            {
                return;
            }

            _previousControlScheme = _controlScheme;
            _controlScheme = value;
            OnControlSchemeChanged?.Invoke(_controlScheme);
            OnControllerTooltipVisibilityChanged?.Invoke(ShowTooltipForController);
            _controlSchemeChanged = true;
            Debug.Log($"Changed ControlScheme to {value}");
        }
    }

    /// <summary>
    /// True only for Mouse and Keyboard; Touch and Gamepad both give false.
    /// </summary>
    public static bool ShowStandaloneTooltip
    {
        get
        {
            EControlScheme controlScheme = CurrentControlScheme;

            return controlScheme == EControlScheme.Mouse || controlScheme == EControlScheme.Keyboard;
        }
    }

    public static bool HasControlSchemeChanged => _controlSchemeChanged;

    public static TooltipVisibleState ShowTooltipForControllerForcedState
    {
        get
        {
            return _showTooltipForControllerForcedState;
        }
        // Raises the visibility event with the resolved value from ShowTooltipForController, not
        // the forced state itself.
        set
        {
            if (value == _showTooltipForControllerForcedState)
            {
                return;
            }

            _showTooltipForControllerForcedState = value;
            OnControllerTooltipVisibilityChanged?.Invoke(ShowTooltipForController);
        }
    }
    /// <summary>
    /// Resolves visibility in order: any non-gamepad scheme shows tooltips, a forced state other
    /// than Ignore decides next, and otherwise the user's toggle is used.
    /// </summary>
    public static bool ShowTooltipForController
    {
        get
        {
            if (CurrentControlScheme != EControlScheme.Gamepad)
            {
                return true;
            }

            if (_showTooltipForControllerForcedState != TooltipVisibleState.Ignore)
            {
                return _showTooltipForControllerForcedState == TooltipVisibleState.ForceActive;
            }

            return _showTooltipForController;
        }
        // The event carries the stored toggle, which is not the getter's result while a forced
        // state or a non-gamepad scheme overrides it.
        set
        {
            if (_showTooltipForController == value)
            {
                return;
            }

            _showTooltipForController = value;
            OnControllerTooltipVisibilityChanged?.Invoke(value);
        }
    }
    
    /// <summary>
    /// Clears any forced state so the user's choice becomes the resolved value, and raises the
    /// event even when nothing changed.
    /// </summary>
    public void UserSetTooltipVisibilityForController(bool value)
    {
        _showTooltipForController = value;
        _showTooltipForControllerForcedState = TooltipVisibleState.Ignore;
        OnControllerTooltipVisibilityChanged?.Invoke(value);
    }

    public static event System.Action<EControlScheme> OnControlSchemeChanged;
    public static event System.Action<Controller> OnControllerChanged;
    public static event System.Action<bool> OnControllerTooltipVisibilityChanged;
    public static event System.Action<bool> OnControllerDetectionChanged;
    

    /// <summary>
    /// Only the first instance survives; it is kept across scene loads and owns the platform
    /// handler for the rest of the session.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        userIsTyping = false;

        // The platform must be known first because DeterminePlatformHandler picks its handler from
        // _currentPlatform; Init runs before any Update call uses the handler.
        _currentPlatform = DetermineCurrentPlatform();
        _platformHandler = DeterminePlatformHandler();
        _platformHandler.Init();

        OPS.AntiCheat.Detector.FieldCheatDetector.OnFieldCheatDetected += Custom_OnFieldCheatDetected;
    }

    /// <summary>
    /// The handler is updated every frame. With detection off, only keyboard or mouse input may
    /// change the scheme, and only when the scheme has drifted to Touch or Gamepad; with detection
    /// on, the full update and the Options button check run.
    /// </summary>
    private void Update()
    {
        _platformHandler.Update();

        if (!_detectController)
        {
            if (CurrentControlScheme != EControlScheme.Mouse && CurrentControlScheme != EControlScheme.Keyboard)
            {
                UpdateControlScheme(true);
            }

            return;
        }
        
        UpdateControlScheme();

        CheckControllerInput();
    }
    
    private bool _detectController = false;
    /// <summary>
    /// Turning detection off shows and unlocks the cursor, because gamepad mode hides and locks it
    /// in UpdateControlScheme.
    /// </summary>
    public void SetControllerDetection(bool detect)
    {
        _detectController = detect;

        if (!_detectController)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }
        
        OnControllerDetectionChanged?.Invoke(_detectController);
    }

    /// <summary>
    /// The handler is released only when SceneControlManager reports a deliberate quit; any
    /// exception is logged so quitting is not interrupted.
    /// </summary>
    private void OnApplicationQuit()
    {
        try
        {
            if (SceneControlManager.IsQuitting)
            {
                _platformHandler.Release();
            }
        }
        catch (System.Exception error)
        {
            Debug.LogError(error);
        }
    }

    /// <summary>
    /// Builds nine generator states: each loop seeds Unity's global generator from a value drawn
    /// from its current state, then snapshots it. States 0 to 2 go to item cards, 3 to 5 to
    /// recruits and 6 to 8 to battles. Afterwards the global generator is left at the ninth state.
    /// </summary>
    public void RerollCardRandomStates()
    {
        cardStates.Clear();
        List<Random.State> rolledStates = new List<Random.State>();

        for (int cIndex = 0; cIndex < 9; cIndex++)
        {
            Random.InitState(Random.Range(int.MinValue, int.MaxValue));
            rolledStates.Add(Random.state);
        }

        cardStates.Add(ButtonCreator.CardType.Item, new List<Random.State>()
        {
            rolledStates[0],
            rolledStates[1],
            rolledStates[2]
        });
        cardStates.Add(ButtonCreator.CardType.Recruit, new List<Random.State>()
        {
            rolledStates[3],
            rolledStates[4],
            rolledStates[5]
        });
        cardStates.Add(ButtonCreator.CardType.Battle, new List<Random.State>()
        {
            rolledStates[6],
            rolledStates[7],
            rolledStates[8]
        });
    }

    /// <summary>
    /// Reads SaveDataManager.Instance, which must already exist when this Start runs; a saved value
    /// of "on" is the only one that enables controller detection.
    /// </summary>
    void Start()
    {
        Application.targetFrameRate = SaveDataManager.Instance.playerSettings.fps;
        CheckVSync();
        SetControllerDetection(SaveDataManager.Instance.playerSettings.detectController == "on");
        gameHasStarted = true;
    }

    public void ClearAllEnemies()
    {
        enemyOrcs.Clear();
        enemyTrolls.Clear();
        enemySpiders.Clear();
        enemyDragons.Clear();
        enemyDemons.Clear();
    }

    /// <summary>
    /// Any value other than "on", including an empty one, turns vertical sync off.
    /// </summary>
    public void CheckVSync()
    {
        if (SaveDataManager.Instance.playerSettings.vsync == "on")
        {
            QualitySettings.vSyncCount = 1;
            Debug.Log("VSync is on.");
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Debug.Log("VSync is off.");
        }
    }

    /// <summary>
    /// Checking also consumes the pity: a counter of 52 returns true and resets to 0, so a second
    /// call returns false.
    /// </summary>
    public bool HasVeteranRerollPity()
    {
        if (_recruitRerolls >= 50)
        {
            _recruitRerolls = 0;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void ResetVeteranRerollPity()
    {
        _recruitRerolls = 0;
    }

    /// <summary>
    /// No cap is applied; the counter keeps growing until HasVeteranRerollPity or
    /// ResetVeteranRerollPity clears it.
    /// </summary>
    public void IncreaseVeteranRerollPity(int amount)
    {
        _recruitRerolls += amount;
    }

    public int GetVeteranRerollPity()
    {
        return _recruitRerolls;
    }

    /// <summary>
    /// Zero below level 51, and multiplying zero by the rune bonus keeps it zero. At level 51
    /// (clamped 50) the base is 0.001 + 0.02 × (1 − 500/550) ≈ 0.0028; at level 551 it is 0.001 +
    /// 0.02 × (1 − 500/1050) ≈ 0.0115, approaching 0.021. A rune bonus of 50 then multiplies by
    /// 1.5.
    /// </summary>
    public float GetVeteranChance()
    {
        float veteranChance = 0.0f;

        int clampedLevel = level - 1;
        
        if (clampedLevel >= 50)
        {
            veteranChance = 0.001f + 0.02f * (1f - 500f / (500 + clampedLevel));
        }

        veteranChance *= 1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.veteranChanceIncrease] / 100f;

        return veteranChance;
    }

    /// <summary>
    /// A value of -1 means no multi-level jump is pending; when set, IncreaseLevel adds it and
    /// GetGemReward treats it as the span of levels just cleared.
    /// </summary>
    public ProtectedInt32 levelIncreaseFromEndless = -1;

    public void IncreaseLevel()
    {
        if (levelIncreaseFromEndless >= 0)
        {
            level += levelIncreaseFromEndless;
        }
        else
        {
            level += 1;
        }
    }

    /// <summary>
    /// Only Brawl uses the saved participant setting, capped by the roster: a setting of 5 with 3
    /// dwarfs gives 3.
    /// </summary>
    public int GetNumParticipatingDwarves()
    {
        int numDwarves = playerDwarfs.Count;

        if (battleType == BattleType.Brawl)
        {
            numDwarves = SaveDataManager.Instance.playerSettings.brawlDwarves;
            if (numDwarves > playerDwarfs.Count)
            {
                numDwarves = playerDwarfs.Count;
            }
        }

        return numDwarves;
    }

    public void IncreaseRaidLevel()
    {
        raidLevel += 1;
    }

    public bool IsRaid()
    {
        if (battleType == BattleType.RaidTroll
            || battleType == BattleType.RaidSpider
            || battleType == BattleType.RaidDragon
            || battleType == BattleType.RaidDemon)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Stays at -1 until InitNewGameState copies SEASON into it.
    /// </summary>
    public ProtectedInt32 season = -1;

    /// <summary>
    /// Returns 0 up to level 50, then the next raid level from 1 to 10, and -1 once all ten are
    /// cleared; level 60 with raidLevel 3 gives 4, with raidLevel 10 gives -1.
    /// </summary>
    public int GetAvailableRaid()
    {
        if (level > 50)
        {
            int maxRaidLevels = 10;

            if (raidLevel + 1 > maxRaidLevels)
            {
                return -1;
            }
            else
            {
                return (int)raidLevel + 1;
            }
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// The raid number is cast directly to RaidTitle, so 0 below level 51 maps to whichever title
    /// has value 0; only -1 maps to None.
    /// </summary>
    public RaidTitle GetCurrentRaidTitle()
    {
        int raidTitleNum = GetAvailableRaid();

        if (raidTitleNum < 0)
        {
            return RaidTitle.None;
        }
        else
        {
            return (RaidTitle)raidTitleNum;
        }
    }

    public bool IsTutorial()
    {
        return tutorialNumber > 0;
    }

    private float _lastTutorialChangeTime = 0;

    /// <summary>
    /// On gamepad, a second step within 0.1 unscaled seconds is refused so one press cannot advance
    /// two steps. Only the step currently shown advances, and the setter raises the change event.
    /// </summary>
    public bool TryCompleteTutorialStep(int step)
    {
        if (CurrentControlScheme == EControlScheme.Gamepad && Time.unscaledTime - _lastTutorialChangeTime < 0.1f)
        {
            return false;
        }

        if (tutorialNumber != step)
        {
            return false;
        }

        tutorialNumber++;
        _lastTutorialChangeTime = Time.unscaledTime;

        return true;
    }

    public int retreatCharges;

    public int saveSlotID;

    /// <summary>
    /// Charges are capped at 5; adding 3 to 4 gives 5.
    /// </summary>
    public void IncreaseRetreatCharges(int amount)
    {
        retreatCharges += amount;

        if (retreatCharges > 5)
        {
            retreatCharges = 5;
        }
    }

    public int GetRetreatCharges()
    {
        return retreatCharges;
    }

    /// <summary>
    /// Spending sets the count to -1 rather than 0, so a later IncreaseRetreatCharges(1) brings it
    /// only to 0.
    /// </summary>
    public void UseRetreatCharges()
    {
        retreatCharges = -1;
    }

    /// <summary>
    /// Only one step is remembered: calling ResetBiome twice after one UpdateBiome restores the
    /// same earlier biome.
    /// </summary>
    public void UpdateBiome()
    {
        _lastBiome = currentBiome;
        currentBiome = nextBiome;
    }

    public void ResetBiome()
    {
        currentBiome = _lastBiome;
    }

    public Biome GetBiome()
    {
        return currentBiome;
    }

    /// <summary>
    /// Forest is always offered and the others unlock at levels 5, 10, 20 and 40; level 25 gives
    /// Forest, MountainPass, Cave and Ruins. Basic is never offered here.
    /// </summary>
    public List<Biome> GetAvailableBiomes()
    {
        List<Biome> availableBiomes = new List<Biome>();

        availableBiomes.Add(Biome.Forest);

        if (level >= 5)
        {
            availableBiomes.Add(Biome.MountainPass);
        }

        if (level >= 10)
        {
            availableBiomes.Add(Biome.Cave);
        }

        if (level >= 20)
        {
            availableBiomes.Add(Biome.Ruins);
        }

        if (level >= 40)
        {
            availableBiomes.Add(Biome.Glacier);
        }

        return availableBiomes;
    }

    /// <summary>
    /// Raids use the fixed exp from EnemyDatabase; every other battle type gives one exp per orc in
    /// enemyOrcs.
    /// </summary>
    public int GetNextBattleExp()
    {
        if (battleType == BattleType.RaidTroll)
        {
            return EnemyDatabase.TrollInfo.exp;
        }
        else if (battleType == BattleType.RaidSpider)
        {
            return EnemyDatabase.SpiderInfo.exp;
        }
        else if (battleType == BattleType.RaidDragon)
        {
            return EnemyDatabase.DragonInfo.exp;
        }
        else if (battleType == BattleType.RaidDemon)
        {
            return EnemyDatabase.DemonInfo.exp;
        }
        else
        {
            return enemyOrcs.Count;
        }
    }

    /// <summary>
    /// The given dictionaries are stored by reference. Only keys already present in the totals (the
    /// four counters and exp) are summed; other stat names are ignored. Max on an empty collection
    /// throws, so at least one dwarf must be present. Every dwarf tied at the top is recorded:
    /// kills {1: 4, 2: 7, 3: 7} gives ids 2 and 3.
    /// </summary>
    public void SetBattleStats(Dictionary<int, Dictionary<string, double>> value, Dictionary<int, Dictionary<string, string>> deaths) 
    {
        battleStats = value;
        battleDeaths = deaths;

        totalBattleStats.Clear();
        totalBattleStats.Add("kills", 0);
        totalBattleStats.Add("damageDealt", 0);
        totalBattleStats.Add("damageReceived", 0);
        totalBattleStats.Add("healDone", 0);

        totalBattleStats.Add("exp", lastBattleExp);

        _mostKillsDwarfIDs.Clear();
        
        Dictionary<int, int> dwarfKillsDict = new Dictionary<int, int>();

        foreach (var dwarfStats in battleStats)
        {
            var battleStat = dwarfStats.Value;

            foreach (var entry in battleStat)
            {
                if (totalBattleStats.ContainsKey(entry.Key))
                {
                    totalBattleStats[entry.Key] += entry.Value;
                }
            }

            dwarfKillsDict.Add(dwarfStats.Key, (int)battleStat["kills"]);
        }

        int maxKills = dwarfKillsDict.Values.Max();

        foreach (var dwarfKills in dwarfKillsDict)
        {
            if (dwarfKills.Value == maxKills)
            {
                _mostKillsDwarfIDs.Add(dwarfKills.Key);
            }
        }
    }

    /// <summary>
    /// Returns the internal list itself, so later clears by ResetLastBattleStats or SetBattleStats
    /// show up in it.
    /// </summary>
    public List<int> GetMostKillsDwarfIDs()
    {
        return _mostKillsDwarfIDs;
    }

    public void ResetLastBattleStats()
    {
        battleStats.Clear();
        battleDeaths.Clear();

        totalBattleStats.Clear();

        _mostKillsDwarfIDs.Clear();
    }

    /// <summary>
    /// Each looted item is stored as a new Item built from the original, and earlier loot is
    /// discarded first.
    /// </summary>
    public void SetLoot(List<Item> lootedItems)
    {
        loot.Clear();

        foreach (var lootedItem in lootedItems)
        {
            loot.Add(new Item(lootedItem));
        }
    }

    /// <summary>
    /// Beer gain rounds up: 15 exp with no rune bonus gives ceil(7.5) = 8, and with a 20 percent
    /// bonus gives ceil(9.0) = 9.
    /// </summary>
    public void SetLastBattleExp(int value)
    {
        lastBattleExp = value;

        float beerGainMultiplier = 1f + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.tavernBeerGained] / 100f;

        beerExp += Mathf.CeilToInt(value * BEER_EXP_PERC * beerGainMultiplier);
    }

    public int GetLootValue()
    {
        int lootValue = 0;

        foreach (var lootItem in loot)
        {
            lootValue += ItemHelpers.Instance.GetItemSellValue(lootItem);
        }

        return lootValue;
    }

    public static int maxInventorySpace = 22;
    public static int maxStorageSpace = 200;

    /// <summary>
    /// Null is ignored. Overflow goes to storage without checking maxStorageSpace, and the item
    /// instance itself is stored, unlike AddNewPlayerItem, which stores a copy. No champion check
    /// is made here.
    /// </summary>
    public void AddItemToInventory(Item item, GameObject sender)
    {
        if (item != null)
        {
            if (playerItems.Count >= maxInventorySpace)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", sender);

                storageItems.Add(item);
            }
            else
            {
                playerItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Loot goes through AddNewPlayerItem with storage overflow and no sender, so no messages
    /// appear and duplicate champion items are dropped silently. Gems are computed from level and
    /// battle type as they stand at this call, then progress is saved.
    /// </summary>
    public void AddLootToInventory()
    {
        foreach (var lootItem in loot)
        {
            AddNewPlayerItem(lootItem);
        }

        loot.Clear();
        SkillTreeManager.Instance.gems += GetGemReward();

        SaveDataManager.Instance.SaveProgress(true);
    }

    /// <summary>
    /// A duplicate champion title refuses the item and replaces any inventory message. Items are
    /// refused when the inventory is full and overflow is off. A message is shown only when a
    /// sender is given. The item must not be null, since its title is read.
    /// </summary>
    public bool AddNewPlayerItem(Item item, bool useStorageOverflow = true, GameObject sender = null)
    {
        string infoMessageTerm = "";
        bool canFits = true;
        bool addToStorage = false;
        
        if (playerItems.Count >= maxInventorySpace)
        {
            if (useStorageOverflow)
            {
                infoMessageTerm = "INFO_MESSAGE_ITEM_SENT_TO_STORAGE";

                addToStorage = true;
            }
            else
            {
                infoMessageTerm = "INFO_MESSAGE_INVENTORY_FULL";

                canFits = false;
            }
        }

        if (championItems.Contains(item.title))
        {
            infoMessageTerm = "INFO_MESSAGE_CHAMPION_ITEM_ALREADY_OWNED";

            canFits = false;
        }

        if (sender != null && infoMessageTerm != "")
        {
            InfoMessageManager.Instance.ShowInfoMessage(infoMessageTerm, sender);
        }

        if (canFits)
        {
            // The lock is set on the argument before the copy is made, and the title is recorded
            // so later copies are refused.
            if (ItemHelpers.Instance.IsChampionItem(item))
            {
                item.locked = true;
                championItems.Add(item.title);
            }

            if (addToStorage)
            {
                storageItems.Add(new Item(item));
            }
            else
            {
                playerItems.Add(new Item(item));
            }
        }

        return canFits;
    }
    
    /// <summary>
    /// Null slots are skipped; titles are added without checking for duplicates already in
    /// championItems.
    /// </summary>
    public void CheckDwarfForChampionItems(Dwarf dwarf)
    {
        foreach (var item in dwarf.items.Values)
        {
            if (item != null && ItemHelpers.Instance.IsChampionItem(item))
            {
                item.locked = true;
                championItems.Add(item.title);
            }
        }
    }

    /// <summary>
    /// Both inventories are emptied first; the rune inheritance item, when present, starts in
    /// storage rather than the inventory.
    /// </summary>
    private void InitItems(bool applyRuneEffects)
    {
        playerItems.Clear();
        storageItems.Clear();

        ItemHelpers.Instance.ResetFirstRoundItems();

        if (applyRuneEffects)
        {
            var inheritanceItem = RuneCircleManager.Instance.GetInheritanceItem();

            if (inheritanceItem != null)
            {
                storageItems.Add(new Item(inheritanceItem));
            }
        }
    }

    /// <summary>
    /// Defaults are set before rune bonuses so bonuses stack on a clean base: extraStartBattles 20
    /// makes level 21, and extraStartGold adds to 500. Formations are cleared before dwarfs are
    /// recreated. Setting tutorialNumber to 0 raises its change event when it was nonzero.
    /// </summary>
    public void ResetClan(bool applyRuneEffects = true)
    {
        tutorialNumber = 0;
        shopTier = 1;
        raidLevel = 0;
        beerExp = 0;

        // First reset values to defaults
        level = 1;
        _gold = 500;
        currentBiome = Biome.Forest;

        // then apply Rune Effects
        if (applyRuneEffects)
        {
            Dictionary<OutOfCombatStat, float> outOfCombatStats = RuneCircleManager.Instance.GetOutOfCombatStats();

            level += (int)outOfCombatStats[OutOfCombatStat.extraStartBattles];

            _gold += (int)outOfCombatStats[OutOfCombatStat.extraStartGold];
        }

        ClanManager.Instance.ClearPhalanxSpeeds();
        ClanManager.Instance.ClearAllFormations();

        InitDwarfs();
        InitItems(applyRuneEffects);
        InitNewGameState();
    }

    /// <summary>
    /// Resets per-run choices and slots; card states are rerolled last so the new run draws fresh
    /// card randomness.
    /// </summary>
    private void InitNewGameState()
    {
        activeFormation = ActiveFormation.FreeForAll;
        lastBattleTime = 0f;
        battleRerolls = 0;
        season = SEASON;

        difficulty = Difficulty.Normal;
        battleMode = BattleMode.Card;
        blackMarketMode = BlackMarketMode.None;

        _remainingArtifacts = 0;

        steamUserName = (string)null;

        lastStoragePage = 0;

        lockedItems.Clear();
        lockedItems.Add(1, null);
        lockedItems.Add(2, null);
        lockedItems.Add(3, null);

        lockedRecruits.Clear();
        lockedRecruits.Add(1, null);
        lockedRecruits.Add(2, null);
        lockedRecruits.Add(3, null);

        int initMythrilAmount = 0;

        mythrilAmount.Clear();
        mythrilAmount.Add("normal", initMythrilAmount);
        mythrilAmount.Add("good", initMythrilAmount);
        mythrilAmount.Add("rare", initMythrilAmount);
        mythrilAmount.Add("epic", initMythrilAmount);
        mythrilAmount.Add("legendary", initMythrilAmount);
        mythrilAmount.Add("mythic", initMythrilAmount);

        championItems.Clear();
        championChosen = false;
        isFirstRound = true;

        RerollCardRandomStates();
    }

    /// <summary>
    /// Recreates all six rarity keys at zero so later code can add to them without key checks.
    /// </summary>
    public void ResetMythrilLoot()
    {
        lootMythril.Clear();

        lootMythril.Add("normal", 0);
        lootMythril.Add("good", 0);
        lootMythril.Add("rare", 0);
        lootMythril.Add("epic", 0);
        lootMythril.Add("legendary", 0);
        lootMythril.Add("mythic", 0);
    }

    /// <summary>
    /// The counter is raised before each creation because CreateDwarf and CreateVeteranDwarf read
    /// dwarfID as the new dwarf's id, so the starting pair get ids 1 and 2. One veteran is added
    /// per 10 extraStartBattles, truncated: 25 gives 2.
    /// </summary>
    private void InitDwarfs()
    {
        dwarfID = 0;

        playerDwarfs.Clear();
        tavernDwarfs.Clear();

        for (int i = 0; i < 2; i++)
        {
            dwarfID++;
            CreateDwarf();
        }

        // Veterans
        int numVeterans = (int)(RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartBattles] / 10);

        for (int i = 0; i < numVeterans; i++)
        {
            dwarfID++;
            CreateVeteranDwarf();
        }
    }

    /// <summary>
    /// Fires once level reaches 101 and keeps firing until championChosen is set.
    /// </summary>
    public bool IsChampionSelectionEvent()
    {
        if (championChosen == false && level >= 101)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Pre-increments, so the returned id is new; after SetDwarfID(7) the next call returns 8.
    /// </summary>
    public int GetDwarfID()
    {
        dwarfID++;
        return dwarfID;
    }

    public void SetDwarfID(int value)
    {
        dwarfID = value;
    }

    /// <summary>
    /// Removes only the first dwarf with that id and reports false when none matches.
    /// </summary>
    public bool RemovePlayerDwarf(int id)
    {
        if (playerDwarfs.Find(dwarf => dwarf.id == id) != null)
        {
            playerDwarfs.Remove(playerDwarfs.Find(dwarf => dwarf.id == id));

            return true;
        }
        else
        {
            return false;
        }
    }

    public void SetPlayerDwarfHasFallen(int id)
    {
        if (playerDwarfs.Find(dwarf => dwarf.id == id) != null)
        {
            playerDwarfs.Find(dwarf => dwarf.id == id).hasFallen = true;
        }
    }

    /// <summary>
    /// Every dwarf's revived and fallen flags are cleared first, so they reset in all modes. Brawl
    /// always succeeds. In Loot mode a full wipe costs 10 levels, floored at 1: level 8 becomes 1.
    /// Otherwise a full wipe returns false with no removals, and in Death mode the fallen dwarfs
    /// are removed for good. An empty roster counts as a full wipe.
    /// </summary>
    public bool BattleClear()
    {
        // Check if there are player dwarfs that have fallen
        List<int> playerFallens = new List<int>();

        foreach (Dwarf dwarf in playerDwarfs)
        {
            dwarf.wasRevived = false;

            if (dwarf.hasFallen)
            {
                playerFallens.Add(dwarf.id);
                dwarf.hasFallen = false;
            }
        }

        if (Instance.battleType == BattleType.Brawl)
        {
            return true;
        }
        else if (SaveDataManager.Instance.GetModeForClan() == "Loot")
        {
            // When all players have fallen
            if (playerFallens.Count == playerDwarfs.Count)
            {
                Instance.level -= 10;
            }

            if (Instance.level < 1)
            {
                Instance.level = 1;
            }

            return true;
        }
        else if (playerFallens.Count == playerDwarfs.Count)
        {
            // When all players have fallen
            return false;
        }

        if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            foreach (int fallenID in playerFallens)
            {
                RemovePlayerDwarf(fallenID);
            }
        }

        return true;
    }

    /// <summary>
    /// Reads hasFallen without clearing it, so it must run before BattleClear, which resets those
    /// flags. Loot mode and Brawl never end the game.
    /// </summary>
    public bool isGameOver()
    {
        List<int> playerFallens = new List<int>();

        foreach (Dwarf dwarf in playerDwarfs)
        {
            if (dwarf.hasFallen)
            {
                playerFallens.Add(dwarf.id);
            }
        }

        if (SaveDataManager.Instance.GetModeForClan() == "Loot" || Instance.battleType == BattleType.Brawl)
        {
            return false;
        }
        else if (playerFallens.Count == playerDwarfs.Count)
        {
            // When all players have fallen
            return true;
        }

        return false;
    }

    /// <summary>
    /// Uses dwarfID as it stands, so callers raise the counter first. Body and hair ids fall in 0
    /// to 4, and the sixth colour, green, is offered only with the beard option enabled. With
    /// randomize, 15 random items for shop tier 20 are given on top of the starter gear.
    /// </summary>
    private void CreateDwarf(bool randomize = false)
    {
        var stats = new Dictionary<MainStat, int>()
        {
            { MainStat.Stamina, 20 },
            { MainStat.Wisdom, 5 },
            { MainStat.Intelligence, 5 },
            { MainStat.Strength, 5 },
            { MainStat.Dexterity, 5 },
            { MainStat.Speed, 10 },
            { MainStat.Weight, 100 }
        };

        bool isFemale = Random.Range(0f, 1f) < 0f;

        int bodyID = Random.Range(0, 5);

        Dwarf dwarf = new Dwarf(dwarfID, bodyID, GetDwarfName(isFemale), stats);

        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Helmet", "normal", false));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Spear", "normal", false));

        dwarf.hairId = Random.Range(0, 5);

        List<DwarfColor> dwarfColors = new List<DwarfColor>() {
            DwarfColor.brown,
            DwarfColor.blonde,
            DwarfColor.black,
            DwarfColor.red,
            DwarfColor.grey
        };

        if (IsBeardDLCEnabled())
        {
            dwarfColors.Add(DwarfColor.green);
        }

        dwarf.dwarfColor = dwarfColors[Random.Range(0, dwarfColors.Count)];

        if (randomize)
        {
            for (int i = 0; i < 15; i++)
            {
                dwarf.GiveItem(ItemHelpers.Instance.GetRandomItemForShopTier(20, "random", false, true));
            }
        }

        playerDwarfs.Add(dwarf);
    }

    /// <summary>
    /// Needs both the supporter pack from the platform handler and the saved setting set to "on".
    /// </summary>
    public bool IsBeardDLCEnabled()
    {
        return _platformHandler.HasSupporterPackDLC() && SaveDataManager.Instance.playerSettings.enableBeards == "on";
    }

    public bool IsWyvernHatchlingDLCEnabled()
    {
        return _platformHandler.HasSupporterPackDLC() && SaveDataManager.Instance.playerSettings.enablePet == "on";
    }

    /// <summary>
    /// Veterans start with about double the recruit stats. Female veterans get hair 1 or 2 and the
    /// rose colour; others get one of three colours. The passive slot is filled directly before the
    /// helmet and hammer are given.
    /// </summary>
    private void CreateVeteranDwarf()
    {
        var stats = new Dictionary<MainStat, int>()
        {
            { MainStat.Stamina, 45 },
            { MainStat.Wisdom, 12 },
            { MainStat.Intelligence, 12 },
            { MainStat.Strength, 12 },
            { MainStat.Dexterity, 12 },
            { MainStat.Speed, 15 },
            { MainStat.Weight, 150 }
        };

        bool isFemale = Random.Range(0f, 1f) < 0.1f;

        int bodyID = Random.Range(0, 3);

        Dwarf dwarf = new Dwarf(dwarfID, bodyID, Instance.GetDwarfVeteranName(isFemale), stats);

        dwarf.bodyId = 2;

        if (isFemale)
        {
            dwarf.hairId = Random.Range(1, 3);
            dwarf.dwarfColor = DwarfColor.rose;
        }
        else
        {
            dwarf.hairId = Random.Range(0, 5);

            List<DwarfColor> dwarfColors = new List<DwarfColor>() {
            DwarfColor.crimson,

            DwarfColor.violet,

            DwarfColor.blue,
        };

            dwarf.dwarfColor = dwarfColors[Random.Range(0, dwarfColors.Count)];
        }

        dwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();

        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal", false));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal", false));

        playerDwarfs.Add(dwarf);
    }

    /// <summary>
    /// Builds a dwarf with very large base stats, raised growth rates and three Dwarven items of
    /// random rarity; like the other builders it uses dwarfID as the id.
    /// </summary>
    private void CreateGimli()
    {
        var stats = new Dictionary<MainStat, int>()
        {
            { MainStat.Stamina, 500000 },
            { MainStat.Wisdom, 100 },
            { MainStat.Intelligence, 5000 },
            { MainStat.Strength, 5000 },
            { MainStat.Dexterity, 500 },
            { MainStat.Speed, 25 },
            { MainStat.Weight, 15000 }
        };

        Dwarf dwarf = new Dwarf(dwarfID, Random.Range(0, 5), GetDwarfName(false), stats);

        dwarf.hairId = Random.Range(0, 5);

        List<DwarfColor> dwarfColors = new List<DwarfColor>() {
            DwarfColor.brown,
            DwarfColor.blonde,
            DwarfColor.black,
            DwarfColor.red,
            DwarfColor.grey
        };

        dwarf.dwarfColor = dwarfColors[Random.Range(0, dwarfColors.Count)];

        dwarf.statsGrowth[MainStat.Stamina] = 10;
        dwarf.statsGrowth[MainStat.Wisdom] = 10;
        dwarf.statsGrowth[MainStat.Strength] = 10;
        dwarf.statsGrowth[MainStat.Intelligence] = 10;
        dwarf.statsGrowth[MainStat.Dexterity] = 20;

        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dwarven Helmet", "random", false));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dwarven Cloak", "random", false));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dwarven Dual Axe", "random", false));

        playerDwarfs.Add(dwarf);
    }

    /// <summary>
    /// Each value is truncated to an integer before subtracting: 120.7 and 100.2 give 20. Spending
    /// since the snapshot can make the result negative.
    /// </summary>
    public int GetGoldIncreaseFromBattle()
    {
        return (int)(double)_gold - (int)(double)_goldBeforeLastBattle;
    }

    public double GetCurrentGold()
    {
        return _gold;
    }

    public void SetGold(double value)
    {
        _gold = value;
    }

    public void IndicateBattleOver()
    {
        _goldBeforeLastBattle = _gold;
    }

    public void AddGold(double amount)
    {
        _gold += amount;
    }

    /// <summary>
    /// Zero always succeeds. When gold is short it stays unchanged and false is returned, unless
    /// setToZero empties it: 30 gold and a cost of 50 leave 30, or 0 with the flag.
    /// </summary>
    public bool ReduceGold(int amount, bool setToZero = false)
    {
        if (amount == 0)
        {
            return true;
        }

        if (_gold - amount >= 0)
        {
            _gold -= amount;

            return true;
        }

        if (setToZero)
        {
            _gold = 0;
        }

        return false;
    }

    /// <summary>
    /// Having exactly the amount counts as enough.
    /// </summary>
    public bool HasEnoughGold(int amount)
    {
        if (_gold - amount >= 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Uniqueness is checked only against playerDwarfs, not the tavern. The bare name is tried
    /// first, then II through X; if all are taken, the loop ends having built the XI form, which is
    /// returned unchecked.
    /// </summary>
    public string GetDwarfName(bool isFemale = false)
    {
        string dwarfName;
        int nameIndex;

        // Standard dwarf names

        if (isFemale)
        {
            nameIndex = Random.Range(0, 15);
            dwarfName = LocalizationManager.Instance.GetLocalizedString("Dwarves", "dwarf female " + nameIndex.ToString());
        }
        else
        {
            nameIndex = Random.Range(0, DwarfDatabase.DwarfNames.Count);
            dwarfName = LocalizationManager.Instance.GetLocalizedString("Dwarves", DwarfDatabase.DwarfNames[nameIndex]);
        }

        string generatedDwarfName = dwarfName;

        for (int i = 0; i < 10; i++)
        {
            if (CheckDwarfName(generatedDwarfName))// The dwarfName is unique
            {
                return generatedDwarfName;
            }

            generatedDwarfName = dwarfName + ' ' + _romanNumbers[i];
        }

        return generatedDwarfName;
    }

    /// <summary>
    /// The static localized form picks index 0 to 14 and uses the same index for the female key;
    /// the database form joins a first and last name. Neither form checks for duplicates.
    /// </summary>
    public string GetDwarfVeteranName(bool isFemale = false)
    {
        if (LocalizationManager.Instance.IsVeteranNameStatic())
        {
            int nameIndex = Random.Range(0, 15);
            string dwarfName = LocalizationManager.Instance.GetLocalizedString("Dwarf Veterans", "dwarf " + nameIndex.ToString());

            if (isFemale)
            {
                dwarfName = LocalizationManager.Instance.GetLocalizedString("Dwarf Veterans", "dwarf female " + nameIndex.ToString());
            }

            return dwarfName;
        }
        else
        {
            // Veteran Dwarf names

            int nameIndex = Random.Range(0, DwarfDatabase.DwarfVeteranFirstNames.Count);
            string dwarfName = DwarfDatabase.DwarfVeteranFirstNames[nameIndex];

            if (isFemale)
            {
                nameIndex = Random.Range(0, DwarfDatabase.DwarfVeteranFirstNamesFemale.Count);
                dwarfName = DwarfDatabase.DwarfVeteranFirstNamesFemale[nameIndex];
            }

            nameIndex = Random.Range(0, DwarfDatabase.DwarfVeteranLastNames.Count);
            string lastName = DwarfDatabase.DwarfVeteranLastNames[nameIndex];

            return dwarfName + ' ' + lastName;
        }
    }

    private bool CheckDwarfName(string dwarfName)
    {
        if (playerDwarfs.FindIndex(d => d.name == dwarfName) == -1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The combined roster and tavern count is capped at 10: up to 1 dwarf costs 50, 2 cost 100, 3
    /// cost 200, 5 cost 400, and 10 or more cost 900.
    /// </summary>
    public int GetNewDwarfCost()
    {
        int dwarfCost = 50;
        int totalDwarfs = Mathf.Min(10, (playerDwarfs.Count + tavernDwarfs.Count));

        if (totalDwarfs >= 2)
        {
            dwarfCost += 50;
        }

        if (totalDwarfs >= 3)
        {
            dwarfCost *= (totalDwarfs - 1);
        }

        return dwarfCost;
    }

    /// <summary>
    /// Falls with roster size from 30 percent at one dwarf to 2 percent at ten; zero dwarfs or more
    /// than ten give 0.
    /// </summary>
    public float GetRecruitChance()
    {
        switch (playerDwarfs.Count)
        {
            case 1:
                return 0.3f;
            case 2:
                return 0.25f;
            case 3:
                return 0.2f;
            case 4:
                return 0.15f;
            case 5:
                return 0.1f;
            case 6:
                return 0.08f;
            case 7:
                return 0.06f;
            case 8:
                return 0.04f;
            case 9:
                return 0.03f;
            case 10:
                return 0.02f;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Passing 0 means the current level. Up to 80 only multiples of 10 count, giving level/10 − 1
    /// (40 gives 3, 80 gives 7, 10 gives 0). Above 80 every multiple of 5 counts, continuing from
    /// 7: 85 gives 8, 100 gives 11. Other levels give 0.
    /// </summary>
    public int GetEliteLevel(int checkLevel = 0)
    {
        if (checkLevel == 0)
        {
            checkLevel = level;
        }

        int eliteLevel = 0;

        if (checkLevel > 80)
        {
            if (checkLevel % 5 == 0)
            {
                eliteLevel = 7 + Mathf.FloorToInt((checkLevel - 80) / 5);
            }
        }
        else if (checkLevel % 10 == 0)
        {
            eliteLevel = Mathf.FloorToInt(checkLevel / 10) - 1;
        }

        return eliteLevel;
    }

    private int _remainingArtifacts;

    /// <summary>
    /// While picks remain it returns true without consuming one, leaving that to
    /// CanPickAnotherArtifact. Otherwise it recounts earned picks, adds one in the first round when
    /// the extra start artifact rune is active, and consumes one: 2 earned picks return true and
    /// leave 1.
    /// </summary>
    public bool IsArtifactEvent()
    {
        if (IsTutorial())
        {
            return false;
        }
        
        if (_remainingArtifacts > 0)
        {
            return true;
        }

        _remainingArtifacts = CheckEternalArtifactPicks();
        if (isFirstRound && RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact] > 0)
        {
            _remainingArtifacts++;
        }

        return CanPickAnotherArtifact();
    }

    public bool CanPickAnotherArtifact()
    {
        if (_remainingArtifacts > 0)
        {
            _remainingArtifacts--;
            return true;
        }

        return false;
    }

    public int GetRemainingArtifactPicks()
    {
        return _remainingArtifacts;
    }

    /// <summary>
    /// Counts artifact milestones reached since the last pick: every 10 levels, or every 5 from
    /// level 85. A last pick landing exactly on a milestone is bumped so it is not counted again.
    /// Level 41 after a pick at 20 gives ceil(2.1) = 3 up to floor(40/10) = 4, so 2 picks; after a
    /// pick at 40 it gives 0.
    /// </summary>
    public int CheckEternalArtifactPicks()
    {
        int artifactLevel = SaveDataManager.Instance.GetLastArtifactPicked();
        int eternalLevel = 0;
        int lastLevel = 0;
        int remainingPicks = 0;

        if (level >= 85)
        {
            if (artifactLevel % 5 == 0)
            {
                artifactLevel += 1;
            }

            eternalLevel = Mathf.FloorToInt((level - 1) / 5f);
            lastLevel = Mathf.CeilToInt(artifactLevel / 5f);

            while (eternalLevel >= lastLevel)
            {
                remainingPicks += 1;
                lastLevel += 1;
            }
        }
        else
        {
            if (artifactLevel % 10 == 0)
            {
                artifactLevel += 1;
            }

            eternalLevel = Mathf.FloorToInt((level - 1) / 10f);
            lastLevel = Mathf.CeilToInt(artifactLevel / 10f);

            while (eternalLevel >= lastLevel)
            {
                remainingPicks += 1;
                lastLevel += 1;
            }
        }

        return remainingPicks;
    }

    /// <summary>
    /// Each 10-level milestone passed adds min(milestone + 4, 15): level 31 gives 5 + 6 + 7 = 18,
    /// doubled to 36 in Glory. Nothing counts while level has not passed the starting level set by
    /// extraStartBattles.
    /// </summary>
    public int GetTotalAcquiredGems()
    {
        int clampedLevel = level - 1;

        int gems = 0;

        if (clampedLevel >= 10)
        {
            for (int bIndex = 1; bIndex <= Mathf.FloorToInt(clampedLevel / 10f); bIndex++)
            {
                gems += Mathf.Min(bIndex + 4, 15);
            }
        }

        int gemMultiplier = 1;

        if (SaveDataManager.Instance.GetModeForClan() == "Glory")
        {
            gemMultiplier = 2;
        }
        else if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            gemMultiplier = 3;
        }

        if (level <= ((int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartBattles] + 1))
        {
            gems = 0;
        }

        return gems * gemMultiplier;
    }

    /// <summary>
    /// Raids pay fixed database gems. Eternal sums min(i/10 + 4, 15) for each multiple of 10 in the
    /// levels just jumped: level 45 after a 10-level jump counts 40 and gives 8; with no jump set
    /// (-1) the loop is empty. Otherwise only a cleared multiple of 10 pays: level 31 gives 7,
    /// tripled to 21 in Death. Level 1 gives 4.
    /// </summary>
    public int GetGemReward()
    {
        int clampedLevel = level - 1;
        int gems = 0;

        if (battleType == BattleType.RaidTroll)
        {
            gems = EnemyDatabase.TrollInfo.gems;
        }
        else if (battleType == BattleType.RaidSpider)
        {
            gems = EnemyDatabase.SpiderInfo.gems;
        }
        else if (battleType == BattleType.RaidDragon)
        {
            gems = EnemyDatabase.DragonInfo.gems;
        }
        else if (battleType == BattleType.RaidDemon)
        {
            gems = EnemyDatabase.DemonInfo.gems;
        }
        else if (battleMode == BattleMode.Eternal)
        {
            for (int i = (level - levelIncreaseFromEndless); i < level; i++)
            {
                if (i % 10 == 0)
                {
                    gems += Mathf.Min(Mathf.FloorToInt(i / 10f) + 4, 15);
                }
            }
        }
        else
        {
            if (clampedLevel % 10 != 0)
            {
                return 0;
            }

            gems = Mathf.Min(Mathf.FloorToInt(clampedLevel / 10f) + 4, 15);
        }

        int gemMultiplier = 1;

        if (SaveDataManager.Instance.GetModeForClan() == "Glory")
        {
            gemMultiplier = 2;
        }
        else if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            gemMultiplier = 3;
        }
            
        return gems * gemMultiplier;
    }

    /// <summary>
    /// Linear below level 100, 14 + 2 per level after the first (level 10 costs 32, level 99 costs
    /// 210); from 100 it grows by a power curve: level 100 gives floor(212 + 3^1.3) = 216.
    /// </summary>
    public int GetCurrentRerollCosts()
    {
        int initialPrice = 14 + 2 * ((int)level - 1);

        if (level >= 100)
        {
            initialPrice = Mathf.FloorToInt(212 + Mathf.Pow(level - 97, 1.3f));
        }

        return initialPrice;
    }

    /// <summary>
    /// Only the three card views can be bookmarked; any other option is ignored and nothing is
    /// saved.
    /// </summary>
    public void SaveBookmark(NavigationOption bookmarkNavigation)
    {
        if (!CheckBookmarkValid(bookmarkNavigation))
        {
            return;
        }

        SaveDataManager.Instance.playerSettings.navigationBookmark = bookmarkNavigation;
        SaveDataManager.Instance.SavePlayerSettings(false);
    }

    /// <summary>
    /// An invalid stored bookmark is repaired to ItemCards. The tutorial and a first round with the
    /// extra artifact rune both force ItemCards without changing the saved value.
    /// </summary>
    public NavigationOption GetBookmark()
    {
        if (!CheckBookmarkValid(SaveDataManager.Instance.playerSettings.navigationBookmark))
        {
            SaveBookmark(NavigationOption.ItemCards);
        }

        if (IsTutorial())
        {
            return NavigationOption.ItemCards;
        }
        else if (isFirstRound && RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact] > 0)
        {
            return NavigationOption.ItemCards;
        }

        return SaveDataManager.Instance.playerSettings.navigationBookmark;
    }

    public bool CheckBookmarkValid(NavigationOption bookmarkNavigation)
    {
        if (bookmarkNavigation == NavigationOption.BattleCards
            || bookmarkNavigation == NavigationOption.ItemCards
            || bookmarkNavigation == NavigationOption.RecruitCards)
        {
            return true;
        }

        return false;
    }

    public BlackMarketMode blackMarketMode = BlackMarketMode.None;

    public bool IsBlackMarketUnlocked()
    {
        if (blackMarketMode == BlackMarketMode.None)
        {
            return false;
        }

        return true;
    }

    public string modeForSkillTree = "Glory";

    public ProtectedString steamUserName = (string)null;

    /// <summary>
    /// Any tampering found by the anti-cheat detector is logged and passed to
    /// SaveDataManager.CheatDetected.
    /// </summary>
    private void Custom_OnFieldCheatDetected()
    {
        Debug.Log("DATA MANIPULATION ATTEMPT DETECTED!");

        SaveDataManager.Instance.CheatDetected();
    }

	#region Platform
	/// <summary>
	/// Editor and player builds on the same operating system map to the same platform; anything
	/// unlisted becomes Unknown.
	/// </summary>
	private EPlatform DetermineCurrentPlatform()
	{      
		switch(Application.platform)
		{
			case RuntimePlatform.Android:
				return EPlatform.Android;
			case RuntimePlatform.IPhonePlayer:
				return EPlatform.Ios;
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
				return EPlatform.Mac;
			case RuntimePlatform.WindowsEditor:
			case RuntimePlatform.WindowsPlayer:
				return EPlatform.Windows;
			case RuntimePlatform.LinuxEditor:
			case RuntimePlatform.LinuxPlayer:
				return EPlatform.Linux;
			case RuntimePlatform.Switch:
				return EPlatform.Switch;
			default:
				return EPlatform.Unknown;
		}
	}
    
    /// <summary>
    /// The handler is added as a component on this persistent GameObject, so it lives as long as
    /// the manager; Windows, Mac and Linux share the Steam handler.
    /// </summary>
    private PlatformHandler DeterminePlatformHandler()
    {
        if (_currentPlatform == EPlatform.Unknown)
            _currentPlatform = DetermineCurrentPlatform();
        
        switch (_currentPlatform)
        {
            case EPlatform.Windows:
            case EPlatform.Mac:
            case EPlatform.Linux:
                return gameObject.AddComponent<SteamHandler>();
            case EPlatform.Switch:
                return gameObject.AddComponent<SwitchHandler>();
            case EPlatform.Android:
                return gameObject.AddComponent<AndroidHandler>();
            case EPlatform.Ios:
                return gameObject.AddComponent<IosHandler>();
            default:
                return gameObject.AddComponent<EmptyHandler>(); // No platform found or supported
        }
    }
    #endregion

    #region Control
    
    /// <summary>
    /// The changed flag is cleared first, so only a change made in this call is reported. Switch is
    /// always Gamepad and mobile always Touch, returning before the controller-changed event.
    /// Keyboard or mouse switches to Mouse only on a button press. A joystick switches on a button
    /// release, or when the summed stick and mouse axes exceed 0.01 squared magnitude (length 0.1),
    /// which also hides and locks the cursor.
    /// </summary>
    private void UpdateControlScheme(bool onlyUpdateKeyboardOrMouse = false)
    {
        _controlSchemeChanged = false;

        if (_currentPlatform == EPlatform.Switch)
        {
            CurrentControlScheme = EControlScheme.Gamepad;
            return;
        }
        else if (_currentPlatform == EPlatform.Android || _currentPlatform == EPlatform.Ios)
        {
            CurrentControlScheme = EControlScheme.Touch;
            return;
        }

        Controller lastActiveController = ReInput.controllers.GetLastActiveController();

        // With keyboard-or-mouse-only updates, joystick activity is ignored so the scheme can only
        // return to Mouse.
        if (onlyUpdateKeyboardOrMouse && lastActiveController.type != ControllerType.Keyboard &&
            lastActiveController.type != ControllerType.Mouse)
        {
            return;
        }

        switch (lastActiveController.type)
        {
            case ControllerType.Keyboard:
            case ControllerType.Mouse:
                if (CurrentControlScheme != EControlScheme.Mouse && lastActiveController.GetAnyButtonDown())
                {
                    CurrentControlScheme = EControlScheme.Mouse;
                    Cursor.visible = true;
                    Cursor.lockState = CursorLockMode.None;
                }
                break;
            case ControllerType.Joystick when CurrentControlScheme != EControlScheme.Gamepad:
                {
                	// This release path returns at once, so it leaves the cursor unchanged and
                	// skips the controller-changed event for this frame.
                	if(lastActiveController.GetAnyButtonUp())
                	{
                        CurrentControlScheme = EControlScheme.Gamepad;
                        return;
                    }
                    else
                    {
                        Player player = ReInput.players.GetPlayer(0);

                        if (player == null)
                        {
                            return;
                        }

                        Vector2 leftStick = player.GetAxis2D((int)RewiredConsts.Action.MoveHorizontal, (int)RewiredConsts.Action.MoveVertical);
                        Vector2 rightStick = player.GetAxis2D((int)RewiredConsts.Action.LookHorizontal, (int)RewiredConsts.Action.LookVertical);
                        Vector2 mouse = player.GetAxis2D((int)RewiredConsts.Action.MouseHorizontal, (int)RewiredConsts.Action.MouseVertical);

                        if ((leftStick + rightStick + mouse).sqrMagnitude > 0.01)
                        {
                            CurrentControlScheme = EControlScheme.Gamepad;
                            
                    	    Cursor.visible = false;
                    	    Cursor.lockState = CursorLockMode.Locked;
                        }
                    }
                    
                }
                break;
        }

        // Listeners are told whenever the most recently used device changes, even when the scheme
        // stays the same.
        if (lastActiveController != _previousController)
        {
            _previousController = lastActiveController;
            OnControllerChanged?.Invoke(lastActiveController);
        }
    }

    private float _controllerToolTipShowTime = 0f;
    private Controller _previousController;

    /// <summary>
    /// A press of Options toggles tooltips; releasing after 0.5 unscaled seconds or more hides
    /// them. Starting hidden, a tap shows them and leaves them shown, while a hold shows them until
    /// release.
    /// </summary>
    private void CheckControllerInput()
    {
        Player player = ReInput.players.GetPlayer(0);

        if (player.GetButtonDown((int)RewiredConsts.Action.Options))
        {
            _controllerToolTipShowTime = Time.unscaledTime;
            EnableControllerTooltips(!ShowTooltipForController);
        }

        if (player.GetButtonUp((int)RewiredConsts.Action.Options) && Time.unscaledTime - _controllerToolTipShowTime >= 0.5f)
        {
            EnableControllerTooltips(false);
        }
    }

    /// <summary>
    /// Compares against the resolved value, so no work is done when visibility already matches.
    /// After showing, the selected UI element is reselected when the selection manager exists.
    /// </summary>
    private void EnableControllerTooltips(bool active)
    {
        if (ShowTooltipForController == active)
        {
            return;
        }

        UserSetTooltipVisibilityForController(active);

        if (ShowTooltipForController && Platforms.Ui.SelectableChangeManager.Exists)
        {
            Platforms.Ui.SelectableChangeManager.Singleton.ReselectSelectedObject();
        }
    }

    /// <summary>
    /// The first entry whose platform list holds the current platform wins; with no match, a new
    /// default PlayerSettings is returned.
    /// </summary>
    public SaveDataManager.PlayerSettings GetDefaultSettings()
    {
        foreach (var platformSetting in _defaultPlatformSettings)
        {
            if (platformSetting.Platforms.Contains(_currentPlatform))
            {
                return platformSetting.DefaultSetting;
            }
        }

        return new SaveDataManager.PlayerSettings();
    }

    #endregion

    /// <summary>
    /// Only the player roster counts; dwarfs in the tavern are reported as not in use.
    /// </summary>
    public bool IsDwarfInActiveUse(Dwarf dwarf)
    {
        return playerDwarfs.Contains(dwarf);
    }
}
