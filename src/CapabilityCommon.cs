using System;

/// <summary>
/// An InformationCommon that is both a capability and a product: the base of Ability,
/// Amelioration and Improvement.
/// </summary>
[Serializable]
public class CapabilityCommon : InformationCommon, ICapability, IProduction
{
    // Ameliorations and improvements are started through their Production.
    public virtual void CapabilityStart(AbilitiesMethod abilitiesMethod, Contender contender)
    {

    }

    public virtual IProduction EconomyNecessary(AI_Economy economy)
    {
        return null;
    }

    public virtual bool EconomyStart(IProduction production, AI_Economy economy)
    {
        return EconomyStartStatic(production, economy);
    }

    /// <summary>
    /// The computer queues the product in the least busy of its buildings that make it.
    /// </summary>
    public static bool EconomyStartStatic(IProduction production, AI_Economy economy)
    {
        return economy.CapabilityProduction(production, economy.buildingGroup[economy.CapabilityProductionSearch(production)]);
    }

    public virtual void Queue(Data data)
    {

    }

    public virtual void Begin(Data data)
    {

    }

    public virtual void Finish(Data data)
    {

    }

    public virtual void Cancel(Data data)
    {

    }
}
