/*
 * Stores the authored value in Shuyan's PlaymakerDamageMultiplier.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class SetShuyanDamageMultiplier : FsmStateAction
{
	[HutongGames.PlayMaker.Tooltip("Set the amount of damage multiplier")]
	public float damageMultiplier;

	public override void OnEnter()
	{
		if (GameManager.Instance && GameManager.Instance.Shuyan != null)
		{
			GameManager.Instance.Shuyan.PlaymakerDamageMultiplier = damageMultiplier;
			// Finish is called only inside this check, so without GameManager or Shuyan the action
			// keeps running.
			Finish();
		}
	}
}
