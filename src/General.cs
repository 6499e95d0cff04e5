/*
 * Startup setup for race data. On Start it stores itself and other shared references in Info, then
 * runs Generate and Set in that order. Generate builds each race's production list, the capability
 * arrays of buildings and units, hero spell capabilities, AI unit categories and the maps from
 * productions to buildings. Set derives combined layer masks and computes per-statistic values
 * such as size, grid size, health bar layout and attack pauses from the prefabs. AddEmpty changes
 * the first race's building array separately.
 */
using System.Linq;
using UnityEngine;

public class General : MonoBehaviour
{


    [Header("Data")]
    public Race[] race;


    [HideInInspector]
    [Header("Layer Mask")]
    public LayerMask
        layerArmy,
        layerArmyGround;
    public LayerMask
        layerBuilding;
    [HideInInspector]
    public LayerMask
        layerBuildingBlockade;
    public LayerMask
        layerObstacle;
    [HideInInspector]
    public LayerMask
        layerUnit;
    public LayerMask
        layerUnitAir,
        layerUnitGround;
    public LayerMask
        layerTerrain;


    [Header("Other")]
    public HeroUpgrade heroUpgrade;


    [HideInInspector]
    public LayerMask[] layer;


    void Start()
    {
        Info.general = this;
        Info.objectEmpty = transform;
        Info.attackEffectNull = new Attack_Null();
        Info.cameraRotation = Camera.main.transform.rotation;

        Generate();
        Set();
    }


    void Generate()
    {
        foreach (var item in race)
        {
            // The production list is ordered as buildings, units, heroes, abilities,
            // ameliorations, then improvements.
            var source =
                item.building
                .Concat<IProduction>(item.unit)
                .Concat(item.hero)
                .Concat(item.ability)
                .Concat(item.amelioration)
                .Concat(item.improvement).ToArray();

            int i = 0;
            item.production = new Production[source.Length];

            foreach (var production in source)
            {
                item.production[i] = new Production();
                item.production[i++].production = production;
            }

            foreach (var building in item.building)
                AssigmentCommonGenerate(building, item);

            foreach (var unit in item.unit)
                AssigmentCommonGenerate(unit, item);

            foreach (var hero in item.hero)
            {
                var capability = new ICapability[4];

                // Exactly four spells are copied, so every hero's spell array needs at least four
                // entries.
                for (int i2 = 0; i2 < 4; i2++)
                    capability[i2] = hero.spell[i2];

                hero.capability = capability;
            }

            foreach (var category in item.aiUnitCategory)
            {
                i = 0;
                var array = new IProduction[category.name.Length];

                // An unmatched name leaves no gap: later matches move up, and the trailing slots
                // stay null.
                foreach (var name in category.name)
                    foreach (var unit in item.unit)
                        if (unit.Name == name)
                        {
                            array[i++] = unit;
                            break;
                        }

                category.production = array;
            }
        }
    }

    public void Set()
    {
        // Units are air plus ground, the ground army adds buildings, the whole army is units plus
        // buildings, and the building blockade is obstacles plus the ground army.
        layerUnit = layerUnitAir | layerUnitGround;
        layerArmyGround = layerUnitGround | layerBuilding;
        layerArmy = layerUnit | layerBuilding;
        layerBuildingBlockade = layerObstacle | layerArmyGround;
        // layer index 0 is terrain, 1 is units, and 2 is units or terrain.
        layer = new LayerMask[] { layerTerrain, layerUnit, layerUnit | layerTerrain };

        foreach (var raceItem in race)
        {
            int i = 0;

            foreach (var item in raceItem.building)
            {
                item.building = true;

                AssigmentCommon(item, raceItem, 0f);

                // gridSize is the collider diameter truncated, so a radius of 1.3 gives 2.
                item.gridSize = (int)(item.prefab.GetComponent<CapsuleCollider>().radius * 2f);
                // Full health is spread over the build time, so 600 health over 60 seconds gives
                // 10 per second.
                item.healthPerSecond = item.health / item.buildingInfo.time;
                // For buildings, the configured attackTime becomes the pause between attacks, and
                // attackTime is reset to 0.
                item.attackBreak = item.attackTime;
                item.attackTime = 0f;
                // A building counts as a modernization when any building of the race lists its
                // name in its production.
                item.modernization = raceItem.building.Any(o => o.production.Contains(item.Name));
                // groupId keeps counting across buildings, units and heroes, so each of them gets
                // a distinct id within its race.
                item.groupId = i++;
            }

            foreach (var item in raceItem.unit.Concat(raceItem.hero))
            {
                var data = item.prefab.GetComponent<Data>();
                // For units, the pause is the attack animation length minus attackTime; a 1.2 s
                // animation with attackTime 0.4 gives 0.8 s.
                item.attackBreak = data.movement.animation["attack"].length - item.attackTime;

                // Units and heroes get 5 extra detector range on top of attackRange; buildings get
                // none.
                AssigmentCommon(item, raceItem, 5f);

                item.groupId = i++;
            }

            int a = 0;
            // All heroes of a race receive the same BuildingInfo value.
            var info = new BuildingInfo(500, 200, 5, 60f);

            foreach (var item in raceItem.hero)
            {
                item.buildingInfo = info;
                item.id = a++;
            }

            a = 0;

            foreach (var item in raceItem.ability)
                item.id = a++;

            a = 0;
            var construction = new Building[raceItem.constructionId.Length];

            // constructionId holds indices into the race's building array.
            foreach (var item in raceItem.constructionId)
                construction[a++] = raceItem.building[item];

            raceItem.construction = construction;
        }
    }

    void AssigmentCommon(StatisticCommon statistic, Race race, float range)
    {
        // Statistics without a prefab keep their configured values.
        if (!statistic.prefab)
            return;

        var prefab = statistic.prefab.transform;
        var detector = prefab.Find("Detektor");

        if (detector)
        {
            var collider = detector.GetComponent<CapsuleCollider>();
            collider.radius = statistic.attackRange + range;

            statistic.attackAir = collider.gameObject.layer == 14;
        }

        var data = prefab.GetComponent<Data>();

        if (data.collecting)
            data.collecting.data = data;

        if (data.wizard)
            data.wizard.used = new bool[statistic.capability.Length];

        float height, positionY;

        // The collider type is read from its ToString text, and anything without "Sphere" is
        // treated as a CapsuleCollider.
        if (data.collider.ToString().Contains("Sphere"))
        {
            var collider = data.collider as SphereCollider;
            var colliderRadius = collider.radius;

            height = colliderRadius;
            positionY = collider.center.y + colliderRadius;
        }
        else
        {
            var collider = data.collider as CapsuleCollider;

            float colliderRadius = collider.radius;
            float colliderHeight = collider.height / 2f;

            // Direction 2 is the Z axis, so for a lying capsule the radius and half height swap.
            if (collider.direction == 2)
            {
                float swap = colliderRadius;
                colliderRadius = colliderHeight;
                colliderHeight = swap;
            }

            // For a capsule with radius 0.5, height 2 and center y 1, size is 0.5, positionY is 2,
            // the bar width is 2 and its x offset is -0.5.
            height = colliderRadius;
            positionY = collider.center.y + colliderHeight;
        }

        statistic.size = height;
        statistic.healthBarSize = statistic.size * 4f;
        statistic.healthBarPosition = new Vector3(-statistic.healthBarSize / 4f, positionY);

        statistic.fly = statistic.prefab.layer == 9;
        // priority is true for any statistic with positive damage.
        statistic.priority = statistic.damage > 0f;
    }

    void AssigmentCommonGenerate(StatisticCommon statistic, Race race)
    {
        // Abilities fill the front of capability and productions follow; result is the index where
        // productions begin.
        int result = CapabilityArray(statistic, race, statistic.ability.Length + statistic.production.Length);

        if (statistic.ToString() == "Building")
        {
            var building = (Building)statistic;

            for (int i = result; i < statistic.capability.Length; i++)
            {
                // Entries from result onward come from race.production, so the cast to Production
                // holds for them.
                var item = (statistic.capability[i] as Production).production;

                // An amelioration may belong to several buildings and collects them in a list; any
                // other production maps to one building, and Dictionary.Add throws if a second
                // building offers it.
                if (item.ToString() == "Amelioration")
                {
                    if (!race.ameliorationBuilding.ContainsKey(item as Amelioration))
                        race.ameliorationBuilding.Add(item as Amelioration, new System.Collections.Generic.List<Building>() { building });
                    else
                        race.ameliorationBuilding[item as Amelioration].Add(building);
                }
                else
                    race.productionBuilding.Add(item, building);
            }
        }
    }

    int CapabilityArray(StatisticCommon statistic, Race race, int amount)
    {
        var result = new ICapability[amount];

        int index = CapabilityArrayCommon(result, race.ability, statistic.ability, 0);
        CapabilityArrayCommon(result, race.production, statistic.production, index);

        statistic.capability = result;

        return index;
    }

    int CapabilityArrayCommon(ICapability[] result, ICapability[] capability, string[] array, int index)
    {
        for (int i = 0; i < array.Length; i++)
            result[index++] = capability.Where(o => o.GetInformation().Name == array[i]).Single();

        return index;
    }


    public void AddEmpty()
    {
        // Inserting a blank Building at index 3 shifts later buildings, so constructionId values
        // from 3 up then point one building further.
        var list = race[0].building.ToList();
        list.Insert(3, new Building());
        race[0].building = list.ToArray();
    }
}
