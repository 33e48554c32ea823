/*
 * Hides its own object at start when MainManager's skill tree mode is "Loot".
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BuyButtonSkills : MonoBehaviour
{
    void Start()
    {
        if (MainManager.Instance.modeForSkillTree == "Loot")
        {
            gameObject.SetActive(false);
        }

    }


    void Update()
    {
        
    }
}
