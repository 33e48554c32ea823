using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GoldIndicator : MonoBehaviour
{
    public TMP_Text goldText;
    private int _goldReward;

    void Start()
    {
        // If the reward starts at zero the indicator hides, so later increases stay unseen.
        _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
        if (_goldReward == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
    }

    private void Update()
    {
        // Refreshes when the gold reward changes, such as after selling loot.
        if (_goldReward != MainManager.Instance.GetGoldIncreaseFromBattle())
        {
            _goldReward = MainManager.Instance.GetGoldIncreaseFromBattle();
            goldText.text = "x" + UIHelpers.NumberToDisplayString(_goldReward);
        }
    }
}
