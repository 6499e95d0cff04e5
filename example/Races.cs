/*
 * The race and the prefabs of the match scene, as the project's assets would hold them: every
 * building, unit, hero, ability, amelioration and improvement with its inspector values, and the
 * prefabs they instantiate. Art is a blank placeholder.
 */
using System.Reflection;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Builds in code the prefabs and the Race that the match scene reads. Every root object passes
    /// through Prefab, and private inspector fields are set through Serialized.
    /// </summary>
    public static class Races
    {
        public static GameObject Prefab(GameObject gameObject)
        {
            // Registers the object with the runtime and returns the same object, so calls nest as
            // Prefab(Scenes.New(name)).
            Runtime.MakePrefab(gameObject);
            return gameObject;
        }

        /// <summary>Sets a private [SerializeField] field, as the scene file's values would.</summary>
        public static void Serialized(object target, string field, object value)
        {
            // Looks the field up by its exact name, public or not. A wrong name makes GetField
            // return null, so SetValue throws NullReferenceException. A value of the wrong type
            // throws ArgumentException.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        }

        static GameObject Model(GameObject parent, string name = "Model")
        {
            // The child takes the parent's layer and carries the Renderer. Its name is "Model"
            // unless another is given.
            var model = Scenes.New(name, parent.transform, parent.layer);
            model.AddComponent<Renderer>();
            return model;
        }

        public static GameObject Sprite(string name)
        {
            var sprite = Prefab(Scenes.New(name));
            sprite.AddComponent<SpriteRenderer>().sprite = new Sprite();
            return sprite;
        }

        public static GameObject HealthBar()
        {
            var bar = Prefab(Scenes.New("HealthBar"));
            // The sprite sits on a child named Bar, not on the prefab's root.
            Scenes.New("Bar", bar.transform).AddComponent<SpriteRenderer>().sprite = new Sprite();
            return bar;
        }

        public static GameObject Corpse()
        {
            var body = Prefab(Scenes.New("Corpse"));
            // The Corpse component is handed the Renderer of its own Model child.
            body.AddComponent<Corpse>().renderer = Model(body).GetComponent<Renderer>();
            return body;
        }

        public static GameObject BuildingTester()
        {
            var board = Prefab(Scenes.New("BuildingTester"));
            // Turning 90° about x lays the child tile's sprite from the XY plane onto the XZ
            // ground plane.
            board.transform.rotation = Quaternion.Euler(90, 0, 0);
            Scenes.New("Tile", board.transform).AddComponent<SpriteRenderer>().sprite = new Sprite();
            return board;
        }

        /// <summary>
        /// Wires the computer's parts on one object in both directions: the Contender knows its
        /// AbilitiesMethod and AI, each of those points back to the Contender, and the AI's army
        /// and economy parts each point back to the AI. The team is fixed at 1.
        /// </summary>
        public static GameObject ComputerContender()
        {
            var gameObject = Prefab(Scenes.New("Computer"));
            var contender = gameObject.AddComponent<Contender>();
            var abilitiesMethod = gameObject.AddComponent<AbilitiesMethod>();
            var ai = gameObject.AddComponent<AI>();
            contender.team = 1;
            contender.abilitiesMethod = abilitiesMethod;
            contender.ai = ai;
            abilitiesMethod.contender = contender;
            ai.contender = contender;
            ai.army = gameObject.AddComponent<AI_Army>();
            ai.army.ai = ai;
            ai.economy = gameObject.AddComponent<AI_Economy>();
            ai.economy.ai = ai;
            return gameObject;
        }

        static GameObject Particle(string name, float duration = 1f)
        {
            var gameObject = Prefab(Scenes.New(name));
            var particle = gameObject.AddComponent<ParticleSystem>();
            // Duration defaults to 1 s, and each particle lives 0.5 s.
            particle.duration = duration;
            particle.startLifetime = 0.5f;
            return gameObject;
        }

        /// <summary>
        /// Links Data and Attack to each other. Buildings pass a null movement, and speedMultiplier
        /// starts at 1.
        /// </summary>
        static Attack Attack(GameObject gameObject, Data data, Movement movement)
        {
            var attack = gameObject.AddComponent<Attack>();
            attack.data = data;
            attack.movement = movement;
            attack.speedMultiplier = 1;
            data.attack = attack;
            return attack;
        }

        static void Detector(GameObject gameObject, Attack attack, int layer)
        {
            // The child is named Detektor and sits on the given layer. Its trigger capsule is 2
            // high and centred 1 up, so it spans from the ground to height 2. Its Sensor reports
            // to the given Attack.
            var detector = Scenes.New("Detektor", gameObject.transform, layer);
            var collider = detector.AddComponent<CapsuleCollider>();
            collider.isTrigger = true;
            collider.height = 2;
            collider.center = Vector3.up;
            detector.AddComponent<Sensor>().attack = attack;
        }

        /// <summary>
        /// A building on the Building layer. Its capsule spans heights 0 to 3, and its model is
        /// scaled to the collider's diameter, so radius 1.5 gives a 3x3x3 model. collecting only
        /// decides whether a Collecting component exists; the number itself goes on the statistic.
        /// detector is a layer number, where 0 means neither Attack nor detector; any other value
        /// also creates an Attack with no movement.
        /// </summary>
        static GameObject BuildingPrefab(string name, float radius, bool fabrication, int collecting, int detector)
        {
            var gameObject = Prefab(Scenes.New(name, null, Scenes.Building));
            var collider = gameObject.AddComponent<CapsuleCollider>();
            collider.radius = radius;
            collider.height = 3;
            collider.center = new Vector3(0, 1.5f, 0);
            Model(gameObject).transform.localScale = Vector3.one * radius * 2;
            var data = gameObject.AddComponent<Data>();
            data.collider = collider;
            if (fabrication)
            {
                data.fabrication = gameObject.AddComponent<Fabrication>();
                data.fabrication.data = data;
            }
            if (collecting > 0) data.collecting = gameObject.AddComponent<Collecting>();
            if (detector > 0) Detector(gameObject, Attack(gameObject, data, null), detector);
            return gameObject;
        }

        static GameObject UnitPrefab(string name, bool fly, int detector, bool wizard = false, bool hero = false)
        {
            // Flying units go on the UnitAir layer, all others on UnitGround.
            var gameObject = Prefab(Scenes.New(name, null, fly ? Scenes.UnitAir : Scenes.UnitGround));
            Collider collider;
            if (fly)
            {
                // A flyer's sphere, radius 0.5, floats with its centre 2 above the ground.
                var sphere = gameObject.AddComponent<SphereCollider>();
                sphere.radius = 0.5f;
                sphere.center = new Vector3(0, 2, 0);
                collider = sphere;
            }
            else
            {
                // A ground unit's capsule spans heights 0 to 1.4.
                var capsule = gameObject.AddComponent<CapsuleCollider>();
                capsule.radius = 0.35f;
                capsule.height = 1.4f;
                capsule.center = new Vector3(0, 0.7f, 0);
                collider = capsule;
            }
            Model(gameObject);
            var data = gameObject.AddComponent<Data>();
            data.collider = collider;
            var movement = gameObject.AddComponent<Movement>();
            movement.data = data;
            movement.rigidbody = gameObject.AddComponent<Rigidbody>();
            movement.animation = gameObject.AddComponent<Animation>();
            // The five clips take the second argument as their length. Only "stand" and "walk" are
            // added with the third argument true.
            movement.animation.AddClip("stand", 1f, true);
            movement.animation.AddClip("walk", 1f, true);
            movement.animation.AddClip("attack", 1f);
            movement.animation.AddClip("death", 1f);
            movement.animation.AddClip("spell1", 0.8f);
            data.movement = movement;
            movement.attack = Attack(gameObject, data, movement);
            // Heroes and wizards both get a Wizard with 100 mana. Only heroes also get a
            // Spellcaster.
            if (wizard || hero)
            {
                data.wizard = gameObject.AddComponent<Wizard>();
                data.wizard.mana = 100;
            }
            if (hero)
            {
                data.wizard.spellcaster = gameObject.AddComponent<Spellcaster>();
                data.wizard.spellcaster.data = data;
            }
            // Every unit gets a detector, on whatever layer the caller passes.
            Detector(gameObject, movement.attack, detector);
            return gameObject;
        }

        /// <summary>
        /// Fills the fields every statistic shares and gives ability and production empty arrays,
        /// which callers replace. Each statistic gets two fresh materials. When not passed, attack
        /// range is 0.625 and attack time 0.4. The Tower call passes damage 12, range 5 and attack
        /// time 1.
        /// </summary>
        static T Statistic<T>(T statistic, string name, int gold, int wood, int food, float time, GameObject prefab,
            int health, int armor, float damage, float attackRange = 0.625f, float attackTime = 0.4f) where T : StatisticCommon
        {
            statistic.Name = name;
            statistic.icon = new Sprite();
            statistic.buildingInfo = new BuildingInfo(gold, wood, food, time);
            statistic.prefab = prefab;
            statistic.material = new[] { new Material(), new Material() };
            statistic.health = health;
            statistic.armor = armor;
            statistic.damage = damage;
            statistic.attackRange = attackRange;
            statistic.attackTime = attackTime;
            statistic.ability = new string[0];
            statistic.production = new string[0];
            return statistic;
        }

        static T Capability<T>(T capability, string name, int gold, int wood, float time, params string[] requirement) where T : InformationCommon
        {
            capability.Name = name;
            capability.icon = new Sprite();
            // Capabilities never cost food. With no requirement names given, the requirement array
            // is empty.
            capability.buildingInfo = new BuildingInfo(gold, wood, 0, time);
            capability.requirement = requirement;
            return capability;
        }

        static Spell Spell(string name, int mana, float cooldown, int target, float value, float levelBonus,
            float duration = 0, float range = 0, GameObject prefab = null)
        {
            // A spell costs no gold or wood and takes no time to make. The target values -1, 0 and
            // 1 are passed on unchanged.
            var spell = Capability(new Spell(), name, 0, 0, 0);
            spell.mana = mana;
            spell.cooldown = cooldown;
            spell.target = target;
            spell.value = value;
            spell.levelBonus = levelBonus;
            spell.duration = duration;
            spell.range = range;
            spell.prefab = prefab;
            return spell;
        }

        static GameObject Barrier(string name, float updateTime, bool setParent, bool wall)
        {
            // A barrier is a 1-second particle on the Spell layer with a trigger collider. A wall
            // is a 6x2x1 box; any other barrier is a sphere of radius 2.5.
            var gameObject = Particle(name);
            gameObject.layer = Scenes.Spell;
            Collider collider;
            if (wall)
            {
                var box = gameObject.AddComponent<BoxCollider>();
                box.size = new Vector3(6, 2, 1);
                collider = box;
            }
            else
            {
                var sphere = gameObject.AddComponent<SphereCollider>();
                sphere.radius = 2.5f;
                collider = sphere;
            }
            collider.isTrigger = true;
            var barrier = gameObject.AddComponent<Barrier>();
            barrier.updateTime = updateTime;
            barrier.setParent = setParent;
            barrier.particle = gameObject.GetComponent<ParticleSystem>();
            return gameObject;
        }

        static GameObject Fireball()
        {
            var gameObject = Particle("Fireball", 3f);
            gameObject.layer = Scenes.Spell;
            var collider = gameObject.AddComponent<SphereCollider>();
            collider.radius = 0.4f;
            collider.isTrigger = true;
            var fireball = gameObject.AddComponent<Fireball>();
            // speed is private, so it is set by name.
            Serialized(fireball, "speed", 0.2f);
            fireball.particle = gameObject.GetComponent<ParticleSystem>();
            // The explosion: a short barrier that hurts every enemy it meets, started when the ball ends.
            var explosion = Barrier("Explosion", 0, false, false);
            // Passing false keeps the child's local zero position, so the explosion sits at the
            // ball's own origin.
            explosion.transform.SetParent(gameObject.transform, false);
            explosion.SetActive(false);
            return gameObject;
        }

        static GameObject Blizzard()
        {
            var gameObject = Prefab(Scenes.New("Blizzard"));
            var blizzard = gameObject.AddComponent<Blizzard>();
            var animation = gameObject.AddComponent<Animation>();
            animation.AddClip("action", 0.5f);
            // Amount 3, range 3 and time 0.5 go into private fields. The same Animation, holding a
            // 0.5-second "action" clip, is handed over by name too.
            Serialized(blizzard, "amount", 3);
            Serialized(blizzard, "range", 3f);
            Serialized(blizzard, "time", 0.5f);
            Serialized(blizzard, "animation", animation);
            return gameObject;
        }

        static GameObject Missile()
        {
            var gameObject = Prefab(Scenes.New("Missile"));
            // The missile starts 1 up and 0.5 ahead of its own origin, and its model is pitched
            // -32.5° about x.
            gameObject.transform.position = new Vector3(0, 1, 0.5f);
            var missile = gameObject.AddComponent<MissileCannon>();
            missile.model = Model(gameObject).transform;
            missile.model.localEulerAngles = new Vector3(-32.5f, 0, 0);
            // The explosion is a prefab of its own, not a child of the missile.
            var explosion = Prefab(Scenes.New("Explosion"));
            explosion.AddComponent<Renderer>();
            missile.explosion = explosion;
            return gameObject;
        }

        /// <summary>
        /// Array order and names carry meaning elsewhere. Maps places units by index into race.unit
        /// (0 Footman to 4 Gryphon) and a building by index 3, which is Barracks. Production,
        /// requirement, ability and AI category entries refer to statistics by their exact Name.
        /// </summary>
        public static Race Kingdom()
        {
            var race = new Race { Name = "Kingdom" };
            // Named Budowa, the name Commands.Show looks for on buildings that are under work.
            race.buildingField = Prefab(Scenes.New("Budowa"));

            // For example, Castle costs 400 gold and 60 time units, has a 1.5 radius, fabrication,
            // collecting and no detector, with 1500 health, 5 armor and no damage.
            var castle = Statistic(new Building(), "Castle", 400, 0, 0, 60, BuildingPrefab("Castle", 1.5f, true, 1, 0), 1500, 5, 0);
            castle.collecting = 1;
            castle.foodProduction = 10;
            castle.production = new[] { "Gold Extraction", "Fortress" };
            var sawmill = Statistic(new Building(), "Sawmill", 120, 0, 0, 20, BuildingPrefab("Sawmill", 1.5f, false, 2, 0), 600, 2, 0);
            sawmill.collecting = 2;
            var farm = Statistic(new Building(), "Farm", 80, 20, 0, 15, BuildingPrefab("Farm", 1.5f, false, 0, 0), 400, 1, 0);
            farm.foodProduction = 10;
            var barracks = Statistic(new Building(), "Barracks", 160, 40, 0, 25, BuildingPrefab("Barracks", 1.5f, true, 0, 0), 1000, 3, 0);
            barracks.production = new[] { "Footman", "Archer", "Priest", "Catapult", "Paladin", "Archmage", "Pyromancer" };
            var blacksmith = Statistic(new Building(), "Blacksmith", 140, 60, 0, 25, BuildingPrefab("Blacksmith", 1.5f, true, 0, 0), 800, 3, 0);
            blacksmith.production = new[] { "Armor Lv1", "Armor Lv2", "Armor Lv3", "Damage Lv1", "Damage Lv2", "Damage Lv3" };
            blacksmith.requirement = new[] { "Barracks" };
            var workshop = Statistic(new Building(), "Workshop", 150, 80, 0, 30, BuildingPrefab("Workshop", 1.5f, true, 0, 0), 800, 3, 0);
            workshop.production = new[] { "Gryphon" };
            workshop.requirement = new[] { "Blacksmith" };
            var tower = Statistic(new Building(), "Tower", 100, 40, 0, 20, BuildingPrefab("Tower", 1f, true, 0, Scenes.Detector), 500, 4, 12, 5, 1);
            tower.production = new[] { "Guard Tower" };
            var guardTower = Statistic(new Building(), "Guard Tower", 120, 60, 0, 20, BuildingPrefab("Guard Tower", 1f, true, 0, Scenes.DetectorAir), 700, 5, 20, 6, 1);
            guardTower.requirement = new[] { "Blacksmith" };
            var fortress = Statistic(new Building(), "Fortress", 300, 150, 0, 30, BuildingPrefab("Fortress", 1.5f, true, 1, 0), 2500, 8, 0);
            fortress.collecting = 1;
            fortress.foodProduction = 10;
            fortress.production = new[] { "Gold Extraction" };
            fortress.requirement = new[] { "Barracks" };
            race.building = new[] { castle, sawmill, farm, barracks, blacksmith, workshop, tower, guardTower, fortress };
            // Indices 0 to 6 cover Castle through Tower. Guard Tower (7) and Fortress (8) are left
            // out and appear instead in the production lists of Tower and Castle.
            race.constructionId = new[] { 0, 1, 2, 3, 4, 5, 6 };

            var footman = Statistic(new Unit(), "Footman", 60, 0, 1, 10, UnitPrefab("Footman", false, Scenes.Detector), 120, 2, 10);
            var archer = Statistic(new Unit(), "Archer", 50, 20, 1, 10, UnitPrefab("Archer", false, Scenes.DetectorAir), 80, 0, 8, 4);
            archer.formationPosition = 1;
            var priest = Statistic(new Unit(), "Priest", 80, 20, 1, 12, UnitPrefab("Priest", false, Scenes.Detector, true), 70, 0, 5, 3);
            priest.formationPosition = 2;
            priest.ability = new[] { "Heal Group" };
            var catapult = Statistic(new Unit(), "Catapult", 120, 60, 2, 15, UnitPrefab("Catapult", false, Scenes.Detector), 150, 1, 30, 7, 0.5f);
            catapult.formationPosition = 2;
            // Only the catapult gets its own speed and missile. The other units keep whatever Unit
            // holds by default.
            catapult.speed = 0.035f;
            catapult.missile = Missile();
            catapult.requirement = new[] { "Workshop" };
            var gryphon = Statistic(new Unit(), "Gryphon", 140, 40, 2, 15, UnitPrefab("Gryphon", true, Scenes.Detector), 150, 1, 14);
            // Costs nothing and appears in no production list. Its name matches one of the
            // Archmage's spells.
            var elemental = Statistic(new Unit(), "Water Elemental", 0, 0, 0, 1, UnitPrefab("Water Elemental", false, Scenes.Detector), 200, 1, 12);
            race.unit = new[] { footman, archer, priest, catapult, gryphon, elemental };

            // One effect prefab is shared by several spells and by Heal Group.
            var effect = Particle("Effect");
            var paladin = Statistic(new Hero(), "Paladin", 0, 0, 5, 60, UnitPrefab("Paladin", false, Scenes.Detector, hero: true), 300, 4, 16, 2);
            // Each Spell call passes mana, cooldown, target, value and level bonus in that order:
            // Holy Shield costs 25 mana with cooldown 15.
            paladin.spell = new[] {
                Spell("Holy Shield", 25, 15, -1, 3, 1, prefab: effect),
                Spell("Purified Light", 20, 6, 1, 60, 30, prefab: effect),
                Spell("Heavenly Justice", 30, 20, -1, 20, 10, duration: 3),
                Spell("Resurrection", 60, 40, -1, 2, 1, range: 6, prefab: effect)
            };
            // castHimself, passive and onlyTeam have no Spell parameter, so they are set on the
            // array entry afterwards.
            paladin.spell[1].castHimself = true;
            var archmage = Statistic(new Hero(), "Archmage", 0, 0, 5, 60, UnitPrefab("Archmage", false, Scenes.Detector, hero: true), 220, 1, 12, 3.5f);
            archmage.spell = new[] {
                Spell("Blizzard", 40, 10, 0, 20, 10, prefab: Blizzard()),
                Spell("Water Elemental", 50, 30, 0, 0.1f, 0.1f, duration: 30),
                Spell("Power Of Knowlegde", 0, 0, -1, 0.5f, 0.5f),
                Spell("Divine Protection", 60, 40, -1, 4, 1, prefab: effect)
            };
            archmage.spell[2].passive = true;
            var pyromancer = Statistic(new Hero(), "Pyromancer", 0, 0, 5, 60, UnitPrefab("Pyromancer", false, Scenes.Detector, hero: true), 200, 1, 12, 3.5f);
            pyromancer.spell = new[] {
                Spell("Blue Fireball", 30, 6, 0, 40, 20, duration: 3, prefab: Fireball()),
                Spell("Dark Flames", 20, 20, -1, 0, 0, duration: 10),
                Spell("Purifying Fire", 35, 12, 1, 10, 5, duration: 5, prefab: Barrier("Purifying Fire", 1, true, false)),
                Spell("Wall Of Cold Fire", 45, 20, 0, 0.3f, 0.05f, duration: 6, prefab: Barrier("Wall Of Cold Fire", 0, false, true))
            };
            pyromancer.spell[2].onlyTeam = true;
            race.hero = new[] { paladin, archmage, pyromancer };

            // Its name must match the "Heal Group" entry in the priest's ability list.
            var healGroup = Capability(new Ability(), "Heal Group", 0, 0, 0);
            healGroup.mana = 30;
            healGroup.cooldown = 8;
            healGroup.value = 40;
            healGroup.range = 4;
            healGroup.prefab = effect;
            race.ability = new[] { healGroup };

            var goldExtraction = Capability(new Amelioration(), "Gold Extraction", 100, 0, 20);
            // Gold Extraction can be bought at most 2 times.
            goldExtraction.limit = 2;
            race.amelioration = new[] { goldExtraction };
            // Each level 2 or 3 improvement requires the level below it by name, and the
            // blacksmith's production list repeats the same six names.
            race.improvement = new[] {
                Capability(new Improvement(), "Armor Lv1", 100, 50, 20),
                Capability(new Improvement(), "Armor Lv2", 150, 100, 25, "Armor Lv1"),
                Capability(new Improvement(), "Armor Lv3", 200, 150, 30, "Armor Lv2"),
                Capability(new Improvement(), "Damage Lv1", 100, 50, 20),
                Capability(new Improvement(), "Damage Lv2", 150, 100, 25, "Damage Lv1"),
                Capability(new Improvement(), "Damage Lv3", 200, 150, 30, "Damage Lv2")
            };

            // Six categories for the computer: one per unit type, then Footman and Archer
            // together.
            race.aiUnitCategory = new[] {
                new UnitCategory { name = new[] { "Footman" } },
                new UnitCategory { name = new[] { "Archer" } },
                new UnitCategory { name = new[] { "Priest" } },
                new UnitCategory { name = new[] { "Catapult" } },
                new UnitCategory { name = new[] { "Gryphon" } },
                new UnitCategory { name = new[] { "Footman", "Archer" } }
            };
            return race;
        }
    }
}
