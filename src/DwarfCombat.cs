/*
 * Runs one combatant's side of an automated 2D battle. Start works out which side the object
 * fights for, builds its layer masks and physics state, and creates its helper objects. After
 * that, each FixedUpdate moves the body, ticks status and ultimate timers, regenerates mana, and
 * lets ranged units attack once they stop advancing. Incoming hits arrive by collision, by
 * projectile or by direct call. They pass through DefendMelee or OnProjectileCollision, which
 * handle parry, block and retaliation, and end in ReceiveDamage, which handles death, on-hit procs
 * and popups. Healing and mana go through ReceiveHealing and RestoreMana, which also credit the
 * healer's battle statistics. The _direction sign set in Start is multiplied into forces and
 * velocity tests throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class DwarfCombat : MonoBehaviour
{
    /// <summary>
    /// Start clears this for any object whose tag is not "Player", so the inspector value only
    /// matters for player-tagged objects.
    /// </summary>
    public bool isPlayer = true;
    public TeamManager teamManager;
    public DwarfStats dwarfStats;
    public CombatStats combatStats; //Encapsulation for combat-related calculations
    public SpecialCombat specialCombat;
    public ArtifactController artifactController;
    public AudioSource attackAudio;

    protected Rigidbody2D _rb;
    /// <summary>
    /// Walking force added on each physics step while the unit is below its movement speed. Start
    /// flips its x sign by _direction so it always points forward.
    /// </summary>
    protected Vector2 _accel;
    protected BodyAnimation _bodyAnimator;
    /// <summary>
    /// Used only by KeyboardControl, which moves the transform directly instead of going through
    /// the rigidbody.
    /// </summary>
    protected Vector2 velocity = new Vector2(0.0f, 0.0f);
    [HideInInspector]
    public float ultimateActiveTimer;
    [HideInInspector]
    public int layerMaskAlly;
    [HideInInspector]
    public int layerMaskEnemy;
    [HideInInspector]
    public ContactFilter2D contactFilterAlly;
    [HideInInspector]
    public ContactFilter2D contactFilterEnemy;
    [HideInInspector]
    public List<GameObject> summons = new List<GameObject>();

    /// <summary>
    /// 1 for the player side and -1 for the enemy side. Forward is the positive product of this
    /// value with an x velocity.
    /// </summary>
    protected int _direction = 1;
    /// <summary>
    /// Accumulates frame time so that mana regenerates in fixed 0.1-second ticks.
    /// </summary>
    protected float _manaTimer;
    /// <summary>
    /// Seconds spent moving backwards in a row. It scales the recovery force in CheckMovement and
    /// triggers Last Stand after 0.5 s.
    /// </summary>
    protected float _movingBackwardTimer;
    protected float _tornadoTimer;
    /// <summary>
    /// Throttles OnCollisionStay2D so a lasting contact is re-polled for an attack only about every
    /// 0.1 s.
    /// </summary>
    protected float _collisionTimer;
    /// <summary>
    /// Seconds spent airborne. After 1 s the gravity scale becomes twice this value, so a body that
    /// stays up pulls down harder and harder.
    /// </summary>
    protected float _airTimer;
    /// <summary>
    /// Increases by 0.1 on each range check while a target is in range. While it is positive, the
    /// full max range keeps the unit stopped instead of the 75% range needed to stop in the first
    /// place.
    /// </summary>
    public float cannonTimer;
    public bool ultimateAttack;
    public bool suddenDeath;
    public bool readyForCombat;
    [HideInInspector]
    public bool chargeOnLand;
    /// <summary>
    /// Ranged units re-test for targets at most this often and reuse _lastRangeCheck in between.
    /// </summary>
    protected static float TIMER_INTERVAL_RANGE_CHECK = 0.1f;

    /// <summary>
    /// Read once in Start. "off" hides healing numbers, "crit" shows only critical heals, and any
    /// other value shows all of them.
    /// </summary>
    protected string _displayDamageSetting;

    protected RangedCombat _rangedCombat;
    protected MeleeCombat _meleeCombat;
    protected DamageHandler _damageHandler;

    public StatusHandler statusHandler;
    public PopupHandler popupHandler;

    protected AudioClip _clipHealingRain;
    protected AudioClip _clipBurp;
    protected AudioClip _clipOrcDeath;
    protected AudioClip _clipBlock;
    protected AudioClip _clipRetaliate;

    /// <summary>
    /// Reset at the start of every AutobattleControl, so the evasive knockback in DefendMelee is
    /// added at most once per physics step however many hits arrive.
    /// </summary>
    protected bool _forceApplied;
    protected int _currentCollisionCounter;

    protected bool _isRanged;
    /// <summary>
    /// The stance chosen by profession in Start. ChangeStance(Normal) restores it after a Command:
    /// Charge ends.
    /// </summary>
    protected bool _isRangedDefault;

    /// <summary>
    /// Accumulates frame time so that status and combat-stat timers advance in fixed 0.1-second
    /// steps.
    /// </summary>
    protected float _statusTimer;
    protected float _rangedTimer;
    /// <summary>
    /// Result of the last full range test, returned by CheckRanged until the next 0.1-second check
    /// is due.
    /// </summary>
    protected bool _lastRangeCheck;
    /// <summary>
    /// Time.time of the last axe hit. HasAxeEmbeddedInTheirNervousSystem reports true for 10
    /// seconds after it.
    /// </summary>
    protected float _axeHitTime;
    protected float _lifeRegenTimer;
    /// <summary>
    /// Time.time before which Retaliate does nothing. The cooldown is twice the current attack
    /// speed value.
    /// </summary>
    protected float _nextRetaliationTime;
    /// <summary>
    /// Time.time before which the Sky Set tornado cannot fire again (3-second spacing).
    /// </summary>
    protected float _nextSkySetTime;

    protected virtual void Start()
    {
        teamManager = GetComponentInParent<TeamManager>();
        artifactController = GetComponentInChildren<ArtifactController>();
        // Every object not tagged "Player" counts as an enemy: it faces left and treats the Enemy
        // layer as its allies.
        if (this.tag != "Player")
        {
            _direction = -1;
            isPlayer = false;
            layerMaskAlly = 1 << LayerMask.NameToLayer("Enemy");
            layerMaskEnemy = 1 << LayerMask.NameToLayer("Player");
        }
        else
        {
            layerMaskAlly = 1 << LayerMask.NameToLayer("Player");
            layerMaskEnemy = 1 << LayerMask.NameToLayer("Enemy");
            // Crown of Thorns starts only for the player side, and only when the team's rune value
            // and this unit's thorn damage are both positive.
            if (teamManager?.persistentEffects != null && teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.crownOfThornsValue) > 0 && dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) > 0)
            {
                StartCoroutine(CrownOfThornsRoutine());
            }
        }
        // These filters drive the ColliderArrayPool area queries in HealAlliesInArea and
        // CommandChargeRoutine.
        contactFilterAlly = new ContactFilter2D();
        contactFilterAlly.SetLayerMask(layerMaskAlly);
        contactFilterEnemy = new ContactFilter2D();
        contactFilterEnemy.SetLayerMask(layerMaskEnemy);

        _bodyAnimator = GetComponentInChildren<BodyAnimation>();
        _bodyAnimator.Init(dwarfStats, _direction);
        _rb = GetComponent<Rigidbody2D>();

        // The idle sentinel -20 is below -10, so UpdateTimers does not fire end-of-ultimate
        // effects on the first frames.
        ultimateActiveTimer = -20;
        _accel = dwarfStats.getAcceleration();
        // Accelerations from stats point right. The sign flip makes enemies push left.
        _accel.x *= _direction;

        // The helpers are created per combatant and given this back-reference. The combat helpers
        // below call back into this component.
        statusHandler = ScriptableObject.CreateInstance("StatusHandler") as StatusHandler;
        statusHandler.Init(this, _bodyAnimator);
        combatStats = new CombatStats(this);
        _damageHandler = new DamageHandler(this);

        _meleeCombat = ScriptableObject.CreateInstance("MeleeCombat") as MeleeCombat;
        _meleeCombat.Init(this, _bodyAnimator);

        float speed = dwarfStats.getMovementSpeed();
        // Gives the unit its full movement speed in the facing direction immediately, so it starts
        // advancing without first building up force.
        _rb.linearVelocity = new Vector2(speed, 0.0f) * _direction;
        SetBodyMass(dwarfStats.getMass());
        // Meteor Strike needs a ranged helper even on melee professions, because DefendMelee
        // routes the meteor through ShootMeteor. _isRanged stays false, so such units still walk
        // into melee.
        if (dwarfStats.ultimate == "Meteor Strike")
        {
            _rangedCombat = ScriptableObject.CreateInstance("RangedCombat") as RangedCombat;
            _rangedCombat.Init(this, _bodyAnimator);
        }

        // These six professions fight at range. They stop in CheckRanged and attack from
        // AutobattleControl.
        if (dwarfStats.profession == Profession.Archer || dwarfStats.profession == Profession.Mage || dwarfStats.profession == Profession.Priest ||
            dwarfStats.profession == Profession.Warlock || dwarfStats.profession == Profession.Supporter || dwarfStats.profession == Profession.Cannoneer)
        {
            _rangedCombat = ScriptableObject.CreateInstance("RangedCombat") as RangedCombat;
            _rangedCombat.Init(this, _bodyAnimator);
            _isRanged = true;
            _isRangedDefault = _isRanged;
        }

        popupHandler = ScriptableObject.CreateInstance("PopupHandler") as PopupHandler;
        popupHandler.Init(_direction);

        attackAudio = transform.Find("AttackAudio").GetComponent<AudioSource>();
        attackAudio.volume = SoundManager.Instance.soundVolume;
        specialCombat = new SpecialCombat(this);
        _clipHealingRain = Resources.Load("Sounds/healing_rain") as AudioClip;
        _clipBurp = Resources.Load("Sounds/burp") as AudioClip;
        _clipOrcDeath = Resources.Load("Sounds/orc_death") as AudioClip;
        _clipBlock = Resources.Load("Sounds/block") as AudioClip;
        _clipRetaliate = Resources.Load("Sounds/retaliate") as AudioClip;

        _displayDamageSetting = SaveDataManager.Instance.playerSettings.showDmg;

        // Priming the timer with one full interval makes the first life-regen tick arrive one
        // interval after spawning.
        if (dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeRegen) > 0)
        {
            _lifeRegenTimer = dwarfStats.lifeRegenInterval;
        }

        if (dwarfStats.hamHockAmount > 0)
        {
            StartCoroutine(HamHockRoutine());
        }

        // readyForCombat is set last. ReceiveDamage ignores every hit until Start has finished.
        teamManager?.SignalNewMember(this);
        readyForCombat = true;
    }

    /// <summary>
    /// Every 20 seconds while alive, grants a 10-second Regeneration buff when the Ham Hock
    /// artifact check passes. The amount is fixed from max health at spawn, so later changes to max
    /// health do not change it.
    /// </summary>
    IEnumerator HamHockRoutine()
    {
        float regenAmount = dwarfStats.hamHockAmount * combatStats.GetCurrentMaxHealth();
        while (true)
        {
            yield return new WaitForSeconds(20);
            if (dwarfStats.isDead)
            {
                yield break;
            }
            if (artifactController.CheckArtifacts("Ham Hock", dwarfStats))
            {
                statusHandler.ApplyBuff(StatusHandler.Buff.Regeneration, 10, this, regenAmount);
            }
        }
    }

    /// <summary>
    /// Triggers a thorns explosion at random intervals of 4 to 5 seconds until this unit dies.
    /// </summary>
    IEnumerator CrownOfThornsRoutine()
    {
        while (true)
        {
            float waitTime = UnityEngine.Random.Range(4f, 5f);
            yield return new WaitForSeconds(waitTime);
            if (dwarfStats.isDead)
            {
                yield break;
            }
            specialCombat.ThornsExplosion("Rune", "Crown of Thorns");
        }
    }

    /// <summary>
    /// Used by Start and by the Black Hole end effect to put the stat mass back after the ultimate
    /// changed it.
    /// </summary>
    public void SetBodyMass(float mass)
    {
        _rb.mass = mass;
    }

    /// <summary>
    /// Only the autobattle path runs here. KeyboardControl is not called from this method.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        AutobattleControl();
    }

    /// <summary>
    /// Moves the unit by direct input and transform translation. Units at position above 4 use WASD
    /// with Q and E, the rest use IJKL with U and O, and orcs ignore input entirely.
    /// </summary>
    protected void KeyboardControl()
    {
        if (dwarfStats.race == Race.Orc)
        {
            return;
        }
        float direction = 0f;      // hor
        float rotationAngle = 0f;  // shoulder
        float rotationSpeed = 150f;

        if (dwarfStats.position > 4)
        {
            if (Input.GetKeyDown(KeyCode.W) && IsGrounded())
            {
                // A jump force of 150 times mass gives the same upward acceleration whatever the
                // body's mass.
                ApplyImpact(new Vector2(0, 150f * dwarfStats.getMass()));
            }

            if (Input.GetKey(KeyCode.A)) { direction = -1f; }
            if (Input.GetKey(KeyCode.D)) { direction = 1f; }
            if (Input.GetKey(KeyCode.Q)) { rotationAngle = Time.deltaTime * rotationSpeed; }
            if (Input.GetKey(KeyCode.E)) { rotationAngle = -Time.deltaTime * rotationSpeed; }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.I) && IsGrounded())
            {
                ApplyImpact(new Vector2(0, 150f * dwarfStats.getMass()));
            }

            if (Input.GetKey(KeyCode.J)) { direction = -1f; }
            if (Input.GetKey(KeyCode.L)) { direction = 1f; }
            if (Input.GetKey(KeyCode.U)) { rotationAngle = Time.deltaTime * rotationSpeed; }
            if (Input.GetKey(KeyCode.O)) { rotationAngle = -Time.deltaTime * rotationSpeed; }
        }

        // Velocity moves toward its target by movement speed per second. With speed 2, starting
        // from rest, it reaches full speed after 1 second.
        velocity.x = Mathf.MoveTowards(velocity.x, dwarfStats.getMovementSpeed() * direction, dwarfStats.getMovementSpeed() * Time.deltaTime);
        transform.Translate(velocity * Time.deltaTime);
        if (rotationAngle != 0)
        {
            _bodyAnimator.RotateShoulder(rotationAngle);
        }

        if (direction < 0) { _bodyAnimator.Flip(true); }
        if (direction > 0) { _bodyAnimator.Flip(false); }
        // While airborne or still under gravity, CheckMovement handles the landing. On the ground
        // the rigidbody is held still because movement comes from Translate.
        if (!IsGrounded())
        {
            CheckMovement();
            return;
        }
        if (_rb.gravityScale > 0.1f)
        {
            CheckMovement();
            return;
        }
        else
        {
            _rb.linearVelocity = Vector2.zero;
        }
    }

    /// <summary>
    /// CheckMovement runs even for dead units so their bodies fall, land and freeze. Frozen units
    /// still tick timers, so the freeze can expire, but they gain no mana and do not attack.
    /// </summary>
    protected void AutobattleControl()
    {
        _forceApplied = false;
        bool keepAdvancing = CheckMovement();
        if (dwarfStats.isDead)
        {
            return;
        }
        UpdateTimers();
        if (statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
        {
            return;
        }
        UpdateMana();
        // Ranged units attack only on frames where CheckRanged has stopped their advance.
        if (!keepAdvancing && IsRanged())
        {
            _rangedCombat?.Attack();
        }
    }

    /// <summary>
    /// Grants mana in fixed 0.1-second ticks, so the regen rate does not depend on frame rate. For
    /// example, 0.25 s accumulated gives two ticks and leaves 0.05. Nothing is gained while an
    /// ultimate is running.
    /// </summary>
    protected void UpdateMana()
    {
        if (isUltimateActive(dwarfStats.ultimate) || isUltimateTimerActive(dwarfStats.ultimate))
        {
            return;
        }
        _manaTimer += Time.deltaTime;
        while (_manaTimer > 0.1)
        {
            RestoreMana(combatStats.GetManaRegenAmount());
            _manaTimer -= 0.1f;
        }
    }

    protected void UpdateTimers()
    {
        _statusTimer += Time.deltaTime;
        // Fixed 0.1-second steps keep buff and debuff durations independent of frame rate. A long
        // frame runs several steps at once.
        while (_statusTimer >= 0.1f)
        {
            _statusTimer -= 0.1f;
            statusHandler.UpdateTimers(0.1f);
            combatStats.UpdateTimers(0.1f);
        }
        // The frame that takes the timer to 0 or below only decrements it. The next frame sees a
        // value between -10 and 0 and runs the end effects exactly once before the reset to -20.
        if (ultimateActiveTimer > 0)
        {
            ultimateActiveTimer -= Time.deltaTime;
        }
        else if (ultimateActiveTimer > -10)
        {
            UltimateTimerEndEffects();
            _bodyAnimator.StopUltimateAnimation();
            ultimateActiveTimer = -20;
        }
        UpdateLifeRegenTimer();
    }

    /// <summary>
    /// Undoes the timed ultimates that changed state. Black Hole restores mass and Command: Charge
    /// restores the default stance.
    /// </summary>
    protected void UltimateTimerEndEffects()
    {
        if (dwarfStats.ultimate == "Black Hole")
        {
            SetBodyMass(dwarfStats.getMass());
        }
        else if (dwarfStats.ultimate == "Command: Charge")
        {
            ChangeStance(BattleStance.Normal);
        }
    }

    /// <summary>
    /// Priests and Supporters lose their mana and their ranged helper and fight in melee from then
    /// on. Setting suddenDeath makes ReceiveHealing refuse every heal afterwards.
    /// </summary>
    public void ActivateSuddenDeath()
    {
        if (dwarfStats.profession == Profession.Priest || dwarfStats.profession == Profession.Supporter)
        {
            dwarfStats.SetCurrentMana(0);
            _rangedCombat = null;
            _isRanged = false;
            _isRangedDefault = false;
        }
        suddenDeath = true;
    }

    /// <summary>
    /// Each time the countdown passes zero it restarts at the full interval and heals by the
    /// lifeRegen stat, with this unit as the healer, so the amount is credited under the lifeRegen
    /// source. With Ring of Restoration it also removes one arrow.
    /// </summary>
    private void UpdateLifeRegenTimer()
    {
        if (dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeRegen) > 0)
        {
            _lifeRegenTimer -= Time.deltaTime;
            if (_lifeRegenTimer < 0)
            {
                _lifeRegenTimer = dwarfStats.lifeRegenInterval;
                ReceiveHealing(dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeRegen), false, this, "lifeRegen");
                if (statusHandler.GetArrowCount() > 0 && artifactController.CheckArtifacts("Ring of Restoration", dwarfStats))
                {
                    statusHandler.RemoveArrow();
                }
            }
        }
    }

    /// <summary>
    /// A negative range always fails. Only the single collider returned by OverlapCircle is
    /// examined, and it counts only if it has a CombatDummy with an available, living combatant.
    /// </summary>
    public bool IsEnemyInRange(float range)
    {
        if (range < 0)
        {
            return false;
        }
        Collider2D hitEnemy = Physics2D.OverlapCircle(transform.position, range, layerMaskEnemy);
        if (hitEnemy != null)
        {
            DwarfCombat availableDwarf = hitEnemy.GetComponent<CombatDummy>()?.GetAvailableDwarfCombat();
            if (availableDwarf == null)
            {
                return false;
            }
            if (availableDwarf.dwarfStats.isDead)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public bool IsTargetInRange(float range)
    {
        // Healers measure range to the most wounded ally, except during Chain Heal, when they look
        // for enemies.
        if (dwarfStats.profession == Profession.Priest || dwarfStats.profession == Profession.Supporter)
        {
            if (isUltimateActive("Chain Heal"))
            {
                return IsEnemyInRange(range);
            }
            else
            {
                return IsMostWoundedAllyInRange(range);
            }
        }
        return IsEnemyInRange(range);
    }

    /// <summary>
    /// Without a team, or when the weakest ally is above 99% health, this falls back to the enemy
    /// test. Distance is horizontal only: with range 3, an ally 2.5 units away horizontally counts
    /// at any height.
    /// </summary>
    public bool IsMostWoundedAllyInRange(float range)
    {
        if (teamManager == null)
        {
            return false;
        }
        DwarfCombat dwarf = teamManager.FindLowestHealthAlly(false, false, false);
        if (dwarf == null || dwarf.combatStats.GetHealthPerc() > 0.99f)
        {
            return IsEnemyInRange(range);
        }
        float horizontalDistance = Mathf.Abs(transform.position.x - dwarf.transform.position.x);
        if (horizontalDistance < range)
        {
            return true;
        }
        else
        {
            return IsEnemyInRange(range);
        }
    }

    /// <summary>
    /// Positions up to 0.001 above ground, or anywhere below it, count as grounded.
    /// </summary>
    public bool IsGrounded()
    {
        float heightDifference = _rb.transform.position.y - dwarfStats.GetGround();
        if (heightDifference > 0.001)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Applies the per-step physics rules for walking, recoil recovery, death, landing and falling,
    /// and returns CheckRanged's verdict on whether the unit should keep advancing. Target speed is
    /// 0 for dead or frozen units, which halts them once they reach it.
    /// </summary>
    protected bool CheckMovement()
    {
        bool isGrounded = IsGrounded();
        bool keepAdvancing = CheckRanged();
        bool isFrozen = statusHandler.HasDebuff(StatusHandler.Debuff.Frozen);
        float speed = 0;
        if (!dwarfStats.isDead && !isFrozen)
        {
            speed = combatStats.GetCurrentMovementSpeed();
        }

        // Start walking when going forward.
        if (_direction * _rb.linearVelocity.x < speed)
        {
            // Walking force is added only on the ground and only while not stopped by a ranged
            // target, so airborne or firing units do not accelerate.
            if (isGrounded && keepAdvancing)
            {
                _rb.AddForce(_accel);
            }
        }
        else
        {
            if (dwarfStats.isDead)
            {
                // A dead body that reaches the ground is taken out of the physics simulation so
                // the corpse stays where it landed.
                if (isGrounded)
                {
                    _rb.bodyType = RigidbodyType2D.Kinematic;
                    _rb.simulated = false;
                    _rb.linearVelocity = Vector2.zero;
                }
            }
            if (isGrounded && isFrozen)
            {
                _rb.linearVelocity = Vector2.zero;
            }
            if (speed == 0)
            {
                _rb.linearVelocity = Vector2.zero;
            }
        }

        // After being pushed back, the forward force grows with time spent going backwards. After
        // 1 s the extra push is half the normal acceleration.
        if (_direction * _rb.linearVelocity.x < 0)
        {
            _movingBackwardTimer += Time.deltaTime;
            if (_movingBackwardTimer > 0.5f && dwarfStats.ultimate == "Last Stand")
            {
                _rangedCombat?.LastStand();
            }
            if (isGrounded)
            {
                _rb.AddForce(_accel * _movingBackwardTimer * 0.5f);
            }
        }
        else
        {
            _movingBackwardTimer = 0;
        }

        // Make sure body ends up at ground level as modifiers vanish.
        float heightDifference = _rb.transform.position.y - dwarfStats.GetGround();
        if (heightDifference < 0f)
        {
            // Vertical velocity is cleared together with the snap, so the body does not keep
            // sinking through the ground on the next step.
            _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0f);
            var pos = transform.position;
            pos.y = dwarfStats.GetGround();
            transform.position = pos;
        }

        // Set body to sit body_offset above the ground such that trajectory formula works
        if (isGrounded)
        {
            _airTimer = 0;
            // Gravity above 0.1 means the body has just landed from a jump or knockback. This
            // block therefore runs once per landing and fires the landing-triggered attacks.
            if (_rb.gravityScale > 0.1f)
            {
                _rb.gravityScale = 0;
                _rb.linearVelocity = new Vector2(_rb.linearVelocity.x, 0f);
                Vector3 pos = transform.position;
                pos.y = dwarfStats.GetGround();
                transform.position = pos;
                if (!isFrozen)
                {
                    if (isUltimateActive("Axe Throw"))
                    {
                        _meleeCombat.ThrowAxe();
                    }
                    else if (isUltimateActive("Chakram Throw"))
                    {
                        _meleeCombat.ThrowChakram();
                    }
                    else if (chargeOnLand && _direction * _rb.linearVelocity.x < speed)
                    {
                        _rb.AddForce(_accel * _rb.mass * 10);
                        _meleeCombat.ChargeEffect();
                        chargeOnLand = false;
                    }
                }
            }
        }
        else
        {
            _airTimer += Time.deltaTime;
            // On leaving the ground, gravity is switched back on. From 1 s in the air it scales
            // with air time: at 1.5 s the scale is 3.
            if (_rb.gravityScale < 0.1f)
            {
                _rb.gravityScale = 1f;
            }
            if (_airTimer > 1f)
            {
                _rb.gravityScale = _airTimer * 2f;
            }
        }
        var updVelocity = _rb.linearVelocity;
        // Each velocity axis is clamped to 10 units per second so stacked forces cannot launch a
        // body off screen.
        if (Mathf.Abs(_rb.linearVelocity.x) > 10)
        {
            updVelocity.x = Mathf.Sign(_rb.linearVelocity.x) * 10;
            _rb.linearVelocity = updVelocity;
        }
        if (Mathf.Abs(_rb.linearVelocity.y) > 10)
        {
            updVelocity.y = Mathf.Sign(_rb.linearVelocity.y) * 10;
            _rb.linearVelocity = updVelocity;
        }

        return keepAdvancing;
    }


    /// <summary>
    /// Melee units always keep advancing. Ranged units stop when a target is within 75% of max
    /// range and, through cannonTimer, stay stopped until it leaves full range. With max range 8
    /// they stop at 6 and keep firing out to 8.
    /// </summary>
    protected bool CheckRanged()
    {
        if (!IsRanged())
        {
            return true;
        }
        _rangedTimer += Time.deltaTime;
        if (_rangedTimer >= TIMER_INTERVAL_RANGE_CHECK)
        {
            _rangedTimer = 0;
        }
        else
        {
            return _lastRangeCheck;
        }
        var updVelocity = _rb.linearVelocity;
        if ((cannonTimer > 0 && IsTargetInRange(dwarfStats.getMaxRange())) || IsTargetInRange(dwarfStats.getMaxRange() - dwarfStats.getMaxRange() * 0.25f))
        {
            cannonTimer += TIMER_INTERVAL_RANGE_CHECK;
            // Only forward or zero x velocity is cleared, so knockback that is already carrying
            // the unit backwards continues.
            float currentVel = isPlayer ? updVelocity.x : -updVelocity.x;
            if (currentVel >= 0)
            {
                updVelocity.x = 0;
                _rb.linearVelocity = updVelocity;
            }
            _lastRangeCheck = false;
            return false;
        }
        cannonTimer = 0;
        _lastRangeCheck = true;
        return true;
    }

    /// <summary>
    /// Barrier fires on its own when a projectile hits at full mana, running for 3.5 s and emptying
    /// the mana. While it runs, projectiles are destroyed and counted as blocked damage, and the
    /// method returns false. Otherwise the hit goes to ReceiveDamage as a non-melee attack.
    /// </summary>
    public virtual bool OnProjectileCollision(Projectile projectile)
    {
        DamageAndEffectContainer attackEffects = projectile.GetDamageAndEffects();
        if (dwarfStats.ultimate == "Barrier" && dwarfStats.getManaPerc() > 0.9999f)
        {
            ultimateActiveTimer = 3.5f;
            _bodyAnimator.StartUltimateAnimation(dwarfStats.ultimate);
            SignalUltimateUse();
            dwarfStats.SetCurrentMana(0);
        }
        if (isUltimateTimerActive("Barrier"))
        {
            combatStats.battleStats.defenseBlocked += attackEffects.dmg;
            BlockEffects(attackEffects.dmg);
            projectile.DestroyGracefully();
            return false;
        }
        else
        {
            return ReceiveDamage(attackEffects, true, false, false);
        }
    }

    public void SetTornadoTimer(float time)
    {
        _tornadoTimer = time;
    }

    public float GetTornadoTimer()
    {
        return _tornadoTimer;
    }

    /// <summary>
    /// Stores the time of the hit, which starts the 10-second window read by
    /// HasAxeEmbeddedInTheirNervousSystem.
    /// </summary>
    public void SetAxeEmbedded(float time)
    {
        _axeHitTime = time;
    }

    public void GetHit()
    {
        _bodyAnimator.GetHit(_direction);
    }

    /// <summary>
    /// Hits under 1 damage get no sound or popup. Units carrying the Retaliation item also
    /// retaliate, subject to its cooldown.
    /// </summary>
    public void BlockEffects(float dmg)
    {
        if (dmg < 1)
        {
            return;
        }
        attackAudio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        attackAudio.clip = _clipBlock;
        attackAudio.Play();
        if (dwarfStats.specialItems.Contains("Retaliation"))
        {
            Retaliate();
        }
        popupHandler.DisplayText(transform.position, "block", Color.cyan);
    }

    /// <summary>
    /// Plays the effect and launches an explosion of base attack damage with doubled impact force,
    /// tagged Retaliation. Umbra Set adds Slowed and Bleeding debuffs to it. The cooldown is twice
    /// the current attack speed value.
    /// </summary>
    public void Retaliate()
    {
        if (Time.time < _nextRetaliationTime)
        {
            return;
        }
        attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        attackAudio.clip = _clipRetaliate;
        attackAudio.Play();
        GameObject retaliationEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Retaliation, isPlayer);
        if (retaliationEffect != null)
        {
            retaliationEffect.transform.position = transform.position;
            retaliationEffect.transform.rotation = Quaternion.identity;
        }
        var attackEffects = new DamageAndEffectContainer(this, combatStats.GetBaseAttackAmount());
        attackEffects.impactForce *= 2.0f;
        attackEffects.source = "Retaliation";
        attackEffects.info = "Retaliation";
        if (dwarfStats.itemSet == "Umbra Set")
        {
            attackEffects.debuffs.Add(StatusHandler.Debuff.Slowed, new List<float> { 1, 5});
            attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 0.25f, 5 });
        }
        StartCoroutine(specialCombat.Explode(0.66f, attackEffects));
        _nextRetaliationTime = Time.time + combatStats.GetCurrentAttackSpeed() * 2;
    }

    public void ResistEffects()
    {
        popupHandler.DisplayText(transform.position, "resist", Color.cyan);
    }

    /// <summary>
    /// Dodges under 1 damage show nothing. Assassin Set gives a 15% chance to throw a toxic flask
    /// on each shown dodge.
    /// </summary>
    public void DodgeEffects(float dmg)
    {
        if (dmg < 1)
        {
            return;
        }
        
        if (dwarfStats.itemSet == "Assassin Set" && UnityEngine.Random.Range(0.0f, 1.0f) < 0.15f)
        {
            specialCombat.ThrowToxicFlask("Set", "Assassin Set");
        }
        popupHandler.DisplayText(transform.position, "dodge", Color.cyan);
    }

    public void ParryEffects()
    {
        popupHandler.DisplayText(transform.position, "parry", Color.cyan);
    }

    public void ImmuneEffects()
    {
        popupHandler.DisplayText(transform.position, "immune", Color.magenta);
    }

    public void SacrificeEffects()
    {
        popupHandler.DisplayText(transform.position, "sacrifice", Color.magenta);
    }

    public void BeerEffects()
    {
        attackAudio.pitch = UnityEngine.Random.Range(0.6f, 1.1f);
        attackAudio.clip = _clipBurp;
        attackAudio.Play();
    }

    /// <summary>
    /// Every new contact with a combatant counts as one incoming melee attack built by that
    /// combatant's handler, even when it carries no damage.
    /// </summary>
    protected void OnCollisionEnter2D(Collision2D collision)
    {
        CombatDummy combatDummy = collision.collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        DamageAndEffectContainer attackEffects = combatDummy.GetCombatHandler().Attack();
        DefendMelee(attackEffects);
    }

    /// <summary>
    /// While contact lasts, the attacker is polled again about every 0.1 s. Unlike a new contact,
    /// zero-damage results are dropped here.
    /// </summary>
    protected void OnCollisionStay2D(Collision2D collisionInfo)
    {
        _collisionTimer += Time.deltaTime;
        if (_collisionTimer > 0.1f)
        {
            _collisionTimer = 0;
            CombatDummy combatDummy = collisionInfo.collider.GetComponent<CombatDummy>();
            if (combatDummy == null)
            {
                return;
            }
            DamageAndEffectContainer attackEffects = combatDummy.GetCombatHandler().Attack();
            if (attackEffects.dmg > 0)
            {
                DefendMelee(attackEffects);
            }
        }
    }

    /// <summary>
    /// After 0.5 s, aims the meteor at the target's center offset above its ground line, so the aim
    /// does not depend on whether the target is airborne. It uses the ranged helper Start creates
    /// for Meteor Strike users.
    /// </summary>
    public IEnumerator ShootMeteor(DwarfCombat target)
    {
        yield return new WaitForSeconds(0.5f);
        Vector2 targetPos = target.transform.position;
        targetPos.y = target.dwarfStats.GetGround();
        targetPos += target.GetCenterOffset();
        _rangedCombat.ShootMeteor(targetPos);
    }

    /// <summary>
    /// Resolves a melee hit from its attacker. Ultimate and set effects fire first, then
    /// percentage-based reactive debuffs on the attacker. A parry returns early with nothing taken.
    /// Otherwise, after optional evasive knockback, the hit goes to ReceiveDamage as melee.
    /// </summary>
    public virtual void DefendMelee(DamageAndEffectContainer attackEffects)
    {
        DwarfCombat attacker = attackEffects.attacker;
        float dmg = attackEffects.dmg;

        if (attackEffects.ultimate == "Execute")
        {
            float executeRange = 0.25f;
            if (attacker.dwarfStats.itemSet == "Executioner Set")
            {
                executeRange = 0.3f;
            }
            // Execute only flags the hit when health is under the threshold. At 20% health it is
            // flagged by either version, and at 28% only by the Executioner Set's 30%.
            if (combatStats.GetHealthPerc() < executeRange)
            {
                attackEffects.isExecute = true;
            }
        }
        else if (attackEffects.ultimate == "Meteor Strike")
        {
            StartCoroutine(attackEffects.attacker.ShootMeteor(this));
        }
        else if (dmg > 0 && statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && attacker.dwarfStats.itemSet == "White Reaver Set")
        {
            specialCombat.BloodExplosion(attackEffects.attacker, "Set", "White Reaver Set");
        }

        if (dmg > 0)
        {
            float burnChance = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToBurnMeleeAttacker);
            if (burnChance > 0)
            {
                // Reactive chances are stored as percentages. A stat of 15 gives a 0.15
                // probability for each damaging hit.
                if (UnityEngine.Random.value < burnChance / 100)
                {
                    artifactController.CheckArtifacts("Hot Coal", dwarfStats);
                    attacker.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning], this, 1);
                }
            }
            float shockChance = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToShockMeleeAttacker);
            if (shockChance > 0)
            {
                if (UnityEngine.Random.value < shockChance / 100)
                {
                    attacker.statusHandler.ApplyDebuff(StatusHandler.Debuff.Shocked, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked], this, 1);
                }
            }
            float freezeChance = dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToFreezeMeleeAttacker);
            if (freezeChance > 0)
            {
                if (UnityEngine.Random.value < freezeChance / 100)
                {
                    artifactController.CheckArtifacts("Frost Armor", dwarfStats);
                    attacker.statusHandler.ApplyDebuff(StatusHandler.Debuff.Frozen, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen], this, 1);
                }
            }
        }
        

        Vector2 impactForceTemp = attackEffects.impactForce;

        // Frozen units can neither parry nor trigger the Sky Set tornado.
        if (!statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
        {
            // Parried
            if (isUltimateTimerActive("Blade Dance") || UnityEngine.Random.Range(0f, 1f) < (dwarfStats.GetSecondaryStatValue(SecondaryStat.parryChance) / 100f))
            {
                // Damage attacker
                if (dmg > 0)
                {
                    DamageAndEffectContainer attackEffectsParry = new DamageAndEffectContainer(this, attackEffects.dmg);
                    attackEffectsParry.impactForce = attackEffects.impactForce;
                    attackEffectsParry.impactForce.x *= -1;
                    attackEffectsParry.source = "Reflected";
                    attackEffectsParry.info = "Parry";
                    attacker.ReceiveDamage(attackEffectsParry, true, false, false);
                    combatStats.battleStats.defenseBlocked += dmg;
                    ParryEffects();
                }

                // Ignore enemy if there is no transfer of momentum
                return;
            }
            else if (dwarfStats.itemSet == "Sky Set" && Time.time > _nextSkySetTime)
            {
                // The Sky Set tornado only fires while this unit's ultimate is running, and at
                // most once every 3 seconds.
                if (isUltimateActive(dwarfStats.ultimate) || isUltimateTimerActive(dwarfStats.ultimate))
                {
                    _rangedCombat.ShootTornado(1.5f);
                    _nextSkySetTime = Time.time + 3;
                }
            }
        }

        if (attackEffects.dmg > 0)
        {
            _bodyAnimator.GetHit(_direction);
        }

        // Thieves, and archers or cannoneers in the Rangers formation, hop back instead of taking
        // the attacker's push.
        bool archerRangersSetHit = (dwarfStats.profession == Profession.Archer || dwarfStats.profession == Profession.Cannoneer) && dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Rangers);
        if (dwarfStats.profession == Profession.Thief || archerRangersSetHit)
        {
            if (!_forceApplied)
            {
                _forceApplied = true;
                // Health is floored at 20%, so the hop grows as health drops. At 50% health with
                // dexterity 10 the modifier is (200 + 50) x 0.5 = 125, giving a force of 155
                // backward and 175 up. Spiders under half health multiply it by 8.
                float ratio = Mathf.Max(0.2f, combatStats.GetHealthPerc());
                float forceModifier = (200 + dwarfStats.dexterity * 5) * (1f - ratio);
                if (dwarfStats.race == Race.Spider && ratio < 0.5f)
                {
                    forceModifier *= 8;
                }
                float xForce = -30 - forceModifier;
                float yForce = 50 + forceModifier;
                Vector2 totalForce = new Vector2(_direction * xForce, yForce);
                _rb.AddForce(totalForce);
            }
            attackEffects.impactForce = new Vector2(0, 0);
        }
        else
        {
            attackEffects.impactForce = impactForceTemp;
        }
        ReceiveDamage(attackEffects, true, false, true);
    }

    public bool isUltimateTimerActive(string ultimateName)
    {
        return ultimateActiveTimer > 0 && dwarfStats.ultimate == ultimateName;
    }

    public bool isUltimateActive(string ultimateName)
    {
        return ultimateAttack && dwarfStats.ultimate == ultimateName;
    }

    IEnumerator RemoveAllArrowsDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        statusHandler.RemoveAllArrows();
    }

    /// <summary>
    /// Returns whether any damage landed. With gotKilled set, the caller forces a death: damage
    /// becomes 1, the hit counts as an execute, and health drops by current health plus 10.
    /// Otherwise the DamageHandler decides damage, crit and death.
    /// </summary>
    public virtual bool ReceiveDamage(DamageAndEffectContainer attackEffects, bool showDmgNumber = true, bool gotKilled = false, bool isMeleeAttack = false)
    {
        if (dwarfStats.isDead || !readyForCombat)
        {
            return false;
        }
        float dmg;
        bool isCritical = false;
        if (gotKilled)
        {
            dmg = 1;
            attackEffects.isExecute = true;
            dwarfStats.reduceHealth(dwarfStats.getCurrentHealth() + 10);
        }
        else
        {
            var result = _damageHandler.ReceiveDamage(attackEffects, isMeleeAttack);
            gotKilled = result.isDead;
            isCritical = result.isCrit;
            dmg = result.damage;
        }
        // A fully absorbed hit stops here, with no procs, death handling or popup.
        if (dmg == 0)
        {
            return false;
        }
        // The Razorblade Ring check runs only on a crit that also passes a 10% roll.
        if (isCritical && UnityEngine.Random.value < 0.1f && attackEffects.attacker.artifactController.CheckArtifacts("Razorblade Ring", attackEffects.attacker.dwarfStats))
        {
            statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, 0.25f);
        }
        // On death the death-triggered effects fire, statuses are cleared, and the body is moved
        // onto the IgnoreCollision layer and a ground 0.26 lower.
        if (gotKilled)
        {
            if (attackEffects.isExecute || attackEffects.ultimate == "Execute")
            {
                showDmgNumber = false;
                popupHandler.DisplayText(transform.position, "executed", Color.red, true);
                if (attackEffects.attacker.dwarfStats.itemSet == "Executioner Set")
                {
                    specialCombat.BloodExplosion(attackEffects.attacker, "Set", "Executioner Set");
                }
            }
            if (statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && attackEffects.attacker.dwarfStats.specialItems.Contains("Blood Necklace"))
            {
                specialCombat.BloodExplosion(attackEffects.attacker, "Artifact", "Blood Necklace");
            }
            if (statusHandler.HasDebuff(StatusHandler.Debuff.Poisoned) && attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonSpreadOnDeath) > 0)
            {
                specialCombat.PoisonExplosion(attackEffects.attacker);
            }

            statusHandler.RemoveAllDebuffs(true);
            statusHandler.RemoveAllBuffs();
            // Arrows stay visible on the corpse for 6 s before removal.
            StartCoroutine(RemoveAllArrowsDelayed(6));
            attackEffects.attacker.SignalKill(attackEffects);
            Vector2 impactForce = new Vector2(0.0f, 100.0f);
            _rb.AddForce(impactForce);
            _bodyAnimator.DeathAnimation();
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            dwarfStats.setGround(dwarfStats.GetGround() - 0.26f);

            // Summons die with their owner through the forced-kill path, with their damage numbers
            // hidden, after their stats are merged.
            foreach (GameObject summon in summons)
            {
                DwarfCombat summonCombat = summon.GetComponent<DwarfCombat>();
                combatStats.battleStats.AddSummonStats(summonCombat.combatStats.battleStats);
                summonCombat.ReceiveDamage(attackEffects, false, true);
            }
            teamManager.SignalDeath(this, attackEffects.attacker);
            PlayDeathSound();
            // Enemy deaths roll loot and advance quests. Player dwarves instead record a
            // cause-of-death log, the damage type and the battle time.
            if (!isPlayer)
            {
                CheckLoot();
                QuestManager.Instance.TrackHuntOrWantedQuest(dwarfStats.dwarfName);
                QuestManager.Instance.TrackQuest(Quest.QuestType.Vanquish, attackEffects.damageType.ToString(), 1);
            }
            else if (dwarfStats.race == Race.Dwarf)
            {
                combatStats.battleStats.causeOfDeath = _damageHandler.logger.GenerateFormattedAndLocalizedLog();
                combatStats.battleStats.causeOfDeathType = attackEffects.damageType.ToString();
                combatStats.battleStats.timeOfDeath = BattleManager.Instance.GetBattleDuration();
            }
        }
        else
        {
            // The steal chance is a percentage on the attacker. The mana actually burnt here, up
            // to 20, is what the attacker gets back.
            float manaStealChance = attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToStealMana) / 100;
            if (manaStealChance > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < manaStealChance)
            {
                float manaBurnt = BurnMana(20);
                attackEffects.attacker.RestoreMana(manaBurnt);
            }
            // Damage over time neither flashes the body nor rolls the Call procs.
            if (attackEffects.source != "DoT")
            {
                Flash(UnityEngine.Color.white);
                // Only the first Call item found is rolled, because the chain is else-if. The info
                // check stops a Call's own hit from triggering that same Call again.
                if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Thunder") && attackEffects.info != "Call of Thunder")
                {
                    if (UnityEngine.Random.value < 0.35f)
                    {
                        StartCoroutine(specialCombat.CallOfThunderRoutine(attackEffects.attacker));
                    }
                }
                else if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Fire") && attackEffects.info != "Call of Fire")
                {
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        StartCoroutine(specialCombat.CallOfFireRoutine(attackEffects.attacker));
                    }
                }
                else if (attackEffects.attacker.dwarfStats.specialItems.Contains("Call of Darkness") && attackEffects.info != "Call of Darkness")
                {
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        Vector2 crowPos = new Vector2(_direction * 1f, 1.0f);
                        crowPos.x += attackEffects.attacker.transform.position.x;
                        crowPos.y += attackEffects.attacker.transform.position.y;
                        attackEffects.attacker.specialCombat.SummonCrow(crowPos, "Passive", "Call of Darkness");
                    }
                }
            }
        }

        // Numbers under 1 are never shown. The camera shakes when the popup handler reports a
        // notable number.
        if (showDmgNumber && dmg >= 1)
        {
            bool isDoT = attackEffects.source == "DoT";
            if (popupHandler.DisplayDamage(transform.position, dmg, isCritical, isDoT, isPlayer))
            {
                ShakeCamera(0.2f, 0.05f);
            }
        }
        return dmg > 0;
    }

    /// <summary>
    /// Only orcs have a death sound here. Subclasses can override this.
    /// </summary>
    public virtual void PlayDeathSound()
    {
        if (dwarfStats.race == Race.Orc)
        {
            attackAudio.clip = _clipOrcDeath;
            attackAudio.pitch = UnityEngine.Random.Range(0.6f, 1.2f);
            attackAudio.Play();
        }
    }

    /// <summary>
    /// Called on the attacker when its hit kills. It credits the artifacts whose tags match the
    /// hit. Harvest heals a quarter of max health and recasts, and Execute recasts.
    /// </summary>
    public void SignalKill(DamageAndEffectContainer attackEffects)
    {
        if (attackEffects.damageType == DamageType.Fire && attackEffects.source == "DoT")
        {
            artifactController.CheckArtifacts("Ashbringer Ring", dwarfStats);
        }
        if (attackEffects.info == "Frostbringer Ring")
        {
            artifactController.CheckArtifacts("Frostbringer Ring", dwarfStats);
        }
        if (attackEffects.info == "Stormbringer Ring")
        {
            artifactController.CheckArtifacts("Stormbringer Ring", dwarfStats);
        }
        string ultimate = attackEffects.ultimate;
        if (ultimate == "Harvest")
        {
            ReceiveHealing(combatStats.GetCurrentMaxHealth() / 4.0f, false, this, "ultimate");
            StartCoroutine(ReUseUltimate());
        }
        if (ultimate == "Execute")
        {
            StartCoroutine(ReUseUltimate());
        }
        if (attackEffects.info == "Blood Necklace")
        {
            artifactController.CheckArtifacts("Blood Necklace", dwarfStats);
        }
        if (attackEffects.info == "Black Lotus Ring")
        {
            // Each Black Lotus kill adds 1 to the artifact's battleEssence modifier, creating it
            // at 1 on the first kill.
            artifactController.CheckArtifacts("Black Lotus Ring", dwarfStats);
            var blackLotusArtifact = artifactController.GetArtifact("Black Lotus Ring");
            if (blackLotusArtifact != null)
            {
                if (blackLotusArtifact.statModifiers.ContainsKey("battleEssence"))
                {
                    blackLotusArtifact.statModifiers["battleEssence"] += 1;
                }
                else
                {
                    blackLotusArtifact.statModifiers.Add("battleEssence", 1);
                }
            }
        }
    }

    /// <summary>
    /// Routes to the melee or ranged ultimate prep by the current stance. castTimeModifier only
    /// reaches the ranged path.
    /// </summary>
    public IEnumerator ReUseUltimate(float castTimeModifier = 1.0f)
    {
        // To ensure proper animation replay
        yield return new WaitForSeconds(0.1f);
        if (!IsRanged())
        {
            _meleeCombat.StartMeleeUltimatePrep();
        }
        else
        {
            _rangedCombat?.StartUltimatePrep(castTimeModifier);
        }
    }

    public void ReceiveRimuBerry(DwarfCombat healerCombat)
    {
        combatStats.IncreaseStuffCounter(CombatStats.CountStuff.RimuBerries);
        // The Kakapo Egg artifact check fires exactly on the fourth berry, not on later ones.
        if (combatStats.GetStuffCounter(CombatStats.CountStuff.RimuBerries) == 4)
        {
            artifactController.CheckArtifacts("Kakapo Egg", dwarfStats);
        }

        // Healing and mana restore counted as support stats will be added by ReceiveHealing() and RestoreMana().
        // Their source (original dwarf factor in modifiers on amount before calling ReceiveHealing()) will not be counted.
        float healAmount = healerCombat.combatStats.GetUltimateAmount();
        ReceiveHealing(healAmount, healerCombat.combatStats.IsCriticalHit(1.0f), healerCombat, "ultimate");
        // RestoreMana returns true when no mana could be stored because mana is full or an
        // ultimate is running. The 3-second AttackUp buff is given in that case.
        if (RestoreMana(30f))
        {
            statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, 3, healerCombat, 0.3f);
        }
    }

    /// <summary>
    /// Healing is refused during sudden death. The amount is scaled by the receiver's percentage
    /// bonuses: received 10 and self 20 give 1.3, so 100 becomes 130. Bleeding halves it to 65, and
    /// a crit multiplies by the healer's crit damage. Healer-side procs roll next, and the clamped
    /// heal then updates stats and the popup.
    /// </summary>
    public void ReceiveHealing(float amount, bool isCrit, DwarfCombat healerCombat, string source)
    {
        if (suddenDeath)
        {
            return;
        }
        float healReceivedModifier = 1 + dwarfStats.GetSecondaryStatValue(SecondaryStat.healReceivedIncrease) / 100;
        if (this == healerCombat)
        {
            healReceivedModifier += dwarfStats.GetSecondaryStatValue(SecondaryStat.healSelfIncrease) / 100;
        }
        else
        {
            healReceivedModifier += dwarfStats.GetSecondaryStatValue(SecondaryStat.healAllyIncrease) / 100;
        }
        amount *= healReceivedModifier;
        DwarfStats healerStats = healerCombat.dwarfStats;
        if (statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
        {
            amount *= 0.5f;
        }
        if (isCrit)
        {
            amount *= healerStats.getCritDamage();
            teamManager.persistentEffects?.SignalCritHeal(healerCombat, this);
        }
        if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveDebuff) > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveDebuff) / 100)
        {
            artifactController.CheckArtifacts("Archangel Figurine", dwarfStats);
            statusHandler.RemoveRandomDebuff();
        }
        if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToInspire) > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToInspire) / 100)
        {
            statusHandler.ApplyBuff(StatusHandler.Buff.Inspire, 5, healerCombat);
        }
        if (healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveArrow) > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < healerCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToRemoveArrow) / 100)
        {
            statusHandler.RemoveArrow();
        }
        if (healerCombat.dwarfStats.itemSet == "Druid Set" && UnityEngine.Random.Range(0.0f, 1.0f) < 0.15f)
        {
            // The Druid regeneration total is twice the healer's wisdom, scaled by both heal
            // modifiers. One fifth of it is passed with a 5-second duration.
            float regenerationAmount = healerCombat.dwarfStats.wisdom * 2;
            regenerationAmount *= healReceivedModifier;
            regenerationAmount *= healerCombat.combatStats.GetHealMultiplier();
            statusHandler.ApplyBuff(StatusHandler.Buff.Regeneration, 5, healerCombat, regenerationAmount / 5);
        }
        bool displayValue = true;
        if (_displayDamageSetting == "off")
        {
            displayValue = false;
        }
        else if (_displayDamageSetting == "crit")
        {
            displayValue = isCrit;
        }

        // RestoreHealth returns the amount actually restored. Heals of 1 or less stop here,
        // skipping Kakapo, Scarab, statistics and the popup.
        float clampedHealAmount = combatStats.RestoreHealth(amount);
        if (clampedHealAmount <= 1)
        {
            return;
        }
        if (dwarfStats.specialItems.Contains("Kakapo Egg") && source != "Kakapo Egg")
        {
            // Kakapo Egg spreads 20% of the real heal, times the heal multiplier, to allies within
            // 0.5. The source tag keeps those heals from spreading again.
            HealAlliesInArea(clampedHealAmount * combatStats.GetHealMultiplier() * 0.2f, 0.5f, "Kakapo Egg");
        }
        // scarabBrooch is compared straight against a 0 to 1 roll, so it is a probability rather
        // than a percentage. The shield equals the heal actually restored.
        if (healerCombat.dwarfStats.scarabBrooch > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < healerCombat.dwarfStats.scarabBrooch)
        {
            healerCombat.artifactController.CheckArtifacts("Scarab Brooch", healerCombat.dwarfStats);
            statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10, healerCombat, clampedHealAmount);
        }
        bool isDwarfOrBoarHealer = healerCombat.dwarfStats.race == Race.Dwarf || healerCombat.dwarfStats.race == Race.Boar;
        // Statistics are credited to the healer by source. Any source other than ultimate or
        // autoAttack counts as regeneration, and dwarf or boar healers also log it under its own
        // source name.
        if (source == "ultimate")
        {
            healerCombat.combatStats.battleStats.supportHealUltimate += clampedHealAmount;
        }
        else if (source == "autoAttack")
        {
            healerCombat.combatStats.battleStats.supportHealAutoAttack += clampedHealAmount;
        }
        else
        {
            healerCombat.combatStats.battleStats.supportRegeneration += clampedHealAmount;
            if (isDwarfOrBoarHealer)
            {
                healerCombat.combatStats.battleStats.AddAdditionalSupportSource(source, clampedHealAmount);
            }
        }
        if (displayValue)
        {
            popupHandler.DisplayHealing(transform.position, clampedHealAmount, isCrit);
        }
    }

    public void Flash(Color color)
    {
        _bodyAnimator.Flash(color);
    }
    public GameObject GetShoulderPoint()
    {
        return _bodyAnimator.ShoulderPoint;
    }
    /// <summary>
    /// Returns false for units without an ultimate and when mana was added. Returns true when
    /// nothing was added because an ultimate is running or mana is already full.
    /// </summary>
    public bool RestoreMana(float amount)
    {
        if (dwarfStats.ultimate == "None")
        {
            return false;
        }
        if (ultimateActiveTimer > 0 || ultimateAttack)
        {
            return true;
        }
        if (dwarfStats.isManaFull())
        {
            return true;
        }
        dwarfStats.restoreMana(amount);
        return false;
    }

    /// <summary>
    /// The return value of removeMana is what ReceiveDamage passes back to a mana-stealing
    /// attacker.
    /// </summary>
    public float BurnMana(float amount)
    {
        return dwarfStats.removeMana(amount);
    }

    public void Doom(DwarfCombat combatOrigin, DamageAndEffectContainer attackEffects)
    {
        StartCoroutine(DoomRoutine(combatOrigin, attackEffects));
    }

    /// <summary>
    /// Places the Doom effect above the target, mirrored for the enemy side, and parents it so it
    /// follows for 0.9 s. It is then unparented and snapped back to ground level if the target was
    /// in the air. Without a pooled effect only the delayed damage happens.
    /// </summary>
    IEnumerator DoomRoutine(DwarfCombat combatOrigin, DamageAndEffectContainer attackEffects)
    {
        var doomObject = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Doom, isPlayer);
        if (doomObject == null)
        {
            yield return new WaitForSeconds(0.9f);
            ReceiveDamage(attackEffects);
            yield break;
        }

        var centerOffset = GetCenterOffset();
        Vector3 offset = new Vector3(-0.2f + centerOffset.x, 0.7f + centerOffset.y, 0);
        if (!isPlayer)
        {
            offset.x *= -1;
        }
        doomObject.transform.position = transform.position + offset;
        doomObject.transform.rotation = Quaternion.identity;
        doomObject.transform.parent = transform;

        yield return new WaitForSeconds(0.9f);

        // Unchild doom splat zone and check if it it floating (clipped feet)
        doomObject.transform.parent = null;
        if (doomObject.transform.position.y - offset.y > dwarfStats.GetGround() + 0.01f)
        {
            doomObject.transform.position = new Vector3(doomObject.transform.position.x, dwarfStats.GetGround() + offset.y, doomObject.transform.position.z);
        }

        ReceiveDamage(attackEffects);
    }

    /// <summary>
    /// The sound plays on the healer's audio source, using the clip this target loaded. The heal
    /// also removes Burning.
    /// </summary>
    public void HealingRain(DwarfCombat healerDwarf)
    {
        healerDwarf.attackAudio.clip = _clipHealingRain;
        healerDwarf.attackAudio.Play();
        statusHandler.RemoveDebuff(StatusHandler.Debuff.Burning, true);
        statusHandler.ApplyBuff(StatusHandler.Buff.HealingRain, 5, healerDwarf);
    }

    /// <summary>
    /// Always heals as a crit using the healer's ultimate amount and clears every arrow. A Divine
    /// Set healer also restores 30% of this unit's max mana.
    /// </summary>
    public void Stossgebet(DwarfCombat healerDwarf)
    {
        if (healerDwarf.dwarfStats.itemSet == "Divine Set")
        {
            RestoreMana(dwarfStats.getMaxMana() * 0.3f);
        }
        statusHandler.RemoveAllArrows();
        ReceiveHealing(healerDwarf.combatStats.GetUltimateAmount(), true, healerDwarf, "ultimate");
        _bodyAnimator.Stossgebet();
    }

    /// <summary>
    /// Melee units, and ranged units without a ranged helper, cannot use Last Prayer.
    /// </summary>
    public bool LastPrayer()
    {
        if (IsRanged())
        {
            if (_rangedCombat == null)
            {
                return false;
            }
            else
            {
                return _rangedCombat.LastPrayer();
            }
        }
        return false;
    }

    public bool Sacrifice()
    {
        return _meleeCombat.Sacrifice();
    }

    public DamageAndEffectContainer Attack()
    {
        return _meleeCombat.Attack();
    }

    /// <summary>
    /// Projectiles hitting below head height, which is 0.21 under the shoulder plus the helmet
    /// offset, stick to the shoulder. Higher ones stick to the helmet and are flagged for it.
    /// </summary>
    public virtual void AttachProjectileToTransform(Projectile projectile, CombatDummy.DummyPosition dummyPosition)
    {
        Transform anchor = _bodyAnimator.ShoulderPoint.transform;
        float headHeight = anchor.position.y - 0.21f;
        headHeight += _bodyAnimator.GetCurrentHelmetOffset();
        if (projectile.transform.position.y < headHeight)
        {
            projectile.transform.parent = anchor;
            return;
        }
        projectile.transform.parent = _bodyAnimator.GetHelmetTransform();
        projectile.isStuckInHelmet = true;
    }

    public Vector2 GetCenterOffset()
    {
        return _bodyAnimator.GetCenterOffset();
    }

    /// <summary>
    /// An item drop takes priority. Only without one can mythril drop, with a rarity from the
    /// current shop tier that is also counted in the run's mythril loot.
    /// </summary>
    protected void CheckLoot()
    {
        Item item = BattleManager.Instance.CheckEnemyForItem(dwarfStats);
        if (item != null)
        {
            var spawnPos = (Vector2)transform.position;
            spawnPos.y = dwarfStats.GetGround();
            spawnPos += _bodyAnimator.GetCenterOffset();
            ItemDropBehaviour itemDropBehaviour = Instantiate(Resources.Load("Combat/Prefabs/ItemDrop") as GameObject, spawnPos, Quaternion.identity).GetComponent<ItemDropBehaviour>();
            itemDropBehaviour.item = item;
        }
        else if (BattleManager.Instance.HasMythrilDrop())
        {
            var spawnPos = (Vector2)transform.position;
            spawnPos.y = dwarfStats.GetGround();
            GameObject mythrilGameObject = Instantiate(Resources.Load("Combat/Prefabs/MythrilDrop") as GameObject, spawnPos, Quaternion.identity);
            var rarity = ItemHelpers.Instance.GetRarityForShopTier((int)MainManager.Instance.shopTier, true);
            mythrilGameObject.GetComponent<MythrilDropBehaviour>().rarity = rarity;
            MainManager.Instance.lootMythril[rarity] += 1;
        }
    }

    public bool IsRanged()
    {
        return _isRanged;
    }

    public void ApplyImpact(Vector2 impact)
    {
        _rb.AddForce(impact);
    }

    /// <summary>
    /// Only forward horizontal motion is cancelled, so backward knockback and vertical motion
    /// remain.
    /// </summary>
    public void StopForwardMovement()
    {
        if (_rb.linearVelocity.x * _direction > 0)
        {
            var vel = _rb.linearVelocity;
            vel.x = 0;
            _rb.linearVelocity = vel;
        }
    }

    public bool IsBeingPushedBack()
    {
        return _rb.linearVelocity.x * _direction < 0;
    }

    public void HolyBlock()
    {
        _meleeCombat.HolyBlock();
    }

    public int GetDrawingLayer()
    {
        return _bodyAnimator.GetDrawingLayer();
    }

    public void ShakeCamera(float duration, float magnitude)
    {
        teamManager.ShakeCamera(duration, magnitude);
    }

    /// <summary>
    /// Runs on-ultimate procs first, then updates combat stats and tells the team.
    /// </summary>
    public virtual void SignalUltimateUse()
    {
        CheckAdditionalOnUltimateEffects();
        combatStats.SignalUltimateUse();
        teamManager.SignalUltimateUse(this);
    }

    void CheckAdditionalOnUltimateEffects()
    {

        // The artifact check runs first on every ultimate, and only then is the Dice chance (a
        // percentage) rolled.
        if (artifactController.CheckArtifacts("Dice of Fate", dwarfStats) && UnityEngine.Random.value < dwarfStats.GetSecondaryStatValue(SecondaryStat.chanceToDice) / 100)
        {
            statusHandler.ApplyBuff(StatusHandler.Buff.CritDice, 3, this, 0.5f);
        }
        if (dwarfStats.specialItems.Contains("Heart of Thunder") && UnityEngine.Random.value < 0.5f)
        {
            specialCombat.HeartOfThunder();
        }

        // Everything below this applies to dwarves only.
        if (dwarfStats.race != Race.Dwarf)
        {
            return;
        }
        // chanceToDisintegrate is a 0 to 1 probability, compared straight against the roll.
        if (dwarfStats.chanceToDisintegrate > 0 && UnityEngine.Random.Range(0.0f, 1.0f) < dwarfStats.chanceToDisintegrate)
        {
            artifactController.CheckArtifacts("Arkenstone", dwarfStats);
            specialCombat.Disintegrate(8, 5);
        }
        if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Wizardry))
        {
            float wizardryChance = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.Wizardry, dwarfStats.formations[ClanHelpers.Formation.Wizardry]);
            // Wizardry lets two-handed staff users recast the ultimate with a 0.5 cast-time
            // modifier on a successful roll.
            if (dwarfStats.weaponType.Contains("Staff (2H)") && UnityEngine.Random.Range(0.0f, 1.0f) < wizardryChance)
            {
                var manaBurstEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.ManaBurst, isPlayer);
                if (manaBurstEffect != null)
                {
                    manaBurstEffect.transform.position = transform.position;
                    manaBurstEffect.transform.rotation = Quaternion.identity;
                }
                StartCoroutine(ReUseUltimate(0.5f));
            }
        }
        if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.BloodHunters))
        {
            statusHandler.RemoveRandomDebuff();
        }
        if (dwarfStats.profession == Profession.Supporter && dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Bannerlords))
        {
            // Bannerlord Supporters heal the whole team for 10% of their own max health, times
            // their heal multiplier.
            float healAmount = combatStats.GetCurrentMaxHealth() * 0.1f * combatStats.GetHealMultiplier();
            teamManager.HealAll(this, healAmount, "ultimate");
        }
    }

    /// <summary>
    /// Adds twice the void slash amount as a fraction of max health. 50 against 200 max health
    /// gives 1.5.
    /// </summary>
    public float GetVoidSlashMultiplier()
    {
        return 1f + 2f * _damageHandler.UseVoidSlashAmount() / combatStats.GetCurrentMaxHealth();
    }

    /// <summary>
    /// At most the first 10 ally colliders found are healed. The pooled array is returned
    /// afterwards, and this unit is credited as healer under the given source.
    /// </summary>
    public void HealAlliesInArea(float healAmount, float radius, string source)
    {
        var result = ColliderArrayPool.CheckCollisions(transform.position, radius, contactFilterAlly);
        int allyCount = result.count;
        Collider2D[] hitAllies = result.array;
        allyCount = Mathf.Min(allyCount, 10);
        for (int i = 0; i < allyCount; i++)
        {
            CombatDummy combatDummy = hitAllies[i].GetComponent<CombatDummy>();
            if (combatDummy == null)
            {
                continue;
            }
            DwarfCombat ally = combatDummy.GetAvailableDwarfCombat();
            if (ally == null)
            {
                continue;
            }
            ally.ReceiveHealing(healAmount, false, this, source);
        }
        ColliderArrayPool.Return(hitAllies);
    }

    /// <summary>
    /// True while fewer than 10 seconds have passed since the last SetAxeEmbedded time.
    /// </summary>
    public bool HasAxeEmbeddedInTheirNervousSystem()
    {
        return Time.time - _axeHitTime < 10;
    }

    /// <summary>
    /// Command: Charge forces melee and starts the ally-push loop. The animator is told about every
    /// stance change.
    /// </summary>
    public void ChangeStance(BattleStance battleStance)
    {
        switch (battleStance)
        {
            case BattleStance.Normal:
                // Normal restores the stance chosen by profession in Start, or melee after sudden
                // death took a healer's ranged attack.
                _isRanged = _isRangedDefault;
                break;
            case BattleStance.CommandCharge:
                _isRanged = false;
                StartCoroutine(CommandChargeRoutine());
                break;
            default:
                break;
        }
        _bodyAnimator.ChangeStance(battleStance);
    }

    /// <summary>
    /// Once a second while the Command: Charge timer runs, pushes allies within 0.5 forward with
    /// 100 plus twice wisdom: wisdom 20 gives 140 in the facing direction. The loop ends on the
    /// first check after the timer expires.
    /// </summary>
    protected IEnumerator CommandChargeRoutine()
    {
        while (isUltimateTimerActive("Command: Charge"))
        {
            GameObject commandChargeEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.CommandCharge, isPlayer);
            if (commandChargeEffect != null)
            {
                commandChargeEffect.transform.position = transform.position;
                commandChargeEffect.transform.rotation = Quaternion.identity;
            }

            var result = ColliderArrayPool.CheckCollisions(transform.position, 0.5f, contactFilterAlly);
            int allyCount = result.count;
            Collider2D[] hitAllies = result.array;
            float force = _direction * (100 + dwarfStats.wisdom * 2);
            for (int i = 0; i < allyCount; i++)
            {
                CombatDummy combatDummy = hitAllies[i].GetComponent<CombatDummy>();
                if (combatDummy == null)
                {
                    continue;
                }
                DwarfCombat ally = combatDummy.GetAvailableDwarfCombat();
                if (ally == null)
                {
                    continue;
                }
                ally.ApplyImpact(new Vector2(force, 0));
            }
            ColliderArrayPool.Return(hitAllies);

            yield return new WaitForSeconds(1);
        }
    }

    public Rigidbody2D GetRigidbody() { return _rb; }

    public enum BattleStance
    {
        Normal,
        CommandCharge
    }
}
