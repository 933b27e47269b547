/*
 * Adds SetFrenzyTo to Shuyan's frenzy through its FocusController. With SetFrenzyAgainAtZero set,
 * it keeps running and adds the amount again on any frame where frenzy is at or below zero.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetFrenzyValue : FsmStateAction
{
    public float SetFrenzyTo;

    [HutongGames.PlayMaker.Tooltip("Should the frenzy be set again after it reaches zero, this will cause the action to never Finish")]
    public bool SetFrenzyAgainAtZero;

    public override void OnEnter()
    {
        if (GameManager.Instance && GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null)
        {
            GameManager.Instance.Shuyan.FocusController.AddToFrenzy(SetFrenzyTo);
        }

        // Without the repeat flag the action finishes at once; with it, the action never finishes
        // on its own.
        if (!SetFrenzyAgainAtZero)
        {
            Finish();
        }
    }

    public override void OnUpdate()
    {
        // Example: SetFrenzyTo 30 with frenzy at 0 adds 30 on that frame.
        if (SetFrenzyAgainAtZero &&
            GameManager.Instance && GameManager.Instance.Shuyan != null && GameManager.Instance.Shuyan.FocusController != null &&
            GameManager.Instance.Shuyan.Frenzy <= 0)
        {
            GameManager.Instance.Shuyan.FocusController.AddToFrenzy(SetFrenzyTo);
        }
    }
}
