/*
 * Relays Animator state entry and exit to a ShuyanFocusController on the same GameObject, choosing
 * which controller method to call from the state's tag. The controller is fetched once and cached;
 * if none is found, the callback does nothing.
 */
using UnityEngine;

public class ShuyanFocusBehaviour : StateMachineBehaviour
{
    /// <summary>
    /// Passed to the controller when a FocusAttack or FocusGreetCounter state starts.
    /// </summary>
    public FocusAttackMove AttackMove;

    private ShuyanFocusController FocusController;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // While no controller is found the field stays null, so the lookup runs again on every
        // callback.
        if (FocusController == null)
        {
            FocusController = GetCombatController(animator);
        }

        if (FocusController == null)
            return;

        // Tags are tested in order and only the first match is called.
        if (stateInfo.IsTag("FocusIdle"))
        {
            FocusController.FocusIdleStarted();
        }
        else if (stateInfo.IsTag("FocusAttack"))
        {
            FocusController.FocusAttackStarted(AttackMove);
        }
        else if (stateInfo.IsTag("TakeHit"))
        {
            FocusController.SetTakingDamage(true);
        }
        else if (stateInfo.IsTag("FocusGreetDodge"))
        {
            FocusController.FocusGreetDodgeStarted();
        }
        else if (stateInfo.IsTag("FocusGreetCounter"))
        {
            FocusController.FocusGreetCounterStarted(AttackMove);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (FocusController == null)
        {
            FocusController = GetCombatController(animator);
        }

        if (FocusController == null)
            return;

        if (stateInfo.IsTag("FocusIdle"))
        {
            FocusController.FocusIdleExit();
        }
        else if (stateInfo.IsTag("TakeHit"))
        {
            FocusController.SetTakingDamage(false);
        }
        else if(stateInfo.IsTag("BlockSuccess"))
        {
            FocusController.BlockSuccessExit();
        }
    }

    private ShuyanFocusController GetCombatController(Animator animator)
    {
        return animator.gameObject.GetComponent<ShuyanFocusController>();
    }
}
