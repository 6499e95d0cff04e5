/*
 * Casts a repeated area attack at a target point. It locks the caster, then for amount rounds it
 * plays the caster's spell animation, waits time seconds, damages enemy units within range of the
 * point, and replays its own animation. It unlocks the caster after the last round. Update
 * destroys the effect early if the caster is gone or its orderId no longer matches the one Lock
 * returned.
 */
using System.Collections;
using UnityEngine;

public class Blizzard : MonoBehaviour, ISpellEffect
{


    [Header("Data")]
    [SerializeField]
    int
        amount;
    [SerializeField]
    float
        range,
        time;


    [Header("State")]
    [SerializeField]
    Data
        source;


    [Header("Requirement")]
    [SerializeField]
    Animation
        animation;


    uint orderId;
    Vector3 position;


    public void SpellBeginning(CapabilityTarget target, Data source, float damage)
    {
        this.source = source;

        position = target.point;
        orderId = source.Lock();

        StartCoroutine(Action(damage));
    }

    IEnumerator Action(float damage)
    {
        for (int i = 0; i < amount; i++)
        {
            source.movement.AnimationPlay("spell1");

            yield return new WaitForSeconds(time);
            // Damage is passed negated, so ArmyUnitHealth receives a health change of -damage.
            Main.ArmyUnitHealth(Main.ArmyUnitInRange(new Main.Enemy(source.contender), position, range), source, -damage);

            // Each round waits for the previous "action" animation to finish before starting it
            // again.
            yield return new WaitWhile(() => animation.isPlaying);
            animation.Play("action");
        }

        source.Unlock();
        End();
    }

    void End()
    {
        Destroy(gameObject);
    }


    void Update()
    {
        if (!source || source.orderId != orderId)
            End();
    }
}
