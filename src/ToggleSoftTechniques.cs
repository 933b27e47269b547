/*
 * A PlayMaker action that, when its state is entered, writes its four soft-technique flags onto
 * the focus controller of the game manager's Shuyan and then finishes. Each flag overwrites the
 * controller's value, so any technique left at its default false is switched off. If Shuyan or its
 * focus controller is missing, a warning is logged and nothing changes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleSoftTechniques : FsmStateAction
{
    // Start disabled in this part is purely done for the purpose of 
    // making any changes in the future easier
    public bool MultiPunchEnabled = false;
    public bool ArmTwistEnabled = false;
    public bool ChestFlurryEnabled = false;
    public bool ArmBreakEnabled = false;

    public override void OnEnter()
    {
        if (GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null)
        {
            GameManager.Instance.Shuyan.FocusController.MultiPunchEnabled = MultiPunchEnabled;
            GameManager.Instance.Shuyan.FocusController.ArmTwistEnabled = ArmTwistEnabled;
            GameManager.Instance.Shuyan.FocusController.ChestFlurryEnabled = ChestFlurryEnabled;
            GameManager.Instance.Shuyan.FocusController.ArmBreakEnabled = ArmBreakEnabled;
        }
        else
        {
            Debug.LogWarning("GameManager.Instance.Shuyan or GameManager.Instance.Shuyan.FocusController wasn't set, this is probably an issue");
        }

        Finish();
    }
}
