/*
 * Turns a building into another type. Finish replaces it in place and carries over its queue,
 * collecting level and missing health, so a building at 350 of 500 starts the new one 150 down.
 * Cancel destroys this object.
 */
using UnityEngine;

public class Modernize : MonoBehaviour
{
    public void Cancel(Data data)
    {
        Destroy(gameObject);
    }

    public void Finish(Data data, Building building)
    {
        data.DestructionImmediately();

        var newBuilding = Creation.BuildingNew(building, data.contender, data.transform.position, false);
        if (newBuilding.fabrication)
        {
            newBuilding.fabrication.ProductionContinue(data);
        }
        if (newBuilding.collecting)
        {
            newBuilding.collecting.level = data.collecting.level;
        }

        newBuilding.BuildingStart();

        float healthMissing = data.HealthMax() - data.health;
        if (healthMissing != 0)
        {
            newBuilding.HealthState(-healthMissing);
        }
    }
}
