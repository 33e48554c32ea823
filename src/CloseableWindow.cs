using UnityEngine;

/// <summary>
/// A popout of a hall that the close button and Escape close before the hall itself: closing
/// fades it out (or hides it).
/// </summary>
public class CloseableWindow : MonoBehaviour
{
    public void CloseWindow()
    {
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
