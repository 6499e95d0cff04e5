/*
 * Runs a worker's gathering from one resource spot. CollectStart adds the worker to the owner's
 * collect counts and starts a coroutine that waits three seconds before each ResourcesCollect call
 * until it returns false. The grid cell is then freed, the spot ended, the count removed, and a
 * new spot requested near the worker's building. CollectCancel removes the count early.
 */
using System.Collections;
using UnityEngine;

public class Collecting : MonoBehaviour
{
    [HideInInspector]
    public Data data;

    private ResourceCommon resource;
    // The level counted in CollectStart, taken back by CollectRevoke.
    private int countedLevel;

    [Header("State")]
    public int level = 1;

    public void CollectCancel()
    {
        if (resource == null || resource.value == 0) { return; }
        resource.CollectCancel();
        CollectRevoke();
    }

    private IEnumerator CollectProcess()
    {
        // The do-while always waits once before the first collect call.
        do { yield return new WaitForSeconds(3); } while (data.contender.ResourcesCollect(resource, level));

        Info.grid.GridSet(Extends.ToVector3(resource.position), 3 - resource.Type(), false, null);
        resource.CollectEnd();
        CollectRevoke();
        resource = null;
        ResourceSet(data.GetBuilding());
    }

    private void CollectRevoke()
    {
        resource.AIRemove(data);
        data.contender.ResourceCollectStatusChange(resource.Type(), countedLevel, -1);
    }

    public void CollectStart(ResourceCommon resource)
    {
        this.resource = resource;
        countedLevel = ActualLevel();
        data.contender.ResourceCollectStatusChange(resource.Type(), countedLevel, 1);
        StartCoroutine(CollectProcess());
    }

    public GoldMine GetGoldMine()
    {
        return (GoldMine)resource;
    }

    public bool HaveResource()
    {
        return resource != null;
    }

    public void ResourceSet(Building building)
    {
        Info.map.ResourceSet(this, transform, building.collecting);
    }

    private int ActualLevel()
    {
        // For example, an ameliorationAmount of 2 gives 3, and no fabrication gives 1.
        return data.fabrication ? data.fabrication.ameliorationAmount + 1 : 1;
    }
}
