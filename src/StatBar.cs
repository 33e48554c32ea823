/*
 * Draws one bar for a single dwarf stat on the results screen, scaled by the dwarf's share of the
 * battle-wide total, and shows a stat tooltip on hover. A static list of enabled bars and a static
 * BarNavigationEnabled flag drive controller navigation between bars. Every instance subscribes to
 * the flag's change event and is interactable only while the flag is on.
 */
using System.Collections.Generic;
using OPS.AntiCheat;
using UnityEngine;
using UnityEngine.EventSystems;
using Common.UI;
using Utility;
using UnityEngine.UI;

public class StatBar : RewiredSelectable
{
    public string statToDisplay = "damageDealt";
    private Vector3 _barScale;
    private float _maxValue;
    private SpriteRenderer _renderer;
    public DwarfItem dwarfItem;
    private TooltipStats _tooltip;

    /// <summary>
    /// This list is kept up to date by OnEnable and OnDisable, so only enabled bars are navigation
    /// targets.
    /// </summary>
    private static List<StatBar> _activeInstances = new();
    public static List<StatBar> ActiveInstances => _activeInstances;
    private static bool _barNavigationEnabled = false;
    public static event System.Action OnBarNavigationChanged;
    public static bool BarNavigationEnabled
    {
        get => _barNavigationEnabled;
        set
        {
            // The event fires only when the value actually changes.
            if (value == _barNavigationEnabled) return;
            _barNavigationEnabled = value;
            OnBarNavigationChanged?.Invoke();
        }
    }

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        _tooltip = PersistentSingleton<FindableManager>.Singleton.GetFindable<TooltipStats>();

        // Each bar that wakes resets the shared flag to false, so creating bars turns navigation
        // off for all existing bars.
        BarNavigationEnabled = false;
        interactable = false;

        OnBarNavigationChanged += UpdateBarInteractability;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        OnBarNavigationChanged -= UpdateBarInteractability;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (_activeInstances.Contains(this))
        {
            return;
        }

        _activeInstances.Add(this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (!_activeInstances.Contains(this))
        {
            return;
        }

        _activeInstances.Remove(this);
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        // The initial X scale of the Bar child is taken as full width. Example: a dwarf value of
        // 30 out of a battle total of 120 gives a quarter of full width. Totals below 1 are
        // clamped to 1 to avoid dividing by zero, and dwarf values below 1 show an empty bar.
        _barScale = transform.Find("Bar").localScale;
        _maxValue = _barScale.x;
        _renderer = transform.Find("Bar/BarSprite").GetComponent<SpriteRenderer>();
        double battleMax = MainManager.Instance.totalBattleStats[statToDisplay];
        if (battleMax < 1)
        {
            battleMax = 1;
        }
        double dwarfValue = dwarfItem.battleStats[statToDisplay];
        if (dwarfValue < 1)
        {
            dwarfValue = 0;
        }
        double relativeValue = 1.0f * dwarfValue / battleMax;
        _barScale.x = _maxValue * (float)relativeValue;
        transform.Find("Bar").localScale = _barScale;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        _tooltip.GenerateBarTooltip(statToDisplay, dwarfItem);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        // The tooltip is hidden only once the pointer has left the bar and all of its children.
        if (!eventData.fullyExited)
        {
            return;
        }

        _tooltip.gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        // Only the selected bar reacts. It turns bar navigation off for all bars and returns focus
        // to its dwarf panel.
        if (currentSelectionState != SelectionState.Selected)
        {
            return;
        }

        BarNavigationEnabled = false;
        dwarfItem.Select();
    }

    private void UpdateBarInteractability()
    {
        interactable = _barNavigationEnabled;
    }

    public override Selectable FindSelectableOnDown()
    {
        // The base navigation result wins when there is one. Only when it finds nothing does the
        // search fall back to the nearest active StatBar in the rotated direction; the other three
        // directions work the same way.
        Selectable selectable = base.FindSelectableOnDown();
        if ((bool)selectable)
        {
            return selectable;
        }

        return SelectableHelper.FindSelectableOfList<StatBar>(this, transform.rotation * Vector3.down, _activeInstances);
    }

    public override Selectable FindSelectableOnUp()
    {
        Selectable selectable = base.FindSelectableOnUp();
        if ((bool)selectable)
        {
            return selectable;
        }

        return SelectableHelper.FindSelectableOfList<StatBar>(this, transform.rotation * Vector3.up, _activeInstances);
    }

    public override Selectable FindSelectableOnRight()
    {
        Selectable selectable = base.FindSelectableOnRight();
        if ((bool)selectable)
        {
            return selectable;
        }

        return SelectableHelper.FindSelectableOfList<StatBar>(this, transform.rotation * Vector3.right, _activeInstances);
    }

    public override Selectable FindSelectableOnLeft()
    {
        Selectable selectable = base.FindSelectableOnLeft();
        if ((bool)selectable)
        {
            return selectable;
        }

        return SelectableHelper.FindSelectableOfList<StatBar>(this, transform.rotation * Vector3.left, _activeInstances);
    }
}
