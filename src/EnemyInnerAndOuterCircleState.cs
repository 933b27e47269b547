/*
 * Keeps an enemy around Shuyan at a distance set by the AI's current decision between attacks.
 * Each update runs ExitIfConditionsMet first. It then holds in place, keeps a hold started
 * earlier, arrives on the inner or outer circle (Nearest) and starts a hold once close enough, or
 * flees the target (Retreat and CautiousRetreat). A hold ends when the target distance changes by
 * HOLDING_RELEASE_CHANGE. Cautious enemies return to the default state when close and out of
 * cooldown.
 */
using UnityEngine;

public class EnemyInnerAndOuterCircleState : State<EnemyStateMachine>
{
    private const float CAUTIOUS_ATTACK_COOLDOWN = 3;
    /// <summary>
    /// Target distance under which a cautious retreat stops fleeing and returns to the default
    /// state, provided the AI isn't in cooldown.
    /// </summary>
    private const float CAUTIOUS_ATTACK_DISTANCE = 1.5f;
    /// <summary>
    /// Change in target distance, in either direction, that ends a hold. Example: a hold begun at 3
    /// is released at 1.5 or below, or at 4.5 or above.
    /// </summary>
    private const float HOLDING_RELEASE_CHANGE = 1.5f;
    private const float SHIFT_COOLDOWN = 10; // Amount of time between each shift
    private float shiftEnd = float.MinValue; // Time to end the current circle shift in seconds
    private float nextShift = float.MinValue; // Time to allow next circle shift in seconds
    private float distanceOffset;
    private float lastCautiousAttack; // Time since last cautious attack in seconds
    /// <summary>
    /// Target distance recorded by StartHold, which HoldingPosition compares against the live
    /// distance.
    /// </summary>
    private float distanceAtHold;
    /// <summary>
    /// True from StartHold until the distance change that releases it. While true, HoldingPosition
    /// takes the place of the positioning modes.
    /// </summary>
    private bool holding;
    private bool shifting;
    private bool shiftingLeft;
    private EnemyBase enemy;
    private EnemySteeringBehaviours steering;

    public EnemyInnerAndOuterCircleState() { }

    public override void OnEnter(EnemyStateMachine owner)
    {
        enemy = owner.enemy;
        steering = owner.enemyAI.Motor.SteeringBehaviours;

        // The combo is ended before the exit checks, so leaving this state at once still releases
        // it.
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
        }

        if (ExitIfConditionsMet(owner)) return;

        // The random 0 to 0.75 widens only the outer circle; the inner circle distance is used as
        // is.
        distanceOffset = Random.Range(0, 0.75f);

        EnemyMotor motor = enemy.AI.Motor;
        // A path in progress takes priority, so the enemy goes to the follow path state before any
        // steering is set up.
        if (motor.IsFollowingPath())
        {
            owner.GetFSM().ChangeState(owner.GetFollowPathState());
            return;
        }

        motor.SteeringBehaviours.ResetEnabledBehaviours();
        motor.SteeringBehaviours.EnableDefaultBehaviours();
        lastCautiousAttack = Time.time;
        holding = false;
        // Clears any hold or shift timing left over from an earlier visit.
        nextShift = float.MinValue;
        distanceAtHold = 0;
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        if (enemy == null)
        {
            enemy = owner.enemy;
        }

        if (steering == null)
        {
            steering = owner.enemyAI.Motor.SteeringBehaviours;
        }

        if (ExitIfConditionsMet(owner)) return;

        EnemyPositioning positioning = enemy.AI.GetCurrentDecision().Positioning;
        // An AI-level hold overrides this state's own hold and positioning on every frame.
        if (enemy.AI.IsHoldingPosition())
        {
            steering.ResetEnabledBehaviours();
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
            return;
        }
        else if (holding)
        {
            HoldingPosition(enemy);
        }
        else if (positioning == EnemyPositioning.Nearest)
        {
            // Arrives at the circle point and freezes there once within 5% of its radius.
            if (NearestPositionMode(enemy))
            {
                StartHold(enemy);
            }
        }
        else if (positioning == EnemyPositioning.Retreat || positioning == EnemyPositioning.CautiousRetreat)
        {
            RetreatMode(owner, positioning == EnemyPositioning.CautiousRetreat);
        }
    }

    public override void OnExit(EnemyStateMachine owner)
    {
    }

    /// <summary>
    /// Flees the target with Hold also enabled, reapplied every frame. For a cautious retreat, the
    /// enemy goes back to the default state once within CAUTIOUS_ATTACK_DISTANCE and out of
    /// cooldown, and that state redispatches it.
    /// </summary>
    private void RetreatMode(EnemyStateMachine owner, bool cautious)
    {
        steering.ResetEnabledBehaviours();
        steering.EnableDefaultBehaviours();
        steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Flee, true);
        steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
        steering.FleeTarget = enemy.AI.AttackTarget.transform.position;

        if (cautious)
        {
            float distance = Vector3.Distance(steering.FleeTarget, enemy.EnemyTransform.position);
            if (distance < CAUTIOUS_ATTACK_DISTANCE && !enemy.AI.IsInCooldown())
            {
                owner.GetFSM().ChangeState(owner.GetDefaultState());
                return;
            }
        }
    }

    /// <summary>
    /// Seeks the point on the ring around the target along the enemy's current bearing. The radius
    /// is the inner circle distance for InnerCircle status, else the outer distance plus
    /// distanceOffset. Returns true when the enemy is inside 1.05 times that radius. Example:
    /// radius 2 reports true at any distance under 2.1, including points well inside the ring.
    /// </summary>
    private bool NearestPositionMode(EnemyBase enemy)
    {
        steering.ResetEnabledBehaviours();
        steering.EnableDefaultBehaviours();
        steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);

        Transform shuyan = enemy.AI.AttackTarget.transform;
        Vector3 direction = enemy.EnemyTransform.position - shuyan.position;
        float currDist = direction.magnitude;
        direction.Normalize();
        AttackStatus status = enemy.AI.GetAttackStatus();
        float dist;
        bool inner = status == AttackStatus.InnerCircle;
        if (inner)
        {
            dist = Singleton<EntityManager>.Instance.InnerCircleDistance;
        }
        else
        {
            dist = Singleton<EntityManager>.Instance.OuterCircleDistance + distanceOffset;
        }

        direction *= dist;
        direction += shuyan.position;

        steering.SeekTarget = direction;

        return currDist < (dist * 1.05f); // if within 5% tolerance of goal distance
    }

    private void StartHold(EnemyBase enemy)
    {
        holding = true;
        distanceAtHold = Vector3.Distance(enemy.AI.AttackTarget.transform.position, enemy.EnemyTransform.position);
    }

    private void StartShift(float duration)
    {
        if (nextShift <= Time.time)
        {
            shiftEnd = Time.time + duration;
            shifting = true;
            nextShift = (Time.time + duration) + SHIFT_COOLDOWN;
            shiftingLeft = (Random.Range(0, 2) == 0);
        }
    }

    /// <summary>
    /// Keeps the enemy in place, or circle-shifting while a shift is active, until the target
    /// distance drifts from distanceAtHold. Releasing only clears holding, so the positioning modes
    /// resume on the next update.
    /// </summary>
    private void HoldingPosition(EnemyBase enemy)
    {
        EnemySteeringBehaviours behaviours = enemy.AI.Motor.SteeringBehaviours;
        behaviours.ResetEnabledBehaviours();
        behaviours.EnableDefaultBehaviours();

        float distance = Vector3.Distance(
            enemy.AI.AttackTarget.transform.position, enemy.EnemyTransform.position
        );
        float distDiff = Mathf.Abs(distance - distanceAtHold);
        if (distDiff >= HOLDING_RELEASE_CHANGE)
        {
            holding = false;
        }

        if (shifting)
        {
            behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.CircleShift, true);
            behaviours.CircleShiftLeft = shiftingLeft;
            behaviours.CircleShiftDistance = distance;

            if (Time.time >= shiftEnd)
            {
                shifting = false;
            }
        }
        else
        {
            behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
        }
    }

    /// <summary>
    /// Sends the machine to the default state when movement is disabled, Shuyan isn't the target,
    /// or the status is Attack or a focus mode. A cautiousRetreatSpecialCase enemy stays on Attack
    /// while in cooldown, and on the circle statuses leaves once its cooldown is over. Returns true
    /// only after such a change.
    /// </summary>
    private bool ExitIfConditionsMet(EnemyStateMachine owner)
    {
        if (enemy.AI.IsMovementDisabled())
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }

        if (!enemy.IsAttackTargetShuyan())
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }

        var status = owner.enemyAI.GetAttackStatus();
        switch (status)
        {
            case AttackStatus.Attack:
                if (status == AttackStatus.Attack &&
                    enemy.AI.cautiousRetreatSpecialCase &&
                    enemy.AI.IsInCooldown())
                {
                    // combo' cautious retreat are allowed to combo close
                    return false;
                }
                owner.GetFSM().ChangeState(owner.GetDefaultState());
                return true;
            case AttackStatus.FocusModeEnemy:
            case AttackStatus.FocusMode:
                owner.GetFSM().ChangeState(owner.GetDefaultState());
                return true;
            default:
                //state is ideal, but if it needs to cooldown periodically, and currently isnt, exit, otherwise continue
                if (enemy.AI.cautiousRetreatSpecialCase &&
                    !enemy.AI.IsInCooldown())
                {
                    owner.GetFSM().ChangeState(owner.GetDefaultState());
                    return true;
                }
                return false;
        }
    }
}
