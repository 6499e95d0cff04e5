/*
 * Hero unit statistics. Only one hero can be in production at a time, and only when no living
 * instance of this hero exists. Queue reports the hero to the contender, and Cancel and Finish
 * clear that report.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class Hero: Unit
{
    [Header("Hero")]
    public Spell[] spell;
    
    /// <summary>
    /// While the contender has no hero entries yet, fixed cost and time values are used instead of
    /// the configured ones, keeping the configured food.
    /// </summary>
    public override BuildingInfo GetBuildingInfo(Contender contender)
    {
        if (contender.heroStat.Count == 0)
        {
            return new BuildingInfo(150, 0, buildingInfo.food, 10f);
        }
        return buildingInfo;
    }

    public override void CreateStart(Data data)
    {
        data.wizard.spellcaster.Beginning();
    }
    
    public override void Cancel(Data data)
    {
        data.contender.HeroProduction(null, -1);
    }
    
    /// <summary>
    /// Blocks production while any hero is uncompleted or this hero already has an entry with live
    /// data.
    /// </summary>
    public override bool Check(Data data)
    {
        return data.contender.HeroUncomplited == null && !data.contender.heroStat.Any(o => o.hero == this && o.data);
    }

    /// <summary>
    /// The base Finish spawns the unit first.
    /// </summary>
    public override void Finish(Data data)
    {
        base.Finish(data);
        data.contender.HeroProduction(null, -1);
    }

    public override void Queue(Data data)
    {
        data.contender.HeroProduction(this, 1);
    }
}
