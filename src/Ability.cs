using System;
using UnityEngine;

[Serializable]
public class Ability : CapabilityCommon
{
    [Header("Cost")]
    public int mana;
    public float cooldown;

    [Header("Cast")]
    public bool passive;
    public bool castHimself;
    public bool onlyTeam;
    // An index into General.layer (what the player clicks), or -1 for an ability cast at once.
    public int target;

    [Header("Effect")]
    public GameObject prefab;
    public float duration;
    public float value;
    public float range;

    public override void CapabilityStart(AbilitiesMethod abilitiesMethod, Contender contender)
    {
        if (passive) return;

        var membership = contender.ArmyGroupMembership();
        if (!abilitiesMethod.WizardAvailability(this, membership)) return;

        if (target < 0) abilitiesMethod.WizardManaMax(membership);
        else abilitiesMethod.OrderListen();
    }

    /// <summary>
    /// How near the caster comes to its target before casting, measured as Attack measures its
    /// range.
    /// </summary>
    public float AbilityRange(Data data)
    {
        return data.statistic.attackRange + data.statistic.size;
    }
}

[Serializable]
public class Spell : Ability
{
    [Header("Spell")]
    public float levelBonus;

    // A hero's spell is offered once the hero has learned it.
    public override bool Check(Data data)
    {
        int id = Array.IndexOf(((Hero)data.statistic).spell, this);

        return data.GetSpellcaster().IsSpellUnlocked(id) && base.Check(data);
    }
}
