/*
 * Moves an enemy into a ring around its attack target while it waits to attack, as a NodeCanvas
 * action task. OnExecute ends any combo in the attack manager and resets steering and hold state.
 * After that, OnUpdate picks one branch each frame: it forces Hold, runs the recorded hold,
 * approaches the nearest ring slot or retreats, depending on the current decision's positioning
 * mode. ExitIfConditionsMet runs first in both and ends the task on disabled movement, when
 * IsAttackTargetShuyan is false, or on attack and focus statuses. The blackboard parameters carry
 * hold state between frames.
 */
using UnityEngine;
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;

public class MoveToOuterPosition : ActionTask
{
    EnemyBase         enemy;

    BBParameter<float> distanceOffset      = 0;

    BBParameter<float> lastCautiousAttack  = 0; 
    BBParameter<float> distanceAtHold      = 0;

    BBParameter<bool>  holding             = false;
    BBParameter<bool>  shifting            = false;
    BBParameter<float> shiftEnd            = float.MinValue;
    BBParameter<float> nextShift           = float.MinValue;

    BBParameter<bool>  shiftingLeft        = false;

    private const float CAUTIOUS_ATTACK_COOLDOWN    = 3.0f;
    private const float CAUTIOUS_ATTACK_DISTANCE    = 1.5f;

    private const float HOLDING_RELEASE_CHANGE      = 1.5f;
    private const float SHIFT_COOLDOWN              = 10.0f;

    protected override string OnInit(){
        return base.OnInit();
    }

    protected override void OnExecute()
    {
        enemy = agent.GetComponent<EnemyBase>();
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null) {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
        }
        if (ExitIfConditionsMet(enemy))
            return;

        // Each run gets its own extra radius between 0 and 0.75, which NearestPositionMode adds to
        // the outer circle distance.
        distanceOffset.value = UnityEngine.Random.Range(0.0f, 0.75f);

        EnemyMotor myMotor = enemy.AI.Motor;

        // An enemy already following a path ends the task at once as a success, before its
        // steering is touched.
        if (myMotor.IsFollowingPath())
        {
            EndAction(true);
            return;
        }

        myMotor.SteeringBehaviours.ResetEnabledBehaviours();
        myMotor.SteeringBehaviours.EnableDefaultBehaviours();

        // Clears hold state left on the blackboard by an earlier run, so the first update
        // approaches rather than holds.
        lastCautiousAttack.value = Time.time;
        holding.value = false;
        nextShift.value = float.MinValue;
        distanceAtHold.value = 0.0f;
    }

    protected override void OnUpdate()
    {
        if (enemy == null)
            enemy = agent.GetComponent<EnemyBase>();
        if (ExitIfConditionsMet(enemy))
            return;

        EnemyPositioning positionMode = enemy.AI.GetCurrentDecision().Positioning;

        // The AI's own hold flag takes priority: steering is cut down to Hold alone, without the
        // default behaviours, and no hold distance is recorded.
        if (enemy.AI.IsHoldingPosition())
        {
            var behaviours = enemy.AI.Motor.SteeringBehaviours;
            behaviours.ResetEnabledBehaviours();
            behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
        }
        else if (holding.value)
        {
            HoldingPosition(enemy);
        }
        else if (positionMode == EnemyPositioning.Nearest)
        {
            if (NearestPositionMode(enemy))
            {
                StartHold(enemy);
            }
        }
        else if (positionMode == EnemyPositioning.Retreat || positionMode == EnemyPositioning.CautiousRetreat)
        {
            bool cautious = positionMode == EnemyPositioning.CautiousRetreat;
            RetreatMode(enemy, cautious);
        }
    }

    /// <summary>
    /// Flees from the target while Hold is also on. In the cautious variant the task ends
    /// successfully once the target is within 1.5 units and the AI is off cooldown. For example, at
    /// 1.2 units with no cooldown the task ends, but at 1.2 units during a cooldown the enemy keeps
    /// fleeing.
    /// </summary>
    private void RetreatMode(EnemyBase enemy, bool cautious)
    {
        EnemySteeringBehaviours behaviours = enemy.AI.Motor.SteeringBehaviours;

        behaviours.ResetEnabledBehaviours();
        behaviours.EnableDefaultBehaviours();
        behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Flee, true);
        behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);

        // The flee point is refreshed every frame, so it follows a moving target.
        behaviours.FleeTarget = enemy.AI.AttackTarget.transform.position;

        if (cautious)
        {
            float distanceToTarget = Vector3.Distance(behaviours.FleeTarget, enemy.EnemyTransform.position);
            if (distanceToTarget < CAUTIOUS_ATTACK_DISTANCE)
            {
                if (!enemy.AI.IsInCooldown())
                {
                    EndAction(true);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Steers toward a slot on the line from the target through the enemy. The slot sits at
    /// InnerCircleDistance when the attack manager reports InnerCircle, otherwise at
    /// OuterCircleDistance plus this run's random offset. Returns true within 5 percent beyond that
    /// radius: with a 4 unit radius, any distance under 4.2 counts as arrived, which OnUpdate turns
    /// into a hold.
    /// </summary>
    private bool NearestPositionMode(EnemyBase enemy)
    {
        EnemySteeringBehaviours behaviours = enemy.AI.Motor.SteeringBehaviours;

        behaviours.ResetEnabledBehaviours();
        behaviours.EnableDefaultBehaviours();

        behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);

        Transform target = enemy.AI.AttackTarget.transform;
        Vector3 targetToMe = enemy.EnemyTransform.position - target.position;
        float distanceToTarget = targetToMe.magnitude;
        // Normalizing after taking the length keeps distanceToTarget as the real distance. If the
        // enemy sits exactly on the target, Unity normalizes to a zero vector and the slot falls
        // on the target itself.
        targetToMe.Normalize();

        AttackStatus status = Singleton<EntityManager>.Instance.AttackManager.GetAttackStatus(enemy);

        float targetOffset;
        bool positionAvailable = status == AttackStatus.InnerCircle;
        if (positionAvailable)
        {
            targetOffset = Singleton<EntityManager>.Instance.InnerCircleDistance;
        }
        else
        {
            targetOffset = Singleton<EntityManager>.Instance.OuterCircleDistance + distanceOffset.value;
        }

        // Scaling the unit direction and adding the target position gives a world point
        // targetOffset away from the target, on the enemy's side.
        targetToMe *= targetOffset;
        targetToMe += target.position;

        behaviours.SeekTarget = targetToMe;

        if (distanceToTarget < (targetOffset * 1.05f))
        {
            return true;
        }
        return false;
    }

    private void StartHold(EnemyBase enemy)
    {
        holding.value = true;
        // HoldingPosition compares later distances against this one to decide when the hold ends.
        distanceAtHold.value = Vector3.Distance(enemy.AI.AttackTarget.transform.position, enemy.EnemyTransform.position);
    }

    private void StartShift(float duration)
    {
        if (nextShift.value > Time.time)
        {
            return;
        }
        shiftEnd.value = Time.time + duration;
        shifting.value = true;
        nextShift.value = Time.time + duration + SHIFT_COOLDOWN;
        shiftingLeft.value = UnityEngine.Random.Range(0, 2) == 0;
    }

    private void HoldingPosition(EnemyBase enemy)
    {
        EnemySteeringBehaviours behaviours = enemy.AI.Motor.SteeringBehaviours;

        behaviours.ResetEnabledBehaviours();
        behaviours.EnableDefaultBehaviours();

        float newDistance = Vector3.Distance(enemy.AI.AttackTarget.transform.position, enemy.EnemyTransform.position);
        // The change is taken as an absolute value, so the hold ends whether the target comes
        // closer or moves away: held at 4.0, it releases at 5.5 or at 2.5.
        float distanceDelta = Mathf.Abs(newDistance - distanceAtHold.value);

        if (distanceDelta >= HOLDING_RELEASE_CHANGE)
        {
            // The release takes effect on the next frame; this frame still enables steering below.
            holding.value = false;
        }

        if (shifting.value)
        {
            behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.CircleShift, true);

            behaviours.CircleShiftLeft = shiftingLeft.value;
            behaviours.CircleShiftDistance = newDistance;

            if (Time.time >= shiftEnd.value)
            {
                shifting.value = false;
            }
        }
        else
        {
            // Outside a shift, the enemy keeps the default behaviours plus Hold.
            behaviours.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
        }
    }

    /// <summary>
    /// Returns true only after ending the task, so callers must return at once. Disabled movement
    /// ends the task with failure, and every other exit ends it with success.
    /// </summary>
    private bool ExitIfConditionsMet(EnemyBase enemy)
    {
        if (enemy.AI.IsMovementDisabled())
        {
            EndAction(false);
            return true;
        }

        if (!enemy.IsAttackTargetShuyan())
        {
            EndAction(true);
            return true;
        }

        AttackStatus status = Singleton<EntityManager>.Instance.AttackManager.GetAttackStatus(enemy);

        switch (status)
        {
            case AttackStatus.Attack:
            case AttackStatus.FocusModeEnemy:
            case AttackStatus.FocusMode:
                // An Attack status normally ends the task, but an enemy with
                // cautiousRetreatSpecialCase set that is still cooling down stays here; the two
                // focus statuses always end it.
                if (status == AttackStatus.Attack && enemy.AI.cautiousRetreatSpecialCase && enemy.AI.IsInCooldown())
                {
                    // stay in this task while the attack is cooling down
                } 
                else {
                    EndAction(true);
                    return true;
                }
                break;

            default:
                // In any other status, the special-case enemy leaves as soon as its cooldown is
                // over.
                if (enemy.AI.cautiousRetreatSpecialCase && !enemy.AI.IsInCooldown())
                {
                    EndAction(true);
                    return true;
                }
                break;
        }

        return false;
    }
}
