/*
 * Static factory for game objects. New instantiates a statistic's prefab, colours it with the
 * contender's material, initialises its Data and attaches a health bar. The building, unit and
 * corpse methods build on New to register the result with a contender. Buildings also mark their
 * grid cells and reveal terrain, while units get full health, are added to the army and are
 * started. The sprite helpers place an instantiated sprite at the collider's center at a fixed
 * height.
 */
using UnityEngine;

public class Creation : MonoBehaviour
{


    public static Data BuildingNew(Building building, Contender contender, Vector3 position, bool making = false)
    {
        var dataNew = New(building, contender, position);

        // A building created with making true keeps the health Data.Beginning gave it instead of
        // starting at its maximum.
        if (!making)
            dataNew.HealthState(dataNew.HealthMax());

        contender.armyBuilding.Add(dataNew);
        contender.TerrainReveal(dataNew);

        // gridSize here is the collider diameter computed in General.Set.
        Info.grid.GridSet(position, building.gridSize, true);

        return dataNew;
    }

    public static Data BuildingFieldNew(Data data, Building building, bool modernization)
    {
        var field = Instantiate(data.contender.race.buildingField);

        field.name = "Budowa";
        // 0.5f * 0.5f is 0.25, so a size of 1 gives a scale of 2.25 on every axis.
        field.transform.localScale = Vector3.one * (data.statistic.size * 2f + 0.5f * 0.5f);
        field.transform.position = data.transform.position;
        field.transform.SetParent(data.transform);

        if (modernization)
            field.AddComponent<Modernize>();
        else
            field.AddComponent<Making>().Beginning(data, building);

        // Returns the Data passed in, not the new field object.
        return data;
    }

    public static Data UnitNew(Unit unit, Contender contender, Vector3 position)
    {
        var dataNew = New(unit, contender, position);

        dataNew.HealthState(dataNew.HealthMax());

        var movement = dataNew.movement;

        contender.ArmyUnitAdd(dataNew);
        movement.Beginning(unit);

        unit.CreateStart(dataNew);

        return dataNew;
    }

    public static Data UnitNewFood(Unit unit, Contender contender, Vector3 position)
    {
        // Adds the unit's buildingInfo.food to the contender's resources and refreshes them before
        // creating the unit; Corpse.Resurrection takes this path.
        contender.resources.food += unit.buildingInfo.food;
        contender.ResourcesUpdate();

        return UnitNew(unit, contender, position);
    }

    public static Data New(StatisticCommon statistic, Contender contender, Vector3 position)
    {
        var gameObject = Instantiate(statistic.prefab, position, Quaternion.identity);

        // The material is indexed by contenderId, so statistic.material needs an entry for each
        // contender id in use.
        gameObject.GetComponentInChildren<Renderer>().material = statistic.material[contender.contenderId];
        gameObject.name = statistic.prefab.name;

        var data = gameObject.GetComponent<Data>();

        data.Beginning(contender, statistic);

        HealthBarSpriteNew(data, Environment.environment.healthBarSprite);

        return data;
    }

    public static void CorpseNew(Transform transform, Contender contender, Unit unit)
    {
        var position = transform.position;
        var rotation = transform.rotation;

        var body = Instantiate(Environment.environment.corpse, position, rotation);

        body.GetComponent<Corpse>().Beginning(contender, unit);
    }



    public static void ArmySelectionSpriteNew(Data data, GameObject sprite)
    {
        var transform = SpriteCommon(data, sprite, 0.01f);

        transform.SetParent(data.transform);
        // Scale is size times SizeMultiplier on every axis, and parenting makes the ring follow
        // the unit.
        transform.localScale = Vector3.one * data.statistic.size * data.statistic.SizeMultiplier();

        data.selectionSprite = transform.gameObject;
    }

    public static void HealthBarSpriteNew(Data data, GameObject sprite)
    {
        var transform = SpriteCommon(data, sprite, 0f);

        transform.localScale = new Vector2(data.statistic.healthBarSize, 0.2f);
        // healthBarPosition from General.AssigmentCommon shifts the bar left by a quarter of its
        // width and raises it from height 0 to the top of the collider.
        transform.localPosition += data.statistic.healthBarPosition;

        data.healthBar = transform;
        // The health bar prefab's first child must carry a SpriteRenderer.
        data.healthBarSprite = transform.GetChild(0).GetComponent<SpriteRenderer>();
    }

    public static Transform SpriteCommon(Data data, GameObject gameObject, float height)
    {
        var transform = Instantiate(gameObject).transform;
        transform.name = gameObject.name;

        // Only x and z of the collider center are kept; y is replaced by height.
        var pos = data.collider.bounds.center;
        pos.y = height;

        transform.position = pos;

        return transform;
    }
}
