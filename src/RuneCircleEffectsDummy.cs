/// <summary>
/// The neutral stand-in for teams without a rune circle (the enemy side): no rune is placed, so no
/// hook changes anything and every rune value is 0.
/// </summary>
public class RuneCircleEffectsDummy : IPersistentEffects
{
    public void SignalCritHeal(DwarfCombat healer, DwarfCombat target)
    {
    }

    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
    }

    public void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType)
    {
    }

    public void AddRangedAttackEffects(DamageAndEffectContainer attackEffects)
    {
    }

    public void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff)
    {
    }

    public void ApplyDeathEffects(DwarfCombat dwarfCombat)
    {
    }

    public bool HasSpecialRune(string name)
    {
        return false;
    }

    public float GetRuneStat(GlobalRuneStat stat)
    {
        return 0f;
    }
}
