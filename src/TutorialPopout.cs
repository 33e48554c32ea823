/*
 * Offers the tutorial: confirming resets the clan and sets tutorial number 1 before loading the
 * event scene, declining only loads it, and opening the popout hides the info tooltip.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class TutorialPopout : MonoBehaviour
{
    public GameObject infoTooltip;


    private void OnEnable()
    {
        infoTooltip.SetActive(false);
    }

    public void ConfirmTutorial()
    {
        MainManager.Instance.ResetClan(false);
        MainManager.Instance.tutorialNumber = 1;
        SceneManager.LoadScene(SceneControlManager.EVENT_ID);
    }

    public void DeclineTutorial()
    {
        SceneManager.LoadScene(SceneControlManager.EVENT_ID);
    }

}
