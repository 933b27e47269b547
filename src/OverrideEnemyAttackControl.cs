/*
 * PlayMaker action that replaces the attack manager's attack control with AttackControl for as
 * long as its state is active. OnEnter resets and installs it, OnUpdate polls it for completion
 * and either reinstalls it or sends eventToTrigger and finishes, and OnExit clears the override.
 */
using UnityEngine;

using HutongGames.PlayMaker;

[ActionCategory("Shuyan Custom Actions")]
public class OverrideEnemyAttackControl : FsmStateAction
{
    // Properties
    public FsmEvent eventToTrigger;
    public EnemyAttackControl AttackControl;
    public bool loopContinuously = false;

    public OverrideEnemyAttackControl()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        SetNewAttackControl();
    }

    public override void OnUpdate()
    {
        if (AttackControl.IsAttackControlComplete())
        {
            if (loopContinuously)
            {
                // Looping resets the same control and installs it again, so the action never
                // finishes by itself.
                SetNewAttackControl();
            }
            else
            {
                if (eventToTrigger != null)
                {
                    Fsm.Event(eventToTrigger);
                }

                Finish();
            }
        }
    }

    public override void OnExit()
    {
        // Reset the Attack Control Override
        if (Singleton<EntityManager>.Instance)
        {
            // Passing null removes the override whenever the state is left, whichever way that
            // happens.
            Singleton<EntityManager>.Instance.AttackManager.SetAttackControlOverride(null);
        }
    }

    private void SetNewAttackControl()
    {
        // Reset runs before installing, so each pass starts from a fresh control.
        AttackControl.Reset();
        if (Singleton<EntityManager>.Instance)
        {
            Singleton<EntityManager>.Instance.AttackManager.SetAttackControlOverride(AttackControl);
        }
    }
}
