/*
 * Carries one hit's damage and on-hit settings from an attacker to whatever resolves it: the
 * amount, which of dodge, block and parry may apply, crit chance, lifesteal, knockback, damage
 * type and debuffs to apply. One constructor fills basic-attack defaults from the attacker's
 * current stats; the other copies an existing container so the copy can be changed independently.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageAndEffectContainer
{
    public bool canCrit = false;
    public bool isDodgeable;
    public bool isBlockable;
    public bool isParryable;
    public bool isExecute;
    public bool isTrueDamage;
    public string source;
    public float dmg;
    public float lifesteal;
    public float critChance;
    public Vector2 impactForce;
    public string ultimate;
    /// <summary>
    /// Each debuff maps to a list of floats; the copy constructor duplicates these lists so edits
    /// to one container's lists do not reach another's.
    /// </summary>
    public Dictionary<StatusHandler.Debuff, List<float>> debuffs = new Dictionary<StatusHandler.Debuff, List<float>>();
    public DwarfCombat attacker;
    public bool displayDmg = true;
    public string info;
    public float magicPenetration = 0;
    public DamageType damageType;

    // Basic damage attack
    public DamageAndEffectContainer(DwarfCombat attacker, float dmg)
    {
        this.attacker = attacker;
        this.dmg = dmg;
        isDodgeable = true;
        isBlockable = true;
        isParryable = true;
        isTrueDamage = false;
        source = "BasicAttack";
        lifesteal = 0;
        ultimate = "None";
        canCrit = true;
        critChance = attacker.combatStats.GetCurrentCritChance();
        impactForce = attacker.dwarfStats.getImpactForce();
        damageType = attacker.dwarfStats.damageType;
        displayDmg = true;
        info = "other";
        magicPenetration = 0;
    }

    /// <summary>
    /// Copies every field; attacker is shared by reference, impactForce is a fresh Vector2 and
    /// debuffs are rebuilt by DeepCopy.
    /// </summary>
    public DamageAndEffectContainer(DamageAndEffectContainer copy)
    {
        this.canCrit = copy.canCrit;
        this.critChance = copy.critChance;
        this.source = copy.source;
        this.dmg = copy.dmg;
        this.lifesteal = copy.lifesteal;
        this.impactForce = new Vector2(copy.impactForce.x, copy.impactForce.y);
        this.ultimate = copy.ultimate;
        this.damageType = copy.damageType;
        this.debuffs = DeepCopy(copy.debuffs);
        this.attacker = copy.attacker;
        this.isExecute = copy.isExecute;
        this.isDodgeable = copy.isDodgeable;
        this.isBlockable = copy.isBlockable;
        this.isParryable = copy.isParryable;
        this.isTrueDamage = copy.isTrueDamage;
        this.displayDmg = copy.displayDmg;
        this.info = copy.info;
        this.magicPenetration = copy.magicPenetration;
    }

    // Deep copies the debuffs dictionary
    static Dictionary<StatusHandler.Debuff, List<float>> DeepCopy(Dictionary<StatusHandler.Debuff, List<float>> original)
    {
        Dictionary<StatusHandler.Debuff, List<float>> copy = new Dictionary<StatusHandler.Debuff, List<float>>();
        foreach (KeyValuePair<StatusHandler.Debuff, List<float>> entry in original)
        {
            List<float> valueCopy = new List<float>(entry.Value); // Deep copy of the list
            copy.Add(entry.Key, valueCopy);
        }

        return copy;
    }
}
