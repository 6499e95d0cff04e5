/*
 * Runs one object's production queue, where the head entry is the item in progress. ProductionNew
 * appends an item and starts the chain if it is idle. ProductionStart begins the head and
 * schedules ProductionEnd by Invoke after the head's build time. ProductionEnd removes and
 * finishes the head, then starts the next item. loop is true while this timer chain is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fabrication : MonoBehaviour
{
    [Header("State")]
    public int ameliorationAmount;
    public IProduction production;
    /// <summary>
    /// Time.timeSinceLevelLoad when the head item began.
    /// </summary>
    public float productionStart;

    [Header("Requirment")]
    public Data data;
    
    [HideInInspector]
    public bool loop;
    public List<IProduction> queue = new List<IProduction>();
    
    void ProductionBegin()
    {
        loop = true;
        ProductionStart();
    }

    /// <summary>
    /// The refund happens before removal. Cancelling index 0 cancels the pending ProductionEnd;
    /// otherwise it would remove the new head and call Finish on the cancelled item.
    /// </summary>
    public void ProductionCancel(int id)
    {
        IProduction production = queue[id];

        data.contender.resources.RePay(production.GetInformation().GetBuildingInfo(data.contender));
        data.contender.ResourcesUpdate();

        queue.RemoveAt(id);
        
        production.Cancel(data);
        data.contender.CapabilityUpdate();
        
        if (id == 0)
        {
            CancelInvoke("ProductionEnd");
            ProductionStart();
        }
    }

    /// <summary>
    /// Takes over another object's queue and gives the old one a fresh list, so the two never share
    /// a list. The head restarts with its full build time.
    /// </summary>
    public void ProductionContinue(Data dataOld)
    {
        queue = dataOld.fabrication.queue;
        dataOld.fabrication.queue = new List<IProduction>();

        ameliorationAmount = dataOld.fabrication.ameliorationAmount;

        ProductionBegin();
    }
    
    void ProductionEnd()
    {
        queue.RemoveAt(0);
        production.Finish(data);

        data.contender.CapabilityUpdateIfVisible(data);

        ProductionStart();
    }

    public void ProductionNew(IProduction production)
    {
        queue.Add(production);
        production.Queue(data);
        data.contender.CapabilityUpdate();

        if (!loop) ProductionBegin();
    }

    /// <summary>
    /// On an empty queue, loop is cleared so the next ProductionNew restarts the chain.
    /// </summary>
    void ProductionStart()
    {
        if (queue.Count <= 0)
        {
            loop = false;
            return;
        }
        production = queue[0];
        production.Begin(data);
        productionStart = Time.timeSinceLevelLoad;
        Invoke("ProductionEnd", production.GetInformation().GetBuildingInfo(data.contender).time);
    }
}
