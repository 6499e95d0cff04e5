/*
 * Unit statistics. Create spawns the unit through Creation.UnitNewFood. Finish spawns one near the
 * producing object and sends it to the contender's waypoint. End deselects the unit and takes its
 * food cost back from the contender.
 */
using System;
using UnityEngine;

[Serializable]
public class Unit : StatisticCommon, IEconomy, IProduction
{
    [Header("Army values")]
    public int formationPosition;

    [Header("Movement")]
    public float speed = 0.05f;

    public override float CorpseSize(Data data)
    {
        return data.collider.bounds.size.x;
    }

    public override void Create(Contender contender, Vector3 position)
    {
        Creation.UnitNewFood(this, contender, position);
    }

    public virtual void CreateStart(Data data)
    {

    }

    public override void End(Data data)
    {
        data.contender.ArmyUnitDeselect(data.movement);
        // The food returned equals the unit's configured food cost.
        data.contender.resources.food -= data.statistic.buildingInfo.food;
    }

    public override void Finish(Data data)
    {
        Contender contender = data.contender;

        // With size 1 the unit appears 2 behind along world z, shifted up to 0.5 sideways at
        // random.
        Vector3 offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 0, data.statistic.size + 1);

        contender.WaypointUnit(Creation.UnitNew(this, contender, data.transform.position - offset));
    }
}
