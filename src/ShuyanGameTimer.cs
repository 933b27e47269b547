/*
 * Counts down Duration seconds, showing the whole seconds left on the TutorialUIController's timer
 * text. At the end it sends EventToTrigger and finishes. Leaving the state hides the timer text.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.UI;

[ActionCategory("Shuyan Custom Actions")]
public class ShuyanGameTimer : FsmStateAction
{
	public FsmEvent EventToTrigger;
	public FsmFloat Duration;

	Text timerText;
	float endTime;
	

	public override void OnEnter()
    {
		// Time.time is scaled, so slowed or paused game time stretches the countdown.
		endTime = Time.time + Duration.Value;

		TutorialUIController tuc = GameObject.FindObjectOfType<TutorialUIController> ();
		if (tuc != null) {
			timerText = tuc.TimerText;

			if (timerText != null) {
				timerText.gameObject.SetActive (true);
			}
		}
    }

	public override void OnExit ()
	{
		if (timerText != null) {
			timerText.gameObject.SetActive (false);
			timerText = null;
		}
	}

	public override void OnUpdate ()
	{
		if (timerText != null) {
			// Rounds up, so 2.1 seconds left shows as 3.
			timerText.text = string.Format ("{0}", Mathf.Ceil (endTime - Time.time));
		}

		if (endTime <= Time.time) {
			Fsm.Event (EventToTrigger);
			Finish ();
		}
	}
}
