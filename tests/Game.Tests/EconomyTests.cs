/*
 * Drives a player's match through text commands in game.Run and checks the "show" screen text and
 * the sides' state. Each test starts its own match with Play.Match, and some first set resources
 * or map values directly. The timed checks depend on "wait" moving the game clock, so their times
 * follow from build, collection and training durations. Costs can be traced from the starting 200
 * gold and 50 wood.
 */
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Game.Tests
{
    // Build, gather, train, rally point, research and modernise; then the price, the
    // requirement checks and the production queue they rest on.
    public class EconomyTests
    {
        [Fact]
        public void BuildShowsThePreviewRefusesBadPlacesRefundsAndRaisesAFarm()
        {
            var game = Play.Match(computerArmy: false);
            Assert.Contains("capabilities Castle, Sawmill, Farm, Barracks", game.Run("press build", "show"));
            // Over the castle four of the farm's nine tiles are red.
            Assert.Contains("preview Farm 9,9 red 4/9", game.Run("press capability Farm", "click 9 9", "show"));
            Assert.Contains("message Can't build here", game.Run("press apply", "show"));
            // Cancel shows the 200 gold and 50 wood from before the farm was chosen, so the
            // refused placement charged nothing.
            Assert.Contains("gold 200 wood 50", game.Run("press cancel", "show"));

            var screen = game.Run("press build", "press capability Farm", "click 12 4", "press apply", "show");
            // The farm takes 80 gold and 20 wood: 200 - 80 = 120 and 50 - 20 = 30.
            Assert.Contains("gold 120 wood 30", screen);
            // A new site starts at 2 of its 400 health and is marked as building.
            Assert.Contains("0 Farm 12,4 2/400 building", screen);
            // With 120 gold left, the message comes as soon as the Barracks is chosen, before any
            // cell is clicked.
            Assert.Contains("message Not enough gold", game.Run("press build", "press capability Barracks", "show"));
            screen = game.Run("wait 15.5", "show");
            Assert.Contains("food 10/20", screen);
            Assert.Contains("0 Farm 12,4 400/400\n", screen);
            // The messages have faded out.
            Assert.DoesNotContain("message", screen);
            // A finished building's name goes into complited, the list the requirement checks
            // read.
            Assert.Contains("Farm", Play.Side(0).complited);
        }

        [Fact]
        public void TheCastleBringsGoldTheSawmillWoodAndSpentOnesAreRemoved()
        {
            var game = Play.Match();
            Info.map.goldMine[0].value = 2;
            foreach (var tree in Info.map.tree) tree.value = 1;
            game.Run("press build", "press capability Sawmill", "click 6 18", "press apply");
            // Two collections of 5 gold, three seconds apart, spend the mine; no other is in range.
            var screen = game.Run("wait 6.1", "show");
            // 200 gold, minus the sawmill's 120 (wood stays 50), plus two collections of 5 gives
            // 90.
            Assert.Contains("gold 90 wood 50", screen);
            Assert.Contains("mines 3", screen);
            Assert.False(Info.grid.GridCheck(new Vector3(13, 0, 9)));
            Assert.Equal("Castle", Info.map.collectingQueue.Single().statistic.Name);
            // The sawmill stands at 20 s and takes a tree every three seconds.
            screen = game.Run("wait 20", "show");
            // By 26.1 s the sawmill has made two takes, at 23 and 26 s. Each removes one tree of
            // value 1 and adds 5 wood, which gives 60 wood and 28 trees.
            Assert.Contains("gold 90 wood 60", screen);
            Assert.Contains("trees 28", screen);
            Assert.False(Info.grid.GridCheck(new Vector3(4, 0, 18)));
        }

        [Fact]
        public void TrainingQueuesUnitsAndAHeroCancelRefundsAndTheUnitAppears()
        {
            var game = Play.Match(computerArmy: false);
            Play.Farm();
            // The Paladin's 150 gold leaves 50, too little for a Footman. The hero holds 5 food,
            // so the count goes from 10 to 15.
            var screen = game.Run("click 8 14", "press capability Paladin", "press capability Footman", "show");
            Assert.Contains("gold 50 wood 50 food 15/20\nmessage Not enough gold", screen);
            Assert.Contains("capabilities Footman, Archer, Priest\ntraining Paladin belt 3", screen);
            // The first hero is given back at the 150 gold it cost.
            Assert.Contains("gold 200 wood 50 food 10/20", game.Run("press training 0", "show"));

            // Two Footmen at 60 gold and an Archer at 45 gold and 20 wood: 200 - 165 = 35, 50 - 20
            // = 30, and each unit adds 1 food, 10 + 3 = 13.
            screen = game.Run("press capability Footman", "press capability Footman", "press capability Archer", "wait 5", "show");
            Assert.Contains("gold 35 wood 30 food 13/20", screen);
            Assert.Contains("training Footman, Footman, Archer belt 3", screen);
            Assert.Equal(3, Scenes.ui.trainingImage.Count(o => o.gameObject.activeSelf));
            // Cancelling slot 1, the second Footman, gives back its 60 gold and 1 food: 35 + 60 =
            // 95, 13 - 1 = 12.
            Assert.Contains("gold 95 wood 30 food 12/20", game.Run("press training 1", "show"));
            Assert.Contains("training Archer belt", game.Run("wait 5.1", "show"));
            Assert.Equal(9, Play.Side(0).armyUnit.Count);
        }

        [Fact]
        public void TheRallyPointSendsNewUnitsToAPointOrAfterAnOwnUnit()
        {
            var game = Play.Match(computerArmy: false);
            Play.Farm();
            game.Run("press buildings", "click 10 20", "press capability Footman");
            Assert.Contains("0 Footman 10,20 120/120\n", game.Run("wait 15", "show"));

            var followed = Play.Find(0, "Footman").movement;
            // A click on an own unit in rally point mode makes the waypoint follow that unit's
            // movement instead of a fixed point.
            game.Run("press buildings", "click 13 13");
            Assert.Same(followed, Play.Side(0).waypoint.movement);
            // R leaves the rally point mode without setting a point.
            game.Run("press buildings", "click 20 20 R", "click 8 14");
            Assert.False(Scenes.player.capabilityUse);
            Assert.Same(followed, Play.Side(0).waypoint.movement);
        }

        [Fact]
        public void ResearchImprovesOnceGoldExtractionRaisesTheYieldAndFortressKeepsQueueAndHealth()
        {
            var game = Play.Match(computerArmy: false);
            Play.Side(0).resources = new Price(2000, 2000);
            Play.Find(0, "Castle").HealthState(-100);
            game.Run("click 8 8", "press capability Fortress", "press capability Gold Extraction");
            // 25.5 s is enough for the Blacksmith to stand before its research is ordered.
            game.Run("press build", "press capability Blacksmith", "click 12 4", "press apply", "wait 25.5");
            game.Run("click 12 4", "press capability Armor Lv1", "press capability Damage Lv1");
            // An improvement already queued can't be ordered a second time.
            Assert.Contains("bad command", game.Run("press capability Armor Lv1"));

            var screen = game.Run("wait 5", "show");
            Assert.Contains("0 Fortress 8,8 2400/2500\n", screen);
            var fortress = Play.Find(0, "Fortress");
            // Gold Extraction, queued behind the Fortress, is still in the queue once the
            // modernisation ends.
            Assert.Equal("Gold Extraction", fortress.fabrication.queue.Single().GetInformation().Name);

            var footman = Play.Find(0, "Footman");
            game.Run("wait 35");
            Assert.Equal(2, fortress.collecting.level);
            Assert.Equal(14, footman.Armor());
            Assert.Equal(11.4f, footman.attack.Damage(), 3);
            Assert.Contains("capabilities Armor Lv2, Damage Lv2", game.Run("click 12 4", "show"));
        }

        [Fact]
        public void APurchaseTakesThePriceOrNamesWhatIsLackingAndTakesNothing()
        {
            var game = Play.Match();
            var side = Play.Side(0);
            side.resources = new Price(100, 10, 2);
            // Each failed check names the resource that is lacking. Food fails when used plus
            // asked goes past the limit: 2 + 9 = 11 > 10.
            Assert.False(side.PurchaseAvailability(new Price(150, 0)));
            Assert.Contains("message Not enough gold", game.Run("show"));
            Assert.False(side.PurchaseAvailability(new Price(50, 20)));
            Assert.Contains("message Not enough wood", game.Run("show"));
            Assert.False(side.PurchaseAvailability(new Price(50, 10, 9)));
            Assert.Contains("message Not enough food", game.Run("show"));
            Assert.Equal((100, 10, 2), (side.resources.gold, side.resources.wood, side.resources.food));

            // 100 - 50 = 50 gold, 10 - 10 = 0 wood, and food used becomes 2 + 8 = 10 of 10.
            Assert.True(side.PurchaseAvailability(new Price(50, 10, 8)));
            Assert.Contains("gold 50 wood 0 food 10/10", game.Run("show"));
            // Pay with a factor of 2 takes 20 gold and adds 2 food, and RePay gives back 50 gold,
            // 10 wood and 8 food: 50 - 20 + 50 = 80, 0 + 10 = 10, 10 + 2 - 8 = 4.
            side.resources.Pay(new Price(10, 0, 1), 2);
            side.resources.RePay(new Price(50, 10, 8));
            Assert.Equal((80, 10, 4), (side.resources.gold, side.resources.wood, side.resources.food));
        }

        [Fact]
        public void RequirementsImprovementsAmeliorationsAndHeroesAreOfferedOnlyWhenAllowed()
        {
            Play.Match();
            var side = Play.Side(0);
            var castle = Play.Find(0, "Castle");
            var race = side.race;
            var workshop = race.building.First(o => o.Name == "Workshop");
            var armor2 = race.improvement.First(o => o.Name == "Armor Lv2");
            Assert.False(workshop.Check(side));
            Assert.False(armor2.Check(castle));
            // The Workshop needs the Blacksmith, and Armor Lv2 needs Armor Lv1. Adding the names
            // to complited is enough to pass both checks.
            side.complited.AddRange(new[] { "Blacksmith", "Armor Lv1" });
            Assert.True(workshop.Check(side));
            Assert.True(armor2.Check(castle));
            // A name in uncomplited blocks the check even when its requirement is met.
            side.uncomplited.Add("Armor Lv2");
            Assert.False(armor2.Check(castle));

            var extraction = race.amelioration[0];
            Assert.True(extraction.Check(castle));
            // Once the building's ameliorationAmount reaches the amelioration's limit, it is no
            // longer offered.
            castle.fabrication.ameliorationAmount = extraction.limit;
            Assert.False(extraction.Check(castle));

            Assert.True(race.hero[1].Check(castle));
            // While hero[0] is in production, hero[1] is no longer offered at the castle.
            side.HeroProduction(race.hero[0], 1);
            Assert.False(race.hero[1].Check(castle));
        }

        [Fact]
        public void TheQueueRefundsACancelStartsTheNextAnewAndRefusesPastItsLimit()
        {
            var game = Play.Match(computerArmy: false);
            var side = Play.Side(0);
            side.resources = new Price(1000, 0);
            game.Run("click 8 14");
            // Ten presses queue nine Footmen. The tenth is refused past the limit and charges
            // nothing: 1000 - 9 * 60 = 460.
            for (int i = 0; i < 10; i++) game.Run("press capability Footman");
            var barracks = Play.Find(0, "Barracks").fabrication;
            Assert.Equal(9, barracks.queue.Count);
            Assert.Equal(1000 - 9 * 60, side.resources.gold);

            game.Run("wait 5");
            int gold = side.resources.gold;
            // Slot 0 is the Footman already in training. Cancelling it still returns the full 60
            // gold, and the next one starts from zero.
            game.Run("press training 0");
            Assert.Equal(8, barracks.queue.Count);
            Assert.Equal(gold + 60, side.resources.gold);
            // The next footman starts from the cancel: none is out after five more seconds, one after ten.
            game.Run("wait 5");
            Assert.Equal(8, side.armyUnit.Count);
            game.Run("wait 5.1");
            Assert.Equal(9, side.armyUnit.Count);
            Assert.Equal(7, barracks.queue.Count);
        }
    }
}
