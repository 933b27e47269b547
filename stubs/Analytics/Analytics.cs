// Stand-in for Unity Analytics (UnityEngine.Analytics), Adobe Mobile (com.adobe.mobile.ADBMobile) and
// Flurry (FlurryAnalytics.Flurry): each keeps the events it is given in a list that the code or a test
// can read back, and sends nothing anywhere (src only declares a Flurry field).
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        public static readonly List<KeyValuePair<string, IDictionary<string, object>>> events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            events.Add(new KeyValuePair<string, IDictionary<string, object>>(customEventName,
                eventData != null ? new Dictionary<string, object>(eventData) : null));
            return AnalyticsResult.Ok;
        }
    }
}

namespace com.adobe.mobile
{
    public static class ADBMobile
    {
        public static bool contextSet { get; private set; }
        public static readonly List<KeyValuePair<string, Dictionary<string, object>>> trackedStates = new List<KeyValuePair<string, Dictionary<string, object>>>();

        public static void SetContext() { contextSet = true; }

        public static void TrackState(string state, Dictionary<string, object> cdata)
        {
            trackedStates.Add(new KeyValuePair<string, Dictionary<string, object>>(state,
                cdata != null ? new Dictionary<string, object>(cdata) : null));
        }
    }
}

namespace FlurryAnalytics
{
    // src only holds a (never assigned) field of this type.
    public class Flurry
    {
    }
}
