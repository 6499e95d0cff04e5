/*
 * Per-cell fog grid for the local player, with one renderer per map cell that is enabled where
 * nothing is seen. Buildings add or remove lasting visibility through RevealStatic, which keeps a
 * counter per cell. Every 0.2 seconds a coroutine copies that lasting state, marks cells around
 * each player unit, and switches renderers to match. Both kinds of reveal share the area walk in
 * Reveal, and the TypeB and TypeU objects decide what each visited cell gets. Beginning allocates
 * the arrays, so it has to run before Check or RevealStatic.
 */
using System.Collections;
using UnityEngine;

public class FogOfWar : MonoBehaviour 
{


    Renderer[,] fog;
    bool[,] visibility;
    int[,] visibilityInfo;
    bool[,] visibilityTemp;


    TypeB typeB;
    TypeU typeU;





    public void Beginning(Map map)
    {
        fog = new Renderer[map.width, map.height];
        visibility = new bool[map.width, map.height];
        visibilityInfo = new int[map.width, map.height];

        this.typeB = new TypeB(this);
        this.typeU = new TypeU(this);

        var fogSingle = transform.GetChild(0).gameObject;

        for (int q = 0; q < map.width; q++)
            for (int w = 0; w < map.height; w++)
            {
                var transform = Main.CanvasChildNew(base.transform, Instantiate(fogSingle), new Vector2(q, w));
                // Each cell object is named by its flat index q * height + w.
                transform.name = (q * map.height + w).ToString();

                fog[q, w] = transform.GetComponent<Renderer>();
            }

        Destroy(fogSingle);

        // When the fog object is inactive the loop never starts, and only RevealStatic changes
        // renderers.
        if (gameObject.activeSelf)
            StartCoroutine(FogUpdate(map));
    }

    IEnumerator FogUpdate(Map map)
    {
        // The list is read once, so units added to or removed from that same list are seen on
        // later passes.
        var unit = Info.player.contender.armyUnit;

        while (true)
        {
            // Starting each pass from a copy of the lasting visibility rebuilds unit vision from
            // scratch, so it never accumulates.
            visibilityTemp = visibility.Clone() as bool[,];

            foreach (var item in unit)
            {
                var position = item.transform.position;
                Reveal(typeU, 5,
                    Mathf.RoundToInt(position.x),
                    Mathf.RoundToInt(position.z),
                    0);
            }


            // Bounds come from Grid.width and Grid.height, which must not exceed the map size
            // given to Beginning.
            for (int i = 0; i < Grid.width; i++)
                for (int u = 0; u < Grid.height; u++)
                {
                    var result = !visibilityTemp[i, u];
                    var renderer = fog[i, u];

                    if (result == renderer.enabled)
                        continue;

                    renderer.enabled = result;
                }

            yield return new WaitForSeconds(0.2f);
        }
    }


    public bool Check(Vector3 position)
    {
        int x, z;
        Grid.GetIntAxis(position, out x, out z);

        // True means the cell is still fogged.
        return fog[x, z].enabled;
    }


    public void RevealStatic(Data data, int result)
    {
        var point = data.transform.position;
        int size = 3 + (int)(data.GetBuilding().gridSize * 1.5f);

        int q, w;
        Grid.GetIntAxis(point, out q, out w);

        // addition is twice the part of z past the cell index, truncated; if z is 10.6 and w is
        // 10, addition is 1. Reveal uses it to extend the area on the positive sides.
        var addition = (int)((point.z - w) * 2f);

        // result is added to each cell's counter, so calls with opposite signs undo each other; a
        // cell stays clear while its counter is above zero.
        typeB.Set(result);
        Reveal(typeB, size, q, w, addition);
    }

    void Reveal(IType type, int size, int x, int z, int addition)
    {
        // A cell is kept when |q| + |w| is at most 1.5 times size, plus addition for positive
        // offsets, which gives a diamond clipped to the square; size 5 allows a distance of 7.
        int tempSize = (int)(size * 1.5f);

        int end = size + addition;
        int start = -size;

        for (int q = start; q <= end; q++)
        {
            var pointA = q + x;

            // Clamp01 on an int offset gives 1 for positive values and 0 otherwise, so addition
            // only widens the positive side.
            var qValue = (int)Mathf.Clamp01(q) * addition;
            var qValueAbs = Extends.Abs(q);

            for (int w = start; w <= end; w++)
            {
                var pointB = w + z;

                // Cells off the grid are skipped rather than clamped.
                if (Grid.IsOutOfRange(pointA, pointB))
                    continue;

                var wValue = qValue + (int)Mathf.Clamp01(w) * addition;

                if (qValueAbs + Extends.Abs(w) > tempSize + wValue)
                    continue;

                type.Reveal(pointA, pointB);
            }
        }
    }



    class TypeB : IType
    {
        FogOfWar fogOfWar;
        int result;

        public TypeB(FogOfWar fogOfWar)
        {
            this.fogOfWar = fogOfWar;
        }


        public void Reveal(int x, int z)
        {
            fogOfWar.visibilityInfo[x, z] += result;
            fogOfWar.visibility[x, z] = fogOfWar.visibilityInfo[x, z] > 0;

            // Building reveals update the renderer at once instead of waiting for the loop.
            fogOfWar.fog[x, z].enabled = !fogOfWar.visibility[x, z];
        }

        public void Set(int result)
        {
            this.result = result;
        }
    }

    class TypeU : IType
    {
        FogOfWar fogOfWar;

        public TypeU(FogOfWar fogOfWar)
        {
            this.fogOfWar = fogOfWar;
        }


        public void Reveal(int x, int z)
        {
            // Unit reveals only write into the per-pass copy, never into the lasting visibility.
            fogOfWar.visibilityTemp[x, z] = true;
        }
    }

    interface IType
    {
        void Reveal(int x, int z);
    }
}
