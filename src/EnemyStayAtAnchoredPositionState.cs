/*
 * Keeps an anchored enemy at its anchor point until its target is in view and in range, then hands
 * off to moving into attack position. OnEnter ends any combo and decides whether to walk back.
 * Each OnUpdate reruns the exit checks before steering toward the anchor and holding once there.
 */
using UnityEngine;


public class EnemyStayAtAnchoredPositionState : State<EnemyStateMachine>
{
    /// <summary>
    /// Persists across visits because the state object is reused. OnEnter only ever sets it to
    /// true.
    /// </summary>
    bool returnToAnchorPoint = false;
    EnemySteeringBehaviours steering = null;
    public override void OnEnter(EnemyStateMachine owner)
    {
        steering = owner.enemyAI.Motor.SteeringBehaviours;
        
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(owner.enemy);

        if (ExitIfConditionsMet(owner))
            return;

        if (!owner.enemyAI.IsTargetInViewRange())
            owner.enemyAI.shouldAttack = false;

        if (!owner.enemyAI.shouldAttack)
            returnToAnchorPoint = true;
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner))
            return;

        if (owner.enemyAI.IsMovementDisabled())
        {
            owner.enemyAI.Motor.ForceStop();
        }

        // Behaviours are cleared every frame and re-enabled below only while returning or on
        // arrival, so afterwards this state leaves none enabled.
        steering.ResetEnabledBehaviours();

        // The exit checks above leave this state when anchorPoint is null, so it is non-null here.
        float distanceFromAnchorPoint = Vector3.Distance(owner.enemy.EnemyTransform.position, owner.enemyAI.anchorPoint.position);

        if (returnToAnchorPoint)
        {
            // Within 0.25 units of the anchor counts as arrived: the enemy holds, faces the attack
            // target and stops.
            if (distanceFromAnchorPoint > 0.25f)
            {
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
                steering.SeekTarget = owner.enemyAI.anchorPoint.position;
            }
            else
            {
                returnToAnchorPoint = false;
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
                owner.enemyAI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;
                owner.enemyAI.Motor.ForceStop();
            }
        }
    }

    public override void OnExit(EnemyStateMachine owner)
    {
        owner.enemyAI.Motor.ForceStop();
        owner.enemyAI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;
    }

    bool ExitIfConditionsMet (EnemyStateMachine owner)
    {
        if (owner.enemyAI.GetAttackStatus() == AttackStatus.FocusModeEnemy)
        {
            owner.GetFSM().ChangeState(owner.GetFocusModeState());
            return true;
        }

        // With the target in view, the enemy faces it and leaves once the target is within
        // start-attack range or the enemy is already committed. shouldAttack stays set, so a
        // committed enemy keeps chasing while the target is visible. Out of view, it looks toward
        // its seek position unless mid-attack, and gives up the attack.
        if (owner.enemyAI.anchorPoint != null)
        {
            if (owner.enemyAI.IsTargetInViewRange())
            {
                owner.enemyAI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;

                if (owner.enemyAI.IsTargetInStartAttackRange() || owner.enemyAI.shouldAttack)
                {
                    owner.enemyAI.shouldAttack = true;

                    owner.GetFSM().ChangeState(owner.GetMoveToAttackPosState());
                    return true;
                }
            }
            else
            {
                if (!owner.enemy.CombatController.isAttacking())
                    owner.enemyAI.Motor.LookTarget = EnemyMotor.LookAt.SeekPosition;

                owner.enemyAI.shouldAttack = false;
            }

            return false;
        }
        else
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }
    }
}
