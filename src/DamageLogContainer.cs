/// <summary>
/// One hit in a unit's damage log.
/// </summary>
public class DamageLogContainer
{
    public string damageSource;
    public string damageType;
    public int damageAmount;
    // Battle time of the hit, in seconds.
    public float timestamp;
}
