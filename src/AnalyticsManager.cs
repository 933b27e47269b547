/*
 * Keeps one analytics object alive across scene loads and forwards game events to it. Every event
 * goes to Unity Analytics, and a "Play" event also sends a state to ADBMobile tagged with
 * identifiers for its episode.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using com.adobe.mobile;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    private FlurryAnalytics.Flurry m_Flurry;

    
    protected override void Awake()
    {
        base.Awake ();

        // Only the object that holds the singleton instance survives scene changes. A duplicate
        // destroys itself and returns before ADBMobile.SetContext, so only the surviving instance
        // sets the context.
        if (Singleton<AnalyticsManager>.instance == this)
        {
            DontDestroyOnLoad (gameObject);
        }
        else
        {
            Destroy (gameObject);

            return;
        }

        ADBMobile.SetContext ();
    }
	
	public void LogEvent(string eventName, Dictionary<string, object> data)
	{
	    Analytics.CustomEvent(eventName, data);
        if (eventName == "Play")
        {
            Dictionary<string, object> analyticsInfo = new Dictionary<string, object>();
            // For "Play", data must hold an "episodeNum" entry boxed as an int, or this unboxing
            // cast throws. Numbers 0 and 1 share the episode 1 identifiers, and any value outside
            // 0 to 5 sends nothing to ADBMobile.
            switch ((int)data["episodeNum"])
            {
                case 0:
                case 1:
                    analyticsInfo.Add("cd.appId", "YOUR_APP_ID_EPISODE_1");
                    analyticsInfo.Add("cd.appName", "YOUR_APP_NAME_EPISODE_1");
                    ADBMobile.TrackState("Play", analyticsInfo);
                    break;
                case 2:
                    analyticsInfo.Add("cd.appId", "YOUR_APP_ID_EPISODE_2");
                    analyticsInfo.Add("cd.appName", "YOUR_APP_NAME_EPISODE_2");
                    ADBMobile.TrackState("Play", analyticsInfo);
                    break;
                case 3:
                    analyticsInfo.Add("cd.appId", "YOUR_APP_ID_EPISODE_3");
                    analyticsInfo.Add("cd.appName", "YOUR_APP_NAME_EPISODE_3");
                    ADBMobile.TrackState("Play", analyticsInfo);
                    break;
                case 4:
                    analyticsInfo.Add("cd.appId", "YOUR_APP_ID_EPISODE_4");
                    analyticsInfo.Add("cd.appName", "YOUR_APP_NAME_EPISODE_4");
                    ADBMobile.TrackState("Play", analyticsInfo);
                    break;
                case 5:
                    analyticsInfo.Add("cd.appId", "YOUR_APP_ID_EPISODE_5");
                    analyticsInfo.Add("cd.appName", "YOUR_APP_NAME_EPISODE_5");
                    ADBMobile.TrackState("Play", analyticsInfo);
                    break;
            }
        }
	}
}
