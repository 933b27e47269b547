using UnityEngine;
using HutongGames.PlayMaker;

[ActionCategory("Valdatix Custom Actions")]
public class WaitForTick : FsmStateAction {
	[RequiredField]
	public FsmEvent eventToTrigger;

	public int Ticks = 1;
	private int ticksLeft;

	public override void OnEnter() {
		ticksLeft = Ticks;
	}

	public override void OnUpdate() {
		// Counts down once per frame from Ticks, anew on each entry; a starting value of zero or
		// less fires on the first update.
		ticksLeft--;
		// Without an event set, the action never finishes.
		if(ticksLeft <= 0 && eventToTrigger != null) {
			Fsm.Event(eventToTrigger);
			Finish();
		}
	}
}
