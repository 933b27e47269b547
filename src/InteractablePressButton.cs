/*
 * Interact disables the button collider so it cannot be tapped again, sets the button animator's
 * Active flag and sends a PressButton event with SwitchNumber; ButtonPressedAnimationEvent flips
 * the target animator's Active flag.
 */
using UnityEngine;

public class InteractablePressButton : Interactable
{
	public Animator TargetAnimator;

	public Animator ButtonAnimator;

	public Collider ButtonCollider;

	public int SwitchNumber;

	private int ActiveId = Animator.StringToHash("Active");

	public override void Interact()
	{
		ButtonCollider.enabled = false;
		if (ButtonAnimator)
		{
			ButtonAnimator.SetBool(ActiveId, true);
		}
		Events.EventManager.Instance.SendEvent(new Events.InteractableTriggeredEvent
		{
			InteractableType = ActionTypes.PressButton,
			InteractableNumber = SwitchNumber
		});
	}

	public void ButtonPressedAnimationEvent()
	{
		if (TargetAnimator)
		{
			TargetAnimator.SetBool(ActiveId, !TargetAnimator.GetBool(ActiveId));
		}
	}
}
