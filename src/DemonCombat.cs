using UnityEngine;

/// <summary>
/// Combat of a raid demon. DamageHandler adds the damage of each demon ability to its total here,
/// for the demon's damage bars.
/// </summary>
public class DemonCombat : DwarfCombat
{
    [HideInInspector] public float disintegrateDamage;
    [HideInInspector] public float livingFlameDamage;
    [HideInInspector] public float ultimateDamage;
}
