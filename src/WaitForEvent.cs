/*
 * While its state is active, this PlayMaker action listens on the EventManager for NamedEvent
 * messages. When one matches the configured name, it sends eventToTrigger to the FSM and finishes.
 */
using UnityEngine;
using HutongGames.PlayMaker;
using Events;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

[ActionCategory("Valdatix Custom Actions")]
public class WaitForEvent : FsmStateAction {
	[RequiredField]
	[Tooltip("The game event to wait for.")]
	public string eventToListen;

	[Tooltip("The FSM event to trigger.")]
	public FsmEvent eventToTrigger;

	public override void OnEnter() {
		if (EventManager.Instance != null) {
			EventManager.Instance.AddListener<NamedEvent>(OnNamedEvent);
		}
	}

	/// <summary>
	/// Mirrors OnEnter so the handler stops receiving events once the state is left.
	/// </summary>
	public override void OnExit() {
		if (EventManager.Instance != null) {
			EventManager.Instance.RemoveListener<NamedEvent>(OnNamedEvent);
		}
	}

	private void OnNamedEvent(NamedEvent namedEvent) {
		// Names are compared with ordinal, case-sensitive string equality.
		if(namedEvent.name == eventToListen) {
			Fsm.Event(eventToTrigger);
			Finish();
		}
	}

}
