using UnityEngine;

/// <summary>
/// Combat of a raid spider. DamageHandler adds the damage of each spider ability to its total here.
/// </summary>
public class SpiderCombat : DwarfCombat
{
    [HideInInspector] public float poisonDomainDamage;
    [HideInInspector] public float poisonFangsDamage;
    [HideInInspector] public float arachnidDamage;
    [HideInInspector] public float ultimateDamage;
}
