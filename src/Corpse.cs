/*
 * A dead unit's body that adds itself to the controller's corpse list. After 60 seconds it sinks
 * and is removed. It can be resurrected before then into a new unit for the same contender at its
 * position.
 */
using UnityEngine;

public class Corpse : MonoBehaviour
{


    public Renderer renderer;


    [Header("State")]
    public Contender contender;

    Unit unit;


    public void Beginning(Contender contender, Unit unit)
    {
        this.contender = contender;
        this.unit = unit;

        Info.controller.corpse.Add(this);
        Invoke("End", 60f);
    }


    void End()
    {
        Environment.BodyDestroy(transform, renderer.bounds.size.y);
        EndCommon();
    }

    void EndCommon()
    {
        Info.controller.corpse.Remove(this);
    }


    public void Resurrection()
    {
        Creation.UnitNewFood(unit, contender, transform.position);
        Destroy(gameObject);

        // Removal after Destroy still works because Unity destroys the object at the end of the
        // frame.
        EndCommon();
    }
}
