using System;

namespace Bellalin.Host
{
    /// <summary>
    /// The start: does Unity's part (the scene objects and the frame loop) and runs the game.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("Bellalin host: the game's start is not joined yet.");
            return 0;
        }
    }
}
