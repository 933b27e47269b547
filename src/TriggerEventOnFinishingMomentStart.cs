/*
 * A PlayMaker action that registers for FinishingMomentStartedEvent on entering its state, then
 * sends eventToTrigger and finishes on the first such event. The listener is removed on exit. If
 * the EventManager singleton is missing on enter, no listener is added and the action never
 * finishes by itself.
 */
using Events;
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventOnFinishingMomentStart : FsmStateAction
{
	[RequiredField]
	[Tooltip("The Event that will be triggered when finishing moment starts")]
	public FsmEvent eventToTrigger;

	public override void OnEnter()
	{
		if (EventManager.Instance != null)
		{
			EventManager.Instance.AddListener<FinishingMomentStartedEvent>(new EventManager.EventListenerDelegate<FinishingMomentStartedEvent>(OnFinishingMomentStartedEvent));
		}
	}

	public override void OnExit()
	{
		if (EventManager.Instance != null)
		{
			EventManager.Instance.RemoveListener<FinishingMomentStartedEvent>(new EventManager.EventListenerDelegate<FinishingMomentStartedEvent>(OnFinishingMomentStartedEvent));
		}
	}

	private void OnFinishingMomentStartedEvent(FinishingMomentStartedEvent finishingMomentStartedEvent)
	{
		Fsm.Event(eventToTrigger);
		Finish();
	}
}
