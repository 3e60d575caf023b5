/*
 * Tests LoopTask start and stop, its OnStart and OnStop events and their arguments, automatic
 * restart after a fault, stopping from inside the body, stopping through a bound cancellation
 * token, and awaited stops with timeouts. The loop body runs on another thread, so counters are
 * changed with Interlocked and WaitFor polls a condition every 10 ms, failing after 10 seconds.
 */
using System.Collections.Concurrent;
using garsaLio.Threading;
using garsaLio.Utils;
using Xunit;

namespace garsaLio.Tests;

public class ThreadingTests
{
    static ThreadingTests()
    {
        // A loop that never ends must not keep the test host from exiting.
        ConsoleMainThread.ExitTimeout = 5000;
    }

    static void WaitFor(Func<bool> condition)
    {
        var until = DateTime.UtcNow.AddSeconds(10);
        while (!condition())
        {
            Assert.True(DateTime.UtcNow < until, "timed out");
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void LoopRunsUntilStopped()
    {
        int ticks = 0, stops = 0;
        bool? autoRestart = null;
        // Starts non-null so that Assert.Null proves OnStop ran and passed null for a clean stop.
        Exception? error = new();
        var loop = new LoopTask(() => Interlocked.Increment(ref ticks));
        loop.OnStart += (_, isAutoRestart) => autoRestart = isAutoRestart;
        loop.OnStop += (_, exception) => { error = exception; stops++; };

        loop.Start();
        WaitFor(() => ticks > 3);
        loop.Stop();

        Assert.False(loop.Running);
        // A manual Start reports false for isAutoRestart.
        Assert.False(autoRestart);
        Assert.Null(error);
        Assert.Equal(1, stops);
    }

    [Fact]
    public void AutoRestartAfterFault()
    {
        int runs = 0;
        var starts = new ConcurrentQueue<bool>();
        Exception? fault = null;
        var loop = new LoopTask(async ct =>
        {
            // Only the first run throws; the restart then delays normally.
            if (Interlocked.Increment(ref runs) == 1) throw new InvalidOperationException("boom");
            await Task.Delay(5, ct);
        }, autoRestart: true);
        loop.OnStart += (_, isAutoRestart) => starts.Enqueue(isAutoRestart);
        // ??= keeps the first exception passed to OnStop, which wraps the thrown one as its
        // InnerException.
        loop.OnStop += (_, exception) => fault ??= exception;

        loop.Start();
        // Waiting for runs above 2 ensures the restarted loop has completed at least one pass
        // before Stop.
        WaitFor(() => starts.Count == 2 && runs > 2);
        loop.Stop();

        Assert.Equal([false, true], starts);
        Assert.IsType<InvalidOperationException>(fault!.InnerException);
        Assert.False(loop.Running);
    }

    [Fact]
    public void StopFromInsideTheLoop()
    {
        int ticks = 0;
        // This overload passes the loop itself to the body; ticks ending at exactly 3 shows no
        // pass ran after Stop was called from inside.
        var loop = LoopTask.Run((self, ct) => { if (++ticks == 3) self.Stop(); });

        WaitFor(() => !loop.Running);
        loop.WaitForStop();
        Assert.Equal(3, ticks);
    }

    [Fact]
    public void BindCancellationStopsWithoutDeadlock()
    {
        using var cts = new CancellationTokenSource();
        int stops = 0;
        Exception? error = new();
        var loop = LoopTask.Run(async ct => await Task.Delay(10, ct), stopCallback: (_, exception) => { error = exception; Interlocked.Increment(ref stops); });
        loop.BindCancellation(cts.Token);

        // Cancel runs on another task with a 5-second bound, so a deadlock between the
        // cancellation callback and the stop fails the test instead of hanging it.
        Assert.True(Task.Run(cts.Cancel).Wait(5000), "Cancel did not return");
        WaitFor(() => !loop.Running);
        Assert.Equal(1, stops);
        Assert.Null(error);
    }

    [Fact]
    public async Task StopAsyncReturnsOnceStopped()
    {
        int stops = 0;
        var loop = LoopTask.Run(async ct => await Task.Delay(10, ct), stopCallback: (_, _) => Interlocked.Increment(ref stops));

        await loop.StopAsync().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(loop.Running);
        Assert.Equal(1, stops);

        // A stopped loop can be started again.
        loop.Start();
        loop.Stop(false);
        await loop.WaitForStopAsync().WaitAsync(TimeSpan.FromSeconds(10));
        Assert.False(loop.Running);

        // Each pass sleeps 200 ms, so a stop with a timeout of 1 fails with TimeoutException, and
        // an already-cancelled token ends WaitForStopAsync at once; WaitForStop then lets the loop
        // finish before the test ends.
        var slow = LoopTask.Run(() => Thread.Sleep(200));
        await Assert.ThrowsAsync<TimeoutException>(() => slow.StopAsync(true, 1));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => slow.WaitForStopAsync(new CancellationToken(true)));
        slow.WaitForStop();
    }
}
