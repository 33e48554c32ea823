using TMPro;
using UnityEngine;

/// <summary>
/// Shows one leaderboard (ids 0 to 6) as the platform downloads it.
/// </summary>
public class HighscoreTable : MonoBehaviour
{
    public TMP_Text highscoreText;
    public int leaderboardID;

    private void OnEnable()
    {
        MainManager.PlatformHandler.GetLeaderBoardData(leaderboardID);
    }

    public void FillLeaderboard(string text)
    {
        highscoreText.text = text;
    }

    public int GetLeaderboardID()
    {
        return leaderboardID;
    }
}
