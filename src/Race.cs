/*
 * A serializable race definition. It groups the race's buildings, heroes, units, abilities,
 * ameliorations, improvements, productions and AI unit categories; the hidden lookups are not set
 * in this class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Race
{
    public string Name;

    public int id;

    [Header("Army")]
    public Building[] building;
    public Hero[] hero;
    public Unit[] unit;

    [Header("Abilities")]
    public Ability[] ability;
    public Amelioration[] amelioration;
    public Improvement[] improvement;
    public Production[] production;

    [Header("AI")]
    public UnitCategory[] aiUnitCategory;

    [Header("Requirment")]
    public GameObject buildingField;
    public int[] constructionId;

    [HideInInspector]
    public Building[] construction;

    /// <summary>
    /// Both lookups start as empty dictionaries, so reads never hit a null dictionary.
    /// </summary>
    [HideInInspector]
    public Dictionary<Amelioration, List<Building>> ameliorationBuilding = new Dictionary<Amelioration, List<Building>>();
    [HideInInspector]
    public Dictionary<IProduction, Building> productionBuilding = new Dictionary<IProduction, Building>();
}
