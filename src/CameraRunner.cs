using System.Collections;
using UnityEngine;

/// <summary>
/// The battle camera. ShakeCamera jolts it around its resting place and puts it back there; the
/// screenShake setting turns shaking off.
/// </summary>
public class CameraRunner : MonoBehaviour
{
    private Coroutine _shakeRoutine;
    private Vector3 _restPosition;

    public void ShakeCamera(float duration, float magnitude)
    {
        if (SaveDataManager.Instance.playerSettings.screenShake != "on")
        {
            return;
        }
        // A new shake during a running one starts over from the same resting place.
        if (_shakeRoutine != null)
        {
            StopCoroutine(_shakeRoutine);
        }
        else
        {
            _restPosition = transform.localPosition;
        }
        _shakeRoutine = StartCoroutine(ShakeRoutine(duration, magnitude));
    }

    private IEnumerator ShakeRoutine(float duration, float magnitude)
    {
        // Real time, so a shake during bullet time is not stretched.
        float elapsed = 0f;
        while (elapsed < duration)
        {
            Vector2 offset = Random.insideUnitCircle * magnitude;
            transform.localPosition = _restPosition + new Vector3(offset.x, offset.y, 0f);
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }
        transform.localPosition = _restPosition;
        _shakeRoutine = null;
    }
}
