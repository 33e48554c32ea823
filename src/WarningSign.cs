using UnityEngine;

/// <summary>
/// Shows exactly one message for the raid state: not enough victories at zero, all won below zero,
/// otherwise the warning.
/// </summary>
public class WarningSign : MonoBehaviour
{

    public GameObject warningText;
    public GameObject unavailableText;
    public GameObject victoryText;
    void Awake()
    {
        warningText.SetActive(false);
        unavailableText.SetActive(false);
        victoryText.SetActive(false);

        int id = MainManager.Instance.GetAvailableRaid();
        //If ID == 0, it means there are not 50 victories, could be used to add more RaidTitles
        if(id == 0) 
        {
          unavailableText.SetActive(true);
          return;
        }
        if(id < 0) //All RaidTitles are Victories #BossRaid
        {
          victoryText.SetActive(true);
          return;
        } 
        
        warningText.SetActive(true);
    }
}
