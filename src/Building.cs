/*
 * Building statistics. Create places a building through Creation and starts it at once. End undoes
 * everything when the building's Data is destroyed: queued productions are refunded, food and the
 * completed entry are removed, grid cells are freed and the contender is notified. A building can
 * also be produced by modernizing an existing one; Begin, Cancel and Finish route that work
 * through the building's Modernize child, and the two economy overrides drive the AI.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class Building: StatisticCommon, ICapability, IEconomy, IProduction
{
    /// <summary>
    /// Added to the contender's food limit by Data.BuildingStart and removed again in End.
    /// </summary>
    public int foodProduction;

    public int collecting;

    [HideInInspector]
    public int gridSize;
    [HideInInspector]
    public float healthPerSecond;
    
    /// <summary>
    /// Marks a building made by upgrading another; it switches both AI economy paths.
    /// </summary>
    public bool modernization;

    public override void Create(Contender contender, Vector3 position)
    {
        Creation.BuildingNew(this, contender, position, false).BuildingStart();
    }

    /// <summary>
    /// An undetectable building was never passed through Data.BuildingStart, which clears that
    /// flag, so its food, completed entry and collecting are not undone here.
    /// </summary>
    public override void End(Data data)
    {
        data.contender.ArmyBuildingDeselect(data);
        data.contender.TerrainReveal(data, -1);
        
        if (data.fabrication)
        {
            foreach (IProduction production in data.fabrication.queue)
            {
                data.contender.resources.RePay(production.GetInformation().GetBuildingInfo(data.contender));
            }
        }
        if (!data.undetectable)
        {
            data.contender.FoodLimit(-foodProduction);
            data.contender.complited.Remove(Name);
            if (data.collecting) data.collecting.CollectCancel();
        }
        Info.grid.GridSet(data.transform.position, gridSize, false, null);
        data.contender.BuildingLost(this, data);
    }

    public override float SizeMultiplier()
    {
        return 0.8f;
    }
    
    /// <summary>
    /// Prevents the same building from being queued twice in one fabrication queue.
    /// </summary>
    public override bool Check(Data data)
    {
        return !data.fabrication.queue.Contains(this) && base.Check(data);
    }

    public void CapabilityStart(AbilitiesMethod abilitiesMethod, Contender contender)
    {
        contender.construction = this;
        abilitiesMethod.ConstructionAvailability();
    }
    
    /// <summary>
    /// Suggests the source building only when every entry in the AI's group for it satisfies
    /// Info.IsBuildingProducing; All is also true for an empty group.
    /// </summary>
    public override IProduction EconomyNecessary(AI_Economy economy)
    {
        if (modernization)
        {
            Building building = economy.CapabilityProductionSearch(this);
            if (economy.buildingGroup[building].All(o => Info.IsBuildingProducing(o)))
            {
                return building;
            }
        }
        return null;
    }

    public override bool EconomyStart(IProduction production, AI_Economy economy)
    {
        if (modernization)
        {
            return CapabilityCommon.EconomyStartStatic(production, economy);
        }
        else
        {
            return economy.BuildingProduction(production);
        }
    }

    public override void Begin(Data data)
    {
        Creation.BuildingFieldNew(data, this, true);
    }
    
    public override void Cancel(Data data)
    {
        Modernize modernize = data.GetComponentInChildren<Modernize>();
        if (modernize) modernize.Cancel(data);
    }

    /// <summary>
    /// Unlike Cancel, this assumes a Modernize child exists.
    /// </summary>
    public override void Finish(Data data)
    {
        data.GetComponentInChildren<Modernize>().Finish(data, this);
    }

    InformationCommon ICapability.GetInformation()
    {
        return GetInformation();
    }
}
