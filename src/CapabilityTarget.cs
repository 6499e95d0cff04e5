using UnityEngine;

// Where an ability is cast: a point, and the unit or building clicked (or null).
public class CapabilityTarget {
    public Vector3 point;
    public Transform transform;

    public CapabilityTarget(Vector3 point) {
        this.point = point;
    }

    public Data GetData() {
        return transform.GetComponent<Data>();
    }
}
