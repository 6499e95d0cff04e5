using UnityEngine;

/// <summary>
/// What a missile carries from the Attack that fired it: Damage() is taken at the shot, as one
/// blow.
/// </summary>
public class MissileInfo
{
    public Transform transform;
    public Collider collider;
    public Contender contender;
    public Data data;
    public float damage;
    public bool damageMagic;

    public MissileInfo(Attack attack)
    {
        transform = attack.transform;
        collider = attack.target.collider;
        data = attack.data;
        contender = data.contender;
        damage = attack.Damage();
        damageMagic = attack.statistic.damageMagic;
    }
}
