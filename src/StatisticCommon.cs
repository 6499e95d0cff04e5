/*
 * Base statistics shared by units and buildings, filled in the inspector. Data, Attack and the
 * other components read them. The virtual hooks Create, End, Begin, Cancel, Finish and Queue do
 * nothing here and are overridden by Unit, Building and Hero. The explicit IProduction members
 * forward to InformationCommon.
 */
using System;
using UnityEngine;

[Serializable]
public class StatisticCommon : InformationCommon, IEconomy, IProduction
{
    [Header("Object items")]
    public Material[] material;
    public GameObject prefab;
    
    [Header("Statistics")]
    public int armor;
    public int health;

    [Header("Attack")]
    public float attackRange = 0.625f;
    /// <summary>
    /// Base for Attack.Damage and Attack.Upgrade.
    /// </summary>
    public float damage;
    /// <summary>
    /// When true, Data.Health skips armor.
    /// </summary>
    public bool damageMagic;

    [Header("Capability Common")]
    public string[] ability;
    public string[] production;

    [Header("Other")]
    public float attackTime;

    /// <summary>
    /// A non-null prefab makes the attack ranged; the prefab's position is the spawn offset.
    /// </summary>
    public GameObject missile;

    [HideInInspector]
    public bool attackAir;
    [HideInInspector]
    public float attackBreak;

    [HideInInspector]
    public bool building;

    [HideInInspector]
    public ICapability[] capability;

    [HideInInspector]
    public bool fly;

    [HideInInspector]
    public int groupId;

    /// <summary>
    /// Preferred by AttackSearch among in-range targets; Data.Beginning initializes Attack only
    /// when this is set.
    /// </summary>
    [HideInInspector]
    public bool priority;

    /// <summary>
    /// Added to attack range on both the attacker's and the target's side.
    /// </summary>
    [HideInInspector]
    public float size;

    [HideInInspector]
    public Vector3 healthBarPosition;

    [HideInInspector]
    public float healthBarSize;

    /// <summary>
    /// Uses the top of the collider bounds; Unit overrides it with the width.
    /// </summary>
    public virtual float CorpseSize(Data data)
    {
        return data.collider.bounds.max.y;
    }

    public virtual void Create(Contender contender, Vector3 position)
    {

    }

    public virtual void End(Data data)
    {

    }

    public virtual float FieldSize()
    {
        return size;
    }

    public virtual float SizeMultiplier()
    {
        return 1;
    }
    
    public virtual IProduction EconomyNecessary(AI_Economy economy)
    {
        return null;
    }

    public virtual bool EconomyStart(IProduction production, AI_Economy economy)
    {
        return false;
    }

    public virtual void Begin(Data data)
    {
        
    }
    
    public virtual void Cancel(Data data)
    {

    }    

    public virtual void Finish(Data data)
    {

    }

    public virtual void Queue(Data data)
    {

    }

    BuildingInfo IProduction.GetBuildingInfo()
    {
        return GetBuildingInfo();
    }

    Sprite IProduction.GetIcon()
    {
        return GetIcon();
    }

    InformationCommon IProduction.GetInformation()
    {
        return GetInformation();
    }
}
