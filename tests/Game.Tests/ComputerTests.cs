using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The computer plays its plan; then the plan's targets over time, the production tree's
    // order and requirements, and what a building site lost while it rises gives back.
    public class ComputerTests
    {
        static AI_Economy Economy => Play.Side(1).ai.economy;

        static (int food, int gold, int wood, int army) Targets()
        {
            return (Economy.foodLimitTarget, Economy.goldExtractionTarget, Economy.woodExtractionTarget, Play.Side(1).ai.army.foodTarget);
        }

        /// <summary>The computer's buildings in the order it placed them, but for those named.</summary>
        static string[] Placed(params string[] skip)
        {
            return Play.Side(1).armyBuilding.Skip(1).Select(o => o.statistic.Name).Where(o => !skip.Contains(o)).ToArray();
        }

        /// <summary>A match against the plan in which the computer never lacks gold or wood.</summary>
        static Example.Commands Rich(int plan)
        {
            var game = Play.Match(plan);
            Play.Side(1).resources = new Price(100000, 100000);
            return game;
        }

        [Fact]
        public void EachPlanBuildsGathersAndResearchesAgainstAnIdlePlayerAndTakesItsBase()
        {
            var game = Play.Match(0);
            var screen = game.Run("wait 310", "show");
            // Plan 0's first towers, sawmills up to its wood target and, once two Gold Extractions
            // fill its castle, a second castle at the free mine.
            foreach (var building in new[] { "Castle 42,42", "Guard Tower 36,40", "Tower 40,36", "Sawmill 43,26", "Sawmill 46,36", "Castle 21,40" })
                Assert.Contains("1 " + building, screen);
            Assert.Equal(3, Play.Find(1, "Castle").collecting.level);
            Assert.True(Play.Side(1).resources.wood > 100);
            // Its army target comes once its tree stands; the army it trains then takes the player's
            // base.
            Assert.DoesNotContain("\n0 ", game.Run("wait 590", "show"));
            for (int plan = 1; plan < 3; plan++)
            {
                game = Play.Match(plan);
                Assert.Contains("1 Castle 42,42", game.Run("wait 300", "show"));
                Assert.True(Play.Side(1).armyBuilding.Count(o => o) > 1);
                // The army it trains then takes the player's base.
                Assert.DoesNotContain("\n0 ", game.Run("wait 300", "show"));
            }
        }

        [Fact]
        public async Task TheArmyMarchesOnTheFreeCellNearestAnEnemyMineOnAnySideOfIt()
        {
            Play.Match();
            // The row of the player's mine (12,8) blocked from the mine to the map's edge.
            for (int x = 12; x < Grid.width; x++) Info.map.grid[x, 8] = true;
            var position = Task.Run(() => Play.Side(1).ai.army.AttackPosition());
            Assert.Same(position, await Task.WhenAny(position, Task.Delay(5000)));
            Assert.Equal(new Vector3(11, 0, 8), await position);
        }

        [Fact]
        public void ThePlansTargetsRiseWithTheItemsOfItsTreeAndFarmsFollowTheFoodTarget()
        {
            // Plan 1: gold 3 from the start, 6 after one item of the tree and 12 after four; wood
            // 0, 3, 4; food 40 after four items and 80 after five; the army marches 2 below it.
            var game = Rich(1);
            Assert.Equal((0, 3, 0, -2), Targets());
            game.Run("wait 0.25");
            Assert.Equal((0, 6, 3, -2), Targets());
            game.Run("wait 1.25");
            Assert.Equal(new[] { "Barracks", "Blacksmith", "Barracks", "Workshop" }, Placed("Sawmill", "Farm"));
            Assert.Equal((40, 12, 4, 38), Targets());
            // Farms and sawmills are no items of the tree; three farms bring the castle's 10 to the
            // food target before the fifth item, a Guard Tower, which first places a Tower.
            game.Run("wait 1");
            Assert.Equal(new[] { "Barracks", "Blacksmith", "Barracks", "Workshop", "Farm", "Farm", "Farm", "Tower" }, Placed("Sawmill"));
            Assert.Equal((80, 12, 4, 78), Targets());
        }

        [Fact]
        public void TheTreeIsBuiltInOrderAndAModernisationAsksForItsMakerFirst()
        {
            var game = Rich(2);
            Building Named(string name) => Play.Side(1).race.building.First(o => o.Name == name);
            // No Tower stands: the Guard Tower asks for one; the castle stands: the Fortress asks for
            // nothing; a building that is no modernisation asks for nothing.
            Assert.Same(Named("Tower"), Named("Guard Tower").EconomyNecessary(Economy));
            Assert.Null(Named("Fortress").EconomyNecessary(Economy));
            Assert.Null(Named("Workshop").EconomyNecessary(Economy));

            // Plan 2: Barracks, Barracks, Blacksmith, Tower, Barracks, Guard Tower, Guard Tower. Each
            // Guard Tower places a Tower in its turn while none stands idle, and the tree goes on.
            game.Run("wait 3");
            Assert.Equal(new[] { "Barracks", "Barracks", "Blacksmith", "Tower", "Barracks" }, Placed("Sawmill", "Farm"));
            game.Run("wait 10");
            Assert.Equal(3, Placed().Count(o => o == "Tower"));
            // The first Tower stands at 20 s and turns into a Guard Tower.
            Assert.Contains("modernising", game.Run("wait 12", "show"));
            Assert.Contains("1 Guard Tower", game.Run("wait 20", "show"));
            Assert.Equal(2, Placed().Count(o => o == "Tower"));
        }

        [Fact]
        public void ACastleSiteLostWhileItRisesGivesItsSpotBackToItsMineOnce()
        {
            var game = Rich(1);
            game.Run("wait 72");
            // Its castle's extraction is full: it raises a second castle at the free mine's one spot.
            var site = Play.Side(1).armyBuilding.Last(o => o.statistic.Name == "Castle");
            Assert.True(site.undetectable);
            var mine = Info.map.goldMine.First(o => o.position == new Vector2(25, 40));
            Assert.Empty(Info.map.aiGoldMine[mine]);
            int spots = Info.map.aiBuilding.Count;
            // Lost in the frame, it is gone at the frame's end; the spot comes back to the mine once.
            site.HealthState(-5000);
            game.Run("wait 0.02");
            Assert.Equal(new[] { new Vector2(21, 40) }, Info.map.aiGoldMine[mine]);
            Assert.Equal(spots, Info.map.aiBuilding.Count);
            Assert.Contains("1 Castle 21,40", game.Run("wait 1", "show"));
        }

        [Fact]
        public void AGoldExtractionDoneWhileTheCastleGathersLeavesOnlyItsOwnLevelOnceTheMineIsSpent()
        {
            var game = Play.Match(0);
            var castle = Play.Find(1, "Castle");
            var extraction = typeof(AI_Economy).GetField("goldExtraction", BindingFlags.NonPublic | BindingFlags.Instance);
            int before = (int)extraction.GetValue(Economy);
            castle.collecting.GetGoldMine().value = 1;
            Play.Side(1).race.amelioration[0].Finish(castle);
            // The spent mine takes back the level 1 its gathering counted; the research's 1 stays.
            game.Run("wait 3");
            Assert.False(castle.collecting.HaveResource());
            Assert.Equal(before, (int)extraction.GetValue(Economy));
        }
    }
}
