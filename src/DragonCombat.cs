using UnityEngine;

/// <summary>
/// Combat of a raid dragon. DamageHandler adds the damage of each dragon ability to its total here,
/// for the dragon's damage bars.
/// </summary>
public class DragonCombat : DwarfCombat
{
    [HideInInspector] public float curseOfTheDragonDamage;
    [HideInInspector] public float dragonStormDamage;
    [HideInInspector] public float stormBiteDamage;
    [HideInInspector] public float frozenTombDamage;
    [HideInInspector] public float manaBurnDamage;
    [HideInInspector] public float ultimateDamage;
}
