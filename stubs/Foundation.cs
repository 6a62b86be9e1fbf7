// Stand-in for the Windows Runtime (Windows.Foundation): asynchronous results over .NET tasks.
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Started,
        Canceled
    }

    public interface IAsyncAction
    {
        AsyncStatus Status { get; }

        void Cancel();
    }

    /// <summary>
    /// The awaitable result of an asynchronous call; the stand-in does its work before it returns.
    /// </summary>
    public class AsyncOperation<TResult>
    {
        private readonly Task<TResult> task;

        internal AsyncOperation(TResult result)
        {
            task = Task.FromResult(result);
        }

        public Task<TResult> AsTask()
        {
            return task;
        }

        public TaskAwaiter<TResult> GetAwaiter()
        {
            return task.GetAwaiter();
        }
    }
}
