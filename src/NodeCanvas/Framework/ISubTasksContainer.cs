/*
 * Implemented by objects that hold child Task instances and return them as an array.
 */
namespace NodeCanvas.Framework
{
    public interface ISubTasksContainer
    {
        Task[] GetTasks();
    }
}
