using System;

namespace MathPanic
{
    /// <summary>
    /// The start: creates the game and runs it until it exits.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
