/*
 * PlayMaker action that sets an enemy's knockdown duration and knockdown meter maximum, then
 * optionally sends an FSM event and finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class ModifyEnemyKnockDownParameters : FsmStateAction
{
    // Properties
    public FsmEvent eventToTrigger;
    [RequiredField]
    public EnemyCombatController enemy;

    public float knockDownDuration;
    public float knockDownMeterMax;

    public string FSMVariable;

    public ModifyEnemyKnockDownParameters()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        if (enemy != null)
        {
            // If FSMVariable names a float variable found in this FSM, its current value overrides
            // the knockDownDuration field; otherwise the field is used.
            if (FSMVariable != string.Empty && Fsm.GetFsmFloat(FSMVariable) != null)
            {
                enemy.KnockDownDuration = Fsm.GetFsmFloat(FSMVariable).Value;
            }
            else
            {
                enemy.KnockDownDuration = knockDownDuration;
            }

            // The meter maximum always comes from the field.
            enemy.KnockdownMeterMax = knockDownMeterMax;

            // The event is sent only when an enemy is assigned; without one a warning is logged
            // and the action just finishes.
            if (eventToTrigger != null)
            {
                Fsm.Event(eventToTrigger);
            }
        }
        else
        {
            Debug.LogWarning("enemy is not assigned for modify enemy knockdown parameters playmaker action");
        }
        Finish();
    }
}
