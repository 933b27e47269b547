/*
 * PlayMaker action that writes the hard and soft resistance values onto an assigned enemy,
 * optionally sends an FSM event, then finishes.
 */
using UnityEngine;

using HutongGames.PlayMaker;

// Create a new ActionCategory to easily identify new custom actions
[ActionCategory("Shuyan Custom Actions")]
public class ModifyEnemyPowerResistance : FsmStateAction
{
    // Properties
    public FsmEvent eventToTrigger;
    [RequiredField]
    public EnemyBase enemy;

    /// <summary>
    /// Both default to 1.0 and are copied as they are, with no range checks.
    /// </summary>
    public float HardResistance = 1.0f;
    public float SoftResistance = 1.0f;

    public ModifyEnemyPowerResistance()
    {
        // Empty Constructor
    }

    public override void OnEnter()
    {
        if (enemy != null)
        {
            enemy.HardResistance = HardResistance;
            enemy.SoftResistance = SoftResistance;

            if (eventToTrigger != null)
            {
                Fsm.Event(eventToTrigger);
            }
        }
        else
        {
            // With no enemy assigned, an error is logged and no event is sent.
            Debug.LogError("enemy is not assigned for modify enemy power resistance playmaker action");
        }
        Finish();
    }
}
