/*
 * Sends the AI's whole army at an enemy. ArmyNumberChanged keeps a running total, and once no unit
 * reports IsFree and the total reaches foodTarget, Attack marches every unit to the nearest
 * enemy-held gold mine.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AI_Army : MonoBehaviour
{
    [Header("State")]
    public List<Data> army;
    public Vector2 armyPosition;

    public int foodTarget;
    public Vector2 lastAttackPosition;

    [Header("Requirement")]
    public AI ai;

    private int foodLimit;

    private void Attack()
    {
        Vector3 attackPosition = AttackPosition();
        ai.contender.ArmySelection(ai.contender.armyUnit.ToArray());
        ai.contender.ArmyMarch(attackPosition, true);

        lastAttackPosition = attackPosition.ToVector2();
    }

    public void ArmyNumberChanged(int value)
    {
        foodLimit += value;

        if (GetArmy().Any(o => o.IsFree())) return;

        if (foodLimit >= foodTarget)
        {
            // Invoke finds the method by its name, so renaming Attack would stop attacks without
            // any error.
            Invoke("Attack", 0.1f);
        }
    }

    /// <summary>
    /// Picks the nearest grid point to armyPosition among occupied mines of other teams, skipping
    /// the point attacked last; with no candidate it returns the zero vector.
    /// </summary>
    public Vector3 AttackPosition()
    {
        var res = Vector2.zero;
        float min = 1000000f;

        foreach (var o in Info.map.goldMine)
        {
            if (!o.occupied || o.contender.team == ai.contender.team) continue;

            var point = Info.grid.GridNearPoint(o.position);
            if (point == lastAttackPosition) continue;
            var dist = Vector2.Distance(point, armyPosition);

            if (dist < min)
            {
                min = dist;
                res = point;
            }
        }
        return res.ToVector3();
    }

    private List<Movement> GetArmy()
    {
        return ai.contender.army;
    }
}
