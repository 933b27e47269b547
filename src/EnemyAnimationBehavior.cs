/*
 * Forwards Animator state enter and exit events to the EnemyCombatController on the animated
 * object, choosing the callback by state tag. The controller is cached once found, and the lookup
 * is retried on each call until then. States without one do nothing.
 */
using UnityEngine;

public class EnemyAnimationBehavior : StateMachineBehaviour
{
	public ArenaAttackMove AttackMove;
	private EnemyCombatController CombatController;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (CombatController == null)
		{
			CombatController = GetCombatController(animator);
		}

		if (CombatController == null)
		{
			return;
		}

		// Idle and Knockdown are checked apart from the TakeHit, Antic and ArenaAttack chain, so
		// one state can trigger calls from both groups.
		if (stateInfo.IsTag("Idle"))
		{
			CombatController.ReturnedToIdle();
		}

		if (stateInfo.IsTag("Knockdown"))
		{
			CombatController.KnockdownStarted();
		}

		if (stateInfo.IsTag("TakeHit"))
		{
			CombatController.SetTakingDamage();
		}
		else if (stateInfo.IsTag("Antic"))
		{
			// The move assigned to this behaviour is passed along on Antic enter and exit.
			CombatController.AnticStarted(AttackMove);
		}
		else if (stateInfo.IsTag("ArenaAttack"))
		{
			CombatController.AttackAnimationStarted();
		}
	}

	// OnStateExit is called when a transition ends and the state machine finishes evaluating this state
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (CombatController == null)
		{
			CombatController = GetCombatController(animator);
		}

		if (CombatController == null)
		{
			return;
		}

		if (stateInfo.IsTag("Idle"))
		{
			CombatController.ExitFromIdle();
		}

		if (stateInfo.IsTag("GetUp"))
		{
			CombatController.GetUpFromKnockdown();
		}
		else if (stateInfo.IsTag("Antic"))
		{
			CombatController.AnticEnded(AttackMove);
		}
		else if (stateInfo.IsTag("ArenaAttack"))
		{
			CombatController.AttackAnimationEnded();
		}
	}

	private EnemyCombatController GetCombatController(Animator animator)
	{
		return animator.gameObject.GetComponent<EnemyCombatController>();
	}
}
