using UnityEngine;

/// <summary>
/// A popout of a hall that the close button and Escape close before the hall itself: while open
/// it is on the close button's stack of windows; closing takes it off and fades it out (or hides
/// it).
/// </summary>
public class CloseableWindow : MonoBehaviour
{
    private IconGemClose _closeButton;

    private void OnEnable()
    {
        _closeButton = FindAnyObjectByType<IconGemClose>();
        if (_closeButton != null)
        {
            _closeButton.AddObjectToClose(this);
        }
    }

    private void OnDisable()
    {
        if (_closeButton != null)
        {
            _closeButton.RemoveObjectToClose(this);
        }
    }

    public void CloseWindow()
    {
        OnDisable();
        ObjectFadeInOutAnimations fadeAnimations = GetComponent<ObjectFadeInOutAnimations>();
        if (fadeAnimations != null)
        {
            fadeAnimations.PanelFadeOut();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
