/// <summary>
/// The tooltip of a dwarf's base stats; found through FindableManager, it starts hidden.
/// </summary>
public class TooltipBaseStats : FindableBaseTooltip
{
    protected override void Awake()
    {
        base.Awake();
        gameObject.SetActive(false);
    }
}
