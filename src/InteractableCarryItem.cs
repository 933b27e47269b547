/*
 * Carry-item interaction backed by an InventoryTracker. A DropOff spawns one DropObject per
 * carried item at the next unused drop positions, sends one DropOff event if anything spawned,
 * plays the sound while items are carried and then delivers the inventory. A PickUp adds
 * PickUpCount items of ItemType, plays the sound and always sends a PickUp event. Any other
 * ActionType does nothing beyond the optional delayed destroy.
 */
using UnityEngine;

public class InteractableCarryItem : Interactable
{
	public enum CarryItemType
	{
		JadeFigurine,
		Bomb
	}

	public CarryItemType ItemType;

	public InventoryTracker Inventory;

	public int PickUpCount = 1;

	public bool DestroyWhenPickedUp;

	public GameObject DropObject;

	public GameObject[] DropPositions;

	public int TriggerNumber;

	public AudioClip SoundClip;

	/// <summary>
	/// Next free drop slot; it persists between calls, so later drop-offs continue from where
	/// earlier ones stopped.
	/// </summary>
	private int DropPositionIndex;

	public override void Interact()
	{
		if (DestroyWhenPickedUp)
		{
			// Destroyed 0.25 s later whatever the ActionType, so the rest of this call still runs.
			Object.Destroy(base.gameObject, 0.25f);
		}
		bool dropOffSent = false;
		if (ActionType == ActionTypes.DropOff)
		{
			if (Inventory)
			{
				if (DropObject != null && DropPositions != null && DropPositions.Length > 0)
				{
					for (int i = 0; i < Inventory.CurrentItemCount; i++)
					{
						if (DropPositionIndex >= DropPositions.Length)
						{
							break;
						}
						if (DropPositions[DropPositionIndex] != null)
						{
							if (!dropOffSent)
							{
								Events.EventManager.Instance.SendEvent(new Events.InteractableTriggeredEvent
								{
									InteractableType = ActionTypes.DropOff,
									InteractableNumber = TriggerNumber
								});
								dropOffSent = true;
							}
							GameObject droppedObject = Object.Instantiate(DropObject, DropPositions[DropPositionIndex].transform.position, DropPositions[DropPositionIndex].transform.rotation);
							droppedObject.transform.parent = base.transform;
							DropPositionIndex++;
						}
						else
						{
							break;
						}
					}
				}
				if (SoundClip && Inventory.CurrentItemCount > 0)
				{
					Singleton<AudioManager>.Instance.PlaySfx(SoundClip, 1f);
				}
				Inventory.DeliverItems();
			}
		}
		else
		{
			if (ActionType != ActionTypes.PickUp)
			{
				return;
			}
			if (Inventory)
			{
				Inventory.PickUpItems(PickUpCount, ItemType);
				if (SoundClip && Inventory.CurrentItemCount > 0)
				{
					Singleton<AudioManager>.Instance.PlaySfx(SoundClip, 1f);
				}
			}
			Events.EventManager.Instance.SendEvent(new Events.InteractableTriggeredEvent
			{
				InteractableType = ActionTypes.PickUp,
				InteractableNumber = TriggerNumber
			});
		}
	}
}
