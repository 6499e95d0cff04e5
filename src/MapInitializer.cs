/*
 * Sets up the map and the contenders at game start. It pairs gold mines with their AI build spots,
 * rebuilds the 2D walkable grid from a flat array and sets the camera bounds. It then creates each
 * contender with race, resources, upgrades and starting army, and finally removes itself. An AI
 * contender gets PreBeginning before its first building is created and Beginning after all its
 * starting units and buildings exist.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapInitializer : MonoBehaviour
{
    [Header("State")]
    public ContenderInfo[] contenderInfo;

    public ListVector2[] goldPosition;
    public GameObject stump;
    public GameObject tree;
    [HideInInspector]
    public bool[] grid;
    [HideInInspector]
    public Map map;


    public Contender[] Beginning(Initializer initializer)
    {
        Environment.stump = stump;
        Environment.tree = tree;

        Grid.height = map.height;
        Grid.width = map.width;

        map.aiGoldMine = new Dictionary<GoldMine, List<Vector2>>();
        // Pairs by index, so map.goldMine needs at least as many entries as goldPosition.
        for (int i = 0; i < goldPosition.Length; i++)
        {
            map.aiGoldMine.Add(map.goldMine[i], goldPosition[i].list);
        }

        map.grid = new bool[map.width, map.height];

        // The flat array runs along height first: with width 2 and height 3, grid[4] goes to
        // map.grid[1, 1].
        int index = 0;
        for (int i = 0; i < map.width; i++)
        {
            for (int j = 0; j < map.height; j++)
            {
                map.grid[i, j] = grid[index++];
            }
        }

        Steerage.cameraPositionMax = new Vector2(map.width - 6, map.height - 6);

        int graczId = 0;
        Contender[] contender;
        ArmyInitialize(initializer, graczId, out contender);

        // Removes only this component, once setup is done.
        Destroy(this);

        return contender;
    }

    private void ArmyInitialize(
        Initializer initializer,
        int graczId,
        out Contender[] contender)
    {
        int i = 0;
        contender = new Contender[contenderInfo.Length];
        foreach (var o in contenderInfo)
        {
            Contender self;

            // The entry whose id equals graczId reuses the initializer's existing contender; every
            // other entry gets a copy of the model.
            if (o.id == graczId)
            {
                self = initializer.contender;
            }
            else
            {
                self = Instantiate(initializer.contenderModel).GetComponent<Contender>();
                self.fabricationMax = 2;
            }


            self.contenderId = o.id;
            // The race comes from Info.contenderRace at the same index as this entry.
            self.race = Info.general.race[Info.contenderRace[i]];

            self.positionStart = o.position.ToVector2();
            self.resources = new Price(200, 50);

            // One upgrade per building, unit and hero, in that order.
            var array = self.race.building.Concat<StatisticCommon>(self.race.unit).Concat(self.race.hero).ToArray();
            self.upgrade = new Upgrade[array.Length];
            for (int j = 0; j < array.Length; j++)
            {
                self.upgrade[j] = new Upgrade(array[j]);
            }

            contender[i++] = self;

            if (self.ai)
            {
                self.ai.economy.PreBeginning();
            }

            self.race.building[0].Create(self, o.position);

            foreach (ContenderInfo.ArmyInfo a in o.unit)
            {
                Info.general.race[a.raceId].unit[a.id].Create(self, a.position);
            }

            foreach (ContenderInfo.ArmyInfo a in o.building)
            {
                Info.general.race[a.raceId].building[a.id].Create(self, a.position);
            }

            if (self.ai)
            {
                self.ai.economy.Beginning(initializer.productionInfo[Info.aiType]);
            }
        }
    }
}
