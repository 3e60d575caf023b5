/*
 * Links cancellation sources, waits on a task with a timeout, and starts delegates through
 * Task.Run.
 */
namespace garsaLio.Extensions
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public static class TaskExtensions
    {
        public static void BindTo(this CancellationTokenSource src, CancellationTokenSource target)
        {
            src.BindTo(target.Token);
        }

        /// <summary>
        /// Cancelling token cancels src. The second registration disposes that link once src is
        /// cancelled, by this route or any other.
        /// </summary>
        public static void BindTo(this CancellationTokenSource src, CancellationToken token)
        {
            var reg = token.Register(() => { src.Cancel(); });
            src.Token.Register(() => reg.Dispose());
        }

        /// <summary>
        /// A timeout returns default(T) instead of throwing, so callers cannot tell a timed-out
        /// wait from a real default result.
        /// </summary>
        public static T WaitResult<T>(this Task<T> task, int millisecondsTimeout = Timeout.Infinite, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (task.Wait(millisecondsTimeout, cancellationToken))
            {
                return task.Result;
            }
            else
            {
                return default(T);
            }
        }

        public static Task Run(this Action action) => Task.Run(action);

        public static Task<T> Run<T>(this Func<T> action) => Task.Run(action);

        public static Task<T> Run<T>(this Func<T> action, CancellationToken cancellationToken) => Task.Run(action, cancellationToken);
    }
}
