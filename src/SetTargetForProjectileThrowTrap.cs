/*
 * Points a ProjectileThrowTrap at a target transform, optionally sends an event, and then
 * finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetTargetForProjectileThrowTrap : FsmStateAction
{
    public FsmEvent eventToTrigger;
    public ProjectileThrowTrap throwTrap;
    public Transform target;

    public override void OnEnter()
    {
        if (throwTrap != null && target != null)
        {
            throwTrap.Target = target;

            // The event goes out only after a target was assigned; a missing trap or target skips
            // both steps.
            if (eventToTrigger != null)
            {
                Fsm.Event(eventToTrigger);
            }
        }

        Finish();
    }
}
