/// <summary>
/// One active debuff or buff on a unit: who applied it, its stacks and strength, and the time it
/// has left.
/// </summary>
public class StatusEffect
{
    public int numStacks;
    // What the effect is worth: a fraction for stat and damage changes (ResistAllUp: resistance
    // points, on the 0 to 100 scale), health for a shield, health per second for regeneration.
    public float quantity;
    public DwarfCombat combatOrigin;
    public float duration;
    // Time since the last damage or healing tick.
    public float tickTimer;

    public StatusEffect(DwarfCombat combatOrigin, float duration, int numStacks, float quantity)
    {
        this.combatOrigin = combatOrigin;
        this.duration = duration;
        this.numStacks = numStacks;
        this.quantity = quantity;
    }
}
