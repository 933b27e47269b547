/*
 * Outcomes of recording an analytics event, from failure through exceeded limits to delayed
 * logging.
 */
namespace FlurryAnalytics
{
    public enum EventRecordStatus
    {
        Failed,
        Recorded,
        UniqueCountExceeded,
        ParamsCountExceeded,
        LogCountExceeded,
        LoggingDelayed
    }
}
