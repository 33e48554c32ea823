using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The picture of a collected item that floats up from its slot and fades out, then removes
/// itself.
/// </summary>
public class ImageItem : MonoBehaviour
{
    private static float FADE_DURATION = 0.8f;
    private static float RISE_HEIGHT = 80f;

    private Image _image;

    private void Awake()
    {
        _image = GetComponent<Image>();
    }

    public void UpdateItemSprite(Item item)
    {
        _image.sprite = item.icon;
        // Off-hand items face the other way, as in their slot.
        Vector3 localScale = transform.localScale;
        localScale.x = item.type.Contains("(off-hand)") ? -1f : 1f;
        transform.localScale = localScale;
    }

    public void FadeUp()
    {
        Vector3 start = transform.position;
        Color color = _image.color;
        DOTween.To(() => 0f, progress =>
        {
            transform.position = start + Vector3.up * RISE_HEIGHT * progress;
            _image.color = new Color(color.r, color.g, color.b, color.a * (1f - progress));
        }, 1f, FADE_DURATION).OnComplete(() => Destroy(gameObject));
    }
}
