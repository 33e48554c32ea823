using DG.Tweening;
using UnityEngine;

/// <summary>
/// Fades a panel in and out through its CanvasGroup: in activates it and raises the alpha from 0,
/// out lowers the alpha to 0 and deactivates it at the end.
/// </summary>
public class ObjectFadeInOutAnimations : MonoBehaviour
{
    public float fadeDuration = 0.2f;

    private CanvasGroup _canvasGroup;
    private Tween _fadeTween;

    // Looked up on first use: callers may fade a panel that has never been active, so its Awake
    // has not run yet.
    private CanvasGroup CanvasGroup
    {
        get
        {
            if (_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            if (_canvasGroup == null)
            {
                _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
            return _canvasGroup;
        }
    }

    public void PanelFadeIn()
    {
        _fadeTween?.Kill();
        gameObject.SetActive(true);
        CanvasGroup.alpha = 0f;
        _fadeTween = CanvasGroup.DOFade(1f, fadeDuration).SetUpdate(true);
    }

    public void PanelFadeOut()
    {
        _fadeTween?.Kill();
        _fadeTween = CanvasGroup.DOFade(0f, fadeDuration).SetUpdate(true).OnComplete(() => gameObject.SetActive(false));
    }

    private void OnDestroy()
    {
        _fadeTween?.Kill();
    }
}
