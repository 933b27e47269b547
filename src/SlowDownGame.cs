using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Asks TimeManager to slow time and, after the duration in real time, sends eventToTrigger and
/// finishes.
/// </summary>
[ActionCategory("Shuyan Custom Actions")]
public class SlowDownGame : FsmStateAction
{
    [RequiredField]
    public FsmEvent eventToTrigger;
    public float duration;
    public float timeValue = 1;
    private float timer;

    public override void OnEnter()
    {
        if(TimeManager.Instance)
        {
            TimeManager.Instance.SlowTime(timeValue, duration, false);
            // The real start time is recorded because scaled time is itself being slowed.
            timer = Time.unscaledTime;
        }
        else
        {
            Fsm.Event(eventToTrigger);
            Finish();
        }
    }

    public override void OnUpdate()
    {
        if (GameManager.IsPaused)
        {
            // Paused time moves the start on, so only unpaused time counts toward finishing (the
            // authored duration stays as it is for the next time the state is entered).
            timer += Time.unscaledDeltaTime;
        }

        if(timer + duration < Time.unscaledTime)
        {
            Fsm.Event(eventToTrigger);
            Finish();
        }
    }
}
