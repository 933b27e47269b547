/*
 * Opens the door animator while any object on the Enemies layer stays in this trigger, and closes
 * it closeDoorAfterTime seconds after the last such contact. doorOpened keeps the open and close
 * triggers from being sent twice.
 */
using UnityEngine;
using Events;

public class OpenDoorTrigger : MonoBehaviour 
{
	public Animator	doorAnimator;

	public float	closeDoorAfterTime;

	bool			doorOpened = false;

	float			doorCloseTime	=	0.0f;

	void Update()
	{
		if(doorCloseTime>0.0f && doorCloseTime<Time.timeSinceLevelLoad)
		{
			doorCloseTime=										0.0f;

			if(doorAnimator && doorOpened)
			{
				doorAnimator.SetTrigger(Animator.StringToHash("CloseDoorTrigger"));
				doorOpened=										false;
			}
		}
	}

	void OnTriggerStay(Collider other)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		if(other.gameObject.layer==LayerMask.NameToLayer("Enemies"))
		{
			// Every frame of contact pushes the close time forward, so the door stays open while
			// enemies remain inside.
			doorCloseTime=										Time.timeSinceLevelLoad + closeDoorAfterTime;

			if(doorAnimator && !doorOpened)
			{
				doorAnimator.SetTrigger(Animator.StringToHash("OpenDoorTrigger"));
				doorOpened=										true;
			}
		}
	}
}
