using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The numbers and words that pop up over a unit: damage, healing and short combat words such as
/// "block" or "dodge". Each popup is a world-space text that rises, drifts back and fades out.
/// </summary>
public class PopupHandler : ScriptableObject
{
    // A crit of at least this much damage shakes the camera.
    private static float CAMERA_SHAKE_DAMAGE = 50f;
    private static float POPUP_TIME = 0.8f;
    private static float RISE = 0.4f;
    private static int SORTING_ORDER = 1000;

    private int _direction = 1;

    public void Init(int direction)
    {
        _direction = direction;
    }

    /// <summary>
    /// A word over the unit; important ones (an execution) are shown larger.
    /// </summary>
    public void DisplayText(Vector3 position, string text, Color color, bool important = false)
    {
        string localized = LocalizationManager.Instance.GetLocalizedString("Battle Results", text);
        CreatePopup(position, localized, color, important ? 6f : 4f);
    }

    /// <summary>
    /// Shows the damage as the player's setting allows (all, crits only, or none) and returns
    /// true for a crit big enough to shake the camera. Hits on the player's units show red.
    /// </summary>
    public bool DisplayDamage(Vector3 position, float dmg, bool isCrit, bool isDoT, bool isPlayer)
    {
        string setting = SaveDataManager.Instance.playerSettings.showDmg;
        bool show = setting != "off" && (setting != "crit" || isCrit);
        if (show)
        {
            Color color = isPlayer ? Color.red : Color.white;
            if (isDoT)
            {
                color = isPlayer ? new Color(0.7f, 0f, 0f) : new Color(1f, 0.6f, 0.2f);
            }
            else if (isCrit)
            {
                color = isPlayer ? new Color(1f, 0.3f, 0f) : Color.yellow;
            }
            string text = Mathf.RoundToInt(dmg).ToString() + (isCrit ? "!" : "");
            CreatePopup(position, text, color, isCrit ? 5f : isDoT ? 3f : 4f);
        }
        return isCrit && !isDoT && dmg >= CAMERA_SHAKE_DAMAGE;
    }

    public void DisplayHealing(Vector3 position, float amount, bool isCrit)
    {
        string text = "+" + Mathf.RoundToInt(amount).ToString() + (isCrit ? "!" : "");
        CreatePopup(position, text, Color.green, isCrit ? 5f : 4f);
    }

    private void CreatePopup(Vector3 position, string text, Color color, float fontSize)
    {
        GameObject popup = new GameObject("Popup");
        TextMeshPro textMesh = popup.AddComponent<TextMeshPro>();
        textMesh.text = text;
        textMesh.color = color;
        textMesh.fontSize = fontSize;
        textMesh.alignment = TextAlignmentOptions.Center;
        textMesh.sortingOrder = SORTING_ORDER;

        // Popups start above the unit, slightly scattered so that close hits stay readable, and
        // drift away from the front.
        Vector3 start = position + new Vector3(Random.Range(-0.1f, 0.1f), 0.3f, 0f);
        Vector3 drift = new Vector3(-_direction * 0.2f, RISE, 0f);
        popup.transform.position = start;
        float progress = 0f;
        DOTween.To(() => progress, value =>
        {
            progress = value;
            popup.transform.position = start + drift * value;
            Color faded = color;
            faded.a = 1f - value * value;
            textMesh.color = faded;
        }, 1f, POPUP_TIME).OnComplete(() => Destroy(popup));
    }
}
