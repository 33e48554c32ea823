using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battlerunes of the player team. Each dwarf holds one rune, which an ultimate it casts may charge.
/// Once the runes of all living dwarves are charged, the next ultimate cast is replaced by the
/// battlerune: a fire caster sets an inferno on the enemy frontline, any other caster drops a skull
/// per charged rune on it. All runes are then spent.
/// </summary>
public class BattleruneManager : MonoBehaviour
{
    public GameObject skullPrefab;
    public GameObject infernoPrefab;

    private Dictionary<DwarfCombat, bool> _charged = new Dictionary<DwarfCombat, bool>();

    private static float CHARGE_CHANCE = 0.5f;
    private static float SKULL_DROP_HEIGHT = 3f;
    private static float SKULL_SPACING = 0.6f;

    public void InitBattlerunes(List<DwarfCombat> team)
    {
        _charged.Clear();
        foreach (DwarfCombat dwarfCombat in team)
        {
            // Boars carry no rune.
            if (dwarfCombat.dwarfStats.race != Race.Boar)
            {
                _charged[dwarfCombat] = false;
            }
        }
    }

    /// <summary>
    /// Called after each ultimate. The chance to charge the caster's rune is raised by its
    /// battleruneChanceIncrease percentage.
    /// </summary>
    public void AddBattlerune(DwarfCombat dwarfCombat)
    {
        if (!_charged.ContainsKey(dwarfCombat))
        {
            return;
        }
        float chance = CHARGE_CHANCE * (1 + dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.battleruneChanceIncrease) / 100);
        if (Random.value < chance)
        {
            _charged[dwarfCombat] = true;
        }
    }

    /// <summary>
    /// Returns true when the battlerune is released in place of this ultimate.
    /// </summary>
    public bool CheckBattlerunes(string ultimate, DwarfCombat dwarfCombat)
    {
        if (!_charged.ContainsKey(dwarfCombat))
        {
            return false;
        }
        int numCharged = 0;
        foreach (KeyValuePair<DwarfCombat, bool> rune in _charged)
        {
            if (rune.Key.dwarfStats.isDead)
            {
                continue;
            }
            if (!rune.Value)
            {
                return false;
            }
            numCharged++;
        }

        TeamManager enemyManager = BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer);
        DwarfCombat frontline = enemyManager.FindFrontline(true);
        // The runes are kept for later when there is no enemy to strike.
        if (frontline == null)
        {
            return false;
        }

        foreach (DwarfCombat runeHolder in new List<DwarfCombat>(_charged.Keys))
        {
            _charged[runeHolder] = false;
        }

        float damage = dwarfCombat.combatStats.GetUltimateAmount();
        if (dwarfCombat.dwarfStats.damageType == DamageType.Fire)
        {
            ReleaseInferno(dwarfCombat, enemyManager, frontline, damage);
        }
        else
        {
            ReleaseSkulls(dwarfCombat, frontline, damage, numCharged);
        }
        BattleManager.Instance.DisplayAnnouncement(LocalizationManager.Instance.GetLocalizedString("Battle Results", "BATTLERUNE"), Color.magenta, 5);
        return true;
    }

    /// <summary>
    /// The inferno covers the enemy frontline and everything behind it up to 2.88 further on.
    /// </summary>
    private void ReleaseInferno(DwarfCombat caster, TeamManager enemyManager, DwarfCombat frontline, float damage)
    {
        Vector2 infernoPos = new Vector2(frontline.transform.position.x, frontline.dwarfStats.GetGround());
        Instantiate(infernoPrefab, infernoPos, Quaternion.identity);

        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(caster, damage);
        attackEffects.damageType = DamageType.Fire;
        attackEffects.isDodgeable = false;
        attackEffects.isBlockable = false;
        attackEffects.source = "Battlerune";
        attackEffects.info = "Inferno";
        attackEffects.impactForce = caster.dwarfStats.getImpactForceMagic();
        attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> { 1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning] });
        enemyManager.ApplyInfernoDamage(attackEffects, infernoPos, damage);
    }

    /// <summary>
    /// Skulls fall in a row from the frontline onward and burst where they land.
    /// </summary>
    private void ReleaseSkulls(DwarfCombat caster, DwarfCombat frontline, float damage, int numSkulls)
    {
        float direction = caster.isPlayer ? 1f : -1f;
        for (int i = 0; i < numSkulls; i++)
        {
            Vector2 skullPos = new Vector2(frontline.transform.position.x + direction * i * SKULL_SPACING, frontline.dwarfStats.GetGround() + SKULL_DROP_HEIGHT);
            GameObject skull = Instantiate(skullPrefab, skullPos, Quaternion.identity);
            skull.GetComponent<SkullBehaviour>().SetCasterAndDamage(caster, damage);
        }
    }
}
