/*
 * Fills the results panel text. Init shows one hint chosen by priority: game over, then gem
 * reward, then a fixed level-2 hint, then a random beginner or intermediate hint. The
 * HideBattleUIKey binding switches between that hint and a damage and healing summary.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class HintPanel : MonoBehaviour
{
    private TMP_Text _hintText;
    /// <summary>
    /// Stat labels are localized once in Awake and reused each time ShowStats runs.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private string _localizedHint;
    /// <summary>
    /// Starts false, so the first key press shows the stats.
    /// </summary>
    private bool _showStats;

    void Awake()
    {
        _hintText = GetComponentInChildren<TMP_Text>();

        _localizedStrings.Add("damage dealt", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage dealt"));
        _localizedStrings.Add("damage received", LocalizationManager.Instance.GetLocalizedString("Battle Results", "damage received"));
        _localizedStrings.Add("healing done", LocalizationManager.Instance.GetLocalizedString("Battle Results", "healing done"));

    }

    public void Init()
    {
        ShowRandomHint();
    }

    private void ShowRandomHint()
    {
        string localizedHint = "";
        int gemReward = MainManager.Instance.GetGemReward();
        // A zero-exp battle skips the gem hints, in line with GemsIndicator.
        if (MainManager.Instance.totalBattleStats["exp"] == 0)
        {
            gemReward = 0;
        }

        if (MainManager.Instance.isGameOver())
        {
            
            localizedHint = "gem hint 0";
            // The game-over text takes the total of acquired gems as {0}.
            _localizedHint = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Results", localizedHint), MainManager.Instance.GetTotalAcquiredGems());
        }
        else if(gemReward > 0)
        {
            // The reward count picks between the singular and plural text; both receive the count
            // as {0}.
            if (gemReward == 1)
            {
                localizedHint = "gem reward singular";
            }
            else
            {
                localizedHint = "gem reward plural";
            }
            _localizedHint = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Results", localizedHint), gemReward);
        }
        else if (MainManager.Instance.level == 2)
        {
            localizedHint = "beginner hint 0";
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", localizedHint);
        }
        else if (MainManager.Instance.level <=20 || Random.Range(0, 1f) < 0.5f)
        {
            // The int overload excludes the maximum, so the hints run from 0 to BEGINNER_HINT_MAX
            // - 1.
            int hintNumber = Random.Range(0, DwarfDatabase.BEGINNER_HINT_MAX);
            localizedHint = "beginner hint " + hintNumber;
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            // Gamepad players get a "Switch" variant only when one exists for this key; otherwise
            // the shared text is used.
            if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad 
            && LocalizationManager.Instance.LocalizationEntryExists("Switch", localizedHint))
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Switch", localizedHint);
            }
            else
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", localizedHint);
            }
        }
        else
        {
            int hintNumber = Random.Range(0, DwarfDatabase.INTERMEDIATE_HINT_MAX);
            localizedHint = "intermediate hint " + hintNumber;
            _localizedHint = "<color=green>" + LocalizationManager.Instance.GetLocalizedString("Battle Results", "HINT") + ": </color>";
            if(MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad 
            && LocalizationManager.Instance.LocalizationEntryExists("Switch", localizedHint))
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Switch", localizedHint);
            }
            else
            {
                _localizedHint += LocalizationManager.Instance.GetLocalizedString("Battle Results", localizedHint);
            }
        }

        _hintText.text = _localizedHint;
    }


    private void ShowStats()
    {
        // These three keys must exist in totalBattleStats, or ShowStats throws.
        double damageDone = MainManager.Instance.totalBattleStats["damageDealt"];
        double damageReceived = MainManager.Instance.totalBattleStats["damageReceived"];
        double healingDone = MainManager.Instance.totalBattleStats["healDone"];
        // The "0" format rounds to a whole number, so 1234.6 prints as 1235; indent=150 lines the
        // values up in a column.
        _hintText.text = "<align=left><color=#ffff00ff>" + _localizedStrings["damage dealt"] + ":<indent=150>" + damageDone.ToString("0") + "</indent></color>\n";
        _hintText.text += "<color=#ff8000ff>" + _localizedStrings["damage received"] + ":<indent=150>" + damageReceived.ToString("0") + "</indent></color>\n";
        _hintText.text += "<color=#00bc00ff>" + _localizedStrings["healing done"] + ":<indent=150>" + healingDone.ToString("0") + "</indent></color>\n";
    }

    private void Update()
    {
        if (Input.GetKeyDown(SaveDataManager.Instance.playerSettings.keybindings["HideBattleUIKey"]))
        {
            _showStats = !_showStats;
            if (_showStats)
            {
                ShowStats();
            }
            else
            {
                // Switching back rolls a new hint, so it can differ from the one shown by Init.
                ShowRandomHint();
            }
        }
    }
}
