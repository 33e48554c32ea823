/// <summary>
/// What an animator of a battle unit plays: one of the effects drawn over the unit, its body, or
/// the hand that holds its weapon.
/// </summary>
public enum AnimatorRole
{
    HitEffect,
    HealEffect,
    ChargeEffect,
    BurnEffect,
    FreezeEffect,
    ShockEffect,
    Body,
    Hand
}
