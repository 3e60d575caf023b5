/*
 * Tests ConsoleMainThread by starting the built example program as a child dotnet process, with a
 * unique temporary config path. RunExample gathers the child's standard output and exit code. When
 * a callback is given, it first reads up to the first "Tick " line, so the callback acts on a loop
 * that is already running, and that text is put before the rest of the output. The finally block
 * kills a child that is still running and removes the config file.
 */
using System.Diagnostics;
using Xunit;

namespace garsaLio.Tests;

/// <summary>
/// ConsoleMainThread ends the process it runs in, so it is tried through the example program.
/// </summary>
public class ConsoleMainThreadTests
{
    static async Task<(string Output, int ExitCode)> RunExample(string[] args, Func<Process, Task>? whileRunning = null)
    {
        // A fresh Guid keeps parallel runs from sharing one config file.
        var config = Path.Combine(Path.GetTempPath(), $"garsaLio-example-{Guid.NewGuid():N}.json");
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardInput = true };
        // The example's path is built by replacing the tests/garsaLio.Tests segment of this test's
        // output folder with example, so both projects must build into parallel folder layouts.
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "garsaLio.Tests"), "example"), "example.dll"));
        foreach (var arg in args.Append("--config").Append(config))
            info.ArgumentList.Add(arg);

        using var example = Process.Start(info)!;
        // The 60-second token bounds every read and the wait; on expiry the cancellation exception
        // propagates and the finally block kills the child.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(60));
        try
        {
            var output = "";
            if (whileRunning is not null)
            {
                output = await ReadUntilTick(example, timeout.Token);
                await whileRunning(example);
            }
            output += await example.StandardOutput.ReadToEndAsync(timeout.Token);
            await example.WaitForExitAsync(timeout.Token);
            return (output, example.ExitCode);
        }
        finally
        {
            if (!example.HasExited) example.Kill();
            // File.Delete does not throw when the file was never created.
            File.Delete(config);
        }
    }

    static async Task<string> ReadUntilTick(Process example, CancellationToken token)
    {
        string output = "", line;
        // ReadLineAsync returns null at end of stream; the exception carries what was read so far,
        // so a child that exits before ticking fails with its output visible.
        do output += (line = await example.StandardOutput.ReadLineAsync(token) ?? throw new EndOfStreamException(output)) + "\n";
        while (!line.StartsWith("Tick "));
        return output;
    }

    [Fact]
    public async Task ExampleClosesAfterTicks()
    {
        var (output, exitCode) = await RunExample(["--ticks", "2"]);

        // With ticks 2 the loop prints Tick 1 and Tick 2 and closes on the second pass, so exactly
        // two lines prove no pass ran after Close.
        Assert.Equal(2, output.Split('\n').Count(line => line.StartsWith("Tick ")));
        Assert.Contains("Exit: Close", output);
        Assert.Contains("Loop stopped.", output);
        Assert.Equal(0, exitCode);
    }

    [Fact]
    public async Task ExampleStopsSafelyOnSigterm()
    {
        var (output, exitCode) = await RunExample([], async example =>
            await Process.Start("kill", ["-TERM", example.Id.ToString()]).WaitForExitAsync());

        Assert.Contains("Received 'SIGTERM'. Trying to stop safely...", output);
        Assert.Contains("Exit: SIGTERM", output);
        Assert.Contains("Loop stopped.", output);
        Assert.Equal(0, exitCode);
    }
}
