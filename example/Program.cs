using System;

namespace BrireLor.Example
{
    /// <summary>
    /// The start: builds the scene, then reads one command a line from standard input and prints
    /// what the screen shows after each.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Game game = new Game();
            Console.Write(game.Screen());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                try
                {
                    if (!game.Execute(line)) { break; }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                Console.Write(game.Screen());
            }
        }
    }
}
