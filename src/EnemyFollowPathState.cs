/*
 * Moves the enemy along the motor's given path for as long as IsFollowingPath holds, stopping in
 * place while movement is disabled. Entering ends any combo with the attack manager and starts the
 * path. Every exit force-stops the motor. Losing the AI, the motor or the path sends the machine
 * to the default state.
 */
using UnityEngine;

public class EnemyFollowPathState : State<EnemyStateMachine>
{
    public EnemyFollowPathState() { }

    public override void OnEnter(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner)) return;

        if (Singleton<EntityManager>.Instance && Singleton<EntityManager>.Instance.AttackManager != null)
        {
            Singleton<EntityManager>.Instance.AttackManager.EndedCombo(owner.enemy);
        }
        owner.enemyAI.Motor.StartFollowPath();
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        if (ExitIfConditionsMet(owner)) return;

        if (owner.enemyAI.IsMovementDisabled())
        {
            owner.enemyAI.Motor.ForceStop();
        }
        else
        {
            owner.enemyAI.Motor.FollowGivenPath();
        }
    }

    public override void OnExit(EnemyStateMachine owner)
    {
        owner.enemyAI.Motor.ForceStop();
    }

    private bool ExitIfConditionsMet(EnemyStateMachine owner)
    {
        if (owner.enemyAI == null || owner.enemyAI.Motor == null || !owner.enemyAI.Motor.IsFollowingPath())
        {
            owner.GetFSM().ChangeState(owner.GetDefaultState());
            return true;
        }

        return false;
    }
}
