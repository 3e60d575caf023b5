/*
 * Contract for starting and stopping a repeatedly running task, optionally tied to a caller's
 * cancellation token, and for waiting with a timeout until it stops.
 */
using System;
using System.Threading;

namespace garsaLio.Threading
{
    [Obsolete("Use LoopTaskHandler instead.")]
    public interface ILoopTaskHandler
    {
        bool Running { get; }
        bool AutoRestart { get; set; }
        bool CanAutoRestart { get; }
        void Start();
        void Start(CancellationToken token);
        void Stop(bool wait = true, int timeout = Timeout.Infinite);
        void WaitForStop(int timeout = Timeout.Infinite);
    }
}
