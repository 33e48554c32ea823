using Play;
using StandIn;
using TMPro;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class SkillsAndRunesTests
    {
        private static string Text(string name) => GameSession.Find(name).GetComponent<TMP_Text>().text;

        private static bool Shown(string name) => GameSession.Find(name) != null;

        private static void EnterHall(GameSession session, int hallId)
        {
            SceneControlManager.Instance.UnloadAndLoadScene(-1, hallId);
            session.Execute("wait 0.1");
        }

        [Fact]
        public void GemsFromAWonBattleBuyASkillPointAndAResetReturnsTheInvestedPoints()
        {
            string dataDir = Games.NewDataDir();
            GameSession session = Games.StartRun(dataDir);
            MainManager.Instance.level = 21;
            int reward = MainManager.Instance.GetGemReward();
            MainManager.Instance.AddLootToInventory();
            Assert.Equal(12, reward);
            Assert.Equal(reward, SkillTreeManager.Instance.gems);

            SkillTreeManager.Instance.canReset = true;
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.Equal("12", Text("GemsText"));
            session.Execute("click BuyButton");
            session.Execute("click BuyButton");
            Assert.Equal("2", Text("GemsText"));
            Assert.Equal("1", Text("SkillPointsText"));

            session.Execute("click ResetButton");
            Assert.False(Shown("ResetPopout"));
            SkillTreeManager.Instance.availableSkillPoints--;
            SkillTreeManager.Instance.investedSkillPoints++;
            session.Execute("click ResetButton");
            session.Execute("click ConfirmResetButton");
            Assert.False(Shown("ResetPopout"));
            Assert.Equal(0, SkillTreeManager.Instance.gems);
            Assert.Equal(1, SkillTreeManager.Instance.availableSkillPoints);
            Assert.Equal(0, SkillTreeManager.Instance.investedSkillPoints);

            session.Execute("click BackButton");
            Assert.False(SceneManager.GetSceneByName("SkillsScene").isLoaded);
            session.Quit();
            Games.Start(dataDir);
            Assert.Equal(1, SkillTreeManager.Instance.availableSkillPoints);
            Assert.Empty(Runtime.Exceptions);
        }
        [Fact]
        public void TheSkillsButtonsHideInLootModeInTheTitleAndWithoutAFreeReset()
        {
            GameSession session = Games.Start();
            MainManager.Instance.modeForSkillTree = "Loot";
            SkillTreeManager.Instance.canReset = true;
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.False(Shown("BuyButton"));
            Assert.False(Shown("HallsButton"));
            Assert.True(Shown("ResetButton"));
            Assert.False(SkillTreeManager.Instance.canReset);

            session.Execute("click BackButton");
            Assert.True(SceneManager.GetSceneByName("ClanScene").isLoaded);
            Assert.False(SceneManager.GetSceneByName("SkillsScene").isLoaded);

            session.Execute("click DeclineTutorialButton");
            MainManager.Instance.modeForSkillTree = "Glory";
            EnterHall(session, SceneControlManager.SKILLS_ID);
            Assert.True(Shown("BuyButton"));
            Assert.True(Shown("HallsButton"));
            Assert.False(Shown("ResetButton"));
        }
    }
}
