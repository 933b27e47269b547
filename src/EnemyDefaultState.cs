/*
 * A dispatcher state with no behaviour of its own. Each update moves to the next state by
 * priority: focus mode first, then path following, then the anchor point, and otherwise moving to
 * attack position.
 */
using UnityEngine;

public class EnemyDefaultState : State<EnemyStateMachine>
{

    public EnemyDefaultState() { }

    public override void OnEnter(EnemyStateMachine owner)
    {
    }

    public override void OnUpdate(EnemyStateMachine owner)
    {
        if (owner.FocusModeTransitionConditionsMet())
        {
            owner.GetFSM().ChangeState(owner.GetFocusModeState());
            return;
        }

        if (owner.enemyAI.Motor.IsFollowingPath())
        {
            owner.GetFSM().ChangeState(owner.GetFollowPathState());
            return;
        }

        if (owner.enemyAI.anchorPoint != null)
        {
            owner.GetFSM().ChangeState(owner.GetStayAtAnchoredPosState());
            return;
        }

        owner.GetFSM().ChangeState(owner.GetMoveToAttackPosState());
    }

    public override void OnExit(EnemyStateMachine owner)
    {

    }
}
