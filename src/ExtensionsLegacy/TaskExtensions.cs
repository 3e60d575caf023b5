/*
 * Helpers around tasks and cancellation. BindTo makes one CancellationTokenSource cancel when
 * another token fires. WaitResult blocks with a timeout. The Run overloads start delegates on the
 * thread pool through Task.Run.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace garsaLio.ExtensionsLegacy
{
    [Obsolete]
    public static class TaskExtensions
    {
        public static void BindTo(this CancellationTokenSource src, CancellationTokenSource targetSrc)
            => src.BindTo(targetSrc.Token);

        /// <summary>
        /// The registration that Register returns is discarded, so the link remains until the token
        /// cancels or its source is disposed.
        /// </summary>
        public static void BindTo(this CancellationTokenSource src, CancellationToken token)
            => token.Register(src.Cancel);

        /// <summary>
        /// On timeout this yields default(T) instead of throwing; a cancelled wait still throws
        /// OperationCanceledException.
        /// </summary>
        public static T WaitResult<T>(this Task<T> task, int millisecondsTimeout = Timeout.Infinite, CancellationToken cancellationToken = default)
        {
            return task.Wait(millisecondsTimeout, cancellationToken)
                ? task.Result
                : default!;
        }
        public static Task Run(this Action action)
            => Task.Run(action);

        public static Task<T> Run<T>(this Func<T> action)
            => Task.Run(action);
        public static Task<T> Run<T>(this Func<T> action, CancellationToken cancellationToken)
            => Task.Run(action, cancellationToken);
    }
}
