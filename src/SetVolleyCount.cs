/*
 * Sets the volley count on the focus enemy's FocusController when the manager, the enemy and the
 * controller all exist, then finishes.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetVolleyCount : FsmStateAction
{
	public int volleyCount;

    public override void OnEnter()
    {
		if (FocusModeManager.Instance && FocusModeManager.Instance.GetFocusEnemy() != null && FocusModeManager.Instance.GetFocusEnemy().FocusController != null) 
		{
			FocusModeManager.Instance.GetFocusEnemy().FocusController.SetVolley(volleyCount);
		}

		Finish ();
    }
}
