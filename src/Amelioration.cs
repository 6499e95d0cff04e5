using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A building's own upgrade (amelioration[0] raises gold extraction): done, it raises the
/// building's ameliorationAmount and calls the AbilitiesMethod method of its name with the
/// building's Data.
/// </summary>
[Serializable]
public class Amelioration : CapabilityCommon
{
    [Header("Amelioration")]
    // How many ameliorations one building may take.
    public int limit;

    public override bool Check(Data data)
    {
        var fabrication = data.fabrication;

        return !fabrication.queue.Contains(this) && fabrication.ameliorationAmount < limit && base.Check(data);
    }

    public override bool EconomyStart(IProduction production, AI_Economy economy)
    {
        var list = economy.AmeliorationProductionSearch(this)
            .SelectMany(o => economy.buildingGroup[o])
            .Where(o => Check(o))
            .ToList();

        return economy.CapabilityProduction(production, list);
    }

    public override void Finish(Data data)
    {
        data.fabrication.ameliorationAmount++;
        data.contender.abilitiesMethod.SendMessage(Name.RemoveSpace(), data);
    }
}
