using System;

namespace Play
{
    /// <summary>
    /// Starts the game and reads typed commands, one a line, from standard input; the end of the
    /// input quits as `quit` does.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            GameSession session = new GameSession();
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
