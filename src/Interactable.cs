/*
 * Base tappable object; Interact does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
	public enum ActionTypes
	{
		PickUp = 1,
		DropOff,
		PressButton,
		PushItem,
		HealingPool
	}

	public ActionTypes ActionType;

	public virtual void Interact()
	{
	}
}
