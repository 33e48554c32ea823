/*
 * Shows a detail view of one dwarf. UpdateDetails fills the name, equipment slots, profession,
 * attack element, ability panels and four stat text blocks from the dwarf and the DwarfHelpers
 * calculations. Update then watches the pointer over the main and secondary stat texts, marks the
 * hovered link and asks tooltipInfo for a matching tooltip. Tab buttons register by name and
 * switch which of four panels is visible. Rename, dwarf cycling and page stepping are public
 * handlers, presumably wired to UI events. UpdateDetails does nothing until OnDisable has run
 * once, which Start triggers by deactivating the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using OPS.AntiCheat.Field;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[DefaultExecutionOrder(-1)] // DetailsScript must be initialized before InventoryDwarf Awake/OnEnable
public class DetailsScript : FindableMonoBehaviour
{
    /// <summary>
    /// Opens the value part of every stat line. The leading ": " is also the separator that Update
    /// splits hovered link text on, and Update rebuilds the exact markup with this string, so
    /// changing it affects both sides.
    /// </summary>
    private static string indentColorTagString = ": <color=#5d95ffff>";

    // tooltip views
    private readonly List<string> _statTitle = new() {"Main Stats", "Secondary Stats", "Battle Stats", "Passives"};

    /// <summary>
    /// Found in Awake on the GameObject named "CharacterPanel". It is told when details open and
    /// close.
    /// </summary>
    public ISignalInventory _uIInventoryDwarf;
    public GameObject overviewPanel;
    public GameObject statusEffectsPanel;
    public GameObject detailsPanel;
    public GameObject historyPanel;

    // navigation buttons
    private int _infoPage;
    private int _infoPageCount;
    public TMP_Text dwarfNameTMP;
    public TMP_Text mainStatsTitleTMP;
    public TMP_Text mainStatsTextTMP;
    public TMP_Text secondaryStatsTitleTMP;
    public TMP_Text secondaryStatsTextTMP;
    public TMP_Text battleStatsTitleTMP;
    public TMP_Text battleStatsTextTMP;
    public TMP_Text growthStatTitleTMP;
    public TMP_Text growthStatTextTMP;
    public TMP_Text professionTMP;
    public DetailsDwarfBase detailsDwarfBase;
    public DetailsSingleItem detailsMainHand;
    public DetailsSingleItem detailsHelmet;
    public DetailsSingleItem detailsShoulders;
    public DetailsSingleItem detailsOffHand;
    public DetailsSingleItem detailsArtifact1;
    public DetailsSingleItem detailsArtifact2;

    // tooltips
    public TooltipInfo tooltipInfo;
    [SerializeField]
    private TooltipBaseStats _tooltipBaseStats;

    [SerializeField]
    private TooltipItem _tooltipItem;

    [SerializeField]
    private TooltipBase _tooltipBase;

    private Canvas _canvas;
    private Camera _camera;
    /// <summary>
    /// Index of the link currently highlighted in the main stats text, or -1 when none is; Update
    /// compares the hovered index against it to decide when to clear or add the highlight.
    /// </summary>
    private int _currentLinkMain = -1;

    /// <summary>
    /// Same as _currentLinkMain, but for the secondary stats text.
    /// </summary>
    private int _currentLinkSecondary = -1;

    // rename functionality
    public GameObject renamePopout;
    private Dwarf _dwarf;
    /// <summary>
    /// Holds a validated pending name; an empty string means "no acceptable name", so NewNameOK
    /// leaves the dwarf's name unchanged.
    /// </summary>
    private string _dwarfNameNew = "";
    /// <summary>
    /// Keyed by the English key used elsewhere in this class, such as "level" or "Main Stats"; any
    /// lookup of a key not added in Awake throws.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new();
    private Dictionary<string, DetailsNavigationButton> _detailsNavigationButtons = new();
    private Dictionary<DamageType, Sprite> _elementSprites = new();
    public SymbolAttackElement attackElementSymbol;
    public PanelAutoAttack panelAutoAttack;
    public PanelUltimate panelUltimate;
    public PanelPassives panelPassives;
    public PanelStatusEffects panelStatusEffects;
    public Selectable SelectionAfterAccept;
    public GameObject[] ObjectsToEnableOnMobile;

    /// <summary>
    /// Stays false until the first OnDisable, so UpdateDetails and the OnDisable cleanup are
    /// skipped for the initial Start-driven deactivation.
    /// </summary>
    private bool _isInitialized;

    // init
    protected override void Awake()
    {
        base.Awake();
        // With four titles this gives pages 0 to 3.
        _infoPageCount = _statTitle.Count;
        _infoPage = 0;
        _canvas = GetComponentInParent<Canvas>();

        // caching of tooltips. to speed things up
        if (_tooltipBaseStats == null)
        {
            // Tooltips not assigned in the inspector are looked up once here, so later code can
            // use the cached references directly.
            _tooltipBaseStats = FindableManager.Singleton.GetFindable<TooltipBaseStats>();
        }

        if (_tooltipItem == null)
        {
            _tooltipItem = FindableManager.Singleton.GetFindable<TooltipItem>();
        }

        if (_tooltipBase == null)
        {
            _tooltipBase = FindableManager.Singleton.GetFindable<TooltipBase>();
        }

        panelAutoAttack.tooltipInfo = tooltipInfo;
        panelUltimate.tooltipInfo = tooltipInfo;

        // Sprites are mapped to damage types purely by their position in the loaded array, so the
        // resource must hold at least six sprites in this order or the indexing throws.
        var allElementSprites = Resources.LoadAll<Sprite>("abilities/symbols_elements");
        _elementSprites.Add(DamageType.Physical, allElementSprites[0]);
        _elementSprites.Add(DamageType.Fire, allElementSprites[1]);
        _elementSprites.Add(DamageType.Ice, allElementSprites[2]);
        _elementSprites.Add(DamageType.Thunder, allElementSprites[3]);
        _elementSprites.Add(DamageType.Dark, allElementSprites[4]);
        _elementSprites.Add(DamageType.Holy, allElementSprites[5]);

        // All labels are localized once here; UpdateDetails and the Update* methods read them from
        // the dictionary instead of asking the localization manager each time.
        _localizedStrings.Add(_statTitle[0], LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _statTitle[0]));
        _localizedStrings.Add(_statTitle[1], LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _statTitle[1]));
        _localizedStrings.Add(_statTitle[2], LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _statTitle[2]));
        _localizedStrings.Add(_statTitle[3], LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _statTitle[3]));
        _localizedStrings.Add("Growth Stats", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "growth"));
        _localizedStrings.Add("no passives", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no passives"));
        _localizedStrings.Add("no ultimate description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "no ultimate description"));
        _localizedStrings.Add("level", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "level"));
        _localizedStrings.Add("exp", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "exp"));
        _localizedStrings.Add("health", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "health"));
        _localizedStrings.Add("base attack", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "base attack"));
        _localizedStrings.Add("base heal", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "base heal"));
        _localizedStrings.Add("magic attack", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "magic attack"));
        _localizedStrings.Add("range", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "range"));
        _localizedStrings.Add("Damage Type", LocalizationManager.Instance.GetLocalizedString("Classes and Stats", "Damage Type"));
        _localizedStrings.Add("GROWTH_PER_LEVEL_UP", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "GROWTH_PER_LEVEL_UP"));
        _localizedStrings.Add("GROWTH_TOTAL", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "GROWTH_TOTAL"));

        // Throws if no object named "CharacterPanel" exists; the cast yields null if it has no
        // ISignalInventory component, and UpdateDetails and OnDisable call into it without a
        // check.
        _uIInventoryDwarf = GameObject.Find("CharacterPanel").GetComponent(typeof(ISignalInventory)) as ISignalInventory;

        // TextMesh Pro pointer tests expect a null camera for screen-space overlay canvases and
        // the canvas camera otherwise, so Update passes _camera straight through.
        if (_canvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            _camera = null;
        }
        else
        {
            _camera = _canvas.worldCamera;
        }

        // move panel up for gamepads
        if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
        {
            // Only the vertical local position changes; x and z are kept.
            var localPos = transform.localPosition;
            localPos.y = 45;
            transform.localPosition = localPos;
        }
    }

    private void Start()
    {
        // Deactivating here fires OnDisable, which flips _isInitialized to true, so the panel
        // starts hidden and ready.
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        ManageMobileObjects(true);
    }

    /// <summary>
    /// Call while the panel is initialized; _dwarf is stored first because every helper below reads
    /// it instead of taking a parameter.
    /// </summary>
    public void UpdateDetails(Dwarf dwarf)
    {
        if (!_isInitialized)
        {
            return;
        }

        _dwarf = dwarf;
        dwarfNameTMP.text = dwarf.name;

        // update model to display dwarf (DetailsDwarfBase, related to InventoryBase)
        detailsDwarfBase.UpdateDwarf(dwarf);

        var isTwoHandedInMainHand = false;
        // With no main-hand weapon, the main-hand slot shows the shield item instead, for example
        // a dwarf with only a shield sees it in the first slot.
        if (dwarf.items["WeaponMainhand"] == null)
        {
            detailsMainHand.UpdateItem(dwarf.items["Shield"], dwarf);
        }
        else
        {
            detailsMainHand.UpdateItem(dwarf.items["WeaponMainhand"], dwarf);
            // A weapon whose type text contains "(2H)" also fills the off-hand slot below; the
            // extra true argument is passed only in that case.
            isTwoHandedInMainHand = dwarf.items["WeaponMainhand"].type.Contains("(2H)");
        }

        detailsHelmet.UpdateItem(dwarf.items["Helmet"], dwarf);
        detailsShoulders.UpdateItem(dwarf.items["Shoulders"], dwarf);

        if (isTwoHandedInMainHand)
        {
            detailsOffHand.UpdateItem(dwarf.items["WeaponMainhand"], dwarf, true);
        }
        else
        {
            detailsOffHand.UpdateItem(dwarf.items["WeaponOffhand"], dwarf);
        }

        detailsArtifact1.UpdateItem(dwarf.items["Artifact1"], dwarf);
        detailsArtifact2.UpdateItem(dwarf.items["Artifact2"], dwarf);

        // The profession line is followed by a smaller "level N" line, built as one rich-text
        // string.
        professionTMP.text = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", dwarf.GetProfession().ToString()) + "\n";
        professionTMP.text += "<size=75%>" + _localizedStrings["level"] + " " + dwarf.level + "</size>";

        // Needs _dwarf set, and the dwarf's damage type must be one of the six types mapped in
        // Awake or the sprite lookup throws.
        UpdateAttackElement();
        panelAutoAttack.UpdatePanel(dwarf);
        panelUltimate.UpdatePanel(dwarf);
        panelPassives.UpdatePanel(dwarf);
        panelStatusEffects.UpdatePanel(dwarf);

        UpdateMainStats();
        UpdateSecondaryStats();
        UpdateBattleStats();
        UpdateGrowthStats();

        // disable queued InventoryDwarfPresenter infos and show Details tab first
        _uIInventoryDwarf.SignalDetailsClicked();
    }

    private void UpdateMainStats()
    {
        // Each stat line is wrapped in a link whose ID is the stat key, which Update passes to
        // GenerateStatInfoTooltip on hover.
        mainStatsTitleTMP.text = _localizedStrings["Main Stats"];

        string mainStatsDetailed = "";

        var totalStatMain = DwarfHelpers.Instance.GetTotalStats(_dwarf);
        // The range is read as a two-element list, shown as "min - max" with two decimals.
        var range = DwarfHelpers.Instance.GetRange(_dwarf, totalStatMain);
        string damageType = LocalizationManager.Instance.GetLocalizedString("Classes and Stats", DwarfHelpers.Instance.GetDamageType(_dwarf).ToString());

        mainStatsDetailed += "<link=\"level\">" + _localizedStrings["level"] + indentColorTagString + $"{_dwarf.level}</link></color>\n";
        mainStatsDetailed += "<link=\"exp\">" + _localizedStrings["exp"] + indentColorTagString + $"{_dwarf.exp}/{_dwarf.GetExpForNextLevel()}</link></color>\n";
        mainStatsDetailed += "<link=\"health\">" + _localizedStrings["health"] + indentColorTagString + $"{DwarfHelpers.Instance.GetMaxHP(_dwarf, totalStatMain)}</link></color>\n";
        mainStatsDetailed += "<link=\"range\">" + _localizedStrings["range"] + indentColorTagString + $"{range[0].ToString("0.00")} - {range[1].ToString("0.00")}</link></color>\n";
        var baseAttack = DwarfHelpers.Instance.GetBaseAttack(_dwarf);
        // Two values mean a physical min-max attack; a single value is labelled base heal for
        // priests and magic attack for any other profession.
        if (baseAttack.Count > 1)
        {
            mainStatsDetailed += "<link=\"base attack\">" + _localizedStrings["base attack"] + indentColorTagString + $"{baseAttack[0]} - {baseAttack[1]}</link></color>\n";
        }
        else if (_dwarf.GetProfession() == Profession.Priest)
        {
            mainStatsDetailed += "<link=\"base heal\">" + _localizedStrings["base heal"] + indentColorTagString + $"{baseAttack[0]}</link></color>\n";
        }
        else
        {
            mainStatsDetailed += "<link=\"magic attack\">" + _localizedStrings["magic attack"] + indentColorTagString + $"{baseAttack[0]}</link></color>\n";
        }

        mainStatsDetailed += "<link=\"Damage Type\">" + _localizedStrings["Damage Type"] + indentColorTagString + $"{damageType}</link></color>\n";

        foreach (var stat in totalStatMain)
        {
            // Any main stat whose enum name contains "Attack" is left out of the generic list.
            if (stat.Key.ToString().Contains("Attack"))
            {
                continue;
            }

            mainStatsDetailed += "<link=\"" + stat.Key + "\">";
            mainStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + indentColorTagString + $"{stat.Value}</link></color>\n";
        }

        mainStatsTextTMP.text = mainStatsDetailed;
    }

    private void UpdateSecondaryStats()
    {
        secondaryStatsTitleTMP.text = _localizedStrings["Secondary Stats"];

        string secondaryStatsDetailed = "";
        // Lines are sorted by the stat key's name, so the order is alphabetical by enum name, not
        // by declaration.
        foreach (var stat in DwarfHelpers.Instance.GetSecondaryStatsDetailDisplay(_dwarf).OrderBy(pair => pair.Key.ToString()))
        {
            secondaryStatsDetailed += "<link=\"" + stat.Key + "\">";
            // Formatting depends on the stat: lifeRegen as a whole number, manaRegen with two
            // decimals, attackSpeed divided by 100 (125 becomes "1.25"), and any other stat
            // rounded and suffixed with %, so 12.6 becomes "13%".
            if (stat.Key == SecondaryStat.lifeRegen)
            {
                secondaryStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + indentColorTagString + $"{stat.Value.ToString("0")}</link></color>\n";
            }
            else if (stat.Key == SecondaryStat.manaRegen)
            {
                secondaryStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + indentColorTagString + $"{stat.Value.ToString("0.00")}</link></color>\n";
            }
            else if (stat.Key == SecondaryStat.attackSpeed)
            {
                secondaryStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + indentColorTagString + $"{(stat.Value / 100f).ToString("0.00")}</link></color>\n";
            }
            else
            {
                secondaryStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + indentColorTagString + $"{stat.Value.ToString("0")}%</link></color>\n";
            }
        }

        secondaryStatsTextTMP.text = secondaryStatsDetailed;
    }

    private void UpdateBattleStats()
    {
        battleStatsTitleTMP.text = _localizedStrings["Battle Stats"];

        string battleStatsDetailed = "";

        // Battle stat lines carry no link tags, so hovering them shows no tooltip.
        foreach (var stat in _dwarf.statsBattle)
        {
            battleStatsDetailed += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key) + indentColorTagString + $"{stat.Value}</color>\n";
        }

        battleStatsTextTMP.text = battleStatsDetailed;
    }

    private void UpdateGrowthStats()
    {
        growthStatTitleTMP.text = _localizedStrings["Growth Stats"];
        growthStatTextTMP.text = "";

        // highlight potion gains
        if (_dwarf.potionStats != null && _dwarf.potionStats.Count > 0)
        {
            string detailsOnPotionStats = "";
            foreach (var kv in _dwarf.potionStats)
            {
                var isNonZero = kv.Value != 0;
                if (isNonZero)
                {
                    detailsOnPotionStats += LocalizationManager.Instance.GetLocalizedString("Artifacts", kv.Key);
                    detailsOnPotionStats += indentColorTagString + $"{kv.Value}</color>\n";
                }
            }

            growthStatTextTMP.text = detailsOnPotionStats + "\n";
        }

        // statGrowthOnLevelUp
        string levelUpGrowth = _localizedStrings["GROWTH_PER_LEVEL_UP"] + ":\n";
        levelUpGrowth += "<color=#5d95ffff><indent=20>";
        // Passed to the helper as one extra level-up when it computes the per-level growth.
        var addedStat = new Dictionary<string, double>() {{"levelUps", 1}};

        // Check for Dice artifact being equipped --> hide Growth
        if ((_dwarf.items["Artifact1"] != null && _dwarf.items["Artifact1"].title == "Dice of Fate") || (_dwarf.items["Artifact2"] != null && _dwarf.items["Artifact2"].title == "Dice of Fate"))
        {
            levelUpGrowth += "???\n";
        }
        else
        {
            Dictionary<MainStat, int> statGrowth = DwarfHelpers.Instance.GetStatIncreaseFromLastBattle(_dwarf, addedStat);
            if (statGrowth.Count > 0)
            {
                var notZeroCount = 0;
                foreach (KeyValuePair<MainStat, int> kv in statGrowth)
                {
                    // Only non-zero gains are printed, each as "Stat: +N".
                    if (kv.Value != 0)
                    {
                        levelUpGrowth += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", kv.Key.ToString());
                        levelUpGrowth += ": +" + $"{kv.Value}\n";
                        notZeroCount++;
                    }
                }
            }
        }


        levelUpGrowth += "</color></indent>\n";

        // Total growth bonus
        string totalGrowthBonus = levelUpGrowth + _localizedStrings["GROWTH_TOTAL"] + " (<color=#5d95ffff>+{0}</color>):\n";
        totalGrowthBonus += "<color=#5d95ffff><indent=20>";
        int statGrowthTotal = 0;
        foreach (var stat in _dwarf.statsGrowth)
        {
            if (stat.Value != 0)
            {
                totalGrowthBonus += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString());
                totalGrowthBonus += ": +" + $"{stat.Value}\n";
                statGrowthTotal += stat.Value;
            }
        }

        totalGrowthBonus += "</color></indent>";

        // Appended so any potion section written above stays in front of the growth text.
        growthStatTextTMP.text += string.Format(totalGrowthBonus, statGrowthTotal);
    }

    public void ToggleAutoAttackFormulas()
    {
        panelAutoAttack.ToggleFormulas();
    }

    public void ToggleUltimateFormulas()
    {
        panelUltimate.ToggleFormulas();
    }

    private void UpdateAttackElement()
    {
        var type = DwarfHelpers.Instance.GetDamageType(_dwarf);
        attackElementSymbol.UpdateSymbol(_elementSprites[type], type.ToString());
    }

    public bool IsActiveDwarf(Dwarf dwarf)
    {
        // Compares against the dwarf currently shown, which stays null until UpdateDetails has
        // been called.
        return _dwarf == dwarf;
    }

    // rename functionality
    public void ReadStringNameInput(string newName)
    {
        // Cleared first, so an input of the wrong length leaves no pending name and NewNameOK
        // keeps the old one.
        _dwarfNameNew = "";
        if (LocalizationManager.Instance.IsNamingLimited())
        {
            // With limited naming, 1 to 9 characters are accepted and the method returns without
            // moving selection; otherwise 3 to 18 characters are accepted, for example "Al" is
            // rejected there.
            if (newName.Length is >= 1 and <= 9)
            {
                _dwarfNameNew = newName;
            }

            return;
        }

        if (newName.Length is >= 3 and <= 18)
        {
            _dwarfNameNew = newName;
        }

        // Focus moves to SelectionAfterAccept only on the unlimited path, whether or not the name
        // was accepted.
        SelectionAfterAccept.Select();
    }

    public void NewNameOK()
    {
        // Clearing userIsTyping here and in NewNameCancel pairs with OpenNewNameWindow, which sets
        // it.
        MainManager.Instance.userIsTyping = false;

        if (_dwarfNameNew != "")
        {
            _dwarf.name = _dwarfNameNew;
            dwarfNameTMP.text = _dwarfNameNew;
        }

        renamePopout.SetActive(false);
    }

    public void NewNameCancel()
    {
        MainManager.Instance.userIsTyping = false;
        _dwarfNameNew = "";
        renamePopout.SetActive(false);
    }

    public void OpenNewNameWindow()
    {
        MainManager.Instance.userIsTyping = true;
    }

    // helper function to go between 4 tooltips
    public void InfoPrev()
    {
        // Wraps within 0 to _infoPageCount - 1, so stepping back from page 0 lands on page 3.
        _infoPage--;
        if (_infoPage < 0)
        {
            _infoPage = _infoPageCount - 1;
        }
    }

    public void InfoNext()
    {
        _infoPage++;
        if (_infoPage > _infoPageCount - 1)
        {
            _infoPage = 0;
        }
    }

    public void NextDwarf()
    {
        // get current frontline or tavern
        List<Dwarf> dwarfs = null;
        // A dwarf not found among the player dwarfs is searched for in the tavern list.
        if (MainManager.Instance.playerDwarfs.Contains(_dwarf))
        {
            dwarfs = MainManager.Instance.playerDwarfs;
        }
        else
        {
            dwarfs = MainManager.Instance.tavernDwarfs;
        }

        Dwarf newDwarf = null;
        // Positions are treated as 0 to 9: the search steps downward with wrap, from 0 to 9.
        var newPosition = _dwarf.Position;
        // Only check 10 times.
        for (var i = 0; i < 10; ++i)
        {
            newPosition--;
            if (newPosition < 0)
            {
                newPosition = 9;
            }

            newDwarf = dwarfs.Find(d => d.Position == newPosition);
            if (newDwarf != null)
            {
                break;
            }
        }

        if (newDwarf != null)
        {
            UpdateDetails(newDwarf);
        }
    }

    public void PrevDwarf()
    {
        // get current frontline or tavern
        List<Dwarf> dwarfs = null;
        if (MainManager.Instance.playerDwarfs.Contains(_dwarf))
        {
            dwarfs = MainManager.Instance.playerDwarfs;
        }
        else
        {
            dwarfs = MainManager.Instance.tavernDwarfs;
        }

        Dwarf newDwarf = null;
        var newPosition = _dwarf.Position;
        // Only check 10 times.
        for (var i = 0; i < 10; ++i)
        {
            // Mirror of NextDwarf: steps upward with wrap from 9 to 0, over the same ten
            // positions.
            newPosition++;
            if (newPosition > 9)
            {
                newPosition = 0;
            }

            newDwarf = dwarfs.Find(d => d.Position == newPosition);
            if (newDwarf != null)
            {
                break;
            }
        }

        if (newDwarf != null)
        {
            UpdateDetails(newDwarf);
        }
    }

    // close Details
    public void OnDisable()
    {
        // The first call, caused by Start, skips this cleanup because nothing has been shown yet.
        if (_isInitialized)
        {
            // Every tooltip is hidden so none stays on screen after the panel closes.
            tooltipInfo.gameObject.SetActive(false);
            _tooltipBaseStats.gameObject.SetActive(false);
            _tooltipItem.gameObject.SetActive(false);
            _tooltipBase.gameObject.SetActive(false);

            _uIInventoryDwarf.SignalDetailsClosed();

            if (MainManager.Instance.IsTutorial())
            {
                TutorialManagerInventory.Instance.ButtonClicked("closed");
            }
        }

        ManageMobileObjects(false);
        // Set after the check, so only the first disable is skipped and every later one runs the
        // cleanup.
        _isInitialized = true;
    }


    // update tooltip on link mouse over
    private new void Update()
    {
        // Hover handling pauses while renaming or while another tab is shown, since the stat texts
        // are then hidden or not in focus.
        if (renamePopout.activeSelf)
        {
            return;
        }

        if (!detailsPanel.activeSelf)
        {
            return;
        }

        // main stats tooltip generation on mouse over
        TMP_Text mainStatsTMP = mainStatsTextTMP;
        // Yields -1 when the pointer is outside the text rect, which clears any current highlight
        // below.
        var linkIndex = TMP_TextUtilities.IsIntersectingRectTransform(mainStatsTMP.rectTransform, Input.mousePosition, _camera) ? TMP_TextUtilities.FindIntersectingLink(mainStatsTMP, Input.mousePosition, _camera) : -1;

        // Leaving a link removes every mark tag in the text and hides the tooltip before a new one
        // can be set.
        if (_currentLinkMain != -1 && linkIndex != _currentLinkMain)
        {
            mainStatsTMP.text = mainStatsTMP.text.Replace("<mark=#aaaaaa70>", "");
            mainStatsTMP.text = mainStatsTMP.text.Replace("</mark>", "");
            tooltipInfo.gameObject.SetActive(false);
            _currentLinkMain = -1;
        }

        if (linkIndex != -1 && linkIndex != _currentLinkMain)
        {
            TMP_LinkInfo linkInfo = mainStatsTMP.textInfo.linkInfo[linkIndex];
            // The link text is the visible label and value, for example "Health: 120", split into
            // label and value at the ": " that indentColorTagString begins with.
            var splitString = linkInfo.GetLinkText().Split(": ");

            var linkID = linkInfo.GetLinkID();
            // Rebuilds the markup UpdateMainStats wrote and inserts the mark tags around it; if
            // the rebuilt text does not match exactly, no highlight appears but the tooltip is
            // still generated.
            mainStatsTMP.text = mainStatsTMP.text.Replace("<link=\"" + linkID + "\">" + splitString[0], "<mark=#aaaaaa70><link=\"" + linkID + "\">" + splitString[0]);
            mainStatsTMP.text = mainStatsTMP.text.Replace("<link=\"" + linkID + "\">" + splitString[0] + indentColorTagString + splitString[1] + "</link></color>", "<link=\"" + linkID + "\">" + splitString[0] + indentColorTagString + splitString[1] + "</link></color></mark>");

            tooltipInfo.GenerateStatInfoTooltip(linkID);
            // Stored so the same link is not processed again on later frames while the pointer
            // stays on it.
            _currentLinkMain = linkIndex;
        }

        // secondary stats tooltip generation on mouse over
        TMP_Text secondaryStatsTMP = secondaryStatsTextTMP;
        // Same hover logic as the main stats, tracked separately so each text keeps its own
        // highlighted link.
        linkIndex = TMP_TextUtilities.IsIntersectingRectTransform(secondaryStatsTMP.rectTransform, Input.mousePosition, _camera) ? TMP_TextUtilities.FindIntersectingLink(secondaryStatsTMP, Input.mousePosition, _camera) : -1;

        if (_currentLinkSecondary != -1 && linkIndex != _currentLinkSecondary)
        {
            secondaryStatsTMP.text = secondaryStatsTMP.text.Replace("<mark=#aaaaaa70>", "");
            secondaryStatsTMP.text = secondaryStatsTMP.text.Replace("</mark>", "");
            tooltipInfo.gameObject.SetActive(false);
            _currentLinkSecondary = -1;
        }

        if (linkIndex != -1 && linkIndex != _currentLinkSecondary)
        {
            TMP_LinkInfo linkInfo = secondaryStatsTMP.textInfo.linkInfo[linkIndex];
            var splitString = linkInfo.GetLinkText().Split(": ");

            var linkID = linkInfo.GetLinkID();
            secondaryStatsTMP.text = secondaryStatsTMP.text.Replace("<link=\"" + linkID + "\">" + splitString[0], "<mark=#aaaaaa70><link=\"" + linkID + "\">" + splitString[0]);
            secondaryStatsTMP.text = secondaryStatsTMP.text.Replace("<link=\"" + linkID + "\">" + splitString[0] + indentColorTagString + splitString[1] + "</link></color>", "<link=\"" + linkID + "\">" + splitString[0] + indentColorTagString + splitString[1] + "</link></color></mark>");

            tooltipInfo.GenerateStatInfoTooltip(linkID);
            _currentLinkSecondary = linkIndex;
        }
    }

    public void RegisterNavigationButton(DetailsNavigationButton detailsNavigationButton)
    {
        // Names are dictionary keys, so registering two buttons with the same name throws.
        _detailsNavigationButtons.Add(detailsNavigationButton.navigationButtonName, detailsNavigationButton);
    }

    public void NavigationButtonClicked(string navigationButtonName)
    {
        // hide all panels
        overviewPanel.SetActive(false);
        statusEffectsPanel.SetActive(false);
        detailsPanel.SetActive(false);
        historyPanel.SetActive(false);

        foreach (var button in _detailsNavigationButtons)
        {
            if (button.Key == navigationButtonName)
            {
                button.Value.isActiveNavigation = true;
                switch (navigationButtonName)
                {
                    case "Overview":
                        overviewPanel.SetActive(true);
                        break;
                    case "StatusEffects":
                        statusEffectsPanel.SetActive(true);
                        break;
                    case "Details":
                        detailsPanel.SetActive(true);
                        break;
                    case "History":
                        historyPanel.SetActive(true);
                        break;
                }
            }
            else
            {
                // Buttons other than the clicked one are marked inactive and their color reset;
                // the clicked one keeps whatever color it has.
                button.Value.isActiveNavigation = false;
                button.Value.ResetButtonColor();
            }
        }
    }

    private void ManageMobileObjects(bool shouldBeActive)
    {
        EPlatform platform = MainManager.CurrentPlatform;
        // Only Android and iOS toggle these objects; other platforms leave them unchanged on
        // enable and disable.
        if (platform != EPlatform.Android && platform != EPlatform.Ios)
        {
            return;
        }

        foreach (GameObject go in ObjectsToEnableOnMobile)
        {
            go.SetActive(shouldBeActive);
        }
    }
}
