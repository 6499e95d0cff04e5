/*
 * Starts the game as `dotnet run --project example` does, on a fresh stand-in engine, and plays
 * commands; tests run one at a time since the engine's state is static.
 */
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public static class Play
    {
        public static Commands Menu()
        {
            Runtime.Reset();
            UnityEngine.Random.InitState(0);
            // A new, empty preferences file for each start from the menu.
            if (File.Exists(PlayerPrefs.path)) File.Delete(PlayerPrefs.path);
            PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "game-tests-" + System.Guid.NewGuid() + ".txt");
            return Program.Start();
        }

        public static Commands Match(int plan = 0)
        {
            var game = Menu();
            game.Execute("press play");
            game.Execute("press plan " + plan);
            game.Execute("wait 0.1");
            return game;
        }

        /// <summary>Runs the lines and returns the last one's output.</summary>
        public static string Run(this Commands game, params string[] lines)
        {
            string output = null;
            foreach (var line in lines) output = game.Execute(line);
            return output;
        }

        public static Contender Side(int id)
        {
            return Info.controller.contender.First(o => o.contenderId == id);
        }

        public static Data Find(int side, string name)
        {
            return Side(side).armyUnit.Concat(Side(side).armyBuilding).First(o => o && o.statistic.Name == name);
        }
    }
}
