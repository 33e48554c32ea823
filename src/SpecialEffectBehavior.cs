/*
 * Plays a reusable sprite effect for a set time, then parks it by unparenting and deactivating it.
 * Init must be called first: it records the renderer colour and activates the object. Each
 * OnEnable resets the expiry time, the colour and the animation, and starts FadingRoutine, which
 * one frame later asks FadingScript for an alpha fade or a fade from a tint. ExtendDuration
 * reactivates a parked effect under a new parent, restarts a non-looping one, or pushes back the
 * expiry of a looping one. Update moves the effect by movement per second and disables it once its
 * time runs out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpecialEffectBehavior : MonoBehaviour
{
    [HideInInspector] public string specialEffectName;
    [HideInInspector] public float fadeTime = 0;
    [HideInInspector] public float fadeFromColorTime = 0;
    [HideInInspector] public Vector2 movement = new Vector2(0, 0);
    [HideInInspector] public float aliveTime;
    [HideInInspector] private float _aliveTimer;

    [HideInInspector] public float startFrame = 0;

    [HideInInspector] public Color fadeFromColor = Color.white;
    private Color _originalColor;
    
    [SerializeField] private Animator _animator;
    [SerializeField] private SpriteRenderer _renderer;

    private void InitComponents()
    {
        // This is the colour that OnEnable restores; it is captured only in Init.
        _originalColor = new Color(_renderer.color.r, _renderer.color.g, _renderer.color.b, _renderer.color.a);
    }

    private void OnEnable()
    {
        _aliveTimer = Time.time + aliveTime;
        _renderer.enabled = true;
        _animator.enabled = true;
        _renderer.color = _originalColor;

        _animator.Play(specialEffectName, 0, startFrame);
        StartCoroutine(FadingRoutine());
    }

    private IEnumerator FadingRoutine()
    {
        // A fadeTime of 0 skips the alpha fade, and a white fadeFromColor skips the tint fade. A
        // tint time of 0 becomes 0.5 s.
        yield return null;
        if (fadeTime > 0)
            GetComponent<FadingScript>().StartFading(fadeTime);

        if (fadeFromColor != Color.white)
        {
            if (fadeFromColorTime == 0)
                fadeFromColorTime = 0.5f;
            GetComponent<FadingScript>().StartFadeFromColor(fadeFromColorTime, fadeFromColor);
        }
    }

    public void Init(string effName)
    {
        InitComponents();
        specialEffectName = effName;
        gameObject.SetActive(true);
    }

    public void ExtendDuration(float duration, Transform parent, float alpha = 1f)
    {
        if (!gameObject.activeSelf)
        {
            // A parked effect is placed on the parent and enabled, so OnEnable sets its expiry
            // from aliveTime rather than from duration.
            gameObject.transform.position = parent.position;
            gameObject.transform.parent = parent;
            gameObject.SetActive(true);
        }
        else
        {
            // A non-looping state restarts through OnEnable using aliveTime; a looping one only
            // gets a new expiry, duration seconds from now.
            if (!_animator.GetCurrentAnimatorStateInfo(0).loop)
                OnEnable();
            else
                _aliveTimer = Time.time + duration;
        }

        // Set after a restart, since OnEnable brings back the original colour.
        if (alpha < 1f)
        {
            Color c = _renderer.color;
            c.a = alpha;
            _renderer.color = c;
        }
    }

    private void Update()
    {
        if (movement.x != 0 || movement.y != 0)
        {
            Vector2 current_pos = transform.position;
            // For example, a movement of (1, 0) at 60 frames per second shifts the effect about
            // 0.017 units each frame.
            current_pos += movement * Time.deltaTime;
            transform.position = current_pos;
        }

        if (Time.time > _aliveTimer)
        {
            // Unparenting before deactivating lets a later ExtendDuration attach the effect to a
            // new parent.
            gameObject.transform.parent = null;
            gameObject.SetActive(false);
        }
    }

    public void SetAlpha(float value)
    {
        Color newColor = GetComponent<SpriteRenderer>().color;
        newColor.a = value;
        GetComponent<SpriteRenderer>().color = newColor;
    }
}
