/*
 * Runs one unit's attack cycle. Sensor triggers call NewTarget and RemoveTarget to keep the enemy
 * list current. AttackPreparing picks a target with AttackSearch, and AttackStart runs
 * AttackProcess. If the unit has a Movement, AttackProcess first walks it into range by grid
 * pathfinding. AttackWait then counts down the wind-up, AttackAction hits or launches a missile,
 * and AttackWaitBreak waits out the cooldown before AttackContinue starts the next round.
 * Beginning must run first, because it sets range, statistic and the attack effect that Damage
 * calls without a null check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Attack : MonoBehaviour
{
    [Header("State")]
    public bool attack;

    [Header("Actual values")]
    public List<Data> enemy;
    /// <summary>
    /// Divides the cooldown and scales how fast the wind-up accumulates; changed only by
    /// multiplying, never by setting.
    /// </summary>
    public float speedMultiplier;
    /// <summary>
    /// Own reach, attackRange plus own size; the target's size is added separately at each check.
    /// </summary>
    public float range;
    public StatisticCommon statistic;
    public Data target;
    /// <summary>
    /// Set by TargetSet for an ordered target: AttackProcess then never retargets, and
    /// AttackContinue keeps attacking the same target while it lives.
    /// </summary>
    public bool targetChoosen;

    [Header("Necessary ingredients")]
    public Data data;
    public Movement movement;

    /// <summary>
    /// Set by Upgrade as a fraction of base damage and added to every hit in Damage.
    /// </summary>
    private float additionalDamage;
    private IAttackEffect attackEffect;

    /// <summary>
    /// Range is computed from the parameter because the statistic field is only assigned
    /// afterwards.
    /// </summary>
    public void Beginning(StatisticCommon statistic)
    {
        range = statistic.attackRange + statistic.size;
        AttackEffectSetNull();
        this.statistic = statistic;
    }

    /// <summary>
    /// Melee hits pass negative damage to Health; the damageMagic flag makes Health skip armor.
    /// Ranged hits delegate damage to the spawned missile.
    /// </summary>
    void AttackAction()
    {
        if (statistic.missile)
        {
            MissileCreate();
        }
        else
        {
            target.Health(data, -Damage(), statistic.damageMagic);
        }
        StartCoroutine(AttackWaitBreak(statistic.attackBreak));
    }

    /// <summary>
    /// StopAllCoroutines cancels AttackProcess, AttackWait and AttackWaitBreak together. Passing
    /// true keeps attack set, so NewTarget will not start a new search meanwhile.
    /// </summary>
    public void AttackBreak(bool attack)
    {
        this.attack = attack;
        target = null;
        StopAllCoroutines();
    }

    void AttackContinue()
    {
        if (targetChoosen && target)
        {
            AttackStart(target);
        }
        else
        {
            targetChoosen = false;
            AttackPreparing();
        }
    }

    /// <summary>
    /// The guard makes repeated calls harmless; stopping movement halts a unit that was still
    /// chasing.
    /// </summary>
    void AttackEnd()
    {
        if (!attack) return;

        attack = false;
        target = null;
        if (!movement) return;

        movement.MovementEnd();
    }

    /// <summary>
    /// Overwrites target as a side effect and reports whether it changed. A null result clears
    /// target, and the next AttackProcess pass then hands over to AttackContinue.
    /// </summary>
    bool AttackPossibility()
    {
        Data dataNow = target;
        target = AttackSearch();
        return dataNow != target;
    }

    public void AttackPreparing()
    {
        Data target = AttackSearch();
        if (target)
        {
            AttackStart(target);
        }
    }

    /// <summary>
    /// Units without Movement skip the range check entirely and go straight to the wind-up.
    /// </summary>
    IEnumerator AttackProcess()
    {
        while (true)
        {
            if (IsTargetMissing())
            {
                break;
            }
            // AttackPossibility may switch the target, so its size is read each pass.
            float range = this.range + target.statistic.size;

            if (movement)
            {
                Vector3 position = target.transform.position;

                if (Vector3.Distance(transform.position, position) > range)
                {
                    if (!targetChoosen)
                    {
                        // Only auto-picked targets are reconsidered, and only when another enemy
                        // exists; continue re-enters the loop at once, without yielding, using the
                        // new target.
                        if (enemy.Count > 1 && AttackPossibility()) continue;
                    }
                    // A path is requested on every out-of-range pass; on failure the unit simply
                    // retries after 0.05 s. auto=true leaves attackPriority and targetChoosen
                    // untouched.
                    if (Info.grid.PathFind(transform.position, position, target))
                    {
                        movement.MovementStart(Info.grid.path, true, null, true);
                    }
                    yield return new WaitForSeconds(0.05f);
                    continue;
                }
                else
                {
                    if (movement.move) movement.MovementEnd();
                    transform.LookAt(target.transform);
                    movement.AnimationPlay("attack");
                }
            }
            // The wind-up runs as a separate coroutine, so this loop ends here.
            StartCoroutine(AttackWait(statistic.attackTime)); break;
        }
    }

    /// <summary>
    /// distance is the gap between edges: centre distance minus own reach minus target size, so 0
    /// or less means in range. In-range enemies beat out-of-range ones. Among in-range enemies,
    /// priority wins first, then the deepest one (most negative gap). Out-of-range enemies are only
    /// compared by nearest gap until an in-range one appears. Example: reach 1.5, A of size 0.5 at
    /// 1.8 gives -0.2 and wins over B of size 0.5 at 3, which gives 1.0. Iterating backwards keeps
    /// RemoveAt from skipping entries.
    /// </summary>
    Data AttackSearch()
    {
        Data dataPreset = null;
        Data dataCoward = null;
        float distanceCoward = 10000;
        int count = enemy.Count;

        // Passive units, moving under an order without attack, never pick targets.
        if (count == 0 || IsPassive())
        {
            AttackEnd();
            return null;
        }
        
        for (int i = count - 1; i >= 0; --i)
        {
            Data unitData = enemy[i];

            if (!unitData)
            {
                enemy.RemoveAt(i);
                if (--count == 0)
                {
                    AttackEnd();
                    return null;
                }
                continue;
            }
            if (unitData.immortality) continue;

            float distance = Vector3.Distance(transform.position, unitData.transform.position) - range - unitData.statistic.size;
            if (distance > 0)
            {
                if (!dataCoward && distance < distanceCoward)
                {
                    distanceCoward = distance;
                    dataPreset = unitData;
                }
                continue;
            }
            if (dataCoward)
            {
                if (!unitData.statistic.priority && dataCoward.statistic.priority) continue;
                else if (unitData.statistic.priority == dataCoward.statistic.priority && distance > distanceCoward) continue;
            }
            dataCoward = unitData;
            distanceCoward = distance;
        }
        if (dataCoward) dataPreset = dataCoward;
        return dataPreset;
    }

    public void AttackStart(Data target)
    {
        attack = true;
        this.target = target;
        StartCoroutine(AttackProcess());
    }

    /// <summary>
    /// Time advances by speedMultiplier per second, so attackTime 1 at multiplier 0.5 needs 2 s. If
    /// the target vanishes, IsTargetMissing has already restarted the search.
    /// </summary>
    IEnumerator AttackWait(float time)
    {
        float sum = 0;
        while (sum < time)
        {
            yield return new WaitForEndOfFrame();
            if (IsTargetMissing()) yield break;
            sum += speedMultiplier * Time.deltaTime;
        }
        AttackAction();
    }

    IEnumerator AttackWaitBreak(float time)
    {
        // attackBreak 1 at multiplier 0.8 waits 1.25 s, then the attack animation is allowed to
        // finish.
        yield return new WaitForSeconds(time / speedMultiplier);
        if (movement) yield return new WaitWhile(() => movement.animation.isPlaying);
        AttackContinue();
    }

    /// <summary>
    /// Teammates are ignored; an idle unit starts searching at once.
    /// </summary>
    public void NewTarget(Transform target)
    {
        Data data = target.GetComponent<Data>();
        if (Info.SameTeam(data, this.data.contender)) return;

        enemy.Add(data);
        if (!attack) AttackPreparing();
    }

    /// <summary>
    /// The target field is left untouched, so a chase or swing already under way continues.
    /// </summary>
    public void RemoveTarget(Transform target)
    {
        Data data = target.GetComponent<Data>();
        enemy.Remove(data);
    }

    public void AttackEffectSet(IAttackEffect effect)
    {
        attackEffect = effect;
    }

    public void AttackEffectSetNull()
    {
        attackEffect = Info.attackEffectNull;
    }

    /// <summary>
    /// Example: base damage 10, upgrade 2, effect bonus 0, additionalDamage 5 gives 17. The
    /// effect's AttackStart is called once per hit.
    /// </summary>
    public float Damage()
    {
        float bonus = attackEffect.AttackStart(data, target);
        float damage = statistic.damage + data.upgrade.damage + bonus + additionalDamage;
        return damage;
    }

    /// <summary>
    /// Has a side effect: a lost target immediately triggers AttackContinue.
    /// </summary>
    bool IsTargetMissing()
    {
        if (!target)
        {
            AttackContinue();
            return true;
        }
        else return false;
    }

    bool IsPassive()
    {
        return movement && !movement.attackPriority;
    }

    /// <summary>
    /// The prefab's own position serves as a local offset from this unit: y goes straight up, x
    /// along right, z along forward. A prefab at (0.2, 1, 0.5) spawns 1 up, 0.2 right and 0.5
    /// ahead.
    /// </summary>
    void MissileCreate()
    {
        GameObject missileObject = statistic.missile;
        Vector3 position = missileObject.transform.position;
        Vector3 pathOffset = transform.position + new Vector3(0, position.y) + position.x * transform.right + position.z * transform.forward;

        GameObject missile = Instantiate(missileObject, pathOffset, missileObject.transform.rotation);
        missile.SendMessage("Beginning", new MissileInfo(this));
    }

    /// <summary>
    /// Reverses SpeedChangeEnable with the same value: 0.2 multiplies by 0.8 there and by 1.25
    /// here, restoring the original.
    /// </summary>
    public void SpeedChangeDisable(float value)
    {
        speedMultiplier *= 1 / (1 - value);
        movement.AnimationAttackSpeed();
    }
    public void SpeedChangeEnable(float value)
    {
        speedMultiplier *= 1 - value;
        movement.AnimationAttackSpeed();
    }

    /// <summary>
    /// If an attack was running, AttackBreak has just cleared target, so the check below only skips
    /// when the unit is idle with that same target. The order id is bumped in every case.
    /// </summary>
    public void TargetSet(Data data)
    {
        targetChoosen = true;
        if (attack)
        {
            AttackBreak(true);
            if (movement)
            {
                movement.AnimationOverWrite("attack");
            }
        }
        if (movement) movement.objectFollow = null;
        if (data != target)
        {
            AttackStart(data);
        }
        this.data.OrderNew();
    }

    /// <summary>
    /// Replaces rather than accumulates the bonus. With health 250 and value 0.1, max health rises
    /// by 25 and the unit is healed by 25, truncated to int.
    /// </summary>
    public void Upgrade(float value)
    {
        additionalDamage = statistic.damage * value;
        int addition = (int)(statistic.health * value);
        data.additionalHealth = addition;
        data.HealthState(addition);
    }
}
