/*
 * Projectile spell that starts ahead of its caster, moves forward every physics step, and on
 * touching a non-ally runs the spell's action on it before being destroyed.
 */
using UnityEngine;

public class Fireball : SpellParticle
{


    [SerializeField]
    [Header("Data")]
    float speed;

    public bool explosion;


    public override void Beginning(SpellInfo info, SpellAction spell, float duration)
    {
        base.Beginning(info, spell, duration);

        // Starts the projectile forward by the caster's size and one unit up.
        transform.position += info.data.transform.forward * info.data.statistic.size + Vector3.up;
    }


    void FixedUpdate()
    {
        // Distance per physics step, not per second, because no delta time is applied.
        transform.position += transform.forward * speed;
    }


    void OnTriggerEnter(Collider collider)
    {
        var data = collider.GetComponent<Data>();
        if (!Info.SameTeam(data, info.contender))
            Explosion(data);
    }


    void Explosion(Data data)
    {
        spell.ActionStart(data, info);

        Destruction();
    }


    protected override void Destruction()
    {
        base.Destruction();

        if (explosion)
        {
            // Child 0 must exist and carry a SpellParticle, which runs for 0.1.
            var child = transform.GetChild(0);

            child.gameObject.SetActive(true);
            child.GetComponent<SpellParticle>().Beginning(info, spell, 0.1f);
        }
    }
}
