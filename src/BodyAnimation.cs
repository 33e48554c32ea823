using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the parts of a battle unit's body: shoulder and arms, the helmet, hit, death and
/// ultimate poses. It sits on the body, a child of the unit; the look of the unit (sprites,
/// flashes, frozen look) belongs to the unit's outfitter.
/// </summary>
public class BodyAnimation : MonoBehaviour
{
    /// <summary>
    /// The swing a melee attack plays, after the weapon in hand.
    /// </summary>
    public enum AttackType
    {
        Slash,
        Stab,
        Smash,
        Punch
    }

    public GameObject ShoulderPoint;
    [SerializeField] protected Transform _mainhand;
    [SerializeField] protected Transform _offhand;
    [SerializeField] protected Transform _helmet;
    // Middle of the body, seen from the unit's feet when it faces right.
    [SerializeField] protected Vector2 _centerOffset = new Vector2(0f, 0.25f);

    protected Animator _animator;
    protected SpriteRenderer _renderer;
    protected DwarfOutfitter _outfitter;
    protected DwarfStats _dwarfStats;
    protected int _direction = 1;

    protected float _shoulderAngle;
    protected float _armAngle;
    protected Vector3 _armRestPosition;
    protected float _helmetRestY;
    protected Coroutine _armRoutine;
    protected Coroutine _hitRoutine;

    // The helmet bobs by this much while the unit breathes or walks, once per second.
    protected static float HELMET_BOB = 0.01f;

    protected virtual void Awake()
    {
        _animator = GetComponent<Animator>();
        _renderer = GetComponentInChildren<SpriteRenderer>();
    }

    public virtual void Init(DwarfStats dwarfStats, int direction)
    {
        _dwarfStats = dwarfStats;
        _direction = direction;
        _outfitter = GetComponentInParent<DwarfOutfitter>();
        _armRestPosition = _offhand.localPosition;
        _helmetRestY = _helmet.localPosition.y;
        Flip(direction < 0);
        _animator.Play("idle");
    }

    protected virtual void Update()
    {
        if (_dwarfStats == null || _dwarfStats.isDead)
        {
            return;
        }
        Vector3 helmetPosition = _helmet.localPosition;
        helmetPosition.y = _helmetRestY + HELMET_BOB * Mathf.Sin(Time.time * 2f * Mathf.PI);
        _helmet.localPosition = helmetPosition;
    }

    /// <summary>
    /// Mirrors the body to face left (true) or right (false).
    /// </summary>
    public void Flip(bool faceLeft)
    {
        Vector3 scale = transform.localScale;
        scale.x = faceLeft ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }

    public void RotateShoulder(float angle)
    {
        SetShoulderAngle(_shoulderAngle + angle);
    }

    /// <summary>
    /// Turns both arms by angle over duration. With returnToRest the shoulder and arms then go
    /// back to their resting pose over the same time, as after a cast.
    /// </summary>
    public void RotateArms(float angle, float duration, bool returnToRest = false)
    {
        if (_armRoutine != null)
        {
            StopCoroutine(_armRoutine);
        }
        _armRoutine = StartCoroutine(RotateArmsRoutine(_armAngle + angle, duration, returnToRest));
    }

    protected IEnumerator RotateArmsRoutine(float targetAngle, float duration, bool returnToRest)
    {
        float startAngle = _armAngle;
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            SetArmAngle(Mathf.Lerp(startAngle, targetAngle, timer / duration));
            yield return null;
        }
        SetArmAngle(targetAngle);
        if (!returnToRest)
        {
            _armRoutine = null;
            yield break;
        }

        float startShoulder = _shoulderAngle;
        timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            SetArmAngle(Mathf.Lerp(targetAngle, 0f, timer / duration));
            SetShoulderAngle(Mathf.Lerp(startShoulder, 0f, timer / duration));
            yield return null;
        }
        SetArmAngle(0f);
        SetShoulderAngle(0f);
        _armRoutine = null;
    }

    protected void SetArmAngle(float angle)
    {
        _armAngle = angle;
        _offhand.localRotation = Quaternion.Euler(0f, 0f, angle);
        _mainhand.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    protected void SetShoulderAngle(float angle)
    {
        _shoulderAngle = angle;
        ShoulderPoint.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
    }

    public float GetOffhandRotation()
    {
        return _armAngle;
    }

    /// <summary>
    /// Shoulder and arms back to rest at once, for example when an ultimate starts.
    /// </summary>
    public void ResetPosition()
    {
        if (_armRoutine != null)
        {
            StopCoroutine(_armRoutine);
            _armRoutine = null;
        }
        SetArmAngle(0f);
        SetShoulderAngle(0f);
        _offhand.localPosition = _armRestPosition;
    }

    /// <summary>
    /// The melee swing: the arms strike forward and come back within the attack's duration.
    /// </summary>
    public void Attack(AttackType attackType, float duration)
    {
        _animator.Play("attack_" + attackType.ToString().ToLower(), 0, 0f);
        float angle;
        switch (attackType)
        {
            case AttackType.Stab:
                angle = -20f;
                break;
            case AttackType.Smash:
                angle = -120f;
                break;
            case AttackType.Punch:
                angle = -45f;
                break;
            default:
                angle = -90f;
                break;
        }
        RotateArms(angle, duration * 0.25f, true);
    }

    /// <summary>
    /// The cannon kicks the arms back, and they come forward again over duration.
    /// </summary>
    public void AttackCannon(float duration)
    {
        _animator.Play("attack_cannon", 0, 0f);
        StartCoroutine(RecoilRoutine(duration));
    }

    protected IEnumerator RecoilRoutine(float duration)
    {
        Vector3 recoilPosition = _armRestPosition + new Vector3(-0.05f, 0f, 0f);
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            _offhand.localPosition = Vector3.Lerp(recoilPosition, _armRestPosition, timer / duration);
            yield return null;
        }
        _offhand.localPosition = _armRestPosition;
    }

    /// <summary>
    /// The body tilts away from the blow and straightens again.
    /// </summary>
    public void GetHit(int direction)
    {
        if (_dwarfStats.isDead)
        {
            return;
        }
        _animator.Play("hit", 0, 0f);
        if (_hitRoutine != null)
        {
            StopCoroutine(_hitRoutine);
        }
        _hitRoutine = StartCoroutine(HitRoutine(10f * direction));
    }

    protected IEnumerator HitRoutine(float tilt)
    {
        float duration = 0.2f;
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(tilt, 0f, timer / duration));
            yield return null;
        }
        transform.localRotation = Quaternion.identity;
        _hitRoutine = null;
    }

    public void DeathAnimation()
    {
        StopAllCoroutines();
        _armRoutine = null;
        _hitRoutine = null;
        _animator.speed = 1f;
        _animator.Play("death", 0, 0f);
        // The body falls backwards.
        transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
        _outfitter?.Death();
    }

    public void Flash(Color color)
    {
        _outfitter?.Flash(color);
    }

    /// <summary>
    /// A frozen body holds still and shows the outfitter's frozen look.
    /// </summary>
    public void Freeze(bool isFrozen)
    {
        _animator.speed = isFrozen ? 0f : 1f;
        _outfitter?.Freeze(isFrozen);
    }

    public void StartUltimateAnimation(string ultimate)
    {
        _animator.Play("ultimate", 0, 0f);
    }

    public void StopUltimateAnimation()
    {
        if (_dwarfStats.isDead)
        {
            return;
        }
        _animator.Play("idle", 0, 0f);
    }

    public void ChangeStance(DwarfCombat.BattleStance battleStance)
    {
        _animator.Play(battleStance == DwarfCombat.BattleStance.CommandCharge ? "charge" : "idle", 0, 0f);
    }

    /// <summary>
    /// The quick prayer lights the healed body up in gold.
    /// </summary>
    public void Stossgebet()
    {
        Flash(new Color(1f, 0.85f, 0.3f));
    }

    public float GetCurrentHelmetOffset()
    {
        return _helmet.localPosition.y - _helmetRestY;
    }

    public Transform GetHelmetTransform()
    {
        return _helmet;
    }

    public Vector2 GetCenterOffset()
    {
        return new Vector2(_centerOffset.x * _direction, _centerOffset.y);
    }

    /// <summary>
    /// The number N of the "Char N" sorting layer the outfitter drew the body on.
    /// </summary>
    public int GetDrawingLayer()
    {
        string layerName = SortingLayer.IDToName(_renderer.sortingLayerID);
        int.TryParse(layerName.Replace("Char ", ""), out int drawingLayer);
        return drawingLayer;
    }
}
