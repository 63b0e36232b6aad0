/*
 * Declares a progress receiver that takes values of type T through Report.
 */
namespace IteratorTasks
{
    public interface IProgress<T>
    {
        void Report(T value);
    }
}
