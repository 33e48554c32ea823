using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Back button for the raid view: it goes back to the bookmarked deck of the event scene.
/// </summary>
public class ButtonsRaid : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void BackButton()
    {
        SceneControlManager.Instance.NavigateScene(MainManager.Instance.GetBookmark());
    }

}
