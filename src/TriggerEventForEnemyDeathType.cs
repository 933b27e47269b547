/*
 * A PlayMaker action that listens for EnemyDeathTypeEvent while its state is active and reacts
 * only to events whose TriggerNumber equals triggerNumber. For a match it sends softDeathTrigger
 * or hardDeathTrigger according to SoftDeathType, then finishes. Events with other numbers are
 * ignored, and the listener stays registered until exit.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory ("Shuyan Custom Actions")]
public class TriggerEventForEnemyDeathType : FsmStateAction
{
	public FsmEvent softDeathTrigger;
	public FsmEvent hardDeathTrigger;

	[Tooltip("Which interactable (pick up/drop off) the player should interact to send the event")]
	public int triggerNumber;

	public override void OnEnter()
	{
		if (Events.EventManager.Instance != null)
		{
			Events.EventManager.Instance.AddListener <Events.EnemyDeathTypeEvent> (new Events.EventManager.EventListenerDelegate <Events.EnemyDeathTypeEvent> (OnEnemyDeathTypeEvent));
		}
	}

	public override void OnExit()
	{
		if (Events.EventManager.Instance != null)
		{
			Events.EventManager.Instance.RemoveListener <Events.EnemyDeathTypeEvent> (new Events.EventManager.EventListenerDelegate <Events.EnemyDeathTypeEvent> (OnEnemyDeathTypeEvent));
		}
	}

	void OnEnemyDeathTypeEvent (Events.EnemyDeathTypeEvent enemyDeathTypeEvent)
	{
		if (enemyDeathTypeEvent.TriggerNumber == triggerNumber)
		{
			if (enemyDeathTypeEvent.SoftDeathType)
			{
				if (softDeathTrigger != null)
				{
					Fsm.Event (softDeathTrigger);
				}
			}
			else
			{
				if (hardDeathTrigger != null)
				{
					Fsm.Event (hardDeathTrigger);
				}
			}

			// Finish runs on any matching event, even when the chosen FsmEvent is unset and
			// nothing was sent.
			Finish ();
		}
	}
}
