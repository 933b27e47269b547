using System;
using UnityEngine;

/// <summary>
/// Owns Time.timeScale for gameplay slow-motion. SlowTime holds a scale for a duration counted in
/// real time (paused time does not count) and then returns to normal speed; SetTimeScale and
/// ResetTimeScale change the scale at once and end any slow-motion still running.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
    /// <summary>
    /// Raised when a slow-motion started with notify set ends, by running out or by being reset,
    /// after the new scale is in place.
    /// </summary>
    public event Action SlowTimeFinished;

    private bool slowing;
    private float slowTimeLeft;
    private bool notifyWhenFinished;

    /// <summary>
    /// A new slow-motion replaces one still running; a pending notify is kept, so the earlier
    /// caller still hears when the slow-motion ends.
    /// </summary>
    public void SlowTime(float timeScale, float duration, bool notify = false)
    {
        notifyWhenFinished |= notify;
        slowing = true;
        slowTimeLeft = duration;
        Time.timeScale = timeScale;
    }

    public void SetTimeScale(float timeScale)
    {
        Time.timeScale = timeScale;
        EndSlowTime();
    }

    public void ResetTimeScale()
    {
        Time.timeScale = 1f;
        EndSlowTime();
    }

    private void Update()
    {
        if (!slowing || GameManager.IsPaused)
        {
            return;
        }
        slowTimeLeft -= Time.unscaledDeltaTime;
        if (slowTimeLeft <= 0f)
        {
            ResetTimeScale();
        }
    }

    private void EndSlowTime()
    {
        bool notify = slowing && notifyWhenFinished;
        slowing = false;
        slowTimeLeft = 0f;
        notifyWhenFinished = false;
        if (notify && SlowTimeFinished != null)
        {
            SlowTimeFinished();
        }
    }
}
