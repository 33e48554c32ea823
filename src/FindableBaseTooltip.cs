using System.Collections.Generic;

/// <summary>
/// A tooltip that other objects find through FindableManager instead of holding a reference.
/// Only one findable tooltip is the active one: when a tooltip announces itself with
/// SetAsActiveTooltip, the others are told through ActiveTooltipChanged (by default they hide).
/// </summary>
public abstract class FindableBaseTooltip : BaseTooltip, IFindable
{
    private static readonly List<FindableBaseTooltip> s_tooltips = new List<FindableBaseTooltip>();

    protected virtual void Awake()
    {
        FindableManager.Singleton.Register(this);
        s_tooltips.Add(this);
    }

    public int SceneId()
    {
        return gameObject.scene.buildIndex;
    }

    protected void SetAsActiveTooltip()
    {
        // Destroyed tooltips (compared the Unity way) are dropped before the others are told.
        s_tooltips.RemoveAll(t => t == null);
        foreach (FindableBaseTooltip other in s_tooltips.ToArray())
        {
            if (other != this)
            {
                other.ActiveTooltipChanged();
            }
        }
    }

    protected virtual void ActiveTooltipChanged()
    {
        gameObject.SetActive(false);
    }
}
