/*
 * Starts work on the thread pool with any exception from the work swallowed, then runs an optional
 * completion callback. The returned task completes normally even when the work throws. Only an
 * exception thrown by the callback itself faults it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Seldelor.Utilities.Threading
{
    public static class TaskSafe
    {
        public static Task Run(
            Action action,
            Action actionOnComplete = null,
            [CallerMemberName] string memberName = "")
        {
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (Exception)
                {
                }

                // Runs after the work, whether the work returned or threw.
                actionOnComplete?.Invoke();
            });
        }

        /// <summary>
        /// Returns the action's result, or default(TResult) if it throws. The callback is in
        /// finally, so it runs on both paths before the task completes.
        /// </summary>
        public static Task<TResult> Run<TResult>(
            Func<TResult> action,
            Action actionOnComplete = null,
            [CallerMemberName] string memberName = "")
        {
            return Task.Run(() =>
            {
                try
                {
                    return action();
                }
                catch (Exception)
                {
                }
                finally
                {
                    actionOnComplete?.Invoke();
                }

                return default(TResult);
            });
        }
    }
}
