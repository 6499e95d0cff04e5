using UnityEngine;

public interface IEconomy
{
    IProduction EconomyNecessary(AI_Economy economy);
    bool EconomyStart(IProduction production, AI_Economy economy);
}

/// <summary>
/// What a Fabrication makes: Queue when it is added, Begin when it starts, Finish when its time
/// is up, Cancel when it is cancelled.
/// </summary>
public interface IProduction : IEconomy
{
    BuildingInfo GetBuildingInfo();
    Sprite GetIcon();
    InformationCommon GetInformation();

    void Queue(Data data);
    void Begin(Data data);
    void Finish(Data data);
    void Cancel(Data data);
}

/// <summary>
/// What a capability icon starts when it is pressed; Check tells whether it is offered.
/// </summary>
public interface ICapability
{
    void CapabilityStart(AbilitiesMethod abilitiesMethod, Contender contender);
    InformationCommon GetInformation();
    bool Check(Data data);
}
