/*
 * Gold resource: each collect adds five gold per amount, and a depleted mine leaves the map's mine
 * array and has its body destroyed. AIRemove drops an AI building from the economy's gold list.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public class GoldMine : ResourceCommon
{
    public override void AIRemove(Data data)
    {
        if (data.contender.IsAIHaveEconomy())
        {
            data.contender.ai.economy.goldBuilding.Remove(data);
        }
    }

    public override void CollectAction(Price resources, int amount)
    {
        resources.gold += 5 * amount;
    }

    public override void CollectEnd()
    {
        Info.map.goldMine = Info.map.goldMine.Where(o => o != this).ToArray();

        var renderer = gameObject.GetComponent<Renderer>();
        Environment.BodyDestroy(renderer.transform, renderer.bounds.size.y, null);
    }

    public override int Distance()
    {
        return Engine.goldDistance;
    }

    public override int Type()
    {
        return 1;
    }
}
