/*
 * Resolves one incoming hit on a combatant. ReceiveDamage copies the attack container, rolls a
 * crit, runs avoidance (block, dodge, immunity, sacrifice), then resistance and penetration,
 * per-hit procs, multipliers from the target's debuffs and death prevention, and finally reduces
 * health. DamageAdjustmentsFromStatus and AddStatusEffects are called from inside ReceiveDamage
 * and both write to the copied container, so the execute flag and debuff table they change shape
 * the steps after them. Crystal stacks, the Void Slash pool and the Piercing Arrow dampening
 * persist across calls on the same handler. The dealt amount is credited to the attacker's battle
 * stats and, for dwarf and boar targets, written to the damage log.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageHandler {

    /// <summary>
    /// Stats, combat stats, combatant and status handler are cached from the owning combatant in
    /// the constructor, and every step below reads and writes through them.
    /// </summary>
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;

    private DwarfCombat _dwarfCombat;

    private StatusHandler _statusHandler;

    /// <summary>
    /// Counts non-DoT, non-physical hits reduced by the holy crystal; reaching 5 triggers an
    /// explosion and resets the count to 0.
    /// </summary>
    private int _holyCrystalStacks;

    /// <summary>
    /// Counts non-DoT, non-physical hits reduced by the dark crystal; reaching 5 triggers an
    /// explosion with the banked amount and resets the count.
    /// </summary>
    private int _darkCrystalStacks;

    /// <summary>
    /// Set to a quarter of max health just before the holy crystal explosion; it is not built up
    /// from hits.
    /// </summary>
    private float _holyCrystalAmount;

    /// <summary>
    /// Running total of damage removed by the dark crystal since the last explosion; it becomes the
    /// explosion's strength at the fifth stack and is then cleared.
    /// </summary>
    private float _darkCrystalAmount;

    /// <summary>
    /// Damage swallowed while the Void Slash timer runs; UseVoidSlashAmount hands it out and clears
    /// it.
    /// </summary>
    private float _voidSlashAmount;

    /// <summary>
    /// Divisor for Piercing Arrow knockback. It grows fourfold on each such hit while the target is
    /// already being pushed back, giving 4 on the first chained hit and 16 on the next. A Piercing
    /// Arrow hit while the target is not being pushed back resets it to 1.
    /// </summary>
    private float _impactDampening=1;

    /// <summary>
    /// Created only for dwarf-race owners and left null otherwise, which is why logging below uses
    /// a null-conditional call.
    /// </summary>
    public DamageLogger logger;

    /// <summary>
    /// Takes stats, combat stats and the status handler from the given combatant, so those must
    /// already be set on it when this handler is built.
    /// </summary>
    public DamageHandler(DwarfCombat dwarfCombat) {
        _dwarfCombat=dwarfCombat;
        _dwarfStats=dwarfCombat.dwarfStats;
        _combatStats=dwarfCombat.combatStats;
        _statusHandler=dwarfCombat.statusHandler;
        _holyCrystalStacks=0;
        _holyCrystalAmount=0;
        _darkCrystalStacks=0;
        _darkCrystalAmount=0;
        _voidSlashAmount = 0;
        
        if(_dwarfStats.race==Race.Dwarf)
            logger=new DamageLogger();
        
    }

    /// <summary>
    /// Returns whether the target died, whether the hit crit, and the damage actually dealt, which
    /// is 0 when the hit is fully avoided. isMeleeAttack only affects thorns: melee hits trigger
    /// them without a roll. The order is fixed and matters: crit roll, avoidance, crit bonus,
    /// Shieldwall, resistance and impact, crystals, procs, status multipliers, shield, death
    /// prevention, health reduction, then bookkeeping.
    /// </summary>
    public (bool isDead, bool isCrit, float damage) ReceiveDamage(DamageAndEffectContainer attackEffectsOrig, bool isMeleeAttack=false) {
        // Works on a new object, so fields reassigned below, such as isExecute and info, stay off
        // the caller's container.
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(attackEffectsOrig);

        DwarfStats attackerStats = attackEffects.attacker.dwarfStats;
        float damage = attackEffects.dmg;
        bool isCrit = false;
        bool dodgeable = attackEffects.isDodgeable;
        bool blockable = attackEffects.isBlockable;
        Vector2 impactForce = new Vector2(attackEffects.impactForce.x, attackEffects.impactForce.y);

        // Health fraction before this hit. The Sharp execute check further down uses this pre-hit
        // value, while other checks read current health again.
        float percHealth = _combatStats.GetHealthPerc();

        float critChance = attackEffects.critChance;

        // Only the first matching ultimate or item condition in this else-if chain applies to a
        // given hit.
        if(attackEffects.ultimate=="Piercing Arrow") {
            if(_dwarfCombat.IsBeingPushedBack()) {
                _impactDampening*=4;
                impactForce/=_impactDampening;
            }
            else {
                _impactDampening=1;
            }
        }
        else if(attackEffects.ultimate=="Kugelblitz" && _statusHandler.HasDebuff(StatusHandler.Debuff.Shocked)) {
            //kugelblitz has double crit chance against shocked enemies
            critChance*=2;
        }
        else if(attackerStats.isUnarmed && _statusHandler.HasDebuff(StatusHandler.Debuff.Fractured) && attackEffects.attacker.teamManager.persistentEffects.HasSpecialRune("Iron Fists")) {
            // Unarmed attackers with the Iron Fists rune double their crit chance against
            // fractured targets, so 0.3 becomes 0.6.
            critChance*=2;
        }
        else if(attackEffects.attacker.dwarfStats.itemSet == "Demon Hunter Set" && attackEffects.ultimate=="Chakram Throw" && _dwarfStats.GetCurrentMana() <= 10) {
            // Demon Hunter Set Chakram Throw against a target with at most 10 mana makes poison
            // certain. It adds a new entry with chance 1 and standard duration, or forces an
            // existing entry's chance to 1.
            if(!attackEffects.debuffs.ContainsKey(StatusHandler.Debuff.Poisoned)) {
                attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float>{1, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned]});
            }
            else {
                //from description it is not clear what is supposed to happen when the dwarf already has the debuff, so I'm rolling with this:
                attackEffects.debuffs[StatusHandler.Debuff.Poisoned][0]=1;
            }
        }
        
        // Decimate multiplies damage tenfold and makes the hit impossible to block or dodge.
        if(attackEffects.attacker.combatStats.CanDecimate()) {
            damage*=10;
            dodgeable=false;
            blockable=false;
        }
        
        // Reflected damage from thorns or from blocked-damage reflection can be neither blocked
        // nor dodged.
        if(attackEffects.source=="Reflected") {
            dodgeable=false;
            blockable=false;
        }
        
        // Frozen targets cannot block or dodge. The Shattering Ice rune also adds its value as a
        // percentage to crit chance, so 20 adds 0.2.
        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen)) {
            dodgeable=false;
            blockable=false;
            float bonusCritRune = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.shatteringIceBonus);
            if(bonusCritRune>0) {
                critChance+=bonusCritRune/100;
            }
        }
        // The crit is rolled here but applied only after avoidance, so a blocked or dodged crit
        // still deals nothing.
        if(attackEffects.canCrit) {
            if(Random.value<critChance) {
                isCrit=true;
            }
            // Crit chance above 1 gives extra rolls. Each success multiplies the bonus by
            // overcritValue/100, adds it to damage and lowers the chance by 1. With damage 100,
            // overcrit 50 and chance 2.3, the first roll is certain: bonus 50, damage 150, chance
            // 1.3. The second roll succeeds at 0.3: bonus 25, damage 175. A chance of 0.3 then
            // ends the loop.
            float overcritValue = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.overcritValue);
            if(overcritValue > 0 && critChance>1) {
                float additionaldamage = damage;
                while(Random.value < (critChance-1)) {
                    additionaldamage *= overcritValue/100;
                    damage += additionaldamage;
                    critChance--;
                }
            }
        }
        
        // Procs and avoidance run only for hits with positive damage. Zero-damage hits go straight
        // on to the crit bonus, resistance and impact.
        if(damage>0) {
            
            // With the Ring of Thunder, the target restores mana when struck by thunder damage.
            if(attackEffects.damageType==DamageType.Thunder && _dwarfCombat.artifactController.CheckArtifacts("Ring of Thunder", _dwarfStats)) {
                _dwarfCombat.RestoreMana(_dwarfStats.manaRestoreOnThunder);
            }
            
            if(attackEffects.damageType==DamageType.Holy) {
                // Hits that are themselves Holy Explosions don't roll for another one, which stops
                // explosions from chaining.
                if(attackerStats.GetSecondaryStatValue(SecondaryStat.chanceToHolyExplosion)>0 && attackEffects.source!="Holy Explosion") {
                    if(Random.Range(0f, 1f) < attackerStats.GetSecondaryStatValue(SecondaryStat.chanceToHolyExplosion) / 100) {
                        _dwarfCombat.specialCombat.HolyExplosion(attackEffects.attacker);
                    }
                }
                // The Holy Alliance formation gives each holy hit a 10% chance to fracture the
                // target, with a quantity that scales with formation level.
                if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.HolyAlliance) && Random.value < 0.1f) {
                    int level = attackerStats.formations[ClanHelpers.Formation.HolyAlliance];
                    float fractureQuantity = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.HolyAlliance, level);
                    _statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, fractureQuantity);
                }
            }

            // Webs can come only from ultimates or basic attacks. The attacker's chanceToWeb is
            // compared directly with a 0–1 roll.
            if(attackerStats.chanceToWeb>0) {
                if(attackEffects.ultimate!="None" || attackEffects.source == "BasicAttack") {
                    if(Random.value<attackerStats.chanceToWeb) {
                        _dwarfCombat.specialCombat.CreateWeb(attackEffects.attacker, damage);
                    }
                }
            }

            // Executes skip all avoidance. Hits with the Sacrifice source skip it too, so a
            // redirected attack is not blocked, dodged or redirected again.
            if(!attackEffects.isExecute && attackEffects.source!="Sacrifice") {
                if(blockable) {
                    // An active Leap of Faith ultimate on the target makes the block certain.
                    if((Random.Range(0f, 1f) < _dwarfStats.getBlockChance() || _dwarfCombat.isUltimateActive("Leap of Faith"))) {
                        if(_dwarfStats.GetSecondaryStatValue(SecondaryStat.reflectBlockedDamage) >0) {
                            // Part of the blocked damage is sent back. For example, 200 blocked
                            // with 30% reflect returns 60. The Reflected source keeps that hit
                            // unavoidable and stops it from triggering thorns.
                            float damageAmountReflected = damage * _dwarfStats.GetSecondaryStatValue(SecondaryStat.reflectBlockedDamage) /100;
                            DamageAndEffectContainer aec = new DamageAndEffectContainer(_dwarfCombat, damageAmountReflected);
                            aec.impactForce=Vector2.zero;
                            aec.source="Reflected";
                            aec.ultimate="None";
                            aec.info="Vengeance";
                            attackEffects.attacker.ReceiveDamage(aec, true, false, false);
                        }
                        
                        // The damage is recorded as blocked before it is zeroed.
                        _combatStats.battleStats.defenseBlocked+=damage;
                        _dwarfCombat.BlockEffects(damage);
                        damage=0;
                        if(_dwarfStats.profession==Profession.Paladin) {
                            _dwarfCombat.HolyBlock();
                        }

                        // A block halves knockback rather than removing it.
                        impactForce/=2;
                    }
                }
                if(dodgeable) {
                    float dodgeChance = _combatStats.GetDodgeChance();
                    if(_statusHandler.HasDebuff(StatusHandler.Debuff.Pinned)) {
                        // Pinned cuts dodge chance by 30%, so 0.2 becomes 0.14.
                        dodgeChance*=0.7f;
                    }
                    // Dodges are certain while Dancing Dagger or its timer is active.
                    if(Random.Range(0f, 1f) < dodgeChance || _dwarfCombat.isUltimateActive("Dancing Dagger") || _dwarfCombat.isUltimateTimerActive("Dancing Dagger")) {
                        _combatStats.battleStats.defenseDodged+=damage;
                        _dwarfCombat.DodgeEffects(damage);
                        damage=0;
                    }
                }
                // Immunity is checked after block and dodge, so it zeroes damage even when both of
                // those fail.
                if(_statusHandler.HasBuff(StatusHandler.Buff.Immune)) {
                    _dwarfCombat.ImmuneEffects();
                    damage=0;
                }

                // Sacrifice passes a copy of the attack, marked with the Sacrifice source, to the
                // status handler, and the target takes no damage here.
                if(damage>0 && _statusHandler.HasBuff(StatusHandler.Buff.Sacrifice)) {
                    DamageAndEffectContainer sacrificedAttackEffects = new DamageAndEffectContainer(attackEffects);
                    sacrificedAttackEffects.source="Sacrifice";
                    _statusHandler.RedirectAttackToSacrifice(sacrificedAttackEffects);
                    _dwarfCombat.SacrificeEffects();
                    damage=0;

                }
            }
        }
        
        // Crit bonuses apply only to the damage left after avoidance.
        if(isCrit) {
            if(attackEffects.damageType==DamageType.Ice) {
                // The Absolute Zero rune adds its percentage before the crit multiplier and chills
                // the target. For example, 100 damage with a bonus of 30 becomes 130 before crit
                // scaling.
                float absoluteZeroBonus = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.absoluteZeroBonus);
                if(absoluteZeroBonus > 0) {
                    damage += damage*absoluteZeroBonus/100;
                    _statusHandler.ApplyDebuff(StatusHandler.Debuff.Chilled, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled], attackEffects.attacker, 1);
                }
            }
            
            damage*=attackerStats.getCritDamage();
            
            // Crits push 20% harder.
            impactForce*=1.2f;
        }

        // Shieldwall quarters knockback. Non-true damage is halved, and the remaining half is
        // recorded, which equals the amount prevented.
        if(_dwarfCombat.isUltimateTimerActive("Shieldwall")) {
            impactForce/=4;
            if(!attackEffects.isTrueDamage) {
                damage /=2;
                _combatStats.battleStats.defenseReduction+=damage;
            }
        }

        // Resistance is a percentage looked up by damage type. It scales damage, knockback and the
        // chance of resisting debuffs further down.
        float resistance = _dwarfStats.resistances[attackEffects.damageType];

        if(_statusHandler.HasBuff(StatusHandler.Buff.ResistAllUp)) {
            resistance+=_statusHandler.buffs[StatusHandler.Buff.ResistAllUp].quantity;
        }

        // For physical hits, Last Stand adds 25 and then armor penetration, capped at 100%,
        // removes a share. For example, 40 resistance with 25% penetration gives 30.
        if(attackEffects.damageType==DamageType.Physical) {
            if(_statusHandler.HasBuff(StatusHandler.Buff.LastStand)) {
                resistance+=25;
            }
            float armorPenetration = Mathf.Min(1, attackerStats.GetSecondaryStatValue(SecondaryStat.armorPenetration) /100);
            resistance *= 1- (armorPenetration);

            // Black Hole replaces physical resistance with 90 and ignores the armor penetration
            // above, but the fractured and chill reductions below still apply.
            if(_dwarfCombat.isUltimateTimerActive("Black Hole")) {
                resistance=90;
            }
        }
        else if(attackEffects.damageType!=DamageType.Poison) {
            // For non-physical, non-poison hits, penetration is the attacker's stat plus the
            // attack's own value, capped at 1. Poison resistance is never penetrated.
            float magicPenetration = Mathf.Min(1, attackerStats.GetSecondaryStatValue(SecondaryStat.magicPenetration) /100 + attackEffects.magicPenetration);

            resistance *= 1 - (magicPenetration);
        }


        // Fractured scales resistance by 1 minus its quantity, so 0.2 turns 30 into 24.
        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Fractured)) {
            resistance*=(1-_statusHandler.debuffs[StatusHandler.Debuff.Fractured].quantity);
        }

        float resistancePenFromRune = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.chilledResistShred);

        // Chill shred applies per stack. A value of 10 with 3 stacks multiplies resistance by 0.7.
        // A product above 1 would make resistance negative, and the clamp on the next step raises
        // it to 0.
        if(resistancePenFromRune > 0 && _statusHandler.HasDebuff(StatusHandler.Debuff.Chilled)) {
            resistance*=1-(resistancePenFromRune/100)*_statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks;
        }

        // Clamped to 0–95, so no hit is ever fully resisted.
        resistance = Mathf.Min(Mathf.Max(0,resistance), 95);

        
        // Knockback scales with resistance and is applied even when damage has already been
        // zeroed.
        impactForce*=(1- (resistance/100));
        _dwarfCombat.ApplyImpact(impactForce);

        // A fully avoided hit returns here without status effects, procs, thorns or damage stats.
        // isCrit is reported as false even if a crit was rolled.
        if(damage==0) {
            return (false, false, 0f);
        }

        // Crystals and Void Slash act only on non-physical damage that is neither an execute nor
        // true damage.
        if(attackEffects.damageType!=DamageType.Physical && !attackEffects.isExecute && !attackEffects.isTrueDamage) {

                // The dark crystal reduces damage by its percentage, banks the removed amount and
                // adds a stack unless the hit is DoT. For example, 100 damage at 20% removes 20
                // and banks 20.
                if(_dwarfStats.darkCrystal>0) {
                    if(attackEffects.source!="DoT") {
                        _darkCrystalStacks++;
                    }
                    float damageReduction = damage * _dwarfStats.darkCrystal/100;
                    _darkCrystalAmount+=damageReduction;
                    damage-= damageReduction;

                    // DoT ticks bank damage without adding stacks, so the banked total can include
                    // more than five hits' worth.
                    if(_darkCrystalStacks==5) {
                        _dwarfCombat.specialCombat.DarkCrystalExplosion(_darkCrystalAmount);
                        _darkCrystalStacks=0;
                        _darkCrystalAmount=0;
                    }
                    

                }

                // The holy crystal also reduces damage by its percentage but banks nothing. Its
                // explosion uses 25% of max health, which is 250 at 1000 max health.
                if(_dwarfStats.holyCrystal>0) {
                    if(attackEffects.source!="DoT") {
                        _holyCrystalStacks++;
                    }
                    float damageReduction = damage * _dwarfStats.holyCrystal/100;
                    damage-=damageReduction;

                    if(_holyCrystalStacks==5) {
                        _holyCrystalAmount=_combatStats.GetCurrentMaxHealth()*0.25f;
                        _dwarfCombat.specialCombat.HolyCrystalExplosion(_holyCrystalAmount);
                        _holyCrystalStacks=0;
                    }

                }

                // Void Slash takes everything left after the crystals into its pool and shows it
                // as a block.
                if(_dwarfCombat.isUltimateTimerActive("Void Slash")) {
                    _voidSlashAmount+=damage;
                    _dwarfCombat.BlockEffects(damage);
                    damage=0;
                }
            
        }

        // With Alcoholic, each landed hit has a 5% chance to heal 10% of max health and make the
        // target Drunk for 10 seconds.
        if(_dwarfStats.specialItems.Contains("Alcoholic") && Random.value<0.05f) {
            _dwarfCombat.BeerEffects();
            float health = _combatStats.GetCurrentMaxHealth()*0.1f;
            _dwarfCombat.ReceiveHealing(health, false, _dwarfCombat, "Regeneration");
            _statusHandler.ApplyBuff(StatusHandler.Buff.Drunk, 10f, _dwarfCombat, 0);
        }

        // Everything down to the matching closing brace, including thorns, status effects and race
        // on-hit effects, is skipped for DoT ticks.
        if(attackEffects.source!="DoT") {
            // Reflected hits never trigger thorns, so two combatants with thorns don't bounce
            // damage back and forth.
            if(_dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage)>0 && attackEffects.source != "Reflected") {
                bool thornsTriggered=false;
                // Melee hits trigger thorns without a roll. Other hits need the Thornward rune
                // roll, which also grants a 10-second shield equal to the thorn percentage of max
                // health.
                if(isMeleeAttack) {
                    thornsTriggered=true;
                }
                else {
                    float runeChanceForThornwardTrigger = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.thornwardChance);
                    if(runeChanceForThornwardTrigger > 0 && Random.value < runeChanceForThornwardTrigger/100) {
                        thornsTriggered=true;
                        float shieldAmount = _combatStats.GetCurrentMaxHealth() * _dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage)/100;
                        _statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10f, _dwarfCombat, shieldAmount);
                    }
                }

                if(thornsTriggered) {
                    // Thorn damage is a percentage of the target's max health, scaled by its
                    // damage multiplier. For example, 1000 max health, 5% thorns and a multiplier
                    // of 1.2 give 60.
                    float reflectedDamage = _combatStats.GetCurrentMaxHealth() * _dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage)/100 * (_combatStats.GetDamageMultiplier());
                    DamageAndEffectContainer aec = new DamageAndEffectContainer(_dwarfCombat, reflectedDamage);
                    aec.impactForce=Vector2.zero;
                    aec.source="Reflected";
                    aec.info="Thorns";
                    aec.ultimate="None";
                    // chanceToBleedOnReflect is used directly as the entry's application chance.
                    if(_dwarfStats.chanceToBleedOnReflect>0) {
                        aec.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float>{_dwarfStats.chanceToBleedOnReflect, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding]});
                    }
                    attackEffects.attacker.ReceiveDamage(aec, true, false, false);
                }
            }
        

        // Resistance also gives each debuff a second roll at being resisted.
        AddStatusEffects(attackEffects, resistance);

        // Spider basic attacks call PoisonFang. Demon hits have two separate 25% chances: one
        // strips a random buff, the other applies a 0.5 fracture.
        if(attackerStats.race == Race.Spider && attackEffects.source=="BasicAttack") {
            //spiders have a chance to poison on basic attack
            _dwarfCombat.specialCombat.PoisonFang(attackEffects);
        }
        else if(attackerStats.race == Race.Demon) {
            if(Random.value < 0.25f) {
                _dwarfCombat.statusHandler.RemoveRandomBuff();
            }
            if(Random.value < 0.25f) {
                _dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, 0.5f);
            }
        }
        }

        
        // Sharp items turn a crit into an execute when the target was below 10% health before this
        // hit.
        if(percHealth<0.1 ) {
            if(isCrit && attackerStats.specialItems.Contains("Sharp")) {
                attackEffects.isExecute=true;
            }
        }

        // Executes skip all reductions and death prevention; their damage is set to current health
        // plus 10 further down.
        if(!attackEffects.isExecute) {

            // True damage skips resistance, flat damage reduction (capped at 95%), the 25% cut for
            // Frozen targets and Heart of Darkness.
            if(!attackEffects.isTrueDamage) {
                damage*= (1-(resistance/100));
                float damageReductionPerc = _dwarfStats.GetSecondaryStatValue(SecondaryStat.damageReduction)/100;
                damage*=1-Mathf.Min(0.95f, damageReductionPerc);

                if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen)) {
                    damage*=0.75f;
                }

                // Heart of Darkness cuts damage by half the missing health fraction, so at 40%
                // health damage is multiplied by 0.7.
                if(_dwarfStats.specialItems.Contains("Heart of Darkness")) {
                    damage*=1-(1-_combatStats.GetHealthPerc())*0.5f;
                }
            }
            

            // This call can set isExecute on the copied container. The rest of this block still
            // runs, and the execute step further down then sets the final damage.
            float damageMultiplierFromStatus = DamageAdjustmentsFromStatus(attackEffects);

            // Bludgeon Company raises the multiplier with missing health. A scaling of 0.01 at 50%
            // health adds 0.1.
            if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.BludgeonCompany)) {
                float incomingDamagePerMissingHPChange = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.BludgeonCompany, attackerStats.formations[ClanHelpers.Formation.BludgeonCompany]);
                damageMultiplierFromStatus+= incomingDamagePerMissingHPChange * (1-_dwarfCombat.combatStats.GetHealthPerc()) * 20;
            }

            // Defenders in Squires of Fire take less fire damage by the formation's scaling value.
            if(attackEffects.damageType == DamageType.Fire && _dwarfStats.formations.ContainsKey(ClanHelpers.Formation.SquiresOfFires)) {
                damageMultiplierFromStatus-= ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.SquiresOfFires, _dwarfStats.formations[ClanHelpers.Formation.SquiresOfFires]);
            }


            damage*=damageMultiplierFromStatus;

            // The shield absorbs what it can, and the value it returns becomes the damage.
            if(_statusHandler.HasBuff(StatusHandler.Buff.Shield)) {
                damage=_statusHandler.ApplyDamageToShield(damage);
            }

            // Heart of Iron caps a single hit at a percentage of max health, so 20 with 1000 max
            // health caps it at 200.
            if(_dwarfStats.heartOfIron>0) {
                float damageThreshold = _dwarfStats.heartOfIron/100 * _combatStats.GetCurrentMaxHealth();
                if(damage>damageThreshold) {
                    damage=damageThreshold;
                    _dwarfCombat.artifactController.CheckArtifacts("Heart of Iron", _dwarfStats);
                }


            }
            
            // A lethal hit tries three escapes in order: the Mug of Everlasting Bock heal, a
            // team-level block of the killing blow, then a 50% Fast Reflexes dodge. The first that
            // succeeds sets damage to 0.
            if(_dwarfStats.wouldKill(damage)) {
                if(_dwarfCombat.artifactController.CheckArtifacts("Mug of Everlasting Bock", _dwarfStats)) {
                    _dwarfCombat.BeerEffects();
                    float health = _combatStats.GetCurrentMaxHealth()* _dwarfStats.bockBeerHealPerc;
                    _dwarfCombat.ReceiveHealing(health, false, _dwarfCombat, "Regeneration");
                    _statusHandler.ApplyBuff(StatusHandler.Buff.Drunk, 10f, _dwarfCombat, 0);
                    damage=0;
                }
                else if(_dwarfCombat.teamManager.SignalPotentialKillingBlow(_dwarfCombat)) {
                    damage=0;
                }
                else if(_dwarfStats.specialItems.Contains("Fast Reflexes") && Random.value < 0.5f) {
                    _dwarfCombat.DodgeEffects(damage);
                    damage=0;
                }
            }
        }

        // Lifesteal uses the damage after reductions, before the execute override and before
        // health reduction reports the amount actually dealt.
        float lifesteal = attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeSteal)/100;

        // Bloodseeker adds 50% lifesteal, or 100% against bleeding targets. Other attacks heal the
        // attacker only when the target is bleeding and lifesteal is positive.
        if(attackEffects.ultimate=="Bloodseeker") {
            lifesteal+=0.5f;
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding)) {
                lifesteal+=0.5f;
            }
            attackEffects.attacker.ReceiveHealing(damage*lifesteal, false, attackEffects.attacker, "lifeSteal");
            
        }
        else if( _statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && lifesteal>0) {
            attackEffects.attacker.ReceiveHealing(damage*lifesteal, false, attackEffects.attacker, "lifeSteal");
            
        }

        if(attackerStats.itemSet=="Centurion Set") {
            // The attacker's area heal receives this hit's damage and 0.5.
            attackEffects.attacker.HealAlliesInArea(damage, 0.5f, "Centurion Set");
        }

        if(attackEffects.isExecute) {
            // Current health plus 10 makes sure the hit is larger than the target's remaining
            // health.
            damage=_dwarfStats.getCurrentHealth()+10;
        }

        (bool isDead, float damageDealt) deathTuple = _dwarfStats.reduceHealth(damage);
        // reduceHealth reports the damage actually dealt, and that value replaces the computed one
        // for all stats and for the return value.
        bool isDead = deathTuple.isDead;
        damage=deathTuple.damageDealt;

        _combatStats.battleStats.defenseTaken+=damage;
        string detailSource = attackEffects.source;
        // Only dwarf and boar attackers record damage per info label.
        bool gatherAdditionalDamageSources = attackEffects.attacker.dwarfStats.race==Race.Dwarf || attackEffects.attacker.dwarfStats.race==Race.Boar;
        // Any ultimate hit counts as ultimate damage, which takes precedence over its source, and
        // its name becomes the log source.
        if(attackEffects.ultimate!="None") {
            attackEffects.attacker.combatStats.battleStats.damageUltimate+=damage;
            detailSource=attackEffects.ultimate;
        }
        else {
            // Non-ultimate hits are sorted into buckets by source. Battlerune and BasicAttack hits
            // don't record a detailed source.
            switch(attackEffects.source) {
                case "Reflected":
                    attackEffects.attacker.combatStats.battleStats.damageReflected+=damage;
                    if(gatherAdditionalDamageSources) {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damage);
                    }
                    break;
                case "DoT":
                    attackEffects.attacker.combatStats.battleStats.damageDoT+=damage;
                    if(gatherAdditionalDamageSources) {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damage);
                    }
                    break;
                case "Battlerune":
                    attackEffects.attacker.combatStats.battleStats.damageBattlerune+=damage;
                    break;
                case "BasicAttack":
                    attackEffects.attacker.combatStats.battleStats.damageAutoAttack+=damage;
                    break;
                default:
                    attackEffects.attacker.combatStats.battleStats.damageOther+=damage;
                    if(gatherAdditionalDamageSources) {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damage);
                    }
                    break;
            }
                
        }
        
        // Race-specific attackers keep per-ability totals. The casts throw InvalidCastException if
        // the attacker object is not the matching subclass.
        if(attackEffects.attacker.dwarfStats.race==Race.Dragon) {
            
            DragonCombat dragonAttacker = (DragonCombat)attackEffects.attacker;
            // Renaming info here changes the label used as the log source further down.
            switch(attackEffects.source) {
                case "Meteor":
                    dragonAttacker.curseOfTheDragonDamage+=damage;
                    attackEffects.info="dragoncurse";
                    break;
                case "Tornado":
                    dragonAttacker.dragonStormDamage+=damage;
                    attackEffects.info="dragonstorm";
                    break;
                case "StormBite":
                    dragonAttacker.stormBiteDamage+=damage;
                    attackEffects.info="stormbite";
                    break;
                default:
                    break;
            }

            // Ring damage is matched by info after the source switch, so a ring label set by the
            // caller is kept.
            switch(attackEffects.info) {
                case "Frostbringer Ring":
                    dragonAttacker.frozenTombDamage+=damage;
                    attackEffects.info="frozentomb";
                    break;
                case "Stormbringer Ring":
                    dragonAttacker.manaBurnDamage+=damage;
                    attackEffects.info="manaburn";
                    break;
                default:
                    break;
            }

            // Only these three ultimates count as dragon ultimate damage.
            switch(attackEffects.ultimate) {
                case "Eruption":
                case "Avalanche":
                case "Thunderstorm":
                    dragonAttacker.ultimateDamage+=damage;
                    break;
                default:
                    break;
            }
        }
        else if(attackEffects.attacker.dwarfStats.race==Race.Spider) {
            SpiderCombat spiderAttacker = (SpiderCombat) attackEffects.attacker;
            // Spider DoT counts as Poison Domain damage, while basic attacks and Poison Fang count
            // as Poison Fangs.
            switch(attackEffects.source) {
                case "DoT":
                    spiderAttacker.poisonDomainDamage+=damage;
                    break;
                case "BasicAttack":
                case "PoisonFang":
                    spiderAttacker.poisonFangsDamage+=damage;
                    break;
                case "Web":
                    spiderAttacker.arachnidDamage+=damage;
                    attackEffects.info="arachnid";
                    break;
                default: 
                    break;
            }

            

            if(attackEffects.ultimate!="None") {
                spiderAttacker.ultimateDamage+=damage;
            }

            
        }
        else if(attackEffects.attacker.dwarfStats.race ==Race.Demon) {
            DemonCombat demonAttacker = (DemonCombat) attackEffects.attacker;
            // Disintegrate and Living Flame hits are tallied separately and relabelled for the
            // log.
            switch(attackEffects.source) {
                case "Disintegrate":
                    demonAttacker.disintegrateDamage+= damage;
                    attackEffects.info="disintegrate";
                    break;
                case "LivingFlame":
                    demonAttacker.livingFlameDamage+= damage;
                    attackEffects.info="living_flame";
                    break;
                default:
                    break;
            }

            if(attackEffects.ultimate!="None") {
                demonAttacker.ultimateDamage+=damage;
            }
        }

        // Only dwarf and boar targets that took damage are logged. The logger exists only for
        // dwarf-race owners, so boar targets write nothing.
        if(_dwarfStats.race==Race.Dwarf || _dwarfStats.race==Race.Boar) {
            if(damage>0) {
                _combatStats.battleStats.AddDefenseTakenByElement(attackEffects.damageType.ToString(), damage);
                // The info value "other" falls back to the ultimate name or the source chosen
                // above.
                if(attackEffects.info!="other") {
                    detailSource=attackEffects.info;
                }
                // The amount is rounded up to a whole number and stamped with the current battle
                // duration.
                logger?.LogDamage(new DamageLogContainer() { damageSource  = detailSource, damageType= attackEffects.damageType.ToString(), damageAmount = Mathf.CeilToInt(damage), timestamp = BattleManager.Instance.GetBattleDuration()});
            }
        }
        
        // Threshold effects fire on every surviving hit below the threshold, not only on crossing
        // it. Below half health, both checks run.
        if(!isDead) {
            percHealth=_combatStats.GetHealthPerc();
                if(percHealth<0.5f) {
                    CheckHalfHealthEffects();
                }
                if(percHealth<0.75f) {
                    CheckThreeQuartersHealthEffects();
                }
        }
        
        return (isDead, isCrit, damage);
    }

    /// <summary>
    /// Signals the team that this combatant is below half health.
    /// </summary>
    private void CheckHalfHealthEffects() {
        _dwarfCombat.teamManager.SignalHalfHealth(_dwarfCombat);
    }

    /// <summary>
    /// If the Dragon Bacon artifact check passes, the combatant heals all missing health and gains
    /// ResistAllUp equal to dragonBacon for 10 seconds.
    /// </summary>
    private void CheckThreeQuartersHealthEffects() {
        if(_dwarfCombat.artifactController.CheckArtifacts("Dragon Bacon", _dwarfStats)) {
            float healAmount = _combatStats.GetCurrentMaxHealth() - _dwarfStats.getCurrentHealth();
            _dwarfCombat.ReceiveHealing(healAmount, false, _dwarfCombat, "Regeneration");
            _statusHandler.ApplyBuff(StatusHandler.Buff.ResistAllUp, 10f, _dwarfCombat, _dwarfStats.dragonBacon);
        }
    }

    /// <summary>
    /// Builds a multiplier that starts at 1. Debuff-based bonuses are added first, then attacker
    /// fear, Soldiers of Heaven and Blessing of Protection scale it down. Fatality stats instead
    /// set isExecute when target health is below their threshold and the damage type matches, which
    /// skips that debuff's bonus. For example, 30 damageAgainstBleeding against a bleeding target
    /// gives 1.3.
    /// </summary>
    private float DamageAdjustmentsFromStatus(DamageAndEffectContainer attackEffects) {
        float multiplier = 1;
        DwarfStats attackerStats = attackEffects.attacker.dwarfStats;
        float percHealth = _combatStats.GetHealthPerc();
        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding)) {
                // A fatalityOnBleed of 20 executes physical hits on bleeding targets below 20%
                // health.
                if(percHealth< attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnBleed)/100 && attackEffects.damageType == DamageType.Physical) {
                    attackEffects.isExecute=true;
                }
                else {
                    multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstBleeding)/100;
                }
            }
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Burning)) {
                if(percHealth< attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnBurn)/100 && attackEffects.damageType == DamageType.Fire) {
                    attackEffects.isExecute=true;
                }
                else {
                    // Heart of Fire doubles the base against burning targets by adding a whole 1.
                    if(attackerStats.specialItems.Contains("Heart of Fire")) {
                        multiplier+=1;
                    }
                    if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.SquiresOfFires)) {
                        multiplier+= ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.SquiresOfFires, attackerStats.formations[ClanHelpers.Formation.SquiresOfFires]);
                    }
                }
                
                
            }
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen)) {
                if(percHealth< attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnFreeze)/100 && attackEffects.damageType == DamageType.Ice) {
                    attackEffects.isExecute=true;
                }
                else {
                    if(attackEffects.damageType==DamageType.Fire) {
                        multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.fireDamageAgainstFrozen)/100;
                    }
                    // Blizzard adds 1.5 against frozen targets.
                    if(attackEffects.ultimate=="Blizzard") {
                        multiplier+=1.5f;
                    }

                    if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.Icebreakers)) {
                        multiplier+=ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.Icebreakers, attackerStats.formations[ClanHelpers.Formation.Icebreakers]);
                    }
                }
            }
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled)) {
                // The chill bonus scales per stack: 5 per stack with 3 stacks adds 0.15.
                multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstChilled)/100 * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks;
            }
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked)) {
                if(percHealth< attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnShock)/100 && attackEffects.damageType == DamageType.Thunder) {
                    attackEffects.isExecute=true;
                }
                else {
                    if(attackEffects.damageType==DamageType.Thunder) {
                        multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.thunderDamageAgainstShocked)/100;
                    }
                    if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.SoldiersOfHeaven)) {
                        // Against shocked targets, the attacker's Soldiers of Heaven formation
                        // adds a flat 0.2.
                        multiplier+=0.2f;
                    }
                }
                

                
            }
            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Poisoned)) {
                if(percHealth< attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnPoison)/100 && attackEffects.damageType == DamageType.Poison) {
                    attackEffects.isExecute=true;
                }
                else {
                    // The poison bonus scales per stack like chill.
                    multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstPoison)/100 * _statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks;

                    // At 5 or more poison stacks, attackers with poisonBurst trigger Black Lotus.
                    if(_statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks>=5 && attackEffects.attacker.dwarfStats.poisonBurst>0) {
                        _dwarfCombat.specialCombat.BlackLotusEffect(attackEffects);
                    }
                }
                
            }

            if(_statusHandler.HasDebuff(StatusHandler.Debuff.Feared)) {
                if(attackerStats.itemSet == "Night Set") {
                    // Night Set adds 0.05 per fear stack.
                    multiplier+=_statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks* 0.05f;
                }
                if(attackEffects.damageType==DamageType.Dark)  {
                    multiplier+=attackerStats.GetSecondaryStatValue(SecondaryStat.darkDamageAgainstFear)/100 * _statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks;
                }
            }

            // The count is taken before debuffs can be removed below, so Doom damage still uses
            // it.
            int numDebuffs = _statusHandler.GetTotalNumberOfDebuffs();
            if(numDebuffs > 0) {
                if(attackerStats.GetSecondaryStatValue(SecondaryStat.damageIncreasePerDebuff)>0) {
                    multiplier+= (_statusHandler.GetTotalNumberOfDebuffs()) * attackerStats.GetSecondaryStatValue(SecondaryStat.damageIncreasePerDebuff) / 100;
                }
                float elementalistRune = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.elementalistValue)/100;
                // With 5 or more debuffs, the Cursed Amulet or a successful Elementalist rune roll
                // clears all of the target's debuffs and deals Doom damage. Doom is 0.5 per
                // debuff, times the attacker's damage multiplier, times intelligence plus strength
                // plus dexterity. For example, 5 debuffs, multiplier 1 and a sum of 60 give 150.
                if(numDebuffs>=5 && (attackEffects.attacker.artifactController.CheckArtifacts("Cursed Amulet", attackEffects.attacker.dwarfStats) || (elementalistRune>0 && Random.value<elementalistRune))) {
                    _statusHandler.RemoveAllDebuffs(false);

                    DamageAndEffectContainer attack = new DamageAndEffectContainer(attackEffects.attacker, 0);
                    attack.dmg = 0.5f * numDebuffs * attackEffects.attacker.combatStats.GetDamageMultiplier() * (attackerStats.intelligence + attackerStats.strength + attackerStats.dexterity) ;
                    attack.impactForce = Vector2.zero;
                    attack.source="Doom";
                    attack.info = "Doom";

                    _dwarfCombat.Doom(attackEffects.attacker, attack);
                }
            }
            
            // The Dwarven Set adds 0.25 while the target has an axe embedded.
            if(_dwarfCombat.HasAxeEmbeddedInTheirNervousSystem() && attackerStats.itemSet=="Dwarven Set") {
                multiplier+=0.25f;
            }
            if(attackEffects.attacker.statusHandler.HasDebuff(StatusHandler.Debuff.Feared)) {
                // A feared attacker loses 5% per stack multiplicatively, so 4 stacks give a factor
                // of 0.8.
                multiplier*=(1-0.05f*attackEffects.attacker.statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks);
            }
            if(_dwarfCombat.dwarfStats.formations.ContainsKey(ClanHelpers.Formation.SoldiersOfHeaven) && attackEffects.attacker.statusHandler.HasDebuff(StatusHandler.Debuff.Shocked)) {
                // A defender in Soldiers of Heaven takes 20% less from shocked attackers.
                multiplier*=0.8f;
            }
            // Blessing of Protection scales non-true damage by 1 minus its quantity.
            if(!attackEffects.isTrueDamage && _statusHandler.HasBuff(StatusHandler.Buff.BlessingOfProtection)) {
                multiplier*= (1-_statusHandler.buffs[StatusHandler.Buff.BlessingOfProtection].quantity);
            }

            // A negative multiplier is logged as an error and clamped to 0.
            if(multiplier<0) {
                Debug.LogError("Damage multiplier below 0!");
                multiplier=0;
            }
            
        return multiplier;
    }

    /// <summary>
    /// Merges debuff chances from the attacker's secondary stats into the container, then rolls
    /// each entry twice: once to apply and once against resistance. For example, a 0.3 chance
    /// against 40 resistance lands 0.3 × 0.6 = 0.18 of the time.
    /// </summary>
    private void AddStatusEffects(DamageAndEffectContainer attackEffects, float resistance) {
        DwarfStats attackerStats=attackEffects.attacker.dwarfStats;
        
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToPoison, StatusHandler.Debuff.Poisoned);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToBleed, StatusHandler.Debuff.Bleeding);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToBurn, StatusHandler.Debuff.Burning);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToShock, StatusHandler.Debuff.Shocked);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFreeze, StatusHandler.Debuff.Frozen);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFear, StatusHandler.Debuff.Feared);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToChill, StatusHandler.Debuff.Chilled);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFracture, StatusHandler.Debuff.Fractured);




        if(attackEffects.debuffs.Count>0) {
            foreach(KeyValuePair<StatusHandler.Debuff, List<float>> debuffInfo in attackEffects.debuffs) {
                float chanceToApplyDebuff = debuffInfo.Value[0];
                // Icebreakers raise freeze chance by 10% per chill stack, so 3 stacks multiply it
                // by 1.3.
                if(debuffInfo.Key==StatusHandler.Debuff.Frozen && attackerStats.formations.ContainsKey(ClanHelpers.Formation.Icebreakers) && _statusHandler.HasDebuff(StatusHandler.Debuff.Chilled)) {
                    chanceToApplyDebuff*=(1+_statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks*0.1f);
                }
                if(Random.Range(0f, 1f) < chanceToApplyDebuff) {
                    if(Random.Range(0f, 1f) < (resistance/100)) {
                        _dwarfCombat.ResistEffects();
                    }
                    else {
                        // The entry's base duration is adjusted by the attacker's stats for this
                        // debuff.
                        float duration = attackEffects.attacker.combatStats.GetAdjustedDurationForDebuff(debuffInfo.Key, debuffInfo.Value[1]);
                        _statusHandler.ApplyDebuff(debuffInfo.Key, duration, attackEffects.attacker, 1);
                        // A landed shock may also cause 5 seconds of bleeding, with a chance taken
                        // from bleedOnShock.
                        if(debuffInfo.Key==StatusHandler.Debuff.Shocked) {
                            if(Random.Range(0f,1f) < attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedOnShock)/100) {
                                _statusHandler.ApplyDebuff(StatusHandler.Debuff.Bleeding, 5f, attackEffects.attacker, 1);
                            }
                        }
                    }
                }
                
            }
        }

        // Poison Vial poisons for 10 seconds on single-target ultimates, with no application or
        // resistance roll.
        if(attackEffects.ultimate != "None" && attackerStats.specialItems.Contains("Poison Vial") && attackerStats.isUltimateSingleTarget) {
            _statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, 10f, attackEffects.attacker);
        }
        
    }

    /// <summary>
    /// Converts the percentage stat to 0–1. A new entry takes the standard duration. An existing
    /// entry has the chance added on top, so combined chances can go above 1, which makes the
    /// application roll certain.
    /// </summary>
    private void AddEffectsFromSecondaryStats(DamageAndEffectContainer attackEffects, SecondaryStat secondaryStat, StatusHandler.Debuff debuff) {
        float chance = attackEffects.attacker.dwarfStats.GetSecondaryStatValue(secondaryStat)/100;
        if(chance>0) {
            if(!attackEffects.debuffs.ContainsKey(debuff)) {
                attackEffects.debuffs.Add(debuff, new List<float>{chance, StatusHandler.DebuffStandardDuration[debuff]});
            }
            else {
                attackEffects.debuffs[debuff][0]+=chance;
            }
        }
    }

    /// <summary>
    /// Returns the pooled Void Slash damage and clears it, so each absorbed amount is handed out
    /// once.
    /// </summary>
    public float UseVoidSlashAmount() {
        float amount = _voidSlashAmount;
        _voidSlashAmount=0;
        return amount;
    }
}
