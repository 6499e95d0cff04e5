using System;
using UnityEngine;

[Serializable]
public class Price
{
    [Header("Resources")]
    public int gold;
    public int wood;
    public int food;

    public Price(int gold, int wood, int food = 0)
    {
        this.gold = gold;
        this.wood = wood;
        this.food = food;
    }

    /// <summary>
    /// Takes gold and wood off and adds the food taken into use; a multiplier of -1 gives it back.
    /// </summary>
    public void Pay(Price price, int multiplier)
    {
        gold -= price.gold * multiplier;
        wood -= price.wood * multiplier;
        food += price.food * multiplier;
    }

    public void RePay(Price price)
    {
        Pay(price, -1);
    }
}

[Serializable]
public class BuildingInfo : Price
{
    [Header("Production")]
    public float time;

    public BuildingInfo(int gold, int wood, int food, float time) : base(gold, wood, food)
    {
        this.time = time;
    }
}
