/*
 * A spell area that applies its action to each non-allied Data entering its trigger and keeps
 * those targets in a list. It can re-apply the action on a fixed period. It ends the effect on a
 * target when that target leaves, and on every target still listed when the barrier is destroyed.
 * The trigger handlers, the periodic loop and Destruction all share that target list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Barrier : SpellParticle
{


    [SerializeField]
    List<Data> target;


    [Header("Data")]
    public float updateTime;
    public bool setParent;


    public override void Beginning(SpellInfo info, SpellAction spell, float duration)
    {
        base.Beginning(info, spell, duration);

        // With setParent, the barrier follows the caster's transform instead of staying where it
        // was spawned.
        if (setParent)
            transform.SetParent(info.data.transform);

        // A zero or negative updateTime skips the periodic loop, so targets only get ActionStart
        // on entry and ActionEnd on exit.
        if (updateTime > 0f)
        StartCoroutine(UpdateEffect());
    }


    void EffectAdd(Data data)
    {
        spell.ActionStart(data, info);
        target.Add(data);
    }

    void EffectDisable(Data data)
    {
        spell.ActionEnd(data, info);
    }

    void EffectRemove(Data data)
    {
        EffectDisable(data);
        target.Remove(data);
    }

    void OnTriggerEnter(Collider collider)
    {
        var data = collider.GetComponent<Data>();
        if (!Info.SameTeam(data, info.contender))
            EffectAdd(data);
    }

    void OnTriggerExit(Collider collider)
    {
        var data = collider.GetComponent<Data>();
        // Only Data added on entry get their effect ended, so allies leaving the area are ignored.
        if (target.Contains(data))
            EffectRemove(data);
    }


    IEnumerator UpdateEffect()
    {
        while (true)
        {
            yield return new WaitForSeconds(updateTime);

            foreach (var item in target)
                spell.Action(item, info);
        }
    }


    protected override void Destruction()
    {
        base.Destruction();

        // Entries destroyed while inside are skipped by Unity's null check; the list itself is not
        // cleared here.
        foreach (var item in target)
            if (item != null)
                EffectDisable(item);
    }
}
