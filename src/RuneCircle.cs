using UnityEngine;

/// <summary>
/// The rune circle hall. Runes are bought, sold and upgraded with the clan's gems: a rune costs
/// its base price once more per tier, and sells for a quarter of that, as items do.
/// </summary>
public class RuneCircle : MonoBehaviour
{
    private const int RUNE_BASE_COST = 20;

    public static RuneCircle Instance;

    public TooltipInfoRunes tooltip;

    private bool _sellingCursor;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Puts the rune held in the "SelectedRune" slot back at the given placement (-1: the
    /// inventory) and writes the runes and gems with the global data.
    /// </summary>
    public void SaveRunes(int placementPosition)
    {
        UIRuneSlot selectedRune = GameObject.Find("SelectedRune").GetComponent<UIRuneSlot>();
        if (selectedRune.rune != null)
        {
            selectedRune.rune.placementPosition = placementPosition;
            selectedRune.UpdateItem(null);
        }

        SaveDataManager.Instance.SaveGlobalData();
    }

    public void SellRune(Rune rune)
    {
        SkillTreeManager.Instance.gems += GetRuneRefundValue(rune);
    }

    public void SellingCursorOnOff()
    {
        _sellingCursor = !_sellingCursor;
    }

    public bool IsSellingCursor()
    {
        return _sellingCursor;
    }

    public int GetRuneBuyCost(Rune rune)
    {
        return RUNE_BASE_COST * (1 + rune.tier);
    }

    public int GetRuneRefundValue(Rune rune)
    {
        return GetRuneBuyCost(rune) / 4;
    }

    /// <summary>
    /// Pays an upgrade with gems. With execute false it only tells whether the clan can pay.
    /// </summary>
    public bool BuyRuneCircleUpgrade(int cost, bool execute)
    {
        if (SkillTreeManager.Instance.gems < cost)
        {
            return false;
        }

        if (execute)
        {
            SkillTreeManager.Instance.gems -= cost;
        }
        return true;
    }
}
