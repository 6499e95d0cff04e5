using System;
using UnityEngine;

/// <summary>
/// One kind of unit the computer may train: the names of the race's units, which
/// General.Generate turns into their products.
/// </summary>
[Serializable]
public class UnitCategory
{
    public string[] name;

    [HideInInspector]
    public IProduction[] production;
}
