using UnityEngine;
using UnityEngine.SceneManagement;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The clan scene: the leaderboard, and the help icons of the clan tooltip (mode, skills,
    /// leaderboard, the difficulties and eternal).
    /// </summary>
    public static class ClanScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Make.Add<Canvas>("ClanCanvas").transform;

            HighscoreTable highscoreTable = Make.Add<HighscoreTable>("HighscoreTable", canvas);
            highscoreTable.highscoreText = Make.Text("HighscoreText", highscoreTable.transform);

            TooltipClanInfo tooltip = Make.Add<TooltipClanInfo>("TooltipClanInfo", canvas);
            Make.Text("TooltipClanInfoText", tooltip.transform);
            tooltip.highscoreTable = highscoreTable;

            Halls.InfoIcon("ModeInfoIcon", canvas, tooltip.GenerateModeTooltip, tooltip);
            Halls.InfoIcon("SkillsInfoIcon", canvas, tooltip.GenerateSkillsTooltip, tooltip);
            Halls.InfoIcon("LeaderboardInfoIcon", canvas, tooltip.GenerateLeaderboardTooltip, tooltip);
            Halls.InfoIcon("EasyInfoIcon", canvas, tooltip.GenerateEasyTooltip, tooltip);
            Halls.InfoIcon("NormalInfoIcon", canvas, tooltip.GenerateNormalTooltip, tooltip);
            Halls.InfoIcon("HardInfoIcon", canvas, tooltip.GenerateHardTooltip, tooltip);
            Halls.InfoIcon("EternalInfoIcon", canvas, tooltip.GenerateEternalTooltip, tooltip);
        }
    }
}
