/*
 * Adds SetFocusTo to Shuyan's focus through its FocusController. With SetFocusAgainAtZero set, it
 * keeps running and adds the amount again on any frame where focus is at or below zero.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetFocusValue : FsmStateAction
{
    public float SetFocusTo;

    [HutongGames.PlayMaker.Tooltip("Should the focus be set again after it reaches zero, this will cause the action to never Finish")]
    public bool SetFocusAgainAtZero;

    public override void OnEnter()
    {
        if (GameManager.Instance && GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null)
        {
            GameManager.Instance.Shuyan.FocusController.AddToFocus(SetFocusTo);
        }

        // Without the repeat flag the action finishes at once; with it, the action never finishes
        // on its own.
        if (!SetFocusAgainAtZero)
        {
            Finish();
        }
    }

    public override void OnUpdate()
    {
        // Example: SetFocusTo 50 with focus drained to 0 adds 50 on that frame.
        if (SetFocusAgainAtZero &&
            GameManager.Instance && GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null &&
            GameManager.Instance.Shuyan.Focus <= 0)
        {
            GameManager.Instance.Shuyan.FocusController.AddToFocus(SetFocusTo);
        }
    }
}
