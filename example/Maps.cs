/*
 * The map prefab of the match scene, as the project's asset would hold it: a 50x50 grid, gold mines
 * and trees with their blocked cells, the computer's building, gold-mine and tree spots, and the
 * player (id 0, south-west) and the computer (id 1, north-east) with their starting armies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    public static class Maps
    {
        const int Size = 50;

        static List<Vector2> Spots(params int[] xz)
        {
            var list = new List<Vector2>();
            for (int i = 0; i < xz.Length; i += 2) list.Add(new Vector2(xz[i], xz[i + 1]));
            return list;
        }

        static ContenderInfo Contender(int id, int x, int z, params int[] units)
        {
            var info = new ContenderInfo(id, new Vector3(x, 0, z));
            info.building = new List<ContenderInfo.ArmyInfo>();
            for (int i = 0; i < units.Length; i += 3)
                info.unit.Add(new ContenderInfo.ArmyInfo(units[i], new Vector3(units[i + 1], 0, units[i + 2]), 0));
            return info;
        }

        public static GameObject Map()
        {
            var gameObject = Races.Prefab(Scenes.New("Map"));
            var map = gameObject.AddComponent<Map>();
            var initializer = gameObject.AddComponent<MapInitializer>();
            initializer.map = map;
            var grid = new bool[Size * Size];

            // Gold mines: the player's, the computer's and two free ones; each blocks 2x2 cells.
            var mines = new[] { 12, 8, 46, 41, 25, 40, 25, 9 };
            map.goldMine = new GoldMine[mines.Length / 2];
            for (int i = 0; i < mines.Length; i += 2)
            {
                var mine = Scenes.New("GoldMine", gameObject.transform, Scenes.Obstacle);
                mine.transform.position = new Vector3(mines[i] + 0.5f, 0, mines[i + 1] + 0.5f);
                mine.transform.localScale = new Vector3(2, 1, 2);
                mine.AddComponent<Renderer>();
                map.goldMine[i / 2] = new GoldMine { value = 1500, gameObject = mine, position = new Vector2(mines[i], mines[i + 1]) };
                for (int x = 0; x < 2; x++)
                    for (int z = 0; z < 2; z++)
                        grid[(mines[i] + x) * Size + mines[i + 1] + z] = true;
            }
            // Where the computer puts a new main building beside each mine.
            initializer.goldPosition = new[] {
                new ListVector2 { list = Spots(8, 8) }, new ListVector2 { list = Spots() },
                new ListVector2 { list = Spots(21, 40) }, new ListVector2 { list = Spots(21, 9) }
            };

            // Woods: the player's west of its base, the computer's east of its base; a tree blocks its cell.
            var trees = new List<Tree>();
            foreach (var (x0, z0, width, depth) in new[] { (2, 16, 3, 4), (46, 28, 3, 6) })
                for (int x = x0; x < x0 + width; x++)
                    for (int z = z0; z < z0 + depth; z++)
                    {
                        var tree = Scenes.New("Tree", gameObject.transform, Scenes.Obstacle);
                        tree.transform.position = new Vector3(x, 0, z);
                        tree.AddComponent<Renderer>();
                        trees.Add(new Tree { value = 40, gameObject = tree, position = new Vector2(x, z) });
                        grid[x * Size + z] = true;
                    }
            map.tree = trees.ToArray();
            initializer.grid = grid;
            initializer.stump = Races.Prefab(Scenes.New("Stump"));
            initializer.stump.AddComponent<Renderer>();
            initializer.tree = Races.Prefab(Scenes.New("TreeFall"));
            Scenes.New("Trunk", initializer.tree.transform).AddComponent<Renderer>();

            // The computer's building spots, 3x3 each with a lane between them, and its wood spots.
            map.aiBuilding = Spots(29, 29, 29, 33, 29, 37, 29, 41, 29, 45, 33, 29, 33, 33, 33, 37, 33, 41, 33, 45,
                37, 29, 37, 33, 37, 37, 37, 41, 37, 45, 41, 37, 41, 47, 45, 47);
            map.aiTree = Spots(43, 26, 43, 30, 43, 34, 46, 36);

            // Units by race index: 0 Footman, 1 Archer, 2 Priest, 3 Catapult, 4 Gryphon.
            initializer.contenderInfo = new[] {
                Contender(0, 8, 8, 0, 13, 13, 0, 14, 13, 0, 15, 13, 1, 13, 15, 1, 14, 15, 2, 15, 15, 3, 16, 15, 4, 17, 14),
                // The computer's army is the player's, mirrored round the map's centre.
                Contender(1, 42, 42, 0, 37, 37, 0, 36, 37, 0, 35, 37, 1, 37, 35, 1, 36, 35, 2, 35, 35, 3, 34, 35, 4, 33, 36)
            };
            initializer.contenderInfo[0].building.Add(new ContenderInfo.ArmyInfo(3, new Vector3(8, 0, 14), 0));
            return gameObject;
        }
    }
}
