/*
 * Plays matches through text commands and checks how the army is selected, moved and fought with:
 * group and building selection, marching, following, the camera, attacks and corpses, paths round
 * blocked cells, formation order, target choice, armour, flyer detection, splash damage and
 * alarms. Each test starts from Play.Match, adds units or buildings with the Creation helpers,
 * then drives frames with game.Run commands such as select, click, press, wait and show. It checks
 * either the text that show returns or unit fields read directly.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Select, move and fight.
    public class ArmyTests
    {
        /// <summary>
        /// The groups line that show gives when the whole army is selected, with the Priest group
        /// chosen; tests match it as a prefix of longer text.
        /// </summary>
        const string Army = "groups Priest x1 (chosen), Archer x2, Catapult x1, Footman x3, Gryphon x1\n";

        /// <summary>
        /// Units of a side whose statistic Name matches, in armyUnit order; tests index [0] for the
        /// first.
        /// </summary>
        static Data[] Units(int side, string name)
        {
            return Play.Side(side).armyUnit.Where(o => o.statistic.Name == name).ToArray();
        }

        /// <summary>
        /// Places a unit of the side's race, taken by its index in race.unit, at x, 0, z on the
        /// map.
        /// </summary>
        static Data New(int side, int unit, float x, float z)
        {
            return Creation.UnitNew(Play.Side(side).race.unit[unit], Play.Side(side), new Vector3(x, 0, z));
        }

        [Fact]
        public void DragTwoFingersAllArmyAllBuildingsAClickedBuildingAndAGroupSelect()
        {
            var game = Play.Match();
            // A drag over 12..18 x 12..16 takes in every unit of the army, so the chosen Priest
            // group's capability, Heal Group, is listed.
            Assert.Contains(Army + "capabilities Heal Group\n", game.Run("select 12 12 18 16", "show"));
            // One group image is active for each of the five groups in Army.
            Assert.Equal(5, Example.Scenes.ui.groupImage.Count(o => o.gameObject.activeSelf));
            Assert.Contains("groups Footman x3 (chosen)\n0", game.Run("wait 0.2", "tap2 12.5 12.5 15.5 13.5", "show"));
            Assert.True(Units(0, "Footman")[0].selectionSprite);
            Assert.False(Units(0, "Archer")[0].selectionSprite);
            // A building selection lists its groups like units do, and the capabilities follow the
            // chosen group: Barracks gives Footman, Castle gives Gold Extraction and Fortress.
            Assert.Contains("groups Barracks x1 (chosen), Castle x1\ncapabilities Footman", game.Run("press buildings", "show"));
            Assert.Contains("groups Barracks x1, Castle x1 (chosen)\ncapabilities Gold Extraction, Fortress", game.Run("press group 1", "show"));
            Assert.Contains(Army, game.Run("press army", "show"));
            // A click on a single building selects it alone, as does a tap.
            Assert.Contains("groups Castle x1 (chosen)", game.Run("click 8 8", "show"));
            Assert.Contains("groups Barracks x1 (chosen)", game.Run("wait 0.2", "tap 8 14", "show"));
        }

        [Fact]
        public void ClickingTheGroundMarchesTheSelectionFollowsAUnitAndTheCameraMoves()
        {
            var game = Play.Match();
            // A blocked cell (the gold mine) and a point off the map are refused.
            var screen = game.Run("select 12.5 12.5 15.5 13.5", "click 12 8", "click 70 8", "show");
            // The text before the first line that starts with "1 " holds only side 0's lines, so
            // none of the player's units may be moving.
            Assert.DoesNotContain("moving", screen.Substring(0, screen.IndexOf("\n1 ")));
            screen = game.Run("click 13 5", "wait 6", "show");
            // After 6 seconds the three footmen stand side by side at x 14, 13 and 12 on z 5,
            // still at 120 of 120 health.
            Assert.Contains("0 Footman 14,5 120/120\n0 Footman 13,5 120/120\n0 Footman 12,5 120/120\n", screen);

            var gryphon = Units(0, "Gryphon")[0].movement;
            game.Run("click 17 14");
            // A click on the player's own gryphon sets it as the followed object of every footman,
            // not a point to march to.
            Assert.All(Units(0, "Footman"), o => Assert.Equal(gryphon, o.movement.objectFollow));
            // Each show gives the camera's x and z after the axis or swipe input that comes before
            // it.
            Assert.Contains("camera 32,25", game.Run("axis 1 0 0.2", "show"));
            Assert.Contains("camera 6,0", game.Run("axis -1 -1 5", "show"));
            Assert.Contains("camera 8,1", game.Run("swipe -5 -5", "show"));
        }

        [Fact]
        public void ClickingAnEnemyAttacksItAndItsDeathLeavesACorpseForAWhile()
        {
            var game = Play.Match(computerArmy: false);
            var enemy = New(1, 0, 25, 25);
            game.Run("select 12.5 12.5 15.5 13.5", "click 25 25");
            Assert.All(Units(0, "Footman"), o => Assert.Equal(enemy, o.attack.target));
            game.Run("wait 15");
            // Assert.False on a Unity object holds once it is destroyed, so the enemy footman has
            // died within 15 seconds.
            Assert.False(enemy);
            var corpse = Info.controller.corpse[0];
            Assert.Contains("corpses 1", game.Run("show"));
            game.Run("wait 62");
            Assert.False(corpse);

            // The order to attack ends the attacker's own order before it: an archmage's Blizzard.
            var archmage = Creation.UnitNew(Play.Side(0).race.hero[1], Play.Side(0), new Vector3(40, 0, 10));
            var gryphon = New(1, 4, 40, 12.5f);
            var footman = New(1, 0, 46, 10);
            game.Run("select 39.5 9.5 40.5 10.5", "press capability Blizzard", "click 40 11.5", "wait 0.6");
            // The Blizzard has hit the gryphon once for 30 of its 150 health.
            Assert.Equal(150 - 30, gryphon.health);
            var at = footman.transform.position;
            // Invariant formatting writes the coordinates with a decimal point whatever the
            // culture, so the click command parses them.
            game.Run(FormattableString.Invariant($"click {at.x} {at.z}"), "wait 3");
            // Health still at 120 after 3 more seconds shows that the attack order stopped the
            // Blizzard.
            Assert.Equal(150 - 30, gryphon.health);
        }

        [Fact]
        public void APathGoesRoundBlockedCellsAndABlockedOrOffMapTargetHasNone()
        {
            Play.Match();
            // From north of the woods (2-4 x 16-19) to south of them.
            var from = new Vector2(3, 21);
            Assert.True(Info.grid.PathFind(from.ToVector3(), new Vector3(3, 0, 14)));
            // The path's last point is the target cell itself.
            Assert.Equal(new Vector2(3, 14), Info.grid.path.Last());
            foreach (var to in Info.grid.path)
            {
                // Each leg is sampled every 0.05 of its length, shifted by half a cell to the cell
                // centre, and no sample may land on a blocked cell.
                for (float t = 0; t <= 1; t += 0.05f)
                    Assert.False(Info.grid.GridCheck(Vector3.Lerp(from.ToVector3(), to.ToVector3(), t) + new Vector3(0.5f, 0, 0.5f)));
                from = to;
            }
            // After the loop from is the path's end, 3, 14; a target inside the woods, and one at
            // x 60 off the map, give no path.
            Assert.False(Info.grid.PathFind(from.ToVector3(), new Vector3(3, 0, 17)));
            Assert.False(Info.grid.PathFind(from.ToVector3(), new Vector3(60, 0, 17)));
        }

        [Fact]
        public void EachMarchingUnitGoesRoundBlockedCellsToTheGroupsPath()
        {
            var game = Play.Match();
            // Two footmen on either side of the player's gold mine (cells 12-13 x 8-9).
            var footmen = new[] { New(0, 0, 11, 8), New(0, 0, 14.5f, 8.5f) };
            game.Run("select 10.5 7.5 15 9", "click 3 8 R");
            for (int i = 0; i < 100; i++)
            {
                game.Run("wait 0.1");
                // Every 0.1 seconds for 10 seconds, neither footman's cell may be blocked while it
                // walks round the mine.
                Assert.All(footmen, o => Assert.False(Info.grid.GridCheck(o.transform.position + new Vector3(0.5f, 0, 0.5f))));
            }
            Assert.All(footmen, o => Assert.False(o.movement.move));
            // Both have stopped, near the target x of 3.
            Assert.All(footmen, o => Assert.InRange(o.transform.position.x, 1.5f, 4.5f));
        }

        [Fact]
        public void TheFormationPutsMeleeAndFlyersInFrontRangedBehindAndTheRestLast()
        {
            var game = Play.Match();
            game.Run("press army", "click 20 5 R");
            // Four slots take row 0, at sideways offsets -1.5, -0.5, 0.5 and last 1.5, and rows 1
            // and 2 take two each, one apart, eight slots for the army's eight units.
            var expected = new[] { (0, -1.5f), (0, -0.5f), (0, 0.5f), (1, -0.5f), (1, 0.5f), (2, -0.5f), (2, 0.5f), (0, 1.5f) };
            Assert.Equal(expected.Select(o => new Vector2(o.Item1, o.Item2)), Play.Side(0).formation);
        }

        [Fact]
        public void WithRTheSelectionMarchesOnUnderAttackAndFightsOnArrival()
        {
            var game = Play.Match(computerArmy: false);
            game.Run("select 12.5 12.5 15.5 13.5", "click 30 30 R", "wait 8.5");
            var footmen = Units(0, "Footman");
            // After 8.5 seconds at least one footman has been hurt, yet none has stopped to fight.
            Assert.Contains(footmen, o => o.health < 120);
            Assert.All(footmen, o => Assert.True(o.movement.move && !o.attack.attack));
            game.Run("wait 1.5");
            // Within 1.5 more seconds, on arrival, at least one footman attacks.
            Assert.Contains(footmen, o => o.attack.attack);
        }

        [Fact]
        public void AnAttackerPrefersArmedEnemiesThenTheNearest()
        {
            var game = Play.Match();
            // The unarmed farm is the nearest in range, then the nearer of two enemy archers.
            Creation.BuildingNew(Play.Side(1).race.building[2], Play.Side(1), new Vector3(40, 0, 12));
            var archer = New(0, 1, 40, 15);
            var near = New(1, 1, 43.5f, 15);
            New(1, 1, 44.5f, 15);
            game.Run("wait 1.5");
            // The archer passes over the nearer unarmed farm and over the archer at 44.5, and
            // targets the one at 43.5.
            Assert.Equal(near, archer.attack.target);
        }

        [Fact]
        public void ArmourLowersAllButMagicDamage()
        {
            Play.Match();
            var footman = Units(0, "Footman")[0];
            // 51 damage with false as the third argument leaves 70, 120 - 51 + 1, so armour took
            // off 1 point.
            footman.Health(null, -51, false);
            Assert.Equal(70, footman.health, 3);
            footman.Health(null, -50);
            // The call without that argument takes the full 50, 70 - 50 = 20; the last argument
            // compares to 3 decimal places.
            Assert.Equal(20, footman.health, 3);
        }

        [Fact]
        public void OnlyALayer14DetectorSeesAFlyerAndOthersOrderedOnItFollowIt()
        {
            var game = Play.Match();
            var gryphon = New(1, 4, 14, 18);
            game.Run("wait 0.1");
            foreach (var unit in Play.Side(0).armyUnit)
                Assert.Equal(unit.statistic.Name == "Archer", unit.attack.enemy.Contains(gryphon));
            var at = gryphon.transform.position;
            game.Run("select 12.5 12.5 15.5 13.5", FormattableString.Invariant($"click {at.x} {at.z}"));
            Assert.All(Units(0, "Footman"), o => Assert.Equal(gryphon.movement, o.movement.objectFollow));
        }

        [Fact]
        public void AMissileExplodesOnEveryEnemyAroundItsTarget()
        {
            var game = Play.Match();
            New(0, 3, 10, 40);
            var a = New(1, 0, 10, 45);
            var b = New(1, 0, 11, 45);
            game.Run("wait 1.2");
            // A single missile has hurt both footmen, one metre apart, each below its 120 health.
            Assert.True(a.health < 120 && b.health < 120);
        }

        [Fact]
        public void AnAttackingBuildingShootsEnemiesInItsDetector()
        {
            var game = Play.Match();
            var tower = Creation.BuildingNew(Play.Side(0).race.building[6], Play.Side(0), new Vector3(30, 0, 30));
            game.Run("wait 3");
            // Within 3 seconds the tower, building 6, has chosen an enemy footman and hurt it.
            Assert.Contains(tower.attack.target, Units(1, "Footman"));
            Assert.True(tower.attack.target.health < 120);
        }

        [Fact]
        public void AHitIdleUnitAlarmsItsIdleNeighbours()
        {
            Play.Match();
            // One 5-point hit on a single idle archer sets every unit of side 0 moving.
            Units(0, "Archer")[0].Health(Units(1, "Footman")[0], -5, false);
            Assert.All(Play.Side(0).armyUnit, o => Assert.True(o.movement.move));
        }
    }
}
