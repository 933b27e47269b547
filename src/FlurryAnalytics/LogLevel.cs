/*
 * Analytics logging verbosity, ordered from none up to all messages.
 */
namespace FlurryAnalytics
{
    public enum LogLevel
    {
        None,
        CriticalOnly,
        Debug,
        All
    }
}
