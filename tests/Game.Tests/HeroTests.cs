using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Heroes, their levels and every spell, cast through the capability icons.
    public class HeroTests
    {
        // A unit made as training makes it.
        static Data Spawn(int side, string name, float x, float z)
        {
            var race = Play.Side(side).race;
            return Creation.UnitNew(race.unit.Concat(race.hero).First(o => o.Name == name), Play.Side(side), new Vector3(x, 0, z));
        }

        static void Kill(Data killer, float x, float z)
        {
            Spawn(1, "Footman", x, z).Health(killer, -1000);
        }

        static HeroStat Stat(Data hero)
        {
            return hero.wizard.spellcaster.heroStat;
        }

        // Levels as kills would raise them.
        static void Level(Data hero, int levels)
        {
            for (int i = 0; i < levels; i++) Stat(hero).LevelNew();
        }

        static string Cell(Data data)
        {
            var p = data.transform.position;
            return FormattableString.Invariant($"{p.x} {p.z}");
        }

        static string Select(Commands game, Data data)
        {
            var p = data.transform.position;
            return game.Run(FormattableString.Invariant($"select {p.x - 0.3f} {p.z - 0.3f} {p.x + 0.3f} {p.z + 0.3f}"), "show");
        }

        [Fact]
        public void AHeroIsTrainedLevelsUpAndCastsItsSpells()
        {
            var game = Play.Match();
            Play.Farm();
            // The first hero costs 150 gold (given back when cancelled) and comes in 10 s.
            Assert.Contains("gold 50 ", game.Run("click 8 14", "press capability Paladin", "show"));
            Assert.Contains("gold 200 ", game.Run("press training 0", "show"));
            game.Run("press capability Paladin", "wait 10.1");
            var hero = Play.Find(0, "Paladin");
            Assert.Contains("capabilities Holy Shield\n", Select(game, hero));
            game.Run("press capability Holy Shield");
            Assert.True(hero.immortality);

            // Six kills near it: level 2, more health, and the next spell, which heals it.
            for (int i = 0; i < 6; i++) Kill(hero, 8, 5);
            Assert.Equal(2, Stat(hero).level);
            Assert.Contains("capabilities Holy Shield, Purified Light\n", Select(game, hero));
            hero.HealthState(-100);
            game.Run("press capability Purified Light", "click " + Cell(hero));
            Assert.Equal(336 - 100 + 90, hero.health);
        }

        [Fact]
        public void KillsNearAHeroRaiseItsLevelAndASuccessorTakesItsStatsBack()
        {
            var game = Play.Match();
            var hero = Spawn(0, "Archmage", 5, 40);
            var stat = Stat(hero);
            Kill(hero, 30, 40);
            Assert.Equal(0, stat.exp);
            for (int i = 0; i < 6; i++) Kill(hero, 6, 40);
            Assert.Equal(2, stat.level);
            Assert.Equal(new[] { 1, 1, 0, 0 }, stat.spellLevel);
            Assert.Equal(220 + 26, hero.HealthMax());

            // One of each kind at a time; the next one costs the full price and is the same hero.
            var barracks = Play.Find(0, "Barracks");
            Assert.False(hero.statistic.Check(barracks));
            hero.Health(null, -1000);
            game.Run("wait 0.1");
            Kill(Play.Find(0, "Footman"), 5, 40);
            Assert.Equal(30, stat.exp);
            Assert.True(hero.statistic.Check(barracks));
            Assert.Equal(500, hero.statistic.GetBuildingInfo(Play.Side(0)).gold);
            var successor = Spawn(0, "Archmage", 5, 40);
            Assert.Same(stat, Stat(successor));
            Assert.Equal(246, successor.HealthMax());
        }

        [Fact]
        public void ASpellsValueGrowsWithItsLevelAndManaAndCooldownGateTheCast()
        {
            var game = Play.Match();
            var hero = Spawn(0, "Paladin", 5, 40);
            Level(hero, 1);
            Select(game, hero);
            hero.HealthState(-200);
            game.Run("press capability Purified Light", "click " + Cell(hero));
            Assert.Equal(336 - 200 + 90, hero.health);
            Assert.Equal(80, hero.wizard.mana);
            Assert.Contains("message Ability isn't ready", game.Run("press capability Purified Light", "show"));

            // After the cooldown, a second level of the spell heals 30 more.
            Level(hero, 3);
            game.Run("wait 6");
            hero.health = 100;
            game.Run("press capability Purified Light", "click " + Cell(hero));
            Assert.Equal(100 + 120, hero.health);
            hero.wizard.mana = 10;
            Assert.Contains("message Not enough mana", game.Run("press capability Holy Shield", "show"));
        }

        [Fact]
        public void ImmortalityAndSlowStartAndEndWithTheirTime()
        {
            var game = Play.Match(computerArmy: false);
            var paladin = Spawn(0, "Paladin", 5, 40);
            Select(game, paladin);
            game.Run("press capability Holy Shield");
            paladin.Health(null, -50);
            Assert.Equal(300, paladin.health);
            game.Run("wait 3.9");
            Assert.True(paladin.immortality);
            game.Run("wait 0.2");
            Assert.False(paladin.immortality);

            // Divine Protection: the allies within 8, after 3.3 s, for 4 + 1 s.
            var archmage = Spawn(0, "Archmage", 8, 40);
            Level(archmage, 6);
            Select(game, archmage);
            game.Run("press capability Divine Protection", "wait 3.2");
            Assert.False(paladin.immortality);
            game.Run("wait 0.2");
            Assert.True(paladin.immortality && archmage.immortality);
            game.Run("wait 5");
            Assert.False(paladin.immortality || archmage.immortality);

            // The wall slows the attack of an enemy in it by 0.3 + 0.05 until it ends (neither side
            // can hurt the other, so the enemy stays).
            var pyromancer = Spawn(0, "Pyromancer", 5, 22);
            var enemy = Spawn(1, "Footman", 5, 25);
            pyromancer.ImmortalityEnable();
            enemy.ImmortalityEnable();
            Level(pyromancer, 6);
            Select(game, pyromancer);
            game.Run("press capability Wall Of Cold Fire", "click 5 25", "wait 0.1");
            Assert.Equal(0.65f, enemy.attack.speedMultiplier, 3);
            game.Run("wait 5.8");
            Assert.Equal(0.65f, enemy.attack.speedMultiplier, 3);
            game.Run("wait 0.2");
            Assert.Equal(1, enemy.attack.speedMultiplier, 3);
        }

        [Fact]
        public void DamageSpellsHitTheEnemiesInTheirReach()
        {
            var game = Play.Match(computerArmy: false);
            // Blizzard: three waves of 20 + 10 on the enemies within 3 of the point. The targets fly,
            // out of the caster's own attack, and the casters are immortal, so nothing else fights.
            var archmage = Spawn(0, "Archmage", 40, 10);
            archmage.ImmortalityEnable();
            var near = Spawn(1, "Gryphon", 40, 12.5f);
            var far = Spawn(1, "Gryphon", 40, 23);
            Select(game, archmage);
            game.Run("press capability Blizzard", "click 40 11.5", "wait 3");
            Assert.Equal(150 - 90, near.health);
            Assert.Equal(150, far.health);

            // Purifying Fire on an ally: 10 + 5 a second to the enemies beside it, for 5 s.
            var pyromancer = Spawn(0, "Pyromancer", 5, 22);
            pyromancer.ImmortalityEnable();
            Level(pyromancer, 2);
            var ally = Spawn(0, "Gryphon", 5, 25);
            var enemy = Spawn(1, "Gryphon", 6.5f, 25);
            Select(game, pyromancer);
            game.Run("press capability Purifying Fire", "click " + Cell(ally), "wait 1.1");
            Assert.Equal(150 - 15, enemy.health);
            game.Run("wait 5");
            Assert.Equal(150 - 5 * 15, enemy.health);

            // Dark Flames: for 10 s the Blue Fireball (40 + 20) also explodes with the same damage.
            var first = Spawn(1, "Footman", 5, 34);
            var second = Spawn(1, "Footman", 6.5f, 34);
            game.Run("press capability Dark Flames", "press capability Blue Fireball", "click 5 25", "wait 1.5");
            Assert.False(first);
            Assert.Equal(120 - 60, second.health);

            // Heavenly Justice: the next 3 blows hit 20 + 10 harder (level 3 adds 2 * 12% to 16).
            var paladin = Spawn(0, "Paladin", 30, 10);
            Level(paladin, 2);
            var victim = Spawn(1, "Footman", 30, 11.5f);
            Select(game, paladin);
            game.Run("press capability Heavenly Justice");
            while (victim.health == 120) game.Run("wait 0.02");
            Assert.Equal(120 - (16 * 1.24f + 30) * 100 / 102, victim.health, 3);
        }

        [Fact]
        public void ResurrectionRaisesOwnBodiesAndTheSummonLeavesAfterItsTime()
        {
            var game = Play.Match(computerArmy: false);
            // Resurrection: up to 2 + 1 own bodies within 6 rise again.
            var paladin = Spawn(0, "Paladin", 14, 11);
            Level(paladin, 6);
            Select(game, paladin);
            Assert.Contains("message Lack of ally dead bodies", game.Run("press capability Resurrection", "show"));
            var fallen = Play.Side(0).armyUnit.Where(o => o.statistic.Name == "Footman").ToList();
            fallen.Add(Play.Find(0, "Archer"));
            fallen.ForEach(o => o.Health(null, -1000));
            game.Run("wait 1.1", "press capability Resurrection");
            Assert.Single(Info.controller.corpse);
            Assert.Equal(9 - 4 + 3, Play.Side(0).armyUnit.Count);

            // Water Elemental: 0.1 + 0.1 stronger, gone after 30 s. Power Of Knowlegde, learned at
            // level 3, acts by itself: 1 + 0.5 + 0.5 mana a second.
            var archmage = Spawn(0, "Archmage", 5, 40);
            Level(archmage, 2);
            Select(game, archmage);
            game.Run("press capability Power Of Knowlegde", "press capability Water Elemental", "click 5 42", "wait 0.1");
            var summon = Play.Find(0, "Water Elemental");
            Assert.Equal(240, summon.HealthMax());
            Assert.Equal(50, archmage.wizard.mana);
            game.Run("wait 10");
            Assert.InRange(archmage.wizard.mana, 50 + 9 * 2, 50 + 10 * 2);
            game.Run("wait 19.8");
            Assert.True(summon);
            game.Run("wait 0.2");
            Assert.False(summon);
        }

        [Fact]
        public void TheChecksAnswerAndTheCasterWalksIntoRangeFirst()
        {
            var game = Play.Match(computerArmy: false);
            var pyromancer = Spawn(0, "Pyromancer", 5, 22);
            var paladin = Spawn(0, "Paladin", 5, 24);
            var enemy = Spawn(1, "Gryphon", 5, 27);
            Level(pyromancer, 2);
            Level(paladin, 1);
            Select(game, pyromancer);
            Assert.Contains("message Can't cast on himself", game.Run("press capability Purifying Fire", "click " + Cell(pyromancer), "show"));
            Assert.Contains("message Can't cast on enemy unit", game.Run("press capability Purifying Fire", "click " + Cell(enemy), "show"));
            Select(game, paladin);
            // Out of reach, the paladin first comes near the enemy.
            Assert.Contains("message Wrong team", game.Run("press capability Purified Light", "click " + Cell(enemy), "wait 0.5", "show"));
            Assert.Equal(100, paladin.wizard.mana);

            // The priest walks to the point it is sent to, then heals the allies within 4 of it by 40.
            var priest = Play.Find(0, "Priest");
            var footman = Play.Find(0, "Footman");
            footman.health = 50;
            Select(game, priest);
            game.Run("press capability Heal Group", "click 13 10", "wait 0.1");
            Assert.Equal(50, footman.health);
            game.Run("wait 1");
            Assert.Equal(90, footman.health);
            Assert.InRange(Vector3.Distance(priest.transform.position, new Vector3(13, 0, 10)), 3, 3.4f);

            // Beyond its attack range but within the spell's range, the paladin casts where it stands.
            var at = paladin.transform.position;
            var wounded = Spawn(0, "Footman", at.x, at.z - paladin.statistic.attackRange - paladin.statistic.size / 2);
            wounded.health = 20;
            Select(game, paladin);
            game.Run("press capability Purified Light", "click " + Cell(wounded));
            Assert.Equal(20 + 90, wounded.health);
            Assert.Equal(at, paladin.transform.position);
        }
    }
}
