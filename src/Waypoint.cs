using UnityEngine;

// The rally point of a contender's buildings: a point on the map (x, z) or the unit followed.
public class Waypoint {
    public Vector2 point;
    public Movement movement;

    public Waypoint(Vector3 point, Movement movement) {
        this.point = point.ToVector2();
        this.movement = movement;
    }
}
