/*
 * Runs async delegates to completion from synchronous code and exposes a shared completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace lorlaVel.Utilities
{
    public static class AsyncHelper
    {
        /// <summary>
        /// Delegates start on the thread-pool scheduler, outside the caller's synchronization
        /// context, so their awaits don't resume on the thread blocked waiting.
        /// </summary>
        private static readonly TaskFactory _myTaskFactory = new
            TaskFactory(CancellationToken.None, TaskCreationOptions.None,
                TaskContinuationOptions.None, TaskScheduler.Default);

        public static TResult RunSync<TResult>(Func<Task<TResult>> func)
        {
            var task = _myTaskFactory.StartNew(func).Unwrap();
            // GetResult rethrows the delegate's own exception rather than an AggregateException.
            return task.GetAwaiter().GetResult();
		}

		public static void RunSync(Func<Task> func)
        {
            var task = _myTaskFactory.StartNew(func).Unwrap();
            task.GetAwaiter().GetResult();
        }
        public static Task CompletedTask => _completedTask;
		private static Task _completedTask = Task.Delay(0);
    }
}
