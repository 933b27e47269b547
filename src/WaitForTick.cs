using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("Valdatix Custom Actions")]
public class WaitForTick : FsmStateAction {
	[RequiredField]
	public FsmEvent eventToTrigger;

	public int Ticks = 1;

	public override void OnUpdate() {
		// Counts down once per frame; a starting value of zero or less fires on the first update.
		Ticks--;
		// Without an event set, the action never finishes.
		if(Ticks <= 0 && eventToTrigger != null) {
			Fsm.Event(eventToTrigger);
			Finish();
		}
	}
}
