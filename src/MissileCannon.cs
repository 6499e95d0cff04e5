/*
 * Flies a cannon shell along an arc and blasts an area where it ends. Beginning sets a pitch step
 * from the distance to the target, and FixedUpdate moves forward while raising the pitch until it
 * is 65 degrees past the start. End then deals splash damage and removes the shell.
 */
using UnityEngine;

public class MissileCannon : MonoBehaviour
{
    [Header("State")]
    public MissileInfo missileInfo;

    [Header("Optional")]
    public GameObject explosion;

    [Header("Requirement")]
    public Transform model;

    private float change;
    private Vector3 rotation;
    private float xEnd;

    private void Beginning(MissileInfo missileInfo)
    {
        this.missileInfo = missileInfo;
        transform.rotation = missileInfo.transform.rotation;

        rotation = model.localEulerAngles;
        // A target 20 units away gives 0.5 degrees per step, about 130 steps of 0.152 units, or
        // roughly 20 units of travel.
        change = 10f / Main.Vector3Distance(transform.position, missileInfo.collider.bounds.center);
        xEnd = rotation.x + 65f;
    }

    private void FixedUpdate()
    {
        model.localRotation = Quaternion.Euler(rotation);

        transform.position += model.forward * 0.152f;

        if (rotation.x > xEnd)
        {
            End();
        }
        rotation.x += change;
    }

    private void End()
    {
        if (explosion)
        {
            Explosion();
        }

        Destroy(model.gameObject);
        Destroy(gameObject, 2f);
        Destroy(this);
        // Destroy takes effect at the end of the frame; more fixed steps may come before it.
        enabled = false;
    }

    private void Explosion()
    {
        float range = 2.5f;
        int team = missileInfo.contender.team;
        Vector3 position = transform.position;
        int layer = Info.general.layerArmyGround;

        var array = Physics.OverlapSphere(position, range, layer);
        foreach (var o in array)
        {
            Data data = o.GetComponent<Data>();
            if (team == data.contender.team) continue;

            // Falloff by distance from the centre: 0 gives 1.2 clamped to 1, 1.25 gives 0.7, and
            // the edge at 2.5 still gives 0.2.
            float damage = missileInfo.damage * Mathf.Clamp01((range - Main.Vector3Distance(position, o.bounds.center)) / range + 0.2f);
            data.Health(missileInfo.data, -damage, missileInfo.damageMagic);
        }

        Environment.Explosion(explosion, position, range);
    }
}
