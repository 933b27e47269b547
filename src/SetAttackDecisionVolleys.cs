/*
 * Passes a decision name and volley count to FocusModeManager's current focus enemy, then
 * finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetAttackDecisionVolleys : FsmStateAction
{
    public string DecisionName;
	public int VolleyCount;

    public override void OnEnter()
    {
		// The call needs the manager, the enemy and its FocusController to exist.
		if (FocusModeManager.Instance && FocusModeManager.Instance.GetFocusEnemy() != null && FocusModeManager.Instance.GetFocusEnemy().FocusController != null) 
		{
			FocusModeManager.Instance.GetFocusEnemy().SetAttackDecisionVolley(DecisionName,VolleyCount);
		}

		Finish ();
    }
}
