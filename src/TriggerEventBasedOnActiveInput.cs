/*
 * A PlayMaker action that, on entering its state, sends the Joystick or TapInput event according
 * to ArenaInputManager's current input type and then finishes. Any other type logs an error, and a
 * missing manager sends no event.
 */
using HutongGames.PlayMaker;
using UnityEngine;

[ActionCategory("Shuyan Custom Actions")]
public class TriggerEventBasedOnActiveInput : FsmStateAction 
{
	public FsmEvent Joystick;
	public FsmEvent TapInput;

	public override void OnEnter()
	{
		if (ArenaInputManager.Instance != null)
		{
			switch (ArenaInputManager.Instance.ArenaInputType)
			{
				case ArenaInputManager.InputTypes.TapInput:
					Fsm.Event(TapInput);
					break;
				case ArenaInputManager.InputTypes.Joystick:
					Fsm.Event(Joystick);
					break;
				default:
					Debug.LogErrorFormat("Unsupported ArenaInputManager::InputType {0}", ArenaInputManager.Instance.ArenaInputType);
					break;
			}
		}
		Finish();
	}
}
