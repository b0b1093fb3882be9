// The start: boots the first scene, runs frames at 60 a second and reads typed lines as the
// player's devices, printing one status line after each.
using System;
using System.Collections.Generic;
using System.Linq;
using Melretec.EKP;
using Stubs;
using UnityEngine;

namespace Play
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Boot();
            Engine.Step();
            if (args.Length > 0)
            {
                var gameScene = Resources.Load<GameScene>(args[0]);
                if (!gameScene || !Melretec.EKP.SceneManager.Instance.LoadGameScene(gameScene))
                {
                    Console.Error.WriteLine($"No game scene named {args[0]}.");
                    return 1;
                }
                Engine.RunFor(3f);
            }
            Console.WriteLine(Status());

            string line;
            while (!Engine.HasQuit && (line = Console.ReadLine()) is not null)
            {
                if (!Command(line.Trim())) break;
                Console.WriteLine(Status());
            }
            Engine.Quit();
            return 0;
        }

        /// <summary>Runs one typed line; false ends the run.</summary>
        public static bool Command(string line)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) { Engine.Step(); return true; }
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    Engine.Run(words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1);
                    return true;
                default:
                    Console.Error.WriteLine($"Unknown command: {line}");
                    return true;
            }
        }

        /// <summary>One line of what the game shows.</summary>
        public static string Status()
        {
            var parts = new List<string>
            {
                $"state={(GameManager.Instance ? GameManager.Instance.CurrentState : GameState.None)}",
                $"scene={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}",
                $"time={Time.timeScale:0.##}",
            };
            return string.Join(" ", parts.Where(p => p is not null));
        }
    }
}
