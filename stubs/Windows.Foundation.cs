// Stand-in for the Windows Runtime's asynchronous operations in Windows.Foundation, which do not
// run on these machines: the work runs on a thread-pool task, and the Completed handler is called
// once that task has ended, at once when it had already ended before the handler was attached.
using System;
using System.Threading.Tasks;

namespace Windows.Foundation
{
    public enum AsyncStatus
    {
        Completed,
        Error,
    }

    public delegate void AsyncOperationCompletedHandler<TResult>(AsyncOperation<TResult> asyncInfo, AsyncStatus asyncStatus);

    public class AsyncOperation<TResult>
    {
        readonly Task<TResult> work;
        AsyncOperationCompletedHandler<TResult> completed;

        internal AsyncOperation(Func<TResult> work)
        {
            this.work = Task.Run(work);
        }

        public AsyncOperationCompletedHandler<TResult> Completed
        {
            get
            {
                return completed;
            }
            set
            {
                completed = value;
                work.ContinueWith(ended => value(this, ended.IsFaulted ? AsyncStatus.Error : AsyncStatus.Completed),
                    TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// Gives what the work returned, or throws what it threw.
        /// </summary>
        public TResult GetResults()
        {
            return work.GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// An operation that gives no result.
    /// </summary>
    public sealed class AsyncAction : AsyncOperation<object>
    {
        internal AsyncAction(Action work)
            : base(() => { work(); return null; })
        {
        }
    }
}
