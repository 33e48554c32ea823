/*
 * Shows localized help text in a tooltip for the main menu's mode, skills, leaderboard and
 * difficulty controls. Awake looks up every string once through LocalizationManager, caches each
 * under a short key, then hides the tooltip. Each Generate method copies one cached string into
 * the child text component and shows the tooltip again. The leaderboard tooltip builds its key
 * from the current ID of the linked highscore table, so that table must be assigned before it is
 * called.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TooltipClanInfo : BaseTooltip
{
    public HighscoreTable highscoreTable;
    private TMP_Text _tooltipText;
    /// <summary>
    /// Keys are the fixed strings used by the Generate methods; looking up a key that Awake did not
    /// add throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {   
        _tooltipText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("mode info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/ModeInfoPopout/Text (TMP)")); 
        _localizedStrings.Add("skills info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "skills info"));
        _localizedStrings.Add("leaderboard0 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard0 info"));
        _localizedStrings.Add("leaderboard1 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard1 info"));
        _localizedStrings.Add("leaderboard2 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard2 info"));
        // Leaderboard IDs 3 to 6 reuse the texts looked up for leaderboards 0 to 3, so ID 5 shows
        // the same text as ID 2.
        _localizedStrings.Add("leaderboard3 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard0 info"));
        _localizedStrings.Add("leaderboard4 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard1 info"));
        _localizedStrings.Add("leaderboard5 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard2 info"));
        _localizedStrings.Add("leaderboard6 info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "leaderboard3 info"));
        _localizedStrings.Add("Easy info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "EASY_INFO"));
        _localizedStrings.Add("Normal info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "NORMAL_INFO"));
        _localizedStrings.Add("Hard info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "HARD_INFO"));
        _localizedStrings.Add("Eternal info", LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL_INFO"));

        // Hidden right after caching, so the tooltip appears only once a Generate method activates
        // it.
        gameObject.SetActive(false);
    }

    public void GenerateModeTooltip()
    {
        _tooltipText.text = _localizedStrings["mode info"];
        gameObject.SetActive(true);
    }

    public void GenerateSkillsTooltip()
    {
        _tooltipText.text = _localizedStrings["skills info"];
        gameObject.SetActive(true);
    }

    public void GenerateLeaderboardTooltip()
    {
        // An ID of 2 builds "leaderboard2 info"; only IDs 0 to 6 have entries, and any other ID
        // fails the lookup below.
        string localizedStringToFind = "leaderboard" + highscoreTable.GetLeaderboardID().ToString() + " info";
        _tooltipText.text = _localizedStrings[localizedStringToFind];
        gameObject.SetActive(true);
    }

    public void GenerateEasyTooltip()
    {
        _tooltipText.text = _localizedStrings["Easy info"];
        gameObject.SetActive(true);
    }

    public void GenerateNormalTooltip()
    {
        _tooltipText.text = _localizedStrings["Normal info"];
        gameObject.SetActive(true);
    }

    public void GenerateHardTooltip()
    {
        _tooltipText.text = _localizedStrings["Hard info"];
        gameObject.SetActive(true);
    }

    public void GenerateEternalTooltip()
    {
        _tooltipText.text = _localizedStrings["Eternal info"];
        gameObject.SetActive(true);
    }
}
