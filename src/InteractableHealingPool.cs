/*
 * Adds 10000 health and stamina to Shuyan, then shows the healing pool effect at Shuyan's
 * position.
 */
using UnityEngine;

public class InteractableHealingPool : Interactable
{
	public override void Interact()
	{
		Singleton<GameManager>.Instance.Shuyan.AddHealth(10000f);
		Singleton<GameManager>.Instance.Shuyan.AddStaminaCount(10000f);
		Vector3 position = Singleton<GameManager>.Instance.Shuyan.ShuyanTransform.position;
		Singleton<FeedbackManager>.Instance.ShowHealingPoolEffect(position);
	}
}
