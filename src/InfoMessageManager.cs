using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// Shows a short localized message (from the "Info Messages" table) to tell the player why an
/// action was refused or where an item went; it hides itself after a while.
/// </summary>
public class InfoMessageManager : MonoBehaviour
{
    public static InfoMessageManager Instance;

    private const float DISPLAY_TIME = 2.5f;

    public GameObject messagePanel;
    public TMP_Text messageText;

    private Coroutine _hideRoutine;

    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        messagePanel.SetActive(false);
    }

    public void ShowInfoMessage(string term, GameObject sender, float delay = 0f)
    {
        if (_hideRoutine != null)
        {
            StopCoroutine(_hideRoutine);
        }

        _hideRoutine = StartCoroutine(ShowRoutine(LocalizationManager.Instance.GetLocalizedString("Info Messages", term), delay));
        Debug.Log("Info message: " + term + (sender != null ? " (" + sender.name + ")" : ""));
    }

    private IEnumerator ShowRoutine(string message, float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }

        messageText.text = message;
        messagePanel.SetActive(true);

        yield return new WaitForSeconds(DISPLAY_TIME);

        messagePanel.SetActive(false);
        _hideRoutine = null;
    }
}
