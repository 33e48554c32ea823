/*
 * Shows the gold gained from the battle as "xN" and keeps polling MainManager so a later change
 * updates the text.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GoldIndicator : MonoBehaviour
{
    public TMP_Text goldText;
    private int _goldReward;

    void Start()
    {
        // If the reward starts at zero the indicator hides its parts; Update shows them again
        // when the reward rises.
        _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
        if (_goldReward == 0)
        {
            foreach (Transform part in transform)
            {
                part.gameObject.SetActive(false);
            }
            return;
        }

        // For example, a reward of 250 becomes "x" plus NumberToDisplayString(250).
        goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
    }

    private void Update()
    {
        // Polled each frame; any difference from the cached value refreshes the text and
        // re-enables every child.
        if (_goldReward != MainManager.Instance.GetGoldIncreaseFromBattle())
        {
            _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
            goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
            foreach (Transform part in transform)
            {
                part.gameObject.SetActive(true);
            }
        }
    }
}
