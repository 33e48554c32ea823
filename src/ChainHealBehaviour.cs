using UnityEngine;

/// <summary>
/// Healing orb of the Chain Heal ultimate. It flies to its target, heals it for the caster's
/// ultimate amount and jumps on to the most wounded ally nearby, numTargets times in all.
/// </summary>
public class ChainHealBehaviour : MonoBehaviour
{
    private DwarfCombat _caster;
    private DwarfCombat _target;
    private float _speed = 5f;
    private int _life;

    private static float JUMP_RANGE = 1.5f;

    public void SetCasterAndTarget(DwarfCombat caster, DwarfCombat target)
    {
        _caster = caster;
        _target = target;
        _life = caster.dwarfStats.numTargets;
    }

    private void Update()
    {
        // The orb is gone as soon as it has no one left to heal.
        if (_target == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 targetPosition = _target.transform.position;
        float distance = Vector3.Distance(transform.position, targetPosition);
        float moveDistance = Mathf.Min(_speed * Time.deltaTime, distance);
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveDistance);

        if (distance - moveDistance < 0.1f)
        {
            _target.ReceiveHealing(_caster.combatStats.GetUltimateAmount(), _caster.combatStats.IsCriticalHit(), _caster, "ultimate");
            // Each jump is a little faster, up to twice the starting speed.
            if (_speed < 10f)
            {
                _speed += 0.5f;
            }

            _life -= 1;
            if (_life <= 0)
            {
                Destroy(gameObject);
                return;
            }
            _target = GetNextTarget();
        }
    }

    /// <summary>
    /// The living ally with the lowest health share within jump range, other than the one just
    /// healed; null when there is none.
    /// </summary>
    private DwarfCombat GetNextTarget()
    {
        DwarfCombat nextTarget = null;
        float minHealthPerc = float.MaxValue;
        foreach (DwarfCombat ally in _caster.teamManager.teamMembersCombat)
        {
            if (ally == _target || ally.dwarfStats.isDead || !ally.readyForCombat)
            {
                continue;
            }
            if (Vector3.Distance(transform.position, ally.transform.position) > JUMP_RANGE)
            {
                continue;
            }
            if (ally.combatStats.GetHealthPerc() < minHealthPerc)
            {
                minHealthPerc = ally.combatStats.GetHealthPerc();
                nextTarget = ally;
            }
        }
        return nextTarget;
    }
}
