/*
 * Drives the game through text commands and checks the text that "show" returns, along with static
 * engine state. Each test builds its own start with Play.Menu or Play.Match, which reset the
 * runtime and use a new preferences file. The tests cover the menu windows and the saved shadow
 * option, choosing a plan, how a match starts, and pausing.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The menu, starting a match, the match's start and the pause.
    public class StartTests
    {
        [Fact]
        public void MenuSwitchesWindowsStepsBackKeepsTheOptionHighlightsAndQuits()
        {
            var game = Play.Menu();
            Assert.Contains("window Main", game.Run("press options", "key Escape", "show"));
            Assert.Contains("option Shadows Off", game.Run("press options", "press option", "show"));
            Assert.Contains("window Main", game.Run("press back", "show"));
            // Hovering tints the button to 0.80 gray and keeps its text white; leaving restores
            // full white.
            Assert.Contains("button play (0.80,0.80,0.80) text (1.00,1.00,1.00)", game.Run("hover play", "show"));
            Assert.Contains("button play (1.00,1.00,1.00)", game.Run("leave", "show"));

            // The option is kept for the next run.
            game = Example.Program.Start();
            // Program.Start is called without Play.Menu, so the preferences path stays the same
            // and the saved option is read back.
            Assert.Contains("option Shadows Off", game.Run("show"));
            game.Run("press quit");
            Assert.True(Runtime.quit);
        }

        [Fact]
        public void EachPlanStartsAMatchAgainstIt()
        {
            for (int plan = 0; plan < 3; plan++)
            {
                var game = Play.Menu();
                game.Run("press play");
                // The loading window shows in the frame of the click; the match loads at its end.
                Example.Scenes.buttons.First(o => o.name == "plan " + plan).click(null);
                Assert.True(Example.Scenes.canvas.GetChild(1).gameObject.activeSelf);
                Assert.Contains("gold 200", game.Run("wait 0.1", "show"));
                // Info.aiType holds the number of the chosen plan.
                Assert.Equal(plan, Info.aiType);
            }
            // While the match loads the screen holds nothing.
            var random = Play.Menu();
            Assert.Equal("", random.Run("press play", "press random", "show"));
            random.Run("wait 0.1");
            // The random pick falls in the same range, 0 to 2, that the loop above covers.
            Assert.InRange(Info.aiType, 0, 2);
        }

        [Fact]
        public void TheShadowOptionTurnsTheLightsShadowsOff()
        {
            // A default match keeps soft shadows, so the option is the only thing that turns them
            // off.
            Assert.Contains("shadows Soft", Play.Match().Run("show"));
            var game = Play.Menu();
            Assert.Contains("shadows None", game.Run("press options", "press option", "press back", "press play", "press plan 0", "wait 0.1", "show"));
        }

        [Fact]
        public void TheMatchStartsWithBothSidesMapAndFog()
        {
            var game = Play.Match();
            var screen = game.Run("show");
            Assert.Contains("gold 200 wood 50 food 10/10", screen);
            Assert.Contains("0 Castle 8,8 1500/1500", screen);
            Assert.Contains("0 Barracks 8,14 1000/1000", screen);
            Assert.Contains("1 Castle 42,42 1500/1500", screen);
            // Each contender starts with eight army units.
            Assert.All(Info.controller.contender, o => Assert.Equal(8, o.armyUnit.Count));
            Assert.Contains("mines 4 trees 30", screen);
            // The fog is lifted around the player's castle and lies over the computer's.
            Assert.False(Info.fogOfWar.Check(new Vector3(8, 0, 8)));
            Assert.True(Info.fogOfWar.Check(new Vector3(42, 0, 42)));
            // A dead starting unit gives back its food.
            Play.Find(0, "Footman").Health(null, -1000);
            Assert.Contains("food 9/10", game.Run("wait 0.1", "show"));
        }

        [Fact]
        public void EscapePausesHelpPrintsRestartReloadsAndMenuLeaves()
        {
            var game = Play.Match();
            Assert.Contains("paused yes", game.Run("key Escape", "show"));
            // Pausing stops time by setting timeScale to 0.
            Assert.Equal(0, Time.timeScale);
            var output = new System.IO.StringWriter();
            // Console output is redirected so the text that help prints can be checked.
            System.Console.SetOut(output);
            game.Run("press help");
            Assert.StartsWith("https://", output.ToString());
            Assert.Contains("paused no", game.Run("press restart", "wait 0.1", "show"));
            Assert.Equal(1, Time.timeScale);
            // Restart sets timeScale back to 1 and reloads scene number 1.
            Assert.Equal(1, Engine.scene);
            Assert.Contains("window Main", game.Run("key Escape", "press menu", "wait 0.1", "show"));
        }
    }
}
