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

        /// <summary>A match against the plan; without the computer's army it sends no army out.</summary>
        public static Commands Match(int plan = 0, bool computerArmy = true)
        {
            var game = Menu();
            game.Execute("press play");
            game.Execute("press plan " + plan);
            game.Execute("wait 0.1");
            if (!computerArmy) Object.DestroyImmediate(Side(1).ai.army);
            return game;
        }

        /// <summary>A farm standing beside the player's castle, as the map's buildings stand, for room to train.</summary>
        public static void Farm()
        {
            Side(0).race.building[2].Create(Side(0), new Vector3(12, 0, 4));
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
