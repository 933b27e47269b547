/*
 * Relays an enemy's animator state changes to the EnemyFocusController on the same GameObject.
 * Each tagged state gets a call on entry and a matching call on exit, so the controller can follow
 * focus attacks, hit reactions and idle periods.
 */
using UnityEngine;

public class EnemyFocusBehaviour : StateMachineBehaviour
{
    public FocusAttackMove AttackMove;
    
    private EnemyFocusController FocusController;
    
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The controller is found on first use and cached, and the lookup is retried on later
        // calls while it is still missing.
        if (FocusController == null)
        {
            FocusController = GetCombatController(animator);
        }

        if (FocusController == null)
        {
            return;
        }
        
        // Only the first matching tag is handled, and states with none of these tags are ignored.
        if (stateInfo.IsTag("FocusAttack"))
        {
            FocusController.FocusAttackStarted(AttackMove);
        }
        else if (stateInfo.IsTag("TakeHit"))
        {
            FocusController.SetTakingDamage(true);
        }
        else if (stateInfo.IsTag("Idle"))
        {
            FocusController.ReturnedToIdle();
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (FocusController == null)
        {
            FocusController = GetCombatController(animator);
        }

        if (FocusController == null)
        {
            return;
        }
        
        // Each exit call pairs with the entry call for the same tag.
        if (stateInfo.IsTag("FocusAttack"))
        {
            FocusController.FocusAttackFinished();
        }
        else if (stateInfo.IsTag("TakeHit"))
        {
            FocusController.SetTakingDamage(false);
        }
        else if (stateInfo.IsTag("Idle"))
        {
            FocusController.ExitFromIdle();
        }
    }

    private EnemyFocusController GetCombatController(Animator animator)
    {
        // Searches only the animator's own GameObject and yields null if the component is absent
        // there.
        return animator.gameObject.GetComponent<EnemyFocusController>();
    }
}
