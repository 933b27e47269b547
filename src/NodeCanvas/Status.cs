/*
 * Execution result states: Failure, Success, Running, Resting or Error.
 */
namespace NodeCanvas
{
    public enum Status
    {
        Failure,
        Success,
        Running,
        Resting,
        Error
    }
}
