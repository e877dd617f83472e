using System;
using System.Collections.Generic;
using Bellalin.Common.Models.Games;
using UnityEngine;

namespace Bellalin.Host
{
    /// <summary>
    /// The start: runs the game from StartView. Commands come from standard input, one a line;
    /// with none, it runs until a new player is on the Overworld map, prints the screen and exits.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var commands = new List<string>();
            if (Console.IsInputRedirected)
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Add(line);
                }
            }

            // BELLALIN_ACCOUNT names the Play Games account on this device (none by default, so sign-in fails).
            Social.Account = Environment.GetEnvironmentVariable("BELLALIN_ACCOUNT");
            // BELLALIN_DATA chooses the folder the saves go to (the system temp folder by default).
            var host = new GameHost(Environment.GetEnvironmentVariable("BELLALIN_DATA"));
            host.Start();
            if (commands.Count == 0)
            {
                bool reached = host.RunUntil(() => host.MainState != null && host.MainState.GameStateType == GameStateType.Overworld, 60 * 60);
                host.RunFrames(30);
                Console.Write(host.Screen());
                Engine.SendApplicationQuit();
                return reached ? 0 : 1;
            }

            foreach (string command in commands)
            {
                Console.WriteLine("> " + command);
                if (!host.Execute(command, Console.Out))
                {
                    break;
                }
            }
            // Unity tells the scripts once when the player ends, whether the game quit or the input did.
            Engine.SendApplicationQuit();
            return 0;
        }
    }
}
