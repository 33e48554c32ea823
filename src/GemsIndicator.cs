/*
 * InitializeGemsIndicator shows the battle's gem reward as "xN", or hides the indicator when there
 * is nothing to show.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GemsIndicator : MonoBehaviour
{
    public TMP_Text gemText;

    public void InitializeGemsIndicator()
    {
        int gemReward = MainManager.Instance.GetGemReward();
        // A zero-exp battle never shows gems, matching the gem hint in HintPanel.
        if (MainManager.Instance.totalBattleStats["exp"] == 0)
        {
            gemReward = 0;
        }

        if (gemReward == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        gemText.text = "x" + gemReward.ToString();
    }
}
