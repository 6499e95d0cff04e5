/// <summary>
/// The capability that makes one building, unit, hero, ability, amelioration or improvement:
/// General.Generate wraps each of a race in one.
/// </summary>
public class Production : ICapability
{
    public IProduction production;

    public void CapabilityStart(AbilitiesMethod abilitiesMethod, Contender contender)
    {
        var price = production.GetInformation().GetBuildingInfo(contender);
        if (!contender.PurchaseAvailability(price)) return;

        var fabrication = abilitiesMethod.FabricationFree(contender.ArmyGroupMembership().group, production);
        if (fabrication)
        {
            fabrication.ProductionNew(production);
            return;
        }

        // Every queue of the group is full.
        contender.resources.RePay(price);
        contender.ResourcesUpdate();
    }

    public InformationCommon GetInformation()
    {
        return production.GetInformation();
    }

    public bool Check(Data data)
    {
        return production.GetInformation().Check(data);
    }
}
