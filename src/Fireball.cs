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

        transform.position += info.data.transform.forward * info.data.statistic.size + Vector3.up;
    }


    void FixedUpdate()
    {
        transform.position += transform.forward * speed;
    }


    void OnTriggerEnter(Collider collider)
    {
        var info = collider.GetComponent<Data>();
        if (!Info.SameTeam(info, this.info.contender))
            Explosion(info);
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
            var script = transform.GetChild(0);

            script.gameObject.SetActive(true);
            script.GetComponent<SpellParticle>().Beginning(info, spell, 0.1f);
        }
    }
}
