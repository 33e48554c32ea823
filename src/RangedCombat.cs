/*
 * Runs one combatant's ranged and spell attacks. Init reads the owner's weapon type, race, item
 * set, name and ultimate name, binds one standard-attack delegate and one ultimate delegate, and
 * loads the prefabs and sound clips those delegates use. Each Attack call checks the shared
 * _nextShootTime deadline, drunk failure, silence and mana, then fires the ultimate through
 * UseUltimate, begins its wind-up through StartUltimatePrep, or runs the standard attack.
 * Projectiles are instantiated from prefabs or taken from ObjectPoolingManager, and area hits
 * query ColliderArrayPool and hand the array back afterwards. Timed effects run as coroutines on
 * the owning DwarfCombat, while _direction and isPlayer mirror every force and pick layers and
 * pools.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Being a ScriptableObject, this class cannot host coroutines itself, so every timed routine is
/// started through _dwarfCombat.StartCoroutine and lives as long as that component does. All
/// references come from Init, and no other member works before Init has run.
/// </summary>
public class RangedCombat : ScriptableObject {
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;
    private BodyAnimation _bodyAnimator;

    /// <summary>
    /// +1 for the player side and -1 otherwise. Every horizontal force, offset and step below is
    /// multiplied by it, so enemy attacks mirror player ones.
    /// </summary>
    private int _direction = 1;
    /// <summary>
    /// Picks which side's pooled arrows, ravens, frostbolts and effects are requested, and which
    /// opponent TeamManager BattleManager returns.
    /// </summary>
    private bool isPlayer = true;

    /// <summary>
    /// Absolute Time.time deadline before which Attack does nothing. ResetShootTimer,
    /// StartUltimatePrep, LastPrayer, LastStand and IronStormRoutine all move it.
    /// </summary>
    private float _nextShootTime;
    /// <summary>
    /// Aim angle in degrees for the next bow shot, also used to rotate the arm. ShootBolt treats
    /// exactly 0 as the cue for the cannon-style recoil instead of an arm rotation.
    /// </summary>
    private float _nextBowAngle;

    private GameObject _phoenix;
    private GameObject _fireball;
    private GameObject _piercingArrow;
    private GameObject _tornado;
    private GameObject _cannonball;
    private GameObject _grenade;
    private GameObject _rimuBerry;
    private GameObject _ultimateProjectile;

    /// <summary>
    /// Single AudioSource shared by every attack. Methods swap its clip before Play, so whichever
    /// routine set the clip last decides what the next Play sounds like.
    /// </summary>
    private AudioSource _attackAudio;
    private AudioClip _clipNightmare;
    private AudioClip _clipTornado;
    private AudioClip _clipEruption;
    private AudioClip _clipMeteor;
    private AudioClip _clipUltimate;
    private AudioClip _clipAutoAttack;

    /// <summary>
    /// Bound once in Init. The wyvern checks at the end of Init run after both resource methods, so
    /// their assignments replace whatever the weapon or ultimate switch chose.
    /// </summary>
    private Action _standardAttack;
    private Action _ultimateAttack;

    /// <summary>
    /// Binds the owner's components, aim and side, then loads resources. The order matters: the
    /// wyvern overrides must come after InitializeStandardAttackResources and
    /// InitializeUltimateAttackResources or they would be overwritten.
    /// </summary>
    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation) {
        _dwarfCombat = dwarfCombat;
        _bodyAnimator = bodyAnimation;
        _dwarfStats = dwarfCombat.dwarfStats;
        _combatStats = dwarfCombat.combatStats;
        // The first shot waits one full attack interval after spawning rather than firing at once.
        _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
        _attackAudio = _dwarfCombat.GetComponentInChildren<AudioSource>();

        // Two-handed bows start with a random aim between 10° and 50° and swing the arm there over
        // one attack interval, so the first arrow leaves at a matching angle.
        if (_dwarfStats.weaponType.Contains("Bow (2H)")) {
            _nextBowAngle = Random.Range(10f, 50f);
            _bodyAnimator.RotateArms(_nextBowAngle, _combatStats.GetCurrentAttackSpeed());
        }

        // Anything not tagged "Player" is treated as the opposing side and fires leftward.
        if (_dwarfCombat.tag != "Player") {
            _direction = -1;
            isPlayer = false;
        }

        InitializeStandardAttackResources();
        InitializeUltimateAttackResources();

        // Always loaded because ShootMeteor is public and is also reached from
        // AvatarOfFireRoutine, whatever the ultimate is.
        _clipMeteor = Resources.Load("Sounds/meteor") as AudioClip;

        // Trolls get the nightmare clip even without the Nightmare ultimate, because Nightmare
        // reads _clipNightmare rather than _clipUltimate.
        if (_dwarfStats.race == Race.Troll) _clipNightmare = Resources.Load("Sounds/nightmare") as AudioClip;
        // Dragons and the two named sets need tornado and eruption assets whatever their ultimate,
        // since ShootTornado and EruptionRoutine read _tornado, _clipTornado and _clipEruption
        // directly.
        if (_dwarfStats.race == Race.Dragon
            || _dwarfStats.itemSet == "Sky Set"
            || _dwarfStats.itemSet == "Dragon Set") {
            _clipTornado = Resources.Load("Sounds/tornado") as AudioClip;
            _clipEruption = Resources.Load("Sounds/eruption") as AudioClip;
            _tornado = Resources.Load("Combat/Prefabs/Tornado") as GameObject;

            // The Ice Wyvern replaces both delegates: its standard attack becomes a 3-spike
            // avalanche and its ultimate a 10-spike one.
            if (_dwarfStats.dwarfName.Contains("Ice Wyvern")) {
                _standardAttack = UseAvalancheIceWyvernStandard;
                _ultimateAttack = UseAvalancheIceWyvernUltimate;
            }

            // The Storm Wyvern only changes its standard attack, and its ultimate stays as chosen
            // by the switch.
            if (_dwarfStats.dwarfName.Contains("Storm Wyvern")) _standardAttack = UseThunderWyvern;
        }
    }

    /// <summary>
    /// Maps the ultimate name to a delegate plus the clip and prefab it needs. UseUltimate plays
    /// _clipUltimate before invoking the delegate only when the clip is non-null, which is why
    /// Healing Rain sets it to null.
    /// </summary>
    private void InitializeUltimateAttackResources() {
        switch (_dwarfStats.ultimate) {
            case "Arrowgance":
                _clipUltimate = Resources.Load("Sounds/shoot_arrow") as AudioClip;
                _ultimateAttack = ShootArrowgance;
                break;
            case "Piercing Arrow":
                _piercingArrow = Resources.Load("Combat/Prefabs/PiercingArrow") as GameObject;
                _clipUltimate = Resources.Load("Sounds/piercing_shot") as AudioClip;
                _ultimateAttack = ShootPiercingArrow;
                break;
            case "Staggering Shot":
                _clipUltimate = Resources.Load("Sounds/shoot_arrow") as AudioClip;
                _ultimateAttack = StaggeringShot;
                break;
            case "Iron Storm":
                _clipUltimate = Resources.Load("Sounds/crossbow_load") as AudioClip;
                _ultimateAttack = IronStorm;
                break;
            case "Call of the Rimu":
                _clipUltimate = Resources.Load("Sounds/heal_big") as AudioClip;
                _ultimateAttack = CallOfTheRimu;
                _rimuBerry = Resources.Load("Combat/Prefabs/RimuBerry") as GameObject;
                break;
            case "Stossgebet":
                _clipUltimate = Resources.Load("Sounds/stossgebet") as AudioClip;
                _ultimateAttack = Stossgebet;
                break;
            case "Healing Rain":
                _clipUltimate = null;
                _ultimateAttack = HealingRain;
                break;
            case "Guardian":
                _clipUltimate = Resources.Load("Sounds/shield") as AudioClip;
                _ultimateAttack = Guardian;
                break;
            case "Phoenix":
                _phoenix = Resources.Load("Combat/Prefabs/Phoenix") as GameObject;
                _clipUltimate = Resources.Load("Sounds/phoenix") as AudioClip;
                _ultimateAttack = ShootPhoenix;
                break;
            case "Pyromaniac":
                _clipUltimate = Resources.Load("Sounds/pyromaniac") as AudioClip;
                _ultimateAttack = Pyromaniac;
                break;
            case "Nightmare":
                // Nightmare reads _clipNightmare when it fires, so the same clip is stored in both
                // fields.
                _clipUltimate = Resources.Load("Sounds/nightmare") as AudioClip;
                _clipNightmare = _clipUltimate;
                _ultimateAttack = Nightmare;
                break;
            case "Thunderstorm":
                _clipUltimate = Resources.Load("Sounds/thunder") as AudioClip;
                _ultimateAttack = Thunderstorm;
                break;
            case "Avalanche":
                _clipUltimate = Resources.Load("Sounds/ice_spike") as AudioClip;
                _ultimateAttack = UseAvalanche;
                break;
            case "Blizzard":
                _clipUltimate = Resources.Load("Sounds/freeze") as AudioClip;
                _ultimateAttack = UseBlizzard;
                break;
            case "Kugelblitz":
                _clipUltimate = Resources.Load("Sounds/kugelblitz_release") as AudioClip;
                _ultimateAttack = Kugelblitz;
                _ultimateProjectile = Resources.Load("Combat/Prefabs/Kugelblitz") as GameObject;
                break;
            case "Chain Heal":
                _clipUltimate = Resources.Load("Sounds/heal_big") as AudioClip;
                _ultimateAttack = ChainHeal;
                _ultimateProjectile = Resources.Load("Combat/Prefabs/ChainHeal") as GameObject;
                break;
            // Eruption's sound comes from _clipEruption, which EruptionRoutine plays once per
            // burst. _clipUltimate stays unset here, so UseUltimate plays nothing up front.
            case "Eruption":
                _clipEruption = Resources.Load("Sounds/eruption") as AudioClip;
                _ultimateAttack = UseEruption;
                break;
            case "Inspire":
                _clipUltimate = Resources.Load("Sounds/inspire") as AudioClip;
                _ultimateAttack = Inspire;
                break;
            case "Command: Charge":
                _clipUltimate = Resources.Load("Sounds/war_drums") as AudioClip;
                _ultimateAttack = CommandCharge;
                break;
            case "Terrify":
                _clipUltimate = Resources.Load("Sounds/nightmare") as AudioClip;
                _ultimateAttack = Terrify;
                break;
            case "Encouragement":
                _clipUltimate = Resources.Load("Sounds/inspire") as AudioClip;
                _ultimateAttack = Encouragement;
                break;
            case "Gas Grenade":
                _grenade = Resources.Load("Combat/Prefabs/Grenade") as GameObject;
                _clipUltimate = Resources.Load("Sounds/grenade_launch") as AudioClip;
                _ultimateAttack = ShootGasGrenade;
                break;
            case "Last Prayer":
                _clipUltimate = Resources.Load("Sounds/last_prayer") as AudioClip;
                _ultimateAttack = LastPrayerCast;
                break;
            case "Last Stand":
                _clipUltimate = Resources.Load("Sounds/dramatic_horn") as AudioClip;
                _ultimateAttack = LastStandCast;
                break;
            // These ultimates take effect elsewhere, so their delegate is a no-op. Avatar of Fire
            // is triggered in StartUltimatePrep and ShootFireball, and Tornado fires in Attack
            // once mana is full.
            case "Avatar of Fire":
            case "Meteor Strike":
                _clipUltimate = Resources.Load("Sounds/meteor") as AudioClip;
                _ultimateAttack = DoNothing;
                break;
            case "Tornado":
                _clipUltimate = Resources.Load("Sounds/tornado") as AudioClip;
                _clipTornado = _clipUltimate;
                _tornado = Resources.Load("Combat/Prefabs/Tornado") as GameObject;
                _ultimateAttack = DoNothing;
                break;
            // Unlisted names, including Last Prayer's and Last Stand's siblings, fall back to a
            // no-op so _ultimateAttack is never left unassigned.
            default:
                _ultimateAttack = DoNothing;
                break;
        }
    }


    /// <summary>
    /// No-op target for ultimates whose effect is handled outside UseUltimate.
    /// </summary>
    private void DoNothing() {
        return;
    }

    /// <summary>
    /// Picks the auto-attack by substring tests on the weapon type, checked in order. The first
    /// matching branch wins, and staff sub-types are only considered when "Staff" is present.
    /// </summary>
    private void InitializeStandardAttackResources() {
        if (_dwarfStats.weaponType.Contains("Bow")) {
            _clipAutoAttack = Resources.Load("Sounds/shoot_arrow") as AudioClip;
            _standardAttack = ShootStandardArrow;
        } else if (_dwarfStats.weaponType.Contains("Crossbow")) {
            _clipAutoAttack = Resources.Load("Sounds/crossbow_bolt") as AudioClip;
            _standardAttack = ShootBolt;
        } else if (_dwarfStats.weaponType.Contains("Cannon")) {
            _cannonball = Resources.Load("Combat/Prefabs/Cannonball") as GameObject;
            _clipAutoAttack = Resources.Load("Sounds/cannon") as AudioClip;
            _standardAttack = ShootCannon;
        } else if (_dwarfStats.weaponType.Contains("Banner")) {
            _clipAutoAttack = Resources.Load("Sounds/banner") as AudioClip;
            _standardAttack = BannerHeal;
        } else if (_dwarfStats.weaponType.Contains("Staff")) {
            if (_dwarfStats.weaponType.Contains("Holy")) {
                _clipAutoAttack = Resources.Load("Sounds/heal") as AudioClip;
                _standardAttack = BasicHeal;
            } else if (_dwarfStats.weaponType.Contains("Dark")) {
                _clipAutoAttack = Resources.Load("Sounds/raven") as AudioClip;
                _standardAttack = SummonCrow;
            } else if (_dwarfStats.weaponType.Contains("Fire")) {
                _fireball = Resources.Load("Combat/Prefabs/Fireball") as GameObject;
                _clipAutoAttack = Resources.Load("Sounds/fireball") as AudioClip;
                _standardAttack = ShootFireball;
            } else if (_dwarfStats.weaponType.Contains("Ember")) {
                _clipAutoAttack = Resources.Load("Sounds/fireball") as AudioClip;
                _standardAttack = UseEmberStaff;
            } else if (_dwarfStats.weaponType.Contains("Thunder")) {
                _clipAutoAttack = Resources.Load("Sounds/thunder") as AudioClip;
                _standardAttack = UseThunder;
            } else if (_dwarfStats.weaponType.Contains("Ice")) {
                _clipAutoAttack = Resources.Load("Sounds/ice_spike") as AudioClip;
                _standardAttack = UseIceSpike;
            }
        }

        // Primes the shared AudioSource with the auto-attack clip. Attack sets it again before
        // every standard shot because ultimates overwrite it.
        _attackAudio.clip = _clipAutoAttack;
    }

    /// <summary>
    /// Entry point for one attack attempt. When an enemy is inside the minimum range, the only
    /// thing that can happen is the Tornado auto-cast, and the standard attack and ultimate are
    /// skipped for this call.
    /// </summary>
    public void Attack() {
        //Do Tornado Ultimate for supporter
        if (_dwarfCombat.IsEnemyInRange(_dwarfStats.getMinRange())) {
            //Check for auto use
            if (_dwarfStats.ultimate == "Tornado" && _dwarfStats.isManaFull()) {
                // The Tornado fires as soon as mana is full and an enemy is close. It resets the
                // shoot timer, empties mana and signals use itself, because StartUltimatePrep's
                // default branch leaves Tornado's mana untouched for this check.
                ShootTornado();
                _bodyAnimator.RotateShoulder(30f);
                _bodyAnimator.RotateArms(-30f, GetCurrentAttackSpeed() - 0.25f, true);
                ResetShootTimer();
                _dwarfStats.SetCurrentMana(0);
                _dwarfCombat.SignalUltimateUse();
            }

            return;
        }

        // Cooldown and death gate. The deadline is advanced right after, so even a failed drunk
        // attempt below consumes the interval.
        if (Time.time < _nextShootTime || _dwarfStats.isDead) return;

        _nextShootTime = Time.time + GetCurrentAttackSpeed();

        // A drunk attacker without the "Alcoholic" item fails 25% of attempts, showing "fail" and
        // losing this shot.
        if (_dwarfCombat.statusHandler.HasBuff(StatusHandler.Buff.Drunk)
            && !_dwarfStats.specialItems.Contains("Alcoholic")
            && Random.Range(0f, 1f) < .25f) {
            _dwarfCombat.popupHandler.DisplayText(_dwarfCombat.transform.position, "fail", Color.red);
            return;
        }

        // Silence blocks both firing a prepared ultimate and starting a new wind-up, but the
        // standard attack still goes ahead.
        if (!_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced)) {
            // An ultimate that is already active fires instead of the standard attack and ends
            // this call.
            if (_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
                UseUltimate();
                return;
            }

            // A full mana bar starts the wind-up, and execution still falls through so this call
            // also fires a normal shot.
            if (_dwarfCombat.dwarfStats.isManaFull()) StartUltimatePrep();
        }

        // With the Gauntlet of Swiftness and an enemy inside 70% of max range, the shooter is
        // pushed back and up with impact (−150 × direction, 150), opening distance before
        // shooting.
        if (_dwarfCombat.artifactController.HasArtifact("Gauntlet of Swiftness")
            && _dwarfCombat.IsEnemyInRange(_dwarfStats.getMaxRange() * 0.7f)) {
            _dwarfCombat.artifactController.CheckArtifacts("Gauntlet of Swiftness", _dwarfStats);
            _dwarfCombat.ApplyImpact(new Vector2(_direction * -150f, 150f));
        }

        _attackAudio.clip = _clipAutoAttack;
        // A random pitch of 0.9–1.1 keeps repeated shots from sounding identical.
        _attackAudio.pitch = Random.Range(0.9f, 1.1f);
        _attackAudio.Play();

        _standardAttack.Invoke();
    }

    /// <summary>
    /// Fires one main arrow plus one extra arrow per point of secondArrowNumber. The extras are
    /// flagged as additional so ArrowBehaviour can treat them differently.
    /// </summary>
    private void ShootStandardArrow() {
        ShootArrow(16, Projectile.ProjectileType.Arrow);
        for (var i = 0; i < _dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber); i++) {
            ShootArrow(16, Projectile.ProjectileType.Arrow, true);
        }
    }

    /// <summary>
    /// Throws numTargets berries toward the frontline ally, each with its own random angle and
    /// strength, scaled by how far that ally stands.
    /// </summary>
    private void CallOfTheRimu() {
        _bodyAnimator.RotateArms(-45f, .1f, true);

        var frontlineAlly = _dwarfCombat.teamManager.FindFrontline();
        var frontLineDistance = Mathf.Abs(_dwarfCombat.transform.position.x - frontlineAlly.transform.position.x);

        for (var i = 0; i < _dwarfStats.numTargets; i++) ShootRimu(frontLineDistance);
    }

    /// <summary>
    /// Launch strength is Random(10,16) × Clamp(2 × distance, 0.5, 2). At distance 0.5 the
    /// multiplier is 1, at 0.1 it is clamped up to 0.5, and at 1 or more it caps at 2. Angles from
    /// 45° to 135° include backward arcs, since cos is negative past 90°.
    /// </summary>
    private void ShootRimu(float distance) {
        var angle = Random.Range(45f, 135f);
        var force = Random.Range(10f, 16f) * Mathf.Clamp(2f * distance, .5f, 2f);

        var rimuBerry =
            Instantiate(_rimuBerry, _dwarfCombat.transform.position, Quaternion.identity);

        var launchForce = new Vector2();
        launchForce.x = _direction * force * Mathf.Cos(angle * ((float) Math.PI / 180f));
        launchForce.y = force * Mathf.Sin(angle * ((float) Math.PI / 180f));

        // Enemy-side berries go on the "HealEnemy" layer, so collision layers, not code here,
        // decide who they can heal.
        if (_direction < 0) {
            rimuBerry.layer = LayerMask.NameToLayer("HealEnemy");
        }

        rimuBerry.GetComponent<RimuBerryBehaviour>().combatOrigin = _dwarfCombat;
        rimuBerry.GetComponent<Rigidbody2D>().AddForce(launchForce);
    }

    /// <summary>
    /// numEffectArrows keeps counting across both loops, so later arrows get wider scatter in
    /// ShootArrow: arrow 0 scatters up to 5, arrow 8 up to 7.
    /// </summary>
    private void ShootArrowgance() {
        var numEffectArrows = 0;

        for (var i = 0; i < _dwarfStats.numTargets; i++) {
            ShootArrow(20f, Projectile.ProjectileType.Arrowgance, false, numEffectArrows);
            numEffectArrows++;
        }

        for (var i = 0; i < _dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber); i++) {
            ShootArrow(20f, Projectile.ProjectileType.Arrowgance, true, numEffectArrows);
            numEffectArrows++;
        }

        // After the volley, a fresh random aim is picked and the arm swings there over one attack
        // interval, ready for normal shots.
        _nextBowAngle = Random.Range(10f, 50f);
        var angleDiff = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(angleDiff, GetCurrentAttackSpeed());
    }


    /// <summary>
    /// Converts _nextBowAngle into a launch force and hands a pooled arrow its origin, type, force
    /// and rotation. Example at 30° and force 16: x = 16·cos30 ≈ 13.86 × direction and y = 16·sin30
    /// + 5 = 13, before scatter. The extra +5 on y lifts every shot.
    /// </summary>
    private void ShootArrow(float forceScale, Projectile.ProjectileType projectileType = Projectile.ProjectileType.Arrow,
        bool isAdditionalArrow = false, int arrowCount = 0) {
        var fwd3d = new Vector3(0, 0, 1);
        var arrowRotation = Quaternion.AngleAxis(_nextBowAngle, fwd3d);

        var launchForce = new Vector2();
        launchForce.x = _direction * forceScale * Mathf.Cos(_nextBowAngle * ((float) Math.PI / 180f));
        launchForce.y = forceScale * Mathf.Sin(_nextBowAngle * ((float) Math.PI / 180f)) + 5f;

        //scatter
        var scatterForce = 5 + arrowCount / 4f;
        // Random scatter from 0 up to 5 + arrowCount/4 is added on both axes, so arrow index 4
        // scatters up to 6.
        launchForce.x += Random.Range(0f, _direction * scatterForce);
        launchForce.y += Random.Range(0f, scatterForce);

        ObjectPoolingManager.Instance.GetPooledArrow(isPlayer).GetComponent<ArrowBehaviour>()
            .SetOrigin(_dwarfCombat, isAdditionalArrow, projectileType, launchForce, arrowRotation);

        // While isUltimateActive reports true, the aim is kept, so every arrow in an ultimate
        // volley starts from the same base angle set in StartUltimatePrep.
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) _nextBowAngle = Random.Range(10f, 50f);

        var angleDiff = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(angleDiff, GetCurrentAttackSpeed());
    }

    /// <summary>
    /// Lobs a grenade at a fixed 70° with speed 30, giving x = 30·cos70 ≈ 10.26 × direction and y =
    /// 30·sin70 ≈ 28.19, plus up to 5 random on each axis.
    /// </summary>
    private void ShootGasGrenade() {
        var throwAngle = 70;
        var throwSpeed = 30;

        var fwd3d = new Vector3(0, 0, 1);
        var grenadeRotation = Quaternion.AngleAxis(throwAngle, fwd3d);

        var grenade =
            Instantiate(_grenade, _dwarfCombat.transform.position, grenadeRotation);

        var launchForce = new Vector2();
        launchForce.x = _direction * throwSpeed * Mathf.Cos(throwAngle * ((float) Math.PI / 180f));
        launchForce.y = throwSpeed * Mathf.Sin(throwAngle * ((float) Math.PI / 180f));
        launchForce.x += Random.Range(0f, _direction * 5f);
        launchForce.y += Random.Range(0f, 5f);

        // Enemy grenades use the "ArrowEnemy" layer so they interact with the opposite side from
        // player grenades.
        if (_direction < 0) {
            grenade.layer = LayerMask.NameToLayer("ArrowEnemy");
        }

        var behaviour = grenade.GetComponent<GrenadeBehaviour>();
        behaviour.combatOrigin = _dwarfCombat;
        behaviour.projectileType = Projectile.ProjectileType.Grenade;
        grenade.GetComponent<Rigidbody2D>().AddForce(launchForce);
    }

    private void IronStorm() {
        _dwarfCombat.StartCoroutine(IronStormRoutine());
    }

    /// <summary>
    /// Fires a falling barrage: after a 0.5 s load, numTargets plus rounded secondArrowNumber
    /// arrows go out at 70° over 1.5 s, each weaker than the last so they land progressively
    /// closer. Example with 5 arrows: interval = 1.5 / 6 = 0.25 s.
    /// </summary>
    private IEnumerator IronStormRoutine() {
        const float throwAngle = 70;
        var currentAttackSpeed = GetCurrentAttackSpeed();
        var duration = 1.5f;
        var loadTime = 0.5f;
        // Keeps the ultimate flagged active for the whole load and barrage, 2 s in total.
        _dwarfCombat.ultimateActiveTimer = duration + loadTime;

        var fwd3d = new Vector3(0, 0, 1);
        var arrowRotation = Quaternion.AngleAxis(throwAngle, fwd3d);

        var numObtainedArrows = Mathf.RoundToInt(_dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber));
        var numArrows = _dwarfStats.numTargets + numObtainedArrows;
        var shootArrowInterval = duration / (numArrows + 1);

        var forceScale = 55f;
        var forceScaleMin = 15f;

        // StartCoroutine runs this routine synchronously up to the first yield. Deferring one
        // frame means the deadline below is written after UseUltimate's ResetShootTimer, pushing
        // the next shot to 2 s plus one attack interval from now.
        yield return null;

        _nextShootTime = Time.time + duration + loadTime + currentAttackSpeed;

        yield return new WaitForSeconds(loadTime);

        // Replaces the ultimate clip UseUltimate just played, so each arrow in the barrage plays
        // the auto-attack sound.
        _attackAudio.clip = _clipAutoAttack;

        for (var i = 0; i < numArrows; i++) {
            var launchForce = new Vector2();
            launchForce.x = _direction * forceScale * Mathf.Cos(throwAngle * ((float) Math.PI / 180f));
            launchForce.y = forceScale * Mathf.Sin(throwAngle * ((float) Math.PI / 180f));

            var arrow = ObjectPoolingManager.Instance.GetPooledArrow(isPlayer);
            
            // The first numTargets arrows are main arrows, and the ones granted by
            // secondArrowNumber are flagged as additional.
            var isAdditional = i >= _dwarfStats.numTargets;
            
            arrow.GetComponent<ArrowBehaviour>()
                .SetOrigin(_dwarfCombat, isAdditional, Projectile.ProjectileType.IronArrow, launchForce,
                    arrowRotation);

            //Equation: force = ax^(-1.3)
            var gapFraction = 1f / Mathf.Pow(numArrows - i, 1.3f);
            // Each step removes (force − 15) / (remaining arrows)^1.3 from the force. With 5
            // arrows the first step takes 40 / 5^1.3 ≈ 40 / 8.1 ≈ 4.9, leaving 50.1. The last
            // step's divisor is 1, so it lands exactly on 15, though only after the final arrow
            // has been fired.
            var forceDifference = (forceScale - forceScaleMin) * gapFraction;
            forceScale -= forceDifference;

            _attackAudio.pitch = Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
            yield return new WaitForSeconds(shootArrowInterval);
        }

        // Drops the arm back to level over 70% of the time left before the next allowed shot.
        _nextBowAngle = 0f;
        var angleDiff = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        var timeUntilAttack = Mathf.Abs(_nextShootTime - Time.time);
        _bodyAnimator.RotateArms(angleDiff, timeUntilAttack * 0.7f, true);
    }

    /// <summary>
    /// Crossbow bolts are shot flat. An aim of exactly 0 plays the cannon-style recoil, any other
    /// aim rotates the arm to it.
    /// </summary>
    private void ShootBolt() {
        if (_nextBowAngle == 0) _bodyAnimator.AttackCannon(GetCurrentAttackSpeed());
        else _bodyAnimator.RotateArms(_nextBowAngle, GetCurrentAttackSpeed());

        _dwarfCombat.StartCoroutine(StraightArrowRoutine(Projectile.ProjectileType.Bolt));
    }

    /// <summary>
    /// Sets the ultimate clip so the Play calls inside StraightArrowRoutine use it, and passes a
    /// random 10°–50° aim to restore afterwards.
    /// </summary>
    private void StaggeringShot() {
        _attackAudio.clip = _clipUltimate;

        _dwarfCombat.StartCoroutine(StraightArrowRoutine(Projectile.ProjectileType.StaggeringShot, Random.Range(10f, 50f)));
    }

    /// <summary>
    /// Fires 1 + rounded secondArrowNumber flat shots with force 40 × direction, spread across one
    /// attack interval. Example: attack speed 1.2 and 2 shots gives 1.2 / 3 = 0.4 s between shots.
    /// Only the first shot counts as a main arrow.
    /// </summary>
    private IEnumerator StraightArrowRoutine(Projectile.ProjectileType projectileType, float bowAngleAfter = 0) {
        var numArrows = 1 + Mathf.RoundToInt(_dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber));
        var shootArrowInterval = _dwarfCombat.combatStats.GetCurrentAttackSpeed()
                                 / (numArrows + 1);

        const float forceScale = 40f;
        var launchForce = new Vector2(_direction * forceScale, 0);

        for (var i = 0; i < numArrows; i++) {
            var shootPos = (Vector2) _dwarfCombat.transform.position;
            shootPos.y -= 0.15f;

            var isAdditional = false;
            if (i >= 1) isAdditional = true;
            ObjectPoolingManager.Instance.GetPooledArrow(isPlayer).GetComponent<ArrowBehaviour>()
                .SetOrigin(_dwarfCombat, isAdditional, projectileType, launchForce, Quaternion.identity);

            // No wait follows the final shot, so the routine finishes within the attack interval.
            if (i < numArrows - 1) yield return new WaitForSeconds(shootArrowInterval);

            _attackAudio.Play();
        }

        // Zero means "leave the aim alone". Any other value re-aims the bow over one attack
        // interval.
        if (bowAngleAfter != 0) {
            _nextBowAngle = bowAngleAfter;
            var angleDiff = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
            _bodyAnimator.RotateArms(angleDiff, GetCurrentAttackSpeed());
        }
    }

    /// <summary>
    /// Heals the lowest-health ally by the base attack amount, with a crit roll, and pins a pooled
    /// holy-light effect to them.
    /// </summary>
    private void BasicHeal() {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
        }

        var lowestAlly = _dwarfCombat.teamManager.FindLowestHealthAlly();
        if (lowestAlly == null) return;

        var healAmount = _combatStats.GetBaseAttackAmount();

        lowestAlly.ReceiveHealing(healAmount, _combatStats.IsCriticalHit(), _dwarfCombat, "autoAttack");

        // The effect sits 0.1 units back toward the caster's side and is parented to the ally so
        // it follows them.
        var positionOffset = (Vector2) lowestAlly.transform.position;
        positionOffset.x -= 0.1f * _direction;

        var holyHeal = ObjectPoolingManager.Instance.GetPooledSpecialEffect(
            ObjectPoolingManager.SpecialEffect.HolyHeal,
            isPlayer);
        if (holyHeal != null) {
            holyHeal.transform.position = positionOffset;
            holyHeal.transform.rotation = Quaternion.identity;
            holyHeal.transform.parent = lowestAlly.transform;
        }
    }

    /// <summary>
    /// Three paths: during Avatar of Fire it drops meteors, a Demon casts Pillar of Fire on the
    /// opposing frontline, and otherwise it shoots a fireball prefab.
    /// </summary>
    private void ShootFireball() {
        if (_dwarfCombat.isUltimateTimerActive("Avatar of Fire")) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
            _dwarfCombat.StartCoroutine(AvatarOfFireRoutine());
            return;
        }

        if (_dwarfStats.race == Race.Demon) {
            var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
            var baseDamage = _combatStats.GetBaseAttackAmount();
            _dwarfCombat.specialCombat.PillarOfFire(target, baseDamage, _dwarfCombat, "None", "BasicAttack");
            return;
        }

        // Base push of 10 plus a random 0–4 along the facing direction, launched 0.1 below the
        // caster.
        var shootSpeed = 10f;
        var shootPos = (Vector2) _dwarfCombat.transform.position;
        var shootVelocity = new Vector2(_direction * shootSpeed, 0);
        shootVelocity.x += _direction * Random.Range(0f, 4f);
        shootPos.y -= 0.1f;

        var fireball =
            Instantiate(_fireball, shootPos, _dwarfCombat.transform.rotation);

        // Enemy fireballs switch to the enemy projectile layer and flip their sprite to face left.
        if (_direction < 0) {
            fireball.layer = LayerMask.NameToLayer("ArrowEnemy");
            fireball.GetComponent<SpriteRenderer>().flipX = true;
        }

        fireball.GetComponent<StraightProjectileBehaviour>().combatOrigin = _dwarfCombat;
        fireball.GetComponent<Rigidbody2D>().AddForce(shootVelocity);
    }

    /// <summary>
    /// Drops numTargets meteors starting at the opposing frontline's ground-level centre, 0.2 s
    /// apart, each 0.7 units further along the caster's facing. Four meteors therefore cover
    /// offsets 0, 0.7, 1.4 and 2.1.
    /// </summary>
    private IEnumerator AvatarOfFireRoutine() {
        var frontLine = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        if (frontLine == null) yield break;

        var pos = (Vector2) frontLine.transform.position;
        pos.y = frontLine.dwarfStats.GetGround();
        pos += frontLine.GetCenterOffset();

        var movementX = 0.7f * _direction;

        for (var i = 0; i < _dwarfStats.numTargets; i++) {
            ShootMeteor(pos);
            yield return new WaitForSeconds(0.2f);
            pos.x += movementX;
        }
    }

    /// <summary>
    /// Takes a pooled raven, places it 0.1 below the caster with the caster's rotation, and tags it
    /// as a basic attack.
    /// </summary>
    public void SummonCrow() {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
        }

        var shootPos = (Vector2) _dwarfCombat.transform.position;

        shootPos.y -= 0.1f;

        var raven = ObjectPoolingManager.Instance.GetPooledRaven(isPlayer);
        raven.transform.position = shootPos;
        raven.transform.rotation = _dwarfCombat.transform.rotation;
        raven.GetComponent<RavenProjectileBehaviour>().SetCaster(_dwarfCombat, "BasicAttack");
    }

    /// <summary>
    /// Plays the cannon recoil and fires a cannonball from just below and in front of the barrel
    /// (0.24 down, 0.16 forward) with force 25 × direction.
    /// </summary>
    public void ShootCannon() {
        _bodyAnimator.AttackCannon(GetCurrentAttackSpeed());

        var shootVelocity = new Vector2(_direction * 25f, 0);
        var shootPos = (Vector2) _dwarfCombat.transform.position;
        shootPos.y -= 0.24f;
        shootPos.x += _direction * 0.16f;

        var cannonball =
            Instantiate(_cannonball, shootPos, _dwarfCombat.transform.rotation);

        if (_direction < 0) {
            cannonball.layer = LayerMask.NameToLayer("ArrowEnemy");
            cannonball.GetComponent<SpriteRenderer>().flipX = true;
        }

        cannonball.GetComponent<CannonballBehaviour>().combatOrigin = _dwarfCombat;
        cannonball.GetComponent<Rigidbody2D>().AddForce(shootVelocity);
    }

    /// <summary>
    /// Heals every ally within 0.5 units by a share of their own max health: (0.03 + wisdom /
    /// 10000) × heal multiplier. With wisdom 200 and multiplier 1 that is 5%, so an ally with 400
    /// max health gets 20.
    /// </summary>
    private void BannerHeal() {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(20f);
            _bodyAnimator.RotateArms(-20f, GetCurrentAttackSpeed(), true);
        }

        var healPercentage = (.03f + _dwarfStats.wisdom / 10000f) * _combatStats.GetHealMultiplier();
        // The "Agile" item doubles the percentage on 20% of casts.
        if (_dwarfStats.specialItems.Contains("Agile") && Random.value < 0.2f)
            healPercentage *= 2;

        var holyHealRadiant = ObjectPoolingManager.Instance.GetPooledSpecialEffect(
            ObjectPoolingManager.SpecialEffect.BannerHeal,
            isPlayer);
        if (holyHealRadiant != null) {
            holyHealRadiant.transform.position = _dwarfCombat.transform.position;
            holyHealRadiant.transform.rotation = Quaternion.identity;
        }

        var vicinity = 0.5f;
        var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(_dwarfCombat.transform.position, vicinity,
            _dwarfCombat.contactFilterAlly);
        // At most the first 10 colliders found are healed.
        count = Math.Min(count, 10); //Cap effect number of heal.

        for (var i = 0; i < count; i++) {
            CombatDummy combatDummy = collider2Ds[i].GetComponent<CombatDummy>();
            // Colliders without a CombatDummy, or whose dummy has no available combatant, are
            // skipped.
            if (combatDummy == null) continue;

            var target = combatDummy.GetAvailableDwarfCombat();
            if (target == null) continue;

            var amount = target.combatStats.GetCurrentMaxHealth() * healPercentage;
            target.ReceiveHealing(amount, false, _dwarfCombat, "autoAttack");
        }

        // The pooled collider array must go back to the pool after every query, here and in every
        // area routine below.
        ColliderArrayPool.Return(collider2Ds);
    }

    /// <summary>
    /// Sets an opponent chosen by FindEmberTarget burning for 10 s. A dragon also strips that
    /// target's buffs, then looks up a target again and treats it the same way.
    /// </summary>
    private void UseEmberStaff() {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindEmberTarget(_dwarfCombat);
        if (target == null) return;

        if (_dwarfStats.race == Race.Dragon) {
            target.statusHandler.RemoveAllBuffs();
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat);
            target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindEmberTarget(_dwarfCombat);
            if (target == null) return;
            ((BodyAnimationDragon) _bodyAnimator).AttackRanged();
            target.statusHandler.RemoveAllBuffs();
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat);
            return;
        }

        // Non-dragons only add the burn. The arm animation is skipped while an ultimate is active
        // so it does not cut into the ultimate pose.
        target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat);

        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
        }
    }

    /// <summary>
    /// Strikes the opponent picked by FindThunderTarget for base attack damage, with no caster
    /// passed to Thunder.
    /// </summary>
    private void UseThunder() {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
        }

        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderTarget();
        _dwarfCombat.specialCombat.Thunder(target, _dwarfCombat.combatStats.GetBaseAttackAmount(), null);
    }

    /// <summary>
    /// Wyvern variant of the thunder attack with the dragon ranged-attack animation instead of arm
    /// rotation.
    /// </summary>
    private void UseThunderWyvern() {
        ((BodyAnimationDragon) _bodyAnimator).AttackRanged();
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderTarget();
        _dwarfCombat.specialCombat.Thunder(target, _dwarfCombat.combatStats.GetBaseAttackAmount(), null);
    }

    /// <summary>
    /// The effect itself lives in TeamManager, and this method only triggers it and snaps the arm
    /// down.
    /// </summary>
    private void Stossgebet() {
        _dwarfCombat.teamManager.Stossgebet(_dwarfCombat);
        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    private void HealingRain() {
        _dwarfCombat.teamManager.HealingRain(_dwarfCombat);
        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    private void Thunderstorm() {
        _dwarfCombat.StartCoroutine(ThunderstormRoutine());
        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// The ball lightning is handled by specialCombat. The prefab loaded for it in the ultimate
    /// switch is not used on this path.
    /// </summary>
    private void Kugelblitz() {
        _dwarfCombat.specialCombat.Kugelblitz();
        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Spawns the chain-heal object at the caster and points it at this team's frontline member,
    /// leaving the bouncing to ChainHealBehaviour.
    /// </summary>
    private void ChainHeal() {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        var shootPos = (Vector2) _dwarfCombat.transform.position;

        var chainHeal =
            Instantiate(_ultimateProjectile, shootPos, _dwarfCombat.transform.rotation);

        chainHeal.GetComponent<ChainHealBehaviour>().SetCasterAndTarget(_dwarfCombat,
            _dwarfCombat.teamManager.FindFrontline());

        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Calls numTargets lightning strikes spread over about one second. Example: 5 strikes gives
    /// 0.2 s apart.
    /// </summary>
    private IEnumerator ThunderstormRoutine() {
        var thunderstormInterval = 1.0f / _dwarfStats.numTargets;
        var soundTimer = 0f;
        _attackAudio.clip = _clipAutoAttack;
        DwarfCombat previousTarget = null;
        var magicPenetration = 0f;
        for (var i = 0; i < _dwarfStats.numTargets; i++) {
            // Prefers whatever the default FindThunderstormTarget lookup returns, and otherwise
            // asks again with the flag cleared. A missed lookup still waits out its slot.
            var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer)
                .FindThunderstormTarget(_dwarfCombat);
            if (target == null)
                target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer)
                    .FindThunderstormTarget(_dwarfCombat, false);
            if (target != null) {
                // The sound is throttled. Accumulated interval time must pass 0.1 s before the
                // clip replays, so with 25 strikes (0.04 s apart) only every third strike plays
                // sound.
                soundTimer += thunderstormInterval;
                if (soundTimer > .1f) {
                    soundTimer = 0;
                    _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                    _attackAudio.Play();
                }
                
                // Dragons get 0.5 magic penetration when the same target is struck twice in a row,
                // and 0 otherwise.
                if (_dwarfStats.race == Race.Dragon) {
                    if (target == previousTarget) {
                        magicPenetration = 0.5f;
                    }
                    else {
                        magicPenetration = 0;
                    }
                    previousTarget = target;
                }
                _dwarfCombat.specialCombat.Thunder(target, _dwarfCombat.combatStats.GetUltimateAmount(),
                    _dwarfCombat, "Thunderstorm", "", 0f, magicPenetration);
            }


            yield return new WaitForSeconds(thunderstormInterval);
        }
    }


    /// <summary>
    /// Shows a pooled meteor effect at pos immediately and deals the damage 0.2 s later, letting
    /// the visual fall first.
    /// </summary>
    public void ShootMeteor(Vector2 pos) {
        _attackAudio.clip = _clipMeteor;
        _attackAudio.Play();

        var effectMeteor =
            ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Meteor, isPlayer);
        if (effectMeteor != null) {
            effectMeteor.transform.position = pos;
            effectMeteor.transform.rotation = Quaternion.identity;
        }

        _dwarfCombat.StartCoroutine(MeteorRoutine(pos));
    }

    private IEnumerator MeteorRoutine(Vector2 pos) {
        yield return new WaitForSeconds(0.2f);
        // One container is reused for every target hit: magic damage × 1.2 with a burning debuff.
        // Dragons replace the impact with a fixed (1000 × direction, 1000) knock-up.
        var attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetMagicDamage() * 1.2f);
        attackContainer.ultimate = _dwarfStats.ultimate;
        attackContainer.impactForce = _dwarfStats.getImpactForceMagic();
        attackContainer.source = "Meteor";
        attackContainer.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> {.25f, 10});
        if (_dwarfStats.race == Race.Dragon) {
            attackContainer.impactForce = new Vector2(_direction * 1000, 1000);
        }

        DwarfCombat target = null;
        var (count, collider2Ds) =
            ColliderArrayPool.CheckCollisions(pos, (float) 0.40, _dwarfCombat.contactFilterEnemy);
        for (var i = 0; i < count; i++) {
            CombatDummy combatDummy = collider2Ds[i].GetComponent<CombatDummy>();
            if (combatDummy == null) continue;

            target = combatDummy.GetAvailableDwarfCombat();
            if (target == null) continue;

            target.ReceiveDamage(attackContainer);
        }

        ColliderArrayPool.Return(collider2Ds);
    }

    /// <summary>
    /// Spawns an ice spike at the opposing frontline's centre and hits enemies within 0.16 of a
    /// point 0.32 below it, stopping their forward movement.
    /// </summary>
    private void UseIceSpike() {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate)) {
            _bodyAnimator.RotateShoulder(-20f);
            _bodyAnimator.RotateArms(20f, GetCurrentAttackSpeed(), true);
        }

        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target == null) return;
        var effectPos = (Vector2) target.transform.position;

        effectPos += target.GetCenterOffset();

        var iceSpikeEffect =
            ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.IceSpike,
                isPlayer);
        if (iceSpikeEffect != null) {
            iceSpikeEffect.transform.position = effectPos;
            iceSpikeEffect.transform.rotation = Quaternion.identity;
        }

        var collisionPos = effectPos;
        collisionPos.y -= 0.32f;
        var attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetBaseAttackAmount());
        // Team-wide persistent effects, when the team has any, add their ranged-attack modifiers
        // to the container before it is dealt.
        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);
        var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(collisionPos, 0.16f,
            _dwarfCombat.contactFilterEnemy);
        for (var i = 0; i < count; i++) {
            CombatDummy combatDummy = collider2Ds[i].GetComponent<CombatDummy>();
            if (combatDummy == null) continue;

            target = combatDummy.GetAvailableDwarfCombat();
            if (target == null) continue;

            target.StopForwardMovement();
            target.ReceiveDamage(attackContainer);
        }

        ColliderArrayPool.Return(collider2Ds);
    }

    /// <summary>
    /// Wyvern auto-attack: a 3-spike avalanche that uses the ultimate amount but carries no
    /// ultimate name, because isUltimate is false.
    /// </summary>
    private void UseAvalancheIceWyvernStandard() {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null) {
            ((BodyAnimationDragon) _bodyAnimator).AttackRanged();

            var effectPos = (Vector2) target.transform.position;
            effectPos += target.GetCenterOffset();

            _dwarfCombat.StartCoroutine(AvalancheRoutine(effectPos, 3, false));
        }
    }

    /// <summary>
    /// Wyvern ultimate: a fixed 10-spike avalanche. The arm snap runs even when no target is found.
    /// </summary>
    private void UseAvalancheIceWyvernUltimate() {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null) {
            var effectPos = (Vector2) target.transform.position;
            effectPos += target.GetCenterOffset();
            _dwarfCombat.StartCoroutine(AvalancheRoutine(effectPos, 10));
        }

        _bodyAnimator.RotateArms(-45, .1f, true);
    }


    /// <summary>
    /// Plays the freeze clip once, then hands the frostbolts to BlizzardRoutine.
    /// </summary>
    private void UseBlizzard() {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        _dwarfCombat.StartCoroutine(BlizzardRoutine());

        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Releases numTargets pooled frostbolts over 1.5 s, each at the caster's x and a random height
    /// 0–2 units above the caster.
    /// </summary>
    private IEnumerator BlizzardRoutine() {
        var startPos = (Vector2) _dwarfCombat.transform.position;
        var waitTime = 1.5f / _dwarfStats.numTargets;

        for (var i = 0; i < _dwarfStats.numTargets; i++) {
            var frostbolt = ObjectPoolingManager.Instance.GetPooledFrostbolt(isPlayer);
            startPos.y = _dwarfCombat.transform.position.y + Random.Range(0f, 2f);
            frostbolt.transform.position = startPos;
            frostbolt.GetComponent<FrostboltBehaviour>().SetCaster(_dwarfCombat);
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Ultimate avalanche with one spike per numTargets, starting at the opposing frontline's
    /// centre.
    /// </summary>
    private void UseAvalanche() {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null) {
            var effectPos = (Vector2) target.transform.position;
            effectPos += target.GetCenterOffset();
            _dwarfCombat.StartCoroutine(AvalancheRoutine(effectPos, _dwarfStats.numTargets));
        }

        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Walks a line of ice spikes from pos, 0.24 units apart along the facing direction and 0.2 s
    /// apart, hitting enemies within 0.2 of a point 0.32 below each spike. All spikes share one
    /// container, so 4 spikes reach offset 0.72.
    /// </summary>
    private IEnumerator AvalancheRoutine(Vector2 pos, int numSpikes, bool isUltimate = true) {
        DwarfCombat target = null;
        var attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        if (isUltimate) attackContainer.ultimate = "Avalanche";
        attackContainer.debuffs.Add(StatusHandler.Debuff.Chilled, new List<float> {.1f, 2.5f});
        // The Order of Frost formation adds a Frozen entry whose second value is taken from the
        // Chilled standard duration.
        if (_dwarfStats.formations.ContainsKey(ClanHelpers.Formation.OrderOfFrost)) {
            attackContainer.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float>
                {0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled]});
        }

        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);
        for (var i = 0; i < numSpikes; i++) {
            var collisionPos = new Vector2(pos.x, pos.y - 0.32f);
            var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(collisionPos, 0.2f,
                _dwarfCombat.contactFilterEnemy);
            for (var j = 0; j < count; j++) {
                CombatDummy combatDummy = collider2Ds[j].GetComponent<CombatDummy>();
                if (combatDummy == null) continue;

                target = combatDummy.GetAvailableDwarfCombat();
                if (target == null) continue;

                target.StopForwardMovement();
                target.ReceiveDamage(attackContainer);
            }

            ColliderArrayPool.Return(collider2Ds);

            _attackAudio.clip = _clipUltimate;
            _attackAudio.pitch = Random.Range(0.9f, 1.1f);
            _attackAudio.Play();

            var iceSpikeEffect =
                ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.IceSpike,
                    isPlayer);
            if (iceSpikeEffect != null) {
                iceSpikeEffect.transform.position = pos;
                iceSpikeEffect.transform.rotation = Quaternion.identity;
            }

            pos.x += _direction * 0.24f;

            yield return new WaitForSeconds(0.2f);
        }
    }

    private void UseEruption() {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null) {
            var effectPos = (Vector2) target.transform.position;
            effectPos += target.GetCenterOffset();
            _dwarfCombat.StartCoroutine(EruptionRoutine(effectPos));
        }

        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Five bursts 0.4 units and 0.25 s apart, hitting within 0.25 of the collision point. The
    /// visual is drawn 0.25 above it, and both points move together.
    /// </summary>
    private IEnumerator EruptionRoutine(Vector2 pos) {
        DwarfCombat target = null;
        var collisionPos = new Vector2(pos.x, pos.y);
        pos.y += 0.25f;
        for (var i = 0; i < 5; i++) {
            var (count, collider2Ds) = ColliderArrayPool.CheckCollisions(collisionPos, 0.25f,
                _dwarfCombat.contactFilterEnemy);
            for (var j = 0; j < count; j++) {
                CombatDummy combatDummy = collider2Ds[j].GetComponent<CombatDummy>();
                if (combatDummy == null) continue;

                target = combatDummy.GetAvailableDwarfCombat();
                if (target == null) continue;

                target.StopForwardMovement();
                // Launch height is doubled plus 200, so a magic impact y of 150 becomes 500. A
                // fresh container is built per hit, unlike AvalancheRoutine's shared one.
                var impactForce = _dwarfStats.getImpactForceMagic();
                impactForce.y = impactForce.y * 2 + 200;
                var attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
                attackContainer.ultimate = "Eruption";
                attackContainer.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> {.30f, 10});
                attackContainer.impactForce = impactForce;

                _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);
                target.ReceiveDamage(attackContainer);
            }

            ColliderArrayPool.Return(collider2Ds);

            _attackAudio.clip = _clipEruption;
            _attackAudio.Play();

            var eruptionEffect =
                ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Eruption,
                    isPlayer);
            if (eruptionEffect != null) {
                eruptionEffect.transform.position = pos;
                eruptionEffect.transform.rotation = Quaternion.identity;
            }

            pos.x += _direction * 0.4f;
            collisionPos.x += _direction * 0.4f;

            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// Fires a phoenix prefab straight ahead with force 20 × direction. Its piercing behaviour
    /// handles hits.
    /// </summary>
    private void ShootPhoenix() {
        Vector2 shootPos = _dwarfCombat.transform.position;
        var launchForce = new Vector2(_direction * 20, 0);

        var phoenix =
            Instantiate(_phoenix, shootPos, _dwarfCombat.transform.rotation);

        if (_direction < 0) {
            phoenix.layer = LayerMask.NameToLayer("ArrowEnemy");
            phoenix.GetComponent<SpriteRenderer>().flipX = true;
        }

        phoenix.GetComponent<PiercingProjectileBehaviour>().combatOrigin = _dwarfCombat;
        phoenix.GetComponent<Rigidbody2D>().AddForce(launchForce);

        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Public so other code can launch a tornado with a custom lifetime. Force 8 × direction moves
    /// it forward slowly, and the duration is handed to TornadoBehaviour.
    /// </summary>
    public void ShootTornado(float duration = 1.5f) {
        _attackAudio.clip = _clipTornado;
        _attackAudio.Play();

        Vector2 shootPos = _dwarfCombat.transform.position;

        var launchForce = new Vector2(_direction * 8, 0);

        var tornado =
            Instantiate(_tornado, shootPos, _dwarfCombat.transform.rotation);

        if (_direction < 0) {
            tornado.layer = LayerMask.NameToLayer("ArrowEnemy");
            tornado.GetComponent<SpriteRenderer>().flipX = true;
        }

        var tb = tornado.GetComponent<TornadoBehaviour>();
        tb.combatOrigin = _dwarfCombat;
        tb.duration = duration;
        tornado.GetComponent<Rigidbody2D>().AddForce(launchForce);
    }

    /// <summary>
    /// Fires a piercing arrow 0.15 below the caster with force 35 × direction, then picks a new
    /// random aim for the following normal shots.
    /// </summary>
    private void ShootPiercingArrow() {
        var shootPos = (Vector2) _dwarfCombat.transform.position;
        shootPos.y -= 0.15f;
        var launchForce = new Vector2(_direction * 35, 0);

        var arrow =
            Instantiate(_piercingArrow, shootPos, _dwarfCombat.transform.rotation);

        if (_direction < 0) {
            arrow.layer = LayerMask.NameToLayer("ArrowEnemy");
            arrow.GetComponent<SpriteRenderer>().flipX = true;
        }

        arrow.GetComponent<PiercingArrowBehaviour>().combatOrigin = _dwarfCombat;
        arrow.GetComponent<Rigidbody2D>().AddForce(launchForce);

        _nextBowAngle = Random.Range(10f, 50f);
        var angleDiff = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(angleDiff, GetCurrentAttackSpeed());
    }

    /// <summary>
    /// Begins an ultimate's wind-up: it flags ultimateAttack, resets the pose and sets the next
    /// shot to one cast-speed value from now, scaled by castSpeedModifier. Listed ultimates then
    /// set their pose or timing, start the ultimate animation and empty mana.
    /// </summary>
    public void StartUltimatePrep(float castSpeedModifier = 1f) {
        if (_dwarfStats.isDead || _dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced)) return;

        _dwarfCombat.ultimateAttack = true;
        _bodyAnimator.ResetPosition();
        var ultimateCastSpeed = _combatStats.GetCurrentCastSpeedModifier() * castSpeedModifier;
        _nextShootTime = Time.time + ultimateCastSpeed;
        switch (_dwarfStats.ultimate) {
            // Bow-style ultimates wait one normal attack interval instead of the cast time, and
            // set the aim the volley or shot will use.
            case "Arrowgance":
                _nextBowAngle = 60f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break; //Rotate part to focus on target
            case "Iron Storm":
                _nextBowAngle = 70f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break; 
            case "Piercing Arrow":
                _nextBowAngle = 0f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break; //Rotate part to focus on target
            case "Staggering Shot":
                _nextBowAngle = 0f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break; //Rotate part to focus on target
            case "Inspire":
            case "Encouragement":
            case "Terrify":
                _bodyAnimator.RotateArms(30f, ultimateCastSpeed);
                break;
            case "Command: Charge":
                _bodyAnimator.RotateArms(-75f, ultimateCastSpeed);
                break;
            case "Call of the Rimu":
            case "Stossgebet":
            case "Healing Rain":
            case "Phoenix":
            case "Thunderstorm":
            case "Avalanche":
            case "Blizzard":
            case "Guardian":
            case "Pyromaniac":
            case "Eruption":
            case "Kugelblitz":
            case "Chain Heal":
                _bodyAnimator.RotateArms(35f, ultimateCastSpeed);
                break;
            case "Nightmare":
                _bodyAnimator.RotateArms(70f, ultimateCastSpeed);
                break;
            case "Gas Grenade":
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            // Avatar of Fire takes effect right here: a 5 s ultimate timer that ShootFireball
            // checks. The prep flag is cleared because UseUltimate returns early for it.
            case "Avatar of Fire":
                _dwarfCombat.ultimateActiveTimer = 5;
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                break;
            // Unlisted ultimates, such as Tornado, Meteor Strike, Last Prayer and Last Stand,
            // return before mana is emptied, so their own trigger code sees a full bar.
            default:
                _dwarfCombat.ultimateAttack = false;
                _nextShootTime = Time.time + GetCurrentAttackSpeed();
                return;
        }

        _bodyAnimator.StartUltimateAnimation(_dwarfStats.ultimate);
        _dwarfStats.SetCurrentMana(0);
    }

    /// <summary>
    /// Fires the prepared ultimate. If CheckBattlerunes returns true, the ultimate and its signal
    /// are replaced by a single arm swing. Either way the prep state is cleared and a full attack
    /// interval starts.
    /// </summary>
    public void UseUltimate() {
        if (_dwarfStats.ultimate == "Avatar of Fire") return;

        if (_dwarfCombat.teamManager.CheckBattlerunes(_dwarfCombat)) {
            _bodyAnimator.RotateArms(-90f, .1f, true);
        } else {
            if (_clipUltimate != null) {
                _attackAudio.clip = _clipUltimate;
                _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                _attackAudio.Play();
            }
            
            _ultimateAttack();
            _dwarfCombat.SignalUltimateUse();
        }

        _bodyAnimator.StopUltimateAnimation();
        _dwarfCombat.ultimateAttack = false;
        ResetShootTimer();
    }

    /// <summary>
    /// Shields the ally FindLowestMaxHealthAlly returns for 30 s, with the shield amount taken from
    /// the ultimate amount. If nothing is found, it tries again with the flag cleared.
    /// </summary>
    private void Guardian() {
        var target = _dwarfCombat.teamManager.FindLowestMaxHealthAlly();
        if (target == null) target = _dwarfCombat.teamManager.FindLowestMaxHealthAlly(false);

        if (target == null) {
            Debug.Log("Could not find any target for Guardian!");
            return;
        }

        target.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 30f, _dwarfCombat,
            _combatStats.GetUltimateAmount());
        _bodyAnimator.RotateArms(-45f, .1f, true);
    }

    /// <summary>
    /// Hits every burning opponent: their burn is extended by 5 s, and they take ultimate damage
    /// that cannot be dodged, blocked or crit. The Serpent Set also poisons them for the standard
    /// duration.
    /// </summary>
    private void Pyromaniac() {
        var serpentSet = false;
        if (_dwarfStats.itemSet == "Serpent Set") {
            serpentSet = true;
        }
        foreach (var burningDwarf in BattleManager.Instance.GetTeamManagerOpponent(isPlayer)
            .FindAlliesWithDebuff(StatusHandler.Debuff.Burning)) {
            burningDwarf.statusHandler.ExtendDebuff(StatusHandler.Debuff.Burning, 5f);
            if (serpentSet) {
                burningDwarf.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], _dwarfCombat);
            }
            var damage = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
            damage.ultimate = "Pyromaniac";
            damage.isDodgeable = false;
            damage.isBlockable = false;
            damage.canCrit = false;
            burningDwarf.ReceiveDamage(damage);

            // The flame effect is placed at the shoulder plus centre offset, nudged 0.2 along the
            // caster's facing, and parented to the target.
            var pyroPosition = (Vector2) burningDwarf.GetShoulderPoint().transform.position;
            pyroPosition += burningDwarf.GetCenterOffset();
            pyroPosition.x += _direction * 0.2f;

            var pyroEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(
                ObjectPoolingManager.SpecialEffect.Pyromaniac, isPlayer);
            if (pyroEffect != null) {
                pyroEffect.transform.position = pyroPosition;
                pyroEffect.transform.parent = burningDwarf.transform;
                pyroEffect.transform.rotation = Quaternion.identity;
            }
        }

        _bodyAnimator.RotateArms(-45f, 0.1f, true);
    }

    /// <summary>
    /// Damages every feared opponent after a random delay of up to 0.5 s. It blinds them, ignores
    /// dodge and block, and applies no knockback.
    /// </summary>
    public void Nightmare() {
        _attackAudio.clip = _clipNightmare;
        _attackAudio.Play();

        var attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        attackContainer.impactForce = Vector2.zero;
        attackContainer.ultimate = "Nightmare";
        attackContainer.isDodgeable = false;
        attackContainer.isBlockable = false;
        attackContainer.debuffs.Add(StatusHandler.Debuff.Blinded, new List<float> {1f, 10f});
        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);
        foreach (var fearedDwarf in BattleManager.Instance.GetTeamManagerOpponent(isPlayer)
            .FindAlliesWithDebuff(StatusHandler.Debuff.Feared)) {
            _dwarfCombat.StartCoroutine(NightmareEffectRoutine(fearedDwarf, attackContainer));
        }

        // Trolls skip the arm swing.
        if (_dwarfStats.race == Race.Troll) return;
        _bodyAnimator.RotateArms(-90f, .1f, true);
    }

    /// <summary>
    /// The shared container's damage is rewritten just before each hit as ultimate amount × the
    /// target's Feared stacks. With 40 and 3 stacks, that is 120.
    /// </summary>
    private IEnumerator NightmareEffectRoutine(DwarfCombat target, DamageAndEffectContainer attackContainer) {
        yield return new WaitForSeconds(Random.Range(0, .5f));
        attackContainer.dmg = _combatStats.GetUltimateAmount() * target.statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks;
        target.ReceiveDamage(attackContainer);

        var nightmarePosition = (Vector2) target.GetShoulderPoint().transform.position;

        var nightmareEffect =
            ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Nightmare,
                isPlayer);
        if (nightmareEffect != null) {
            nightmareEffect.transform.position = nightmarePosition;
            nightmareEffect.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Gives every living team member the Inspire buff for the supporter ultimate duration.
    /// </summary>
    private void Inspire() {
        foreach (var member in _dwarfCombat.teamManager.teamMembersCombat) {
            if (member.dwarfStats.isDead)
                continue;
            member.statusHandler.ApplyBuff(StatusHandler.Buff.Inspire, _dwarfStats.GetSupporterUltimateDuration(),
                _dwarfCombat);
        }


        _bodyAnimator.RotateShoulder(-60f);
        _bodyAnimator.RotateArms(30f, 1f, true);
    }

    /// <summary>
    /// Sets the ultimate timer to the supporter duration and switches the owner into the charge
    /// stance.
    /// </summary>
    private void CommandCharge() {
        _dwarfCombat.ultimateActiveTimer = _dwarfStats.GetSupporterUltimateDuration();
        _dwarfCombat.ChangeStance(DwarfCombat.BattleStance.CommandCharge);
    }

    /// <summary>
    /// Fears every enemy within 3 units for 10 s and knocks them back by (direction × (wisdom +
    /// 100), wisdom / 2). Wisdom 200 gives (300 × direction, 100).
    /// </summary>
    private void Terrify() {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        var cols = Physics2D.OverlapCircleAll(_dwarfCombat.transform.position, 3,
            _dwarfCombat.layerMaskEnemy);
        var force = _dwarfStats.wisdom;
        foreach (var col in cols) {
            var combatDummy = col.GetComponent<CombatDummy>();
            if (combatDummy == null)
                continue;

            DwarfCombat target = combatDummy.GetAvailableDwarfCombat();
            if (target == null)
                continue;

            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Feared, 10f, _dwarfCombat);
            target.ApplyImpact(new Vector2(_direction * (force + 100f), force / 2f));
        }

        _dwarfCombat.StartCoroutine(TerrifyCrowRoutine());
    }

    /// <summary>
    /// For three passes 0.5 s apart, pushes opposing projectiles tagged "Raven" within 2 units away
    /// from the caster.
    /// </summary>
    private IEnumerator TerrifyCrowRoutine() {
        int layerMask;
        if (isPlayer) layerMask = 1 << LayerMask.NameToLayer("ArrowEnemy");
        else layerMask = 1 << LayerMask.NameToLayer("ArrowPlayer");
        for (var i = 0; i < 3; i++) {
            var cols = Physics2D.OverlapCircleAll(_dwarfCombat.transform.position, 2, layerMask);
            foreach (var col in cols) {
                if (col.gameObject.tag != "Raven") continue;
                Vector2 force = col.transform.position - _dwarfCombat.transform.position;
                // Push falls off with distance as |1 − |dx|/2| × 5: at dx = 0.5 that is 3.75.
                // Ravens on the caster's facing side get five times that, 18.75.
                force.x = Mathf.Abs(1 - Mathf.Abs(force.x) / 2) * Mathf.Sign(force.x) * 5;
                if (isPlayer && force.x > 0)
                    force.x *= 5;
                if (!isPlayer && force.x < 0)
                    force.x *= 5;
                force.y = Mathf.Abs(1 - Mathf.Abs(force.y) / 2) * 1.5f;
                col.gameObject.GetComponent<Rigidbody2D>().AddForce(force);
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Removes one random debuff from every living team member, then grants Encouragement for the
    /// supporter duration.
    /// </summary>
    private void Encouragement() {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();
        foreach (var member in _dwarfCombat.teamManager.teamMembersCombat) {
            if (member.dwarfStats.isDead)
                continue;
            member.statusHandler.RemoveRandomDebuff(); //Cleanse
            member.statusHandler.ApplyBuff(StatusHandler.Buff.Encouragement, _dwarfStats.GetSupporterUltimateDuration(),
                _dwarfCombat);
        }

        _bodyAnimator.RotateShoulder(-60f);
        _bodyAnimator.RotateArms(30f, 1f, true);
    }

    /// <summary>
    /// Restores 1000 mana before checking, so LastPrayer's full-mana test can pass when cast as an
    /// ultimate.
    /// </summary>
    private void LastPrayerCast() {
        _dwarfStats.restoreMana(1000);
        LastPrayer();
    }

    /// <summary>
    /// Fires only when mana is above 99.99%. It resets the timer, empties mana, signals use and
    /// silences the caster for 5 s, which also blocks ultimates in Attack meanwhile. It returns
    /// whether it fired.
    /// </summary>
    public bool LastPrayer() {
        if (_dwarfStats.getManaPerc() > .9999f) {
            _attackAudio.clip = _clipUltimate;
            _attackAudio.Play();
            _bodyAnimator.RotateShoulder(30f);
            _bodyAnimator.RotateArms(-30f, GetCurrentAttackSpeed() - 0.25f, true);
            ResetShootTimer();
            _dwarfStats.SetCurrentMana(0);
            _dwarfCombat.SignalUltimateUse();
            _dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Silenced, 5f, _dwarfCombat);
            return true;
        }

        return false;
    }
    
    private void LastStandCast() {
        _dwarfStats.restoreMana(1000);
        LastStand();
    }

    /// <summary>
    /// Same full-mana test as LastPrayer. It gives every living ally a shield worth 30% of the
    /// caster's max health (500 gives 150) plus the LastStand buff, and returns whether it fired.
    /// </summary>
    public bool LastStand() {
        if (_dwarfStats.getManaPerc() > .9999f) {
            _attackAudio.clip = _clipUltimate;
            _attackAudio.Play();
            _bodyAnimator.RotateShoulder(30f);
            _bodyAnimator.RotateArms(-30f, GetCurrentAttackSpeed() - 0.25f, true);
            // With no team manager, it returns false after the sound and animation but before mana
            // is emptied.
            if (_dwarfCombat.teamManager == null) return false;
            foreach (var target in _dwarfCombat.teamManager.teamMembersCombat) {
                if (!target.dwarfStats.isDead) {
                    var duration = _dwarfStats.GetSupporterUltimateDuration();
                    target.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, duration, _dwarfCombat, _combatStats.GetCurrentMaxHealth() * .3f);
                    target.statusHandler.ApplyBuff(StatusHandler.Buff.LastStand, duration, _dwarfCombat);
                }
            }
            
            ResetShootTimer();
            _dwarfStats.SetCurrentMana(0);
            _dwarfCombat.SignalUltimateUse();
            return true;
        }

        return false;
    }
    


    #region Getters

    /// <summary>
    /// Starts one full attack interval from now.
    /// </summary>
    public void ResetShootTimer() {
        _nextShootTime = Time.time + GetCurrentAttackSpeed();
    }

    /// <summary>
    /// Attack interval in seconds, read fresh from CombatStats on every call so speed buffs take
    /// effect immediately.
    /// </summary>
    public float GetCurrentAttackSpeed() {
        return _combatStats.GetCurrentAttackSpeed();
    }

    #endregion
}
