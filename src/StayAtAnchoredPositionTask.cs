/*
 * Keeps an enemy at its anchor point until it should attack, as a NodeCanvas action task.
 * OnExecute ends any combo and decides whether to walk back to the anchor. OnUpdate then steers
 * there with Arrive and switches to Hold within 0.25 units. CheckExitConditions runs first in both
 * and ends the task with failure on enemy focus mode, on a missing anchor, or once the target is
 * in view and either in start-attack range or already flagged for attack. OnStop stops the motor
 * and faces the attack target.
 */
using NodeCanvas.Framework;
using NodeCanvas.Framework.Internal;
using UnityEngine;

public class StayAtAnchoredPositionTask : ActionTask
{
    /// <summary>
    /// Set at start when the enemy is not flagged to attack, and cleared once it reaches the
    /// anchor.
    /// </summary>
    bool returnToAnchorPoint;

    EnemyBase enemy;
    EnemySteeringBehaviours steering;

    // called when task started
    protected override void OnExecute()
    {
        enemy = agent.GetComponent<EnemyBase>();
        steering = enemy.AI.Motor.SteeringBehaviours;
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null) {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(enemy);
        }
        if (CheckExitConditions(enemy))
            return;
 
        // A target out of view clears the attack flag, which in turn sends the enemy back to the
        // anchor.
        if (!enemy.AI.IsTargetInViewRange())
        {
            enemy.AI.shouldAttack = false;
        }

        if (!enemy.AI.shouldAttack)
        {
            returnToAnchorPoint = true;
        }
    }

    protected override void OnUpdate()
    {
        if (enemy == null)
            enemy = agent.GetComponent<EnemyBase>();
        if (CheckExitConditions(enemy))
            return;

        if (enemy.AI.IsMovementDisabled())
        {
            enemy.AI.Motor.ForceStop();
        }

        if (steering == null)
        {
            steering = enemy.AI.Motor.SteeringBehaviours;
            if (steering == null)
            {
                Debug.LogError("StayAtAnchorPoint Task - steering behaviours is null");
                EndAction(true);
                return;
            }
        }

        // Behaviours are reset every frame, so after arrival no behaviour stays enabled by this
        // task.
        steering.ResetEnabledBehaviours();

        float distanceToAnchorPoint = Vector3.Distance(enemy.EnemyTransform.position, enemy.AI.anchorPoint.position);

        if (returnToAnchorPoint)
        {
            // For example, at 0.3 units the enemy keeps arriving; at 0.2 units it switches to
            // Hold, faces the target and stops.
            if (distanceToAnchorPoint > 0.25f)
            {
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
                steering.SeekTarget = enemy.AI.anchorPoint.position;
            }
            else
            {
                returnToAnchorPoint = false;
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
                enemy.AI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;

                enemy.AI.Motor.ForceStop();
            }
        }
        return;
    }

    // Called when the task is disabled.
    protected override void OnStop()
    {
        // Only acts when an agent exists, and looks up the enemy again if the field is unset.
        if (agent != null)
        {
            if (enemy == null)
                enemy = agent.GetComponent<EnemyBase>();
            enemy.AI.Motor.ForceStop();
            enemy.AI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;
        }
    }

    private bool CheckExitConditions(EnemyBase enemy)
    {
        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            var status = Singleton<EntityManager>.Instance.AttackManager.GetAttackStatus(enemy);
            if (status == AttackStatus.FocusModeEnemy)
            {
                EndAction(false);
                return true;
            }
        }

        if (enemy.AI.anchorPoint != null)
        {
            if (enemy.AI.IsTargetInViewRange())
            {
                enemy.AI.Motor.LookTarget = EnemyMotor.LookAt.AttackTarget;

                // A target in view ends the task when it is in start-attack range or when
                // shouldAttack was already set, and either path leaves shouldAttack set.
                if (enemy.AI.IsTargetInStartAttackRange() || enemy.AI.shouldAttack)
                {
                    enemy.AI.shouldAttack = true;
                    EndAction(false);
                    return true;
                }
            }
            else
            {
                // With the target out of view, the enemy looks at its seek position unless it is
                // mid-attack, and it loses the attack flag.
                if (!enemy.CombatController.isAttacking())
                {
                    enemy.AI.Motor.LookTarget = EnemyMotor.LookAt.SeekPosition;
                }

                enemy.AI.shouldAttack = false;
            }
        }
        else
        {
            EndAction(false);
            return true;
        }

        return false;
    }
}
