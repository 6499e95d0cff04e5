/*
 * Moves a unit along grid paths, one waypoint at a time in FixedUpdate. MovementStart and
 * MovementEnd switch the moving state, the animation and the rigidbody mass. The follow coroutines
 * re-path toward another Movement's target. attackPriority tells Attack whether it may pick
 * targets on its own; MovementEnd restores it and starts a new search. The health bar is kept
 * above the unit in LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

public class Movement : MonoBehaviour
{
    public bool move;

    [Header("State")]
    public bool attackPriority = true;

    [Header("Actual values")]
    public Movement objectFollow;
    public bool followAttack;
    public List<Vector2> path;
    float speedMultiplier = 1;
    public float speed;
    public Vector3 target;
    public Unit unit;

    [Header("Necessary ingredients")]
    public Animation animation;
    public Attack attack;
    public Data data;
    public Rigidbody rigidbody;

    /// <summary>
    /// Arrival tolerance, set for each waypoint.
    /// </summary>
    [SerializeField]
    float requirementDistance;

    public void Beginning(Unit unit)
    {
        this.unit = unit;
        speed = unit.speed;
        target = transform.position;
    }
    void LateUpdate()
    {
        data.healthBar.position = transform.position + unit.healthBarPosition;
    }

    void FixedUpdate()
    {
        if (!move) return;

        if (Vector3.Distance(target, transform.position) < requirementDistance)
        {
            if (path.Count > 0)
            {
                PathTargetAssignment();
            }
            else
            {
                MovementEnd();
                return;
            }
        }
        // speed is a distance per physics step, not per second: 0.05 at multiplier 1 moves 0.05
        // each step.
        rigidbody.position = Vector3.MoveTowards(transform.position, target, speed * speedMultiplier);
    }

    /// <summary>
    /// If attackPriority was false, the unit has just finished a non-attack move, so it now
    /// searches for targets.
    /// </summary>
    public void MovementEnd()
    {
        move = false;
        path = null;
        AnimationPlay("stand");
        rigidbody.mass = 1;
        bool attackPriorityOld = attackPriority;
        attackPriority = true;
        if (!attackPriorityOld) attack.AttackPreparing();
    }

    /// <summary>
    /// auto=true is Attack's own chase and skips the order handling. For orders, an attack-move is
    /// ignored while attacking, and a plain move breaks the attack with attack=false. Mass is
    /// randomized between 0 and 100 while walking and reset to 1 at the end.
    /// </summary>
    public void MovementStart(List<Vector2> list, bool attack = true, Movement movement = null, bool auto = false)
    {
        if (!auto)
        {
            if (this.attack.attack)
            {
                if (attack) return;
                else this.attack.AttackBreak(false);
            }
            this.attack.targetChoosen = false;
            objectFollow = movement;
            attackPriority = attack;
        }
        move = true;
        path = list;

        PathTargetAssignment();

        AnimationPlay("walk");
        rigidbody.mass = Random.value * 100;
    }

    /// <summary>
    /// Consumes the first waypoint. Tolerance is 0.01 plus 0.2 times ToInt of whether more
    /// waypoints follow, so intermediate points get extra slack.
    /// </summary>
    void PathTargetAssignment()
    {
        target = path[0].ToVector3();
        transform.LookAt(target);
        path.RemoveAt(0);
        
        requirementDistance = 0.01f + (path.Count > 0).ToInt() * 0.2f;
    }
    bool FollowNotFarEnough()
    {
        return Vector3.Distance(transform.position, objectFollow.target) < 1.5f;
    }

    /// <summary>
    /// Re-paths every second toward a point offset back from the followed unit's target by
    /// Main.Vector3Direction. When close enough or no path is found, it switches to FollowWait.
    /// </summary>
    System.Collections.IEnumerator FollowProcess()
    {
        while (objectFollow)
        {
            Vector3 target = objectFollow.target;
            Vector3 direction = Main.Vector3Direction(transform.position, target);

            if (FollowNotFarEnough() || !Info.grid.PathFind(transform.position, target - direction, null))
            {
                StartCoroutine(FollowWait());
                yield break;
            }
            else
            {
                MovementStart(Info.grid.path, followAttack, objectFollow, false);

                yield return new WaitForSeconds(1);
            }
        }
    }

    /// <summary>
    /// Following itself or the unit it already follows is ignored; the previous follow coroutines
    /// are stopped first.
    /// </summary>
    public void FollowStart(Movement movement, bool attack = true)
    {
        if (movement == this || objectFollow == movement) return;

        if (objectFollow) StopAllCoroutines();

        objectFollow = movement;
        followAttack = attack;
        this.attack.targetChoosen = false;
        
        StartCoroutine(FollowProcess());

        data.OrderNew();
    }

    /// <summary>
    /// Polls every frame until the followed unit is moving to a new target more than 1.5 away, then
    /// re-paths.
    /// </summary>
    System.Collections.IEnumerator FollowWait()
    {
        while (objectFollow)
        {
            if (!objectFollow.move || objectFollow.target == target || FollowNotFarEnough())
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                StartCoroutine(FollowProcess());
                break;
            }
        }
    }

    void AnimationMovementSpeed()
    {
        animation["walk"].speed = speedMultiplier;
    }

    public void AnimationAttackSpeed()
    {
        animation["attack"].speed = attack.speedMultiplier;
    }

    public void AnimationOverWrite(string name)
    {
        animation.Stop();
        AnimationPlay(name);
    }

    public void AnimationPlay(string name)
    {
        animation.Play(name);
    }

    /// <summary>
    /// Free means not moving and having no attack target; Data uses this to decide on alarms.
    /// </summary>
    public bool IsFree()
    {
        return !move && !attack.target;
    }

    /// <summary>
    /// Reverses SpeedChangeEnable with the same value, as in Attack.
    /// </summary>
    public void SpeedChangeDisable(float value)
    {
        speedMultiplier *= 1 / (1 - value);
        AnimationMovementSpeed();
    }

    public void SpeedChangeEnable(float value)
    {
        speedMultiplier *= 1 - value;
        AnimationMovementSpeed();
    }
}
