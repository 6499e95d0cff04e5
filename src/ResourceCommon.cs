/*
 * Shared state and hooks for a collectable resource: subclasses give its type, range and yield,
 * while CollectStart and CollectCancel record who holds it.
 */
using UnityEngine;

[System.Serializable]
public class ResourceCommon
{
    [Header("State")]
    public int value;

    public bool occupied;
    public Contender contender;

    [Header("Object")]
    public GameObject gameObject;
    public Vector2 position;

    public virtual void AIRemove(Data data)
    {
    }

    public virtual void CollectAction(Price resources, int amount)
    {
    }

    public virtual void CollectEnd()
    {
    }

    public virtual int Distance()
    {
        return 0;
    }

    public virtual int Type()
    {
        return 0;
    }

    /// <summary>
    /// Frees the resource and passes it to the first queued collector whose building collects this
    /// type and stands within Distance(); that collector leaves the queue. Null entries are cleared
    /// first so the loop can read each entry.
    /// </summary>
    public
        void CollectCancel()
    {
        occupied = false;

        Info.map.collectingQueue.RemoveAll(o => o == null);

        Data removeEl = null;
        foreach (var o in Info.map.collectingQueue)
        {
            if (o.GetBuilding().collecting != Type()) continue;
            if (Vector2.Distance(o.transform.position, position) > Distance()) continue;

            removeEl = o;
            CollectStart(o.contender);
            removeEl.collecting.CollectStart(this);
            break;
        }

        Info.map.collectingQueue.Remove(removeEl);
    }

    public
        void CollectStart(Contender contender)
    {
        occupied = true;
        this.contender = contender;
    }
}
