using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the sprite of a special effect: out to transparent, or in from a colour back to the
/// colour it has. The two can run together, since one changes only the alpha and the other only
/// the colour.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class FadingScript : MonoBehaviour
{
    private SpriteRenderer _renderer;
    private Coroutine _fadeRoutine;
    private Coroutine _colorRoutine;

    private void Awake()
    {
        _renderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// The alpha goes from what it is now down to 0 over time.
    /// </summary>
    public void StartFading(float time)
    {
        if (_fadeRoutine != null)
        {
            StopCoroutine(_fadeRoutine);
        }
        _fadeRoutine = StartCoroutine(FadeRoutine(time));
    }

    private IEnumerator FadeRoutine(float time)
    {
        float startAlpha = _renderer.color.a;
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            SetAlpha(Mathf.Lerp(startAlpha, 0f, timer / time));
            yield return null;
        }
        SetAlpha(0f);
        _fadeRoutine = null;
    }

    private void SetAlpha(float alpha)
    {
        Color color = _renderer.color;
        color.a = alpha;
        _renderer.color = color;
    }

    /// <summary>
    /// The sprite turns to the from colour at once and goes back to its own colour over time.
    /// </summary>
    public void StartFadeFromColor(float time, Color from)
    {
        if (_colorRoutine != null)
        {
            StopCoroutine(_colorRoutine);
        }
        _colorRoutine = StartCoroutine(FadeFromColorRoutine(time, from));
    }

    private IEnumerator FadeFromColorRoutine(float time, Color from)
    {
        Color target = _renderer.color;
        float timer = 0f;
        while (timer < time)
        {
            timer += Time.deltaTime;
            SetRGB(Color.Lerp(from, target, timer / time));
            yield return null;
        }
        SetRGB(target);
        _colorRoutine = null;
    }

    private void SetRGB(Color rgb)
    {
        Color color = _renderer.color;
        color.r = rgb.r;
        color.g = rgb.g;
        color.b = rgb.b;
        _renderer.color = color;
    }
}
