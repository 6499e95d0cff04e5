/*
 * Serializable start setup of one contender: its id, start position, and starting buildings and
 * units. Each building or unit is given as a race id plus an index into that race's list, as
 * MapInitializer reads them.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ContenderInfo
{
    public int id;
    public Vector3 position;
    public List<ArmyInfo> building;
    public List<ArmyInfo> unit;

    public ContenderInfo(int id, Vector3 position)
    {
        this.id = id;
        this.position = position;
        unit = new List<ArmyInfo>();
    }

    [System.Serializable]
    public class ArmyInfo
    {
        public int id;
        public Vector3 position;
        public int raceId;

        public ArmyInfo(int id, Vector3 position, int raceId)
        {
            this.id = id;
            this.position = position;
            this.raceId = raceId;
        }
    }
}
