/*
 * Wood resource: each collect adds five wood per amount, and a depleted tree leaves the map's tree
 * array and falls. AIRemove drops an AI building from the economy's wood list.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Tree : ResourceCommon
{
    public override void AIRemove(Data data)
    {
        if (data.contender.IsAIHaveEconomy())
        {
            data.contender.ai.economy.woodBuilding.Remove(data);
        }
    }

    public override void CollectAction(Price resources, int amount)
    {
        resources.wood += 5 * amount;
    }

    public override void CollectEnd()
    {
        Info.map.tree = Info.map.tree.Where(o => o != this).ToArray();
        Environment.TreeFall(gameObject);
    }

    public override int Distance()
    {
        return Engine.lumberDistance;
    }

    public override int Type()
    {
        return 2;
    }
}
