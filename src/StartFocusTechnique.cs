/*
 * Starts a focus run on FocusInterfaceManager and a technique by number on FocusModeManager, each
 * only if present, then sends the optional event and finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class StartFocusTechnique : FsmStateAction
{
    public FsmEvent eventToTrigger;
    [HutongGames.PlayMaker.Tooltip("0=random, 1=MultiPunch, 2=ArmTwist, 3=ChestFlurry, 4=ArmBreak")] public int techniqueNo;

    public override void OnEnter()
    {
        if (FocusInterfaceManager.Instance != null)
        {
            FocusInterfaceManager.Instance.StartFocusRun();
        }

        if (FocusModeManager.Instance != null)
        {
            // Any integer is passed on unchecked; only the tooltip describes the numbers.
            FocusModeManager.Instance.StartTechnique(techniqueNo);
        }

        if (eventToTrigger != null)
        {
            Fsm.Event(eventToTrigger);
        }

        Finish();
    }
}
