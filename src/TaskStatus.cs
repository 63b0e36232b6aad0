/*
 * Lists task states, with Created as the zero default.
 */
namespace IteratorTasks
{
    public enum TaskStatus
    {
        Created,
        Running,
        RanToCompletion,
        Canceled,
        Faulted
    }
}
