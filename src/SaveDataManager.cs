/*
 * Persists three JSON files through SaveGame with one shared serializer. The settings and global
 * data are loaded in Awake. In Start the saved clan is loaded, or a new clan begins when there is
 * none. SaveProgress copies MainManager's fields into a ClanProgress record and LoadProgress
 * writes them back, so the two must name the same fields. The clan's mode is kept apart from the
 * title's choice in the settings, and _clanSaved decides whether a change of that choice still
 * reaches the clan. Most switches only change playerSettings in memory until SavePlayerSettings
 * writes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BayatGames.SaveGameFree;
using BayatGames.SaveGameFree.Serializers;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Writes and reads the player's settings, the data shared by all clans (halls, unlocks,
/// achievement stats, local highscores) and the clan's progress, one file each in
/// Application.persistentDataPath.
/// </summary>
public class SaveDataManager : MonoBehaviour
{
    /// <summary>
    /// Written as the settings file. The initializers are the values a new object starts with,
    /// while Awake falls back to MainManager's GetDefaultSettings when no file exists.
    /// </summary>
    [Serializable]
    public class PlayerSettings
    {
        /// <summary>
        /// SwitchFPS steps through FpsOptions, so a value outside that list jumps to the first
        /// option, 30.
        /// </summary>
        public int fps = 60;
        public int brawlDwarves = 5;
        public float volumeMusic = 0.5f;
        public float volumeSound = 0.5f;
        public NavigationOption navigationBookmark = NavigationOption.ItemCards;
        public WyvernHatchlingColor wyvernHatchlingColor = WyvernHatchlingColor.random;
        // The title's choice for the next new clan: its mode, and whether it fights endless battles.
        public Mode mode = Mode.Glory;
        /// <summary>
        /// TakeTitleChoice maps "on" to Eternal battles and any other value to Card battles.
        /// </summary>
        public string endless = "off";

        /// <summary>
        /// Bindings are looked up by action name; the dictionary is saved as part of the settings
        /// file.
        /// </summary>
        public Dictionary<string, KeyCode> keybindings = new Dictionary<string, KeyCode>
        {
            { "HallsKey", KeyCode.Tab },
            { "MenuKey", KeyCode.Escape },
            { "LockKey", KeyCode.L },
            { "HideBattleUIKey", KeyCode.H },
            { "HoldForDetailsKey", KeyCode.LeftShift },
            { "CardDecksKey", KeyCode.Keypad0 },
            { "BattleCardsKey", KeyCode.Keypad9 },
            { "ItemCardsKey", KeyCode.Keypad8 },
            { "RecruitCardsKey", KeyCode.Keypad7 },
            { "RaidKey", KeyCode.Keypad6 },
            { "FormationKey", KeyCode.Keypad5 },
            { "ForgeKey", KeyCode.Keypad4 },
            { "RunesKey", KeyCode.Keypad3 },
            { "InventoryKey", KeyCode.Keypad2 },
            { "StorageKey", KeyCode.Keypad1 }
        };

        /// <summary>
        /// Switches are stored as strings; Toggle turns "on" into "off" and any other value into
        /// "on".
        /// </summary>
        public string detectController = "on";
        public string vsync = "on";
        public string enableBeards = "on";
        public string enablePet = "on";
        public string controllerRumble = "on";
        public string leaderboards = "on";
        public string showTutorial = "on";
        public string autosell = "off";
        public string forgeAnimation = "on";
        public string eventPrompt = "on";
        public string cardFlipAnimation = "on";
        public string visualCues = "on";
        public string battlePreparation = "on";
        public string healthbars = "on";
        public string showItemDetails = "on";
        public string menuSounds = "on";
        public string screenShake = "on";
        public string enablePlaylistMode = "off";
        public string cursorSize = "off";
        public string showDmg = "on";
        /// <summary>
        /// Cycles through EffectDetailOptions in list order; showDmg and cursorColor cycle through
        /// their own lists the same way.
        /// </summary>
        public string effectDetails = "high";
        public string cameraMode = "auto";
        /// <summary>
        /// CursorColors belongs to the enclosing class and is initialized before any PlayerSettings
        /// is built, so the default is its first entry.
        /// </summary>
        public string cursorColor = CursorColors[0];
    }

    /// <summary>
    /// The clan's progress: what MainManager holds between sessions.
    /// </summary>
    [Serializable]
    private class ClanProgress
    {
        /// <summary>
        /// Holds the Mode name as text; LoadProgress parses it back by name.
        /// </summary>
        public string mode;
        public List<Dwarf> playerDwarfs;
        public List<Dwarf> tavernDwarfs;
        public List<Dwarf> enemyOrcs;
        public List<Item> playerItems;
        public List<Item> storageItems;
        public Dictionary<int, Item> lockedItems;
        public Dictionary<int, Dwarf> lockedRecruits;
        public List<string> championItems;
        public bool championChosen;
        public int level;
        public int raidLevel;
        public int shopTier;
        public int beerExp;
        public int season;
        public int levelIncreaseFromEndless;
        /// <summary>
        /// Read through GetCurrentGold and restored through SetGold, not through a field.
        /// </summary>
        public double gold;
        public MainManager.Biome currentBiome;
        public MainManager.Biome nextBiome;
        public MainManager.BattleType battleType;
        public MainManager.BattleMode battleMode;
        public MainManager.Difficulty difficulty;
        public MainManager.BlackMarketMode blackMarketMode;
        public MainManager.ActiveFormation activeFormation;
        public bool battleChosen;
        public bool isAmbushBattle;
        public bool isFirstRound;
        public int battleRerolls;
        /// <summary>
        /// Restored in LoadProgress by resetting the pity and then raising it by this amount.
        /// </summary>
        public int veteranRerollPity;
        public int retreatCharges;
        public int lastStoragePage;
        public int tutorialNumber;
        public int lastArtifactPicked;
        public Dictionary<string, int> mythrilAmount;
        /// <summary>
        /// Random.State values per card type, stored and restored as they are.
        /// </summary>
        public Dictionary<ButtonCreator.CardType, List<Random.State>> cardStates;
        /// <summary>
        /// Local time taken from DateTime.Now at the moment of saving.
        /// </summary>
        public DateTime savedAt;
    }

    /// <summary>
    /// Only the settings and global file names stay private; the progress file name is public.
    /// </summary>
    private const string SETTINGS_FILE = "settings.json";
    private const string GLOBAL_FILE = "global.json";
    public const string PROGRESS_FILE = "progress.json";

    /// <summary>
    /// In each option list the order is the cycling order used by Next.
    /// </summary>
    private static readonly List<string> CursorColors = new List<string> { "#ffffffff", "#ffd740ff", "#40c4ffff", "#69f0aeff", "#ff5252ff" };
    private static readonly List<int> FpsOptions = new List<int> { 30, 60, 120, 144, 240 };
    private static readonly List<string> ShowDmgOptions = new List<string> { "on", "crit", "off" };
    private static readonly List<string> EffectDetailOptions = new List<string> { "high", "medium", "low" };

    public static SaveDataManager Instance;

    public PlayerSettings playerSettings;
    public GlobalData globalData;

    /// <summary>
    /// Every save and load goes through this serializer, so all three files share one JSON format.
    /// </summary>
    private readonly ISaveGameSerializer _serializer = new SaveGameJsonSerializer();
    /// <summary>
    /// Level at which an artifact was last picked; saved and restored with the clan's progress.
    /// </summary>
    private int _lastArtifactPicked;
    // The mode of the clan in play (its skill tree opens in it too), saved with its progress;
    // until it is saved the clan is new and follows the title's choice.
    private Mode _clanMode;
    /// <summary>
    /// Becomes true once progress has been saved or loaded in this session; while it is false, the
    /// clan is new and follows changes to the title's choice.
    /// </summary>
    private bool _clanSaved;

    /// <summary>
    /// Duplicates destroy themselves before loading anything, so the files are read once. Awake
    /// reads MainManager.Instance, so that manager must already be set up.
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

        // The second argument of Load is returned when the file does not exist.
        playerSettings = SaveGame.Load(SETTINGS_FILE, MainManager.Instance.GetDefaultSettings(), _serializer);
        globalData = SaveGame.Load(GLOBAL_FILE, new GlobalData(), _serializer);
    }

    private void Start()
    {
        // The rune inventory is the list kept in the global data, so it is saved and loaded with it.
        RuneCircleManager.Instance.inventoryRunes = globalData.runes;

        // The clan is loaded once every manager is awake; without a saved clan a new one begins.
        if (!LoadProgress())
        {
            // ResetClan runs first so the title's choice is applied on top of the fresh clan.
            MainManager.Instance.ResetClan();
            TakeTitleChoice();
        }
    }

    /// <summary>
    /// A new clan takes the title's choice: its mode, and endless battles when they are on.
    /// </summary>
    public void TakeTitleChoice()
    {
        // Leaves _clanSaved unchanged, so later changes to the choice keep reaching the new clan.
        _clanMode = playerSettings.mode;
        MainManager.Instance.modeForSkillTree = _clanMode.ToString();
        MainManager.Instance.battleMode = playerSettings.endless == "on" ? MainManager.BattleMode.Eternal : MainManager.BattleMode.Card;
    }

    /// <summary>
    /// With includeGlobalData set, the global file is written after the progress file.
    /// </summary>
    public void SaveProgress(bool includeGlobalData)
    {
        MainManager main = MainManager.Instance;

        ClanProgress progress = new ClanProgress
        {
            mode = GetModeForClan(),
            playerDwarfs = main.playerDwarfs,
            tavernDwarfs = main.tavernDwarfs,
            enemyOrcs = main.enemyOrcs,
            playerItems = main.playerItems,
            storageItems = main.storageItems,
            lockedItems = main.lockedItems,
            lockedRecruits = main.lockedRecruits,
            championItems = main.championItems,
            championChosen = main.championChosen,
            level = main.level,
            raidLevel = main.raidLevel,
            shopTier = main.shopTier,
            beerExp = main.beerExp,
            season = main.season,
            levelIncreaseFromEndless = main.levelIncreaseFromEndless,
            gold = main.GetCurrentGold(),
            currentBiome = main.currentBiome,
            nextBiome = main.nextBiome,
            battleType = main.battleType,
            battleMode = main.battleMode,
            difficulty = main.difficulty,
            blackMarketMode = main.blackMarketMode,
            activeFormation = main.activeFormation,
            battleChosen = main.battleChosen,
            isAmbushBattle = main.isAmbushBattle,
            isFirstRound = main.isFirstRound,
            battleRerolls = main.battleRerolls,
            veteranRerollPity = main.GetVeteranRerollPity(),
            retreatCharges = main.GetRetreatCharges(),
            lastStoragePage = main.lastStoragePage,
            tutorialNumber = main.tutorialNumber,
            lastArtifactPicked = _lastArtifactPicked,
            mythrilAmount = main.mythrilAmount,
            cardStates = main.cardStates,
            savedAt = DateTime.Now
        };

        SaveGame.Save(PROGRESS_FILE, progress, _serializer);
        // From now on, SwitchMode and EndlessOnOff only change the settings and no longer the
        // clan.
        _clanSaved = true;
        // The platform handler is notified after the file is written.
        MainManager.PlatformHandler.OnProgressSaved();

        if (includeGlobalData)
        {
            SaveGlobalData();
        }
    }

    /// <summary>
    /// Puts the saved clan into MainManager; false when no clan is saved.
    /// </summary>
    public bool LoadProgress()
    {
        // With null as the default, a missing progress file gives null and the method returns
        // false.
        ClanProgress progress = SaveGame.Load<ClanProgress>(PROGRESS_FILE, null, _serializer);
        if (progress == null)
        {
            return false;
        }

        MainManager main = MainManager.Instance;

        // The skill tree receives the same saved name as a string.
        _clanMode = (Mode)Enum.Parse(typeof(Mode), progress.mode);
        main.modeForSkillTree = progress.mode;
        _clanSaved = true;
        main.playerDwarfs = progress.playerDwarfs;
        main.tavernDwarfs = progress.tavernDwarfs;
        main.enemyOrcs = progress.enemyOrcs;
        main.playerItems = progress.playerItems;
        main.storageItems = progress.storageItems;
        main.lockedItems = progress.lockedItems;
        main.lockedRecruits = progress.lockedRecruits;
        main.championItems = progress.championItems;
        main.championChosen = progress.championChosen;
        main.level = progress.level;
        main.raidLevel = progress.raidLevel;
        main.shopTier = progress.shopTier;
        main.beerExp = progress.beerExp;
        main.season = progress.season;
        main.levelIncreaseFromEndless = progress.levelIncreaseFromEndless;
        main.SetGold(progress.gold);
        main.currentBiome = progress.currentBiome;
        main.nextBiome = progress.nextBiome;
        main.battleType = progress.battleType;
        main.battleMode = progress.battleMode;
        main.difficulty = progress.difficulty;
        main.blackMarketMode = progress.blackMarketMode;
        main.activeFormation = progress.activeFormation;
        main.battleChosen = progress.battleChosen;
        main.isAmbushBattle = progress.isAmbushBattle;
        main.isFirstRound = progress.isFirstRound;
        main.battleRerolls = progress.battleRerolls;
        // Example: a saved pity of 3 is reset to 0 and then raised by 3, giving 3 again.
        main.ResetVeteranRerollPity();
        main.IncreaseVeteranRerollPity(progress.veteranRerollPity);
        main.retreatCharges = progress.retreatCharges;
        main.lastStoragePage = progress.lastStoragePage;
        main.tutorialNumber = progress.tutorialNumber;
        main.mythrilAmount = progress.mythrilAmount;
        main.cardStates = progress.cardStates;
        // Restored here because SetLastArtifactPicked and GetLastArtifactPicked read this field,
        // not MainManager.
        _lastArtifactPicked = progress.lastArtifactPicked;

        // New dwarves continue after the highest id the clan already holds.
        main.SetDwarfID(main.playerDwarfs.Concat(main.tavernDwarfs).Select(dwarf => dwarf.id).DefaultIfEmpty(0).Max());

        // MainManager now holds the saved clan, and _clanMode matches it.
        return true;
    }

    public void SavePlayerSettings(bool applySettings)
    {
        // With applySettings false the file is only written; with true, the frame rate and vsync
        // take effect as well.
        SaveGame.Save(SETTINGS_FILE, playerSettings, _serializer);

        if (applySettings)
        {
            // fps comes from FpsOptions whenever SwitchFPS set it.
            Application.targetFrameRate = playerSettings.fps;
            MainManager.Instance.CheckVSync();
        }
    }

    public void SaveGlobalData()
    {
        // Writes the whole globalData object, including runes, gems, skill points, achievement
        // stats and highscores.
        SaveGame.Save(GLOBAL_FILE, globalData, _serializer);
    }

    public void CheatDetected()
    {
        // The manipulation is remembered with the shared data, so it outlives the clan.
        globalData.cheatDetected = true;
        SaveGlobalData();
    }

    /// <summary>
    /// The mode the clan plays in: the one chosen when it began, restored with its progress.
    /// </summary>
    public string GetModeForClan()
    {
        // Enum ToString gives the Mode name, which is the form stored in ClanProgress.mode.
        return _clanMode.ToString();
    }

    public int GetLastArtifactPicked()
    {
        return _lastArtifactPicked;
    }

    public void SetLastArtifactPicked()
    {
        // Records the clan's current level as the level of the last pick.
        _lastArtifactPicked = MainManager.Instance.level;
    }

    public void AddAchievementStat(Achievement achievement, int amount, bool unlockOnThreshold)
    {
        // TryGetValue leaves current at 0 when the achievement has no stat yet, so the first call
        // starts from amount.
        globalData.achievementStats.TryGetValue(achievement, out int current);
        current += amount;
        globalData.achievementStats[achievement] = current;

        // Tiered achievements carry their threshold at the end of the name, e.g. ACH_LOOT_20.
        if (unlockOnThreshold)
        {
            string threshold = achievement.ToString().Split('_').Last();
            // Example: with a name ending in "_20", a stat of 18 plus 3 gives 21 ≥ 20 and unlocks.
            // Every later call above the threshold asks the platform again. A name without a
            // numeric suffix unlocks on any call with unlockOnThreshold.
            if (!int.TryParse(threshold, out int required) || current >= required)
            {
                MainManager.PlatformHandler.UnlockAchievement(achievement);
            }
        }
    }

    public int LoadHighscoreLocal(int leaderboardId)
    {
        // An id with no stored score gives 0.
        globalData.highscores.TryGetValue(leaderboardId, out int score);
        return score;
    }

    public void SaveHighscoreLocal(int leaderboardId, int score)
    {
        // Stores the passed score as it is, then writes the global file at once.
        globalData.highscores[leaderboardId] = score;
        SaveGlobalData();
    }

    private static string Toggle(string value)
    {
        return value == "on" ? "off" : "on";
    }

    private static T Next<T>(List<T> options, T current)
    {
        // IndexOf gives -1 for a value missing from the list, which leads to index 0; the last
        // option wraps to the first. For example, fps 240 becomes 30.
        return options[(options.IndexOf(current) + 1) % options.Count];
    }

    public void AutosellOnOff() => playerSettings.autosell = Toggle(playerSettings.autosell);
    public void VisualCuesOnOff() => playerSettings.visualCues = Toggle(playerSettings.visualCues);
    public void EventPromptOnOff() => playerSettings.eventPrompt = Toggle(playerSettings.eventPrompt);
    public void BattlePreparationOnOff() => playerSettings.battlePreparation = Toggle(playerSettings.battlePreparation);
    public void VSyncOnOff() => playerSettings.vsync = Toggle(playerSettings.vsync);
    public void ShowTutorialOnOff() => playerSettings.showTutorial = Toggle(playerSettings.showTutorial);
    public void LeaderboardsOnOff() => playerSettings.leaderboards = Toggle(playerSettings.leaderboards);
    public void HealthbarsOnOff() => playerSettings.healthbars = Toggle(playerSettings.healthbars);
    public void ShowItemDetailsOnOff() => playerSettings.showItemDetails = Toggle(playerSettings.showItemDetails);
    public void MenuSoundsOnOff() => playerSettings.menuSounds = Toggle(playerSettings.menuSounds);
    public void ScreenShakeOnOff() => playerSettings.screenShake = Toggle(playerSettings.screenShake);
    public void ControllerRumbleOnOff() => playerSettings.controllerRumble = Toggle(playerSettings.controllerRumble);
    public void EnablePetOnOff() => playerSettings.enablePet = Toggle(playerSettings.enablePet);
    public void EnableBeardsOnOff() => playerSettings.enableBeards = Toggle(playerSettings.enableBeards);
    public void EnablePlaylistModeOnOff() => playerSettings.enablePlaylistMode = Toggle(playerSettings.enablePlaylistMode);
    public void SwitchCursorSize() => playerSettings.cursorSize = Toggle(playerSettings.cursorSize);
    public void SwitchEffectDetails() => playerSettings.effectDetails = Next(EffectDetailOptions, playerSettings.effectDetails);
    public void SwitchShowDmg() => playerSettings.showDmg = Next(ShowDmgOptions, playerSettings.showDmg);
    public void SwitchCursorColor() => playerSettings.cursorColor = Next(CursorColors, playerSettings.cursorColor);
    public void SwitchFPS() => playerSettings.fps = Next(FpsOptions, playerSettings.fps);

    public void SwitchMode()
    {
        // Steps through Mode by its integer value and wraps; with three values, 2 becomes (2 + 1)
        // % 3 = 0.
        playerSettings.mode = (Mode)(((int)playerSettings.mode + 1) % Enum.GetValues(typeof(Mode)).Length);
        ChoiceChanged();
    }

    public void EndlessOnOff()
    {
        playerSettings.endless = Toggle(playerSettings.endless);
        ChoiceChanged();
    }

    // The choice is kept in the settings; a clan that is not saved yet is still new and takes it.
    private void ChoiceChanged()
    {
        // Saves without applying the frame rate or vsync.
        SavePlayerSettings(false);
        if (!_clanSaved)
        {
            TakeTitleChoice();
        }
    }

    public void SwitchWyvernHatchlingColor()
    {
        int count = Enum.GetValues(typeof(WyvernHatchlingColor)).Length;
        // Wraps to value 0 after the last color, like SwitchMode.
        playerSettings.wyvernHatchlingColor = (WyvernHatchlingColor)(((int)playerSettings.wyvernHatchlingColor + 1) % count);
    }

    public void ControllerDetectionOnOff()
    {
        playerSettings.detectController = Toggle(playerSettings.detectController);
        // The detection change takes effect at once; it reaches the file only on the next
        // SavePlayerSettings.
        MainManager.Instance.SetControllerDetection(playerSettings.detectController == "on");
    }
}
