/*
 * Positions an enemy while the state machine's focus mode conditions hold, and leaves for the
 * default state as soon as they don't. With status FocusModeEnemy, the enemy arrives on Shuyan's
 * position and asks the attack manager to start the focus animation once within attack range,
 * succeeding at most once per visit. Otherwise it holds while following a path or when Shuyan
 * isn't its target. In all other cases it arrives at a point on the outer circle around the
 * target.
 */
using UnityEngine;

public class EnemyFocusModeState : State<EnemyStateMachine>
{
    private bool focusModeLaunched;
    /// <summary>
    /// Random 0 to 0.75 added to the outer circle radius, rolled on each entry.
    /// </summary>
    private float distanceOffset;
    private EnemySteeringBehaviours steering;

    public EnemyFocusModeState() { }

    public override void OnEnter(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner)) return;

        // Steering is cached on the first entry and reused afterwards.
        if (steering == null)
        {
            steering = owner.enemyAI.Motor.SteeringBehaviours;
        }

        steering.ResetEnabledBehaviours();
        steering.EnableDefaultBehaviours();
        steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);

        focusModeLaunched = false;
        distanceOffset = Random.Range(0, 0.75f);
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner)) return;

        var status = owner.enemyAI.GetAttackStatus();
        if (status == AttackStatus.FocusModeEnemy)
        {
            Vector3 target = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
            steering.SeekTarget = target;

            // if we're in range of player, attack
            Vector3 enemyPos = owner.transform.position;
            float distance = Vector3.Distance(target, enemyPos);
            float attackRange = owner.enemy.CombatController.AttackRange;
            // Until BeginFocusAnimation succeeds, it is retried every frame in range. After
            // success, or while out of range, the branch below only re-enables Arrive if something
            // turned it off.
            if (!focusModeLaunched && distance <= attackRange)
            {
                var launched = Singleton<EntityManager>.Instance.AttackManager.BeginFocusAnimation(owner.enemy);
                if (launched)
                {
                    focusModeLaunched = true;
                }
            }
            else if (!steering.isOn(EnemySteeringBehaviours.Behaviours.Arrive))
            {
                // reset enabled behaviours
                steering.ResetEnabledBehaviours();
                steering.EnableDefaultBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            }
        }
        else
        {
            if (owner.enemyAI.Motor.IsFollowingPath())
            {
                steering.ResetEnabledBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
                return;
            }

            if (!owner.enemy.IsAttackTargetShuyan())
            {
                steering.ResetEnabledBehaviours();
                steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, true);
                return;
            }
            //move to outer circle around the player regardless how far away they are
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Arrive, true);
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Flee, false);
            steering.SetBehaviourEnabled(EnemySteeringBehaviours.Behaviours.Hold, false);

            // Make position around shuyan
            Transform shuyan = owner.enemyAI.AttackTarget.transform;
            Vector3 direction = owner.enemy.EnemyTransform.position - shuyan.position;
            direction.Normalize();
            // Example: an enemy 4 units east of the target, with outer distance 3 and offset 0.5,
            // gets a seek point 3.5 units east of the target. If the enemy stands exactly on the
            // target, Normalize yields zero and the point becomes the target itself.
            direction *= (Singleton<EntityManager>.Instance.OuterCircleDistance + distanceOffset);
            direction += shuyan.position;

            steering.SeekTarget = direction;
        }
    }

    public override void OnExit(EnemyStateMachine owner)
    {
    }

    private bool ExitIfConditionsMet(EnemyStateMachine owner)
    {
        if (!owner.FocusModeTransitionConditionsMet())
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }

        return false;
    }
}
