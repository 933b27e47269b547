/*
 * A PlayMaker action that, when its state is entered, writes its four combo flags onto the focus
 * controller of the game manager's Shuyan and then finishes. Every flag is overwritten, so a combo
 * left at its default false is turned off even if an earlier state enabled it. When Shuyan or its
 * focus controller is missing, only a warning is logged.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class ToggleHardCombos : FsmStateAction
{
    // Start disabled in this part is purely done for the purpose of 
    // making any changes in the future easier
    public bool Combo_HHLLH_Enabled = false;
    public bool Combo_LLHHH_Enabled = false;
    public bool Combo_LHHLL_Enabled = false;
    public bool Combo_HLLHH_Enabled = false;

    public override void OnEnter()
    {
        if (GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null)
        {
            GameManager.Instance.Shuyan.FocusController.Combo_HHLLH_Enabled = Combo_HHLLH_Enabled;
            GameManager.Instance.Shuyan.FocusController.Combo_LLHHH_Enabled = Combo_LLHHH_Enabled;
            GameManager.Instance.Shuyan.FocusController.Combo_LHHLL_Enabled = Combo_LHHLL_Enabled;
            GameManager.Instance.Shuyan.FocusController.Combo_HLLHH_Enabled = Combo_HLLHH_Enabled;
        }
        else
        {
            Debug.LogWarning("GameManager.Instance.Shuyan or GameManager.Instance.Shuyan.FocusController wasn't set, this is probably an issue");
        }

        Finish();
    }
}
