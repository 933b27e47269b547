/*
 * Sends the FSM event named iOS each time its state is entered, with no platform check.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
[HutongGames.PlayMaker.Tooltip("Select Platform")]
public class SelectPlatform : FsmStateAction
{
    public override void OnEnter ()
    {
        base.OnEnter ();

        Fsm.Event ( "iOS" );
    }
}
