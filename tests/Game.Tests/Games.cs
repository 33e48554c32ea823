using System;
using System.IO;
using Play;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the game as `dotnet run --project play` does, on a save folder of the test's own.
    /// </summary>
    public static class Games
    {
        public static string NewDataDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static GameSession Start(string dataDir = null)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir ?? NewDataDir());
            // Every test plays the same rolls, so a battle's outcome does not change between runs.
            UnityEngine.Random.InitState(1);
            GameSession session = new GameSession();
            session.Start();
            session.Execute("wait 0.1");
            return session;
        }

        // A run without the tutorial: the clan begun on the first start, in the event scene.
        public static GameSession StartRun(string dataDir = null)
        {
            GameSession session = Start(dataDir);
            session.Execute("click DeclineTutorialButton");
            return session;
        }

        // A new clan through the title scene's popout, in the event scene.
        public static GameSession StartNewClan(string dataDir = null)
        {
            GameSession session = Start(dataDir);
            session.Execute("click ConfirmTutorialButton");
            session.Execute("wait 0.1");
            return session;
        }
    }
}
