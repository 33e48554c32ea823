using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle camera. It runs along with the player's frontline and puts up a signpost with its
/// distance every few steps of ground it comes near. ShakeCamera jolts it around its resting place
/// and puts it back there; the screenShake setting turns shaking off.
/// </summary>
public class CameraRunner : MonoBehaviour
{
    public GameObject signpostPrefab;

    private Coroutine _shakeRoutine;
    private Vector3 _restPosition;
    private HashSet<int> _signposts = new HashSet<int>();

    private static int SIGNPOST_SPACING = 10;
    private static float VIEW_RANGE = 10f;

    private void LateUpdate()
    {
        DwarfCombat frontline = BattleManager.Instance?.GetTeamManagerOpponent(false)?.FindFrontline(false);
        if (frontline != null && _shakeRoutine == null)
        {
            transform.position = new Vector3(frontline.transform.position.x, transform.position.y, transform.position.z);
        }
        int first = Mathf.CeilToInt((transform.position.x - VIEW_RANGE) / SIGNPOST_SPACING);
        int last = Mathf.FloorToInt((transform.position.x + VIEW_RANGE) / SIGNPOST_SPACING);
        for (int step = first; step <= last; step++)
        {
            if (step != 0 && _signposts.Add(step))
            {
                GameObject signpost = Instantiate(signpostPrefab, new Vector3(step * SIGNPOST_SPACING, -0.5f, 0f), Quaternion.identity);
                signpost.GetComponent<Signpost>().SetDistance(step * SIGNPOST_SPACING);
            }
        }
    }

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
