// Stand-in for the rail (WeGame) SDK types that src/RailSingleton.cs and src/rail/ use: ids, the
// event base and ids, enums, achievement interfaces, the callback helper and rail_api.RailFireEvents.
// There is no rail platform client here; src never initialises rail, so nothing is licensed or
// owned. Host API: rail_api.QueueEvent(id, data) queues an event for the next RailFireEvents.
using System.Collections.Generic;

namespace rail
{
    public class RailID { }
    public class RailVoiceChannelID { }
    public class PlayerPersonalInfo { }
    public class EventBase { }

    public enum RAILEventID
    {
        kRailEventAchievementPlayerAchievementReceived,
        kRailEventAchievementPlayerAchievementStored
    }

    // Only the types are named by src; no members are read.
    public enum EnumRailVoiceCaptureFormat { }
    public enum EnumRailVoiceCaptureChannel { }
    public enum EnumRailVoiceChannelSpeakerState { }
    public enum EnumRailWorkFileClass { }
    public enum EnumRailSpaceWorkType { }
    public enum EnumRailSpaceWorkSyncState { }
    public enum EnumRailSpaceWorkVoteValue { }
    public enum EnumRailUsersInviteType { }
    public enum EnumRailUsersInviteResponseType { }
    public enum EnumRailUsersLimits { }
    public enum EnumRailDirtyWordsType { }
    public enum EnumRailImagePixelFormat { }
    public enum RailUtilsCrashType { }

    public interface IRailAchievementHelper { }

    public interface IRailPlayerAchievement
    {
        void ResetAllAchievements();
    }

    // Handlers registered per event id; rail_api.RailFireEvents hands each queued event to them.
    public class RailCallBackHelper
    {
        private static readonly List<RailCallBackHelper> helpers = new List<RailCallBackHelper>();
        private readonly Dictionary<RAILEventID, RailEventCallBackHandler> handlers = new Dictionary<RAILEventID, RailEventCallBackHandler>();

        public RailCallBackHelper() { helpers.Add(this); }

        public void RegisterCallback(RAILEventID event_id, RailEventCallBackHandler handler)
        {
            RailEventCallBackHandler old;
            handlers[event_id] = handlers.TryGetValue(event_id, out old) ? old + handler : handler;
        }

        public void UnregisterCallback(RAILEventID event_id)
        {
            handlers.Remove(event_id);
        }

        internal static void Deliver(RAILEventID event_id, EventBase data)
        {
            foreach (RailCallBackHelper h in helpers.ToArray())
            {
                RailEventCallBackHandler handler;
                if (h.handlers.TryGetValue(event_id, out handler) && handler != null) handler(event_id, data);
            }
        }
    }

    public static class rail_api
    {
        private static readonly Queue<KeyValuePair<RAILEventID, EventBase>> pending = new Queue<KeyValuePair<RAILEventID, EventBase>>();

        public static void QueueEvent(RAILEventID event_id, EventBase data)
        {
            pending.Enqueue(new KeyValuePair<RAILEventID, EventBase>(event_id, data));
        }

        // Delivers the events queued so far (ones queued meanwhile wait for the next call).
        public static void RailFireEvents()
        {
            int n = pending.Count;
            for (int i = 0; i < n; i++)
            {
                KeyValuePair<RAILEventID, EventBase> e = pending.Dequeue();
                RailCallBackHelper.Deliver(e.Key, e.Value);
            }
        }
    }
}
