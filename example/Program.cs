/*
 * Starts the game as the Unity player would: scene 0 (the menu) is built and loaded, the frame loop
 * runs, and each line of standard input is one command of the user (see README.md).
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var console = Start();
            string line;
            while (!Runtime.quit && (line = Console.ReadLine()) != null)
            {
                string answer = console.Execute(line);
                if (answer.Length > 0) Console.Write(answer);
            }
        }

        /// <summary>Builds the scenes on demand and loads the menu, as the player does at launch.</summary>
        public static Commands Start()
        {
            Runtime.sceneBuilder = Scenes.Build;
            SceneManager.LoadScene(0);
            // The scene loads at the end of the first frame and starts in the second.
            Runtime.Frame();
            Runtime.Frame();
            return new Commands();
        }
    }
}
