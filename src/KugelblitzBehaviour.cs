/*
 * Moves a chain-lightning ball from target to target. SetCasterAndTarget must run first to build
 * the damage container, hop count and speed; Update then steers toward the current target, deals
 * damage on arrival and picks the next target within 1.5 units. Each hop costs one life, and the
 * object is destroyed when life runs out or no new target is found. With a fork chance set,
 * GetRandomCloseTarget may clone this object and start the clone on a second target with half the
 * remaining life.
 */
using System.Collections.Generic;
using UnityEngine;

public class KugelblitzBehaviour : MonoBehaviour
{
    private DwarfCombat _target;
    private DwarfCombat _combatOrigin;
    private float _speed;
    private DamageAndEffectContainer _damageAndEffectContainer;
    private int _life;
    private bool _isPlayer;
    
    private AudioSource _audioSource;
    private float _forkChance;

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    /// <summary>
    /// A remainingLife above zero is kept as the hop count and skips the fork chance; zero or less
    /// takes numTargets from the caster and may enable forking.
    /// </summary>
    public void SetCasterAndTarget(DwarfCombat caster, DwarfCombat target, int remainingLife = 0, float currentSpeed = 0f)
    {
        _combatOrigin = caster;
        _target = target;
        _isPlayer = _combatOrigin.isPlayer;
        
        _damageAndEffectContainer = new DamageAndEffectContainer(_combatOrigin, _combatOrigin.combatStats.GetUltimateAmount());
        // Ranged casters use the ultimate amount tagged as the Kugelblitz ultimate. Any other
        // caster gets strength-based damage with its own source and info and a fixed eight hops,
        // which also leaves its fork chance at zero.
        if (_combatOrigin.IsRanged())
        {
            _damageAndEffectContainer.ultimate = "Kugelblitz";
        }
        else
        {
            _damageAndEffectContainer.dmg = _combatOrigin.dwarfStats.strength * _combatOrigin.combatStats.GetDamageMultiplier();
            _damageAndEffectContainer.source = "Kugelblitz";
            _damageAndEffectContainer.info = "Ephemeral Echo";
            remainingLife = 8;
        }
        
        _damageAndEffectContainer.impactForce = Vector2.zero;
        _damageAndEffectContainer.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float>()
        {
            0.3f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked]
        });

        _forkChance = 0;
        if (remainingLife > 0)
        {
            _life = remainingLife;
        }
        else
        {
            _life = _combatOrigin.dwarfStats.numTargets;
            if (caster.dwarfStats.itemSet.Contains("Storm Set"))
            {
                _forkChance = 0.15f;
            }
        }

        // Speed never starts below 5, so a clone keeps its parent's speed only when that is
        // faster: 7.5 stays 7.5, while 3 becomes 5.
        if (currentSpeed > 5f)
        {
            _speed = currentSpeed;
        }
        else
        {
            _speed = 5f;
        }
        
    }

    private void Update()
    {
        // A null target, before setup or after the target object is destroyed, leaves the ball
        // idle where it is.
        if (_target == null)
        {
            return;
        }
        
        // Move towards the target
        Vector3 targetPosition = _target.transform.position;
        float distance = Vector3.Distance(transform.position, targetPosition);
        float moveDistance = _speed * Time.deltaTime;
        // Clamping the step to the remaining distance makes the arrival test below see a zero gap
        // on the frame the ball lands.
        if (moveDistance > distance)
        {
            moveDistance = distance;
        }
        transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveDistance);
        
        // Check if the target is reached (close enough)
        if (distance - moveDistance < 0.1f)
        {
            // The hit sound is not restarted while it is still playing, so quick successive hops
            // share one playback.
            if (!_audioSource.isPlaying)
            {
                _audioSource.pitch = Random.Range(0.8f, 1.1f);
                _audioSource.Play();
            }
            
            _target.ReceiveDamage(_damageAndEffectContainer, true, false, false);
            // Speed grows by 0.5 per hit while below 10; because the check comes before the
            // addition, 9.8 becomes 10.3.
            if (_speed < 10f)
            {
                _speed += 0.5f;
            }

            _life -= 1;
            if (_life <= 0)
            {
                Destroy(gameObject);
            }
            else
            {
                // The search skips the target just hit, so the same dwarf cannot be hit twice in a
                // row, although it can be hit again later.
                _target = GetRandomCloseTarget();
                if (_target == null)
                {
                    Destroy(gameObject);
                }
            }
        }
    }

    private DwarfCombat GetRandomCloseTarget()
    {
        // The search looks only at the layer opposite the caster's side, within 1.5 units of the
        // ball.
        int enemyLayer;
        if (_isPlayer)
        {
            enemyLayer = 1 << LayerMask.NameToLayer("Enemy");
        }
        else
        {
            enemyLayer = 1 << LayerMask.NameToLayer("Player");
        }
        
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 1.5f, enemyLayer);
        
        List<DwarfCombat> potentialTargets = new List<DwarfCombat>();
        foreach (Collider2D col in colliders)
        {
            DwarfCombat dwarfCombat = col.gameObject.GetComponent<DwarfCombat>();
            if (dwarfCombat != null && dwarfCombat != _target)
            {
                // A candidate carrying Lightning Rod is returned at once, ahead of any random pick
                // or fork.
                if (dwarfCombat.dwarfStats.specialItems.Contains("Lightning Rod"))
                {
                    return dwarfCombat;
                }
                potentialTargets.Add(col.GetComponent<DwarfCombat>());
            }
        }

        if (potentialTargets.Count == 0)
        {
            return null;
        }

        // Forking needs at least two candidates so that the clone and this ball start on different
        // targets.
        if (_forkChance > 0f && potentialTargets.Count >= 2)
        {
            if (Random.Range(0f, 1f) < _forkChance)
            {
                // fork it
                DwarfCombat fork = potentialTargets[Random.Range(0, potentialTargets.Count)];
                // The clone is a copy of this object at the current position; its own
                // SetCasterAndTarget call resets its target, life and speed.
                GameObject clone = Instantiate(this.gameObject, this.transform.position, Quaternion.identity);
                // The clone gets half the remaining life rounded up, so 5 gives 3. Because that is
                // above zero, the clone sets no fork chance of its own. This ball's own life is
                // unchanged.
                int remainingLife = Mathf.CeilToInt(_life / 2f);
                clone.GetComponent<KugelblitzBehaviour>().SetCasterAndTarget(_combatOrigin, fork, remainingLife, _speed);
                potentialTargets.Remove(fork);
                return potentialTargets[Random.Range(0, potentialTargets.Count)];
            }
        }

        return potentialTargets[Random.Range(0, potentialTargets.Count)];

    }
}
