using System.Collections.Concurrent;
using garsaLio.Threading;
using garsaLio.Utils;
using Xunit;

namespace garsaLio.Tests;

public class ThreadingTests
{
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
        Exception? error = new();
        var loop = new LoopTask(() => Interlocked.Increment(ref ticks));
        loop.OnStart += (_, isAutoRestart) => autoRestart = isAutoRestart;
        loop.OnStop += (_, exception) => { error = exception; stops++; };

        loop.Start();
        WaitFor(() => ticks > 3);
        loop.Stop();

        Assert.False(loop.Running);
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
            if (Interlocked.Increment(ref runs) == 1) throw new InvalidOperationException("boom");
            await Task.Delay(5, ct);
        }, autoRestart: true);
        loop.OnStart += (_, isAutoRestart) => starts.Enqueue(isAutoRestart);
        loop.OnStop += (_, exception) => fault ??= exception;

        loop.Start();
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
        var loop = LoopTask.Run((self, ct) => { if (++ticks == 3) self.Stop(); });

        WaitFor(() => !loop.Running);
        loop.WaitForStop();
        Assert.Equal(3, ticks);
    }
}
