using System;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// Starts the game and reads typed commands, one a line, from standard input; the end of the
    /// input quits as `quit` does. Start arguments: --platform=NAME[:WIDTHxHEIGHT] runs on that
    /// RuntimePlatform and screen; --save-game-example opens the Save Game Free example scene.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameSession session = new GameSession();
            foreach (string arg in args)
            {
                if (arg.StartsWith("--platform="))
                {
                    // --platform=Android:2400x1080 (RuntimePlatform name, then the screen size).
                    string[] parts = arg.Substring("--platform=".Length).Split(':');
                    session.Platform = Enum.Parse<RuntimePlatform>(parts[0], true);
                    if (parts.Length > 1)
                    {
                        string[] size = parts[1].Split('x');
                        session.ScreenSize = new Vector2Int(int.Parse(size[0]), int.Parse(size[1]));
                    }
                }
                else if (arg == "--save-game-example")
                {
                    session.SaveGameExample = true;
                }
            }
            session.Start();
            Console.Write(session.Execute("scene"));

            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                Console.Write(session.Execute(line));
            }

            if (!session.Ended)
            {
                session.Quit();
            }
        }
    }
}
