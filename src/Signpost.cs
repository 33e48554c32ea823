/*
 * Shows a signed distance on a sign. The sign of the value picks the left or right sprite, and the
 * text shows the absolute value. Outside endless battles, at or beyond one less than the decimate
 * distance, the text is cleared and a skull is shown instead. Awake caches the child text and the
 * sprite renderer that SetDistance relies on.
 */
using UnityEngine;
using TMPro;

public class Signpost : MonoBehaviour
{
    public GameObject skullObject;
    public Sprite spriteLeft;
    public Sprite spriteRight;
    
    private TextMeshPro _textMesh;
    private SpriteRenderer _spriteRenderer;

    private void Awake()
    {
        _textMesh = transform.GetComponentInChildren<TextMeshPro>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void SetDistance(int distance)
    {
        Vector3 pos = _textMesh.transform.localPosition;
        if (distance < 0)
        {
            // A negative distance also shifts the text 0.08 to the right, and the skull later
            // takes that same position.
            pos.x += 0.08f;
            _textMesh.transform.localPosition = pos;
            _spriteRenderer.sprite = spriteLeft;
        }
        else
            _spriteRenderer.sprite = spriteRight;

        int absDistance = Mathf.Abs(distance);

        // With a decimate distance of 10, a distance of -9 shows the skull and a distance of 8
        // shows 8.
        if (MainManager.Instance.battleType != MainManager.BattleType.Endless && absDistance >= CombatStats.DECIMATE_DISTANCE-1)
        {
            _textMesh.SetText("");
            skullObject.SetActive(true);
            skullObject.transform.localPosition = pos;
        }
        else
        {
            _textMesh.SetText(UIHelpers.NumberToDisplayString(absDistance));
        }
    }
}
