// Stand-in for the Windows Runtime (Windows.System.Threading): work items on background threads.
using System.Threading.Tasks;
using Windows.Foundation;

namespace Windows.System.Threading
{
    public delegate void WorkItemHandler(IAsyncAction operation);

    public enum WorkItemPriority
    {
        High
    }

    public static class ThreadPool
    {
        /// <summary>
        /// Runs the handler on a background thread and hands it the returned action, whose Cancel
        /// only marks it canceled for the handler to see.
        /// </summary>
        public static IAsyncAction RunAsync(WorkItemHandler handler, WorkItemPriority priority)
        {
            WorkItem workItem = new WorkItem();
            Task.Factory.StartNew(() => handler(workItem), TaskCreationOptions.LongRunning);
            return workItem;
        }

        private class WorkItem : IAsyncAction
        {
            private volatile AsyncStatus status;

            public AsyncStatus Status => status;

            public void Cancel()
            {
                status = AsyncStatus.Canceled;
            }
        }
    }
}
