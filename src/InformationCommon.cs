/*
 * Holds the shared data of anything a race offers: its name, icon, price and the names it
 * requires. The Data overload of Check is virtual so subclasses can add their own conditions to
 * this requirement test, and GetBuildingInfo(Contender) lets a subclass price by contender.
 */
using System;
using UnityEngine;

[Serializable]
public class InformationCommon
{
    [Header("Information")]
    public string Name;
    public Sprite icon;
    public BuildingInfo buildingInfo;

    [Header("Requirement")]
    // Names that must be in Contender.complited (standing buildings, finished improvements).
    public string[] requirement = new string[0];

    [HideInInspector]
    public int id;

    public BuildingInfo GetBuildingInfo()
    {
        return buildingInfo;
    }

    public virtual BuildingInfo GetBuildingInfo(Contender contender)
    {
        return buildingInfo;
    }

    public Sprite GetIcon()
    {
        return icon;
    }

    public InformationCommon GetInformation()
    {
        return this;
    }

    public virtual bool Check(Data data)
    {
        return Check(data.contender);
    }

    /// <summary>
    /// An empty requirement array passes. The first name that IsProduced rejects ends the loop with
    /// false.
    /// </summary>
    public bool Check(Contender contender)
    {
        foreach (var item in requirement)
        {
            if (!contender.IsProduced(item)) return false;
        }
        return true;
    }
}
