/*
 * Parses the ticks and config options, loads the interval setting from the config file and runs a
 * loop that prints the tick number and managed heap size on each pass. When the requested tick
 * count is reached the loop closes the console main thread. The program then returns the exit code
 * left by that close or by a signal.
 */
using garsaLio.Extensions;
using garsaLio.Threading;
using garsaLio.Utils;

var parser = new CommandLineParser(p =>
{
    p.Register<int>("ticks", "t", false, 0);
    p.Register<string>("config", "c", false, "example.json");
});

var options = parser.Process(args);
if (!options.IsValid)
{
    Console.Write(parser.GenerateHelp());
    return 1;
}

ExampleSettings.Load(options.Get<string>("config")!);
var settings = ExampleSettings.Global!;
int ticks = options.Get<int>("ticks"), tick = 0;
ConsoleMainThread.AutoPrint = true;

LoopTask.Run(async ct =>
{
    Console.WriteLine($"Tick {++tick}: {GC.GetTotalMemory(false).ToHumanByteSize()}");

    // The tick is incremented before this check, so the first compared value is 1 and the default
    // of 0 never matches; such a run ends only through another close path, such as SIGTERM.
    if (tick == ticks)
        ConsoleMainThread.Close();

    await Task.Delay(settings.IntervalMs, ct);
}, stopCallback: (loop, exception) => Console.WriteLine("Loop stopped."));

ConsoleMainThread.Block(source => Console.WriteLine($"Exit: {source}"));
return ConsoleMainThread.ExitCode;

class ExampleSettings : ConfigFile<ExampleSettings>
{
    public int IntervalMs { get; set; } = 500;
}
