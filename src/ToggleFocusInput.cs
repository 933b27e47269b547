/*
 * A PlayMaker action that, when its state is entered, copies its six flags onto the
 * FocusInputManager singleton and then finishes. This switches each focus-mode block, attack and
 * greet input on or off in one step. Every flag overwrites the manager's value, so an input whose
 * field is left at its default true is re-enabled. If the singleton is missing, nothing changes
 * and a warning is logged.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleFocusInput : FsmStateAction
{
    // Start enabled in this part is purely done for the purpose of 
    // making any changes in the future easier
    public bool FocusBlockHighEnabled = true;
    public bool FocusBlockLowEnabled = true;
    public bool FocusAttackHighEnabled = true;
    public bool FocusAttackLowEnabled = true;
    public bool FocusGreetEnabled = true;
    public bool FocusGreetCounterEnabled = true;

    public override void OnEnter()
    {
        if (FocusInputManager.Instance != null)
        {
            FocusInputManager.Instance.BlockHighEnabled = FocusBlockHighEnabled;
            FocusInputManager.Instance.BlockLowEnabled = FocusBlockLowEnabled;
            FocusInputManager.Instance.AttackHighEnabled = FocusAttackHighEnabled;
            FocusInputManager.Instance.AttackLowEnabled = FocusAttackLowEnabled;
            FocusInputManager.Instance.GreetEnabled = FocusGreetEnabled;
            FocusInputManager.Instance.GreetCounterEnabled = FocusGreetCounterEnabled;
        }
        else
        {
            Debug.LogWarning("FocusInputManager.Instance wasn't set, this is probably an issue");
        }
        
        Finish();
    }
}
