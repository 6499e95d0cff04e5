/*
 * Forwards colliders entering and leaving the trigger to Attack's enemy list.
 */
using UnityEngine;

public class Sensor : MonoBehaviour
{
    [Header("Necessary ingredients")]
    public Attack attack;

    void OnTriggerEnter(Collider other)
    {
        attack.NewTarget(other.transform);
    }

    void OnTriggerExit(Collider other)
    {
        attack.RemoveTarget(other.transform);
    }
}
