/*
 * Forwards Animator state changes to the ShuyanCombatController on the animated GameObject,
 * picking the call by the state's tag. Entering a tagged state starts idle, attack, hit, grab,
 * roll-dust or knockdown handling, and leaving one ends idle or hit, hides roll dust, or completes
 * a GetUp. The controller is fetched on first use and cached in this behaviour.
 */
using UnityEngine;

public class ShuyanAnimationBehavior : StateMachineBehaviour {

    /// <summary>
    /// Passed only when an Attack-tagged state is entered.
    /// </summary>
    public ArenaAttackMove AttackMove;

    ShuyanCombatController CombatController;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (CombatController == null) {
            CombatController = GetCombatController(animator);
        }
        // If no controller is found, the lookup repeats on every later callback.
        if (CombatController == null) { return; }
        if (stateInfo.IsTag("ArenaIdle")) {
            CombatController.ArenaIdleStarted();
        } else if (stateInfo.IsTag("Attack")) {
            CombatController.ArenaAttackStarted(AttackMove);
        } else if (stateInfo.IsTag("TakeHit")) {
            // Cleared again in OnStateExit when the TakeHit state ends.
            CombatController.SetTakingDamage(true);
        } else if (stateInfo.IsTag("Grab")) {
            CombatController.GrabStarted();
        } else if (stateInfo.IsTag("CombatRoll")) {
            CombatController.ShowRollDustEffect();
        } else if (stateInfo.IsTag("Knockdown")) {
            CombatController.KnockdownStarted();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (CombatController == null) {
            CombatController = GetCombatController(animator);
        }
        if (CombatController == null) { return; }
        if (stateInfo.IsTag("ArenaIdle")) {
            CombatController.ArenaIdleExit();
        } else if (stateInfo.IsTag("TakeHit")) {
            CombatController.SetTakingDamage(false);
        }
        // Checked outside the else-if chain, so roll cleanup runs whether or not an earlier tag
        // test matched.
        if (stateInfo.IsTag("CombatRoll")) {
            CombatController.DisableRollDustEffect();
        }
        if (stateInfo.IsTag("GetUp")) {
            CombatController.GetUpFromKnockdown();
        }
    }

    private ShuyanCombatController GetCombatController(Animator animator) {
        return animator.gameObject.GetComponent<ShuyanCombatController>();
    }

}
