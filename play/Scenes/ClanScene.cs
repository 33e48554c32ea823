using UnityEngine;
using UnityEngine.SceneManagement;
using Make = Play.Build;

namespace Play
{
    /// <summary>
    /// The clan scene: the way to the skills hall, the leaderboard, and the help icons of the clan tooltip (mode, skills,
    /// leaderboard, the difficulties and eternal).
    /// </summary>
    public static class ClanScene
    {
        public static void Create(Scene scene)
        {
            Transform canvas = Make.Add<Canvas>("ClanCanvas").transform;
            // The button leaves the clan scene for the skills scene by unloading the one and
            // loading the other.
            Make.Button("SkillsButton", canvas, () => SceneControlManager.Instance.UnloadAndLoadScene(SceneControlManager.CLAN_ID, SceneControlManager.SKILLS_ID), "Skills");

            // The panel starts hidden. It is handed to Platform.Leaderboard together with the
            // canvas and the clan banner.
            GameObject highscorePanel = Make.Obj("HighscorePanel", canvas, false);
            HighscoreTable highscoreTable = Make.Add<HighscoreTable>("HighscoreTable", highscorePanel.transform);
            highscoreTable.highscoreText = Make.Text("HighscoreText", highscoreTable.transform);
            Platform.Leaderboard(canvas, highscorePanel, Make.Obj("ClanBanner", canvas));

            TooltipClanInfo tooltip = Make.Add<TooltipClanInfo>("TooltipClanInfo", canvas);
            Make.Text("TooltipClanInfoText", tooltip.transform);
            // The tooltip reads the same highscore table the panel shows.
            tooltip.highscoreTable = highscoreTable;

            // Each icon brings up the one shared tooltip with the text of its own generator.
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
