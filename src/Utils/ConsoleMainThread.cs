/*
 * Keeps a console program's main thread parked in Block and routes every way of stopping into one
 * shutdown sequence. Close, Cancel and Ctrl+C only record a reason and release Block. When the
 * process then exits, ProcessExit runs exitProcess, as do SIGTERM and terminating exceptions.
 * exitProcess invokes OnExit, cancels ExitToken and every registered token source, then waits for
 * registered tasks. Register keeps sources and tasks in locked lists until they finish on their
 * own.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace garsaLio.Utils;

public static class ConsoleMainThread
{
    private static ManualResetEvent blockEvent = new(false);
    private static CancellationTokenSource programExit = new();

    private static ExitSource exitSource = ExitSource.Unknown;
    private static List<CancellationTokenSource> cancellationTokens = [];
    private static List<Task> programTasks = [];
    private static PosixSignalRegistration sigTermRegistration;

    static ConsoleMainThread()
    {
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;
        // Since .NET 10 the runtime no longer turns SIGTERM into ProcessExit by itself.
        sigTermRegistration = PosixSignalRegistration.Create(PosixSignal.SIGTERM, (c) => Environment.Exit(ExitCode));

        if (!Console.IsInputRedirected)
            Console.CancelKeyPress += Console_CancelKeyPress;
    }

    public static CancellationToken ExitToken => programExit.Token;
    public static bool Active => !ExitToken.IsCancellationRequested;

    public delegate void ExitHandler(ExitSource source);

    public static event ExitHandler? OnExit;

    public static bool AutoPrint { get; set; } = false;

    private static int exitTimeout = Timeout.Infinite;

    public static int ExitCode
    {
        get => Environment.ExitCode;
        set => Environment.ExitCode = value;
    }

    public static int ExitTimeout
    {
        get => exitTimeout;
        set => exitTimeout = value;
    }

    public static bool Block(Action onExitCallback) => Block((e) => onExitCallback?.Invoke());
    /// <summary>
    /// Returns true only when Close released it. The callback is added to OnExit and stays
    /// subscribed, so each call to Block adds it again.
    /// </summary>
    public static bool Block(ExitHandler? onExitCallback = null)
    {
        if (onExitCallback != null)
            OnExit += onExitCallback;
        
        if (AutoPrint)
        {
            try
            {
                if (!Console.IsInputRedirected)
                    Console.WriteLine("Press CTRL+C or send 'SIGINT' to exit.");
                else
                    Console.WriteLine("Running with redirected input. Send 'SIGTERM' to exit.");
            } catch { }
        }

        blockEvent.WaitOne();
        return exitSource == ExitSource.Close;
    }

    public static void Close()
    {
        exitSource = ExitSource.Close;
        blockEvent.Set();
    }

    public static void Cancel()
    {
        exitSource = ExitSource.Cancel;
        blockEvent.Set();
    }

    public static void Register(CancellationTokenSource tokenSource)
    {
        // Sources that are already cancelled, or whose token can never be cancelled, are ignored,
        // and a source is added only once.
        if (tokenSource.IsCancellationRequested) return;
        if (!tokenSource.Token.CanBeCanceled) return;
        lock (cancellationTokens)
        {
            if (cancellationTokens.Contains(tokenSource)) return;

            cancellationTokens.Add(tokenSource);
        }
        tokenSource.Token.Register(() =>
        {
            // Once shutdown has started, cancelled sources stay in the list; before that, a source
            // removes itself when it is cancelled.
            if (programExit.IsCancellationRequested) return;
            lock (cancellationTokens) cancellationTokens.Remove(tokenSource);
        });
    }

    public static void Register(Task task)
    {
        if (task.Status == TaskStatus.RanToCompletion
            || task.Status == TaskStatus.Canceled
            || task.Status == TaskStatus.Faulted) return;

        lock (programTasks)
        {
            if (programTasks.Contains(task)) return;

            programTasks.Add(task);
        }
        // The removal continuation is tied to ExitToken, so once shutdown starts, tasks that
        // finish are no longer removed.
        task.ContinueWith((t) => { lock (programTasks) programTasks.Remove(task); }, programExit.Token);
    }

    public static void RegisterToMainThread(this CancellationTokenSource tokenSource) => Register(tokenSource);
    public static void RegisterToMainThread(this Task task) => Register(task);

    private static void Console_CancelKeyPress(object? sender, ConsoleCancelEventArgs e)
    {
        if (AutoPrint)
        {
            try
            {
                Console.WriteLine("Received 'CTRL+C' or 'SIGINT'. Stopping...");
            } catch { }
        }

        // Setting e.Cancel keeps the runtime from ending the process at once, so control returns
        // through Block and the normal exit path.
        e.Cancel = true;
        exitSource = ExitSource.SIGINT_CTRLC;
        blockEvent.Set();
    }

    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // Acts only on exceptions that will end the process, and only if shutdown has not begun.
        if (e.IsTerminating && !programExit.IsCancellationRequested)
        {
            if (AutoPrint)
            {
                try
                {
                    Console.WriteLine("Received 'UnhandledException'. Trying to stop safely...");
                } catch { }
            }
            exitSource = ExitSource.Exception;
            exitProcess();
        }
    }

    private static void CurrentDomain_ProcessExit(object? sender, EventArgs e)
    {
        // An exit with no recorded reason is reported as SIGTERM; a reason already set by Close,
        // Cancel or Ctrl+C is kept.
        if (exitSource == ExitSource.Unknown)
            exitSource = ExitSource.SIGTERM;

        if (AutoPrint)
            if (exitSource == ExitSource.SIGTERM)
            try
            {
                Console.WriteLine("Received 'SIGTERM'. Trying to stop safely...");
            } catch { }

        exitProcess();
    }

    private static void exitProcess()
    {
        // A cancelled ExitToken makes repeat calls return at once, e.g. ProcessExit arriving after
        // an unhandled exception.
        if (programExit.IsCancellationRequested) return;
        blockEvent.Set();
        
        // OnExit runs before any token is cancelled, and its exceptions are swallowed so that
        // shutdown continues.
        try { OnExit?.Invoke(exitSource); } catch { }

        programExit.Cancel();

        List<CancellationTokenSource> tokens;
        lock (cancellationTokens) tokens = cancellationTokens.ToList();
        tokens.ForEach((t) => t.Cancel());

        programExit.Token.WaitHandle.WaitOne();

        if (!programTasks.Any()) return;

        // Each task gets ExitTimeout milliseconds; the default Timeout.Infinite waits without
        // limit, and faults are ignored.
        Task[] tasks;
        lock (programTasks) tasks = programTasks.ToArray();
        foreach (var task in tasks)
            try { task.Wait(ExitTimeout); } catch { }
    }

    /// <summary>
    /// These are the exit reasons passed to OnExit; Close is the only one for which Block returns
    /// true.
    /// </summary>
    public enum ExitSource
    {
        Unknown = 0,
        Close = 1,
        Cancel = 2,
        Exception = 3,
        SIGINT_CTRLC = 4,
        SIGTERM = 5

    }
}
