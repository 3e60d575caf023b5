using garsaLio.Utils;
using System;
using System.Diagnostics;
using System.Threading;

namespace garsaLio.Threading
{
	/// <summary>
	/// Base class that runs loop() repeatedly on the thread pool. The loop begins with loopStart,
	/// ends with loopStop, and can restart itself after a fault.
	/// </summary>
	public abstract class LoopTaskHandler
	{
		/// <summary>
		/// Flow-local flag that is true only inside the loop's own async flow. It lets Stop skip
		/// waiting there, since waiting on its own task would deadlock.
		/// </summary>
		private static readonly AsyncLocal<bool> loopContext = new AsyncLocal<bool>();

		private Task loopTask;
		private CancellationTokenSource loopExit;
		private bool isAutoRestart;

		private CancellationTokenRegistration? tokenRegistration;

		protected CancellationToken StopToken => loopExit.Token;
		protected Task Task => loopTask;

		public bool Running { get; private set; }
		public bool AutoRestart { get; set; }
		public bool CanAutoRestart { get; protected set; } = true;

		protected abstract Task loop(CancellationToken cancellationToken);
		protected abstract Task loopStart(CancellationToken cancellationToken, bool isAutoRestart);
		protected abstract void loopStop(Exception exception);

		protected LoopTaskHandler()
		{
		}

		public void Start()
		{
			internalStart(false);
		}

		public void Stop(bool wait = true, int timeout = Timeout.Infinite)
		{
			if (Running == false)
			{
				return;
			}

			if (loopExit is not null && !loopExit.IsCancellationRequested)
			{
				loopExit.Cancel();
			}

			// Stop called from the loop itself only signals cancellation; the loop ends after the
			// current iteration.
			if (loopContext.Value == true) // If we are inside the loop thread ignore wait.
			{
				return;
			}

			if (wait)
			{
				WaitForStop(timeout);
			}
		}

		/// <summary>Binds the internal Loop Task to a cancellation token <br/> If the passed token requested cancellation <see cref="OperationCanceledException"/> will be thrown.</summary>
		/// <param name="cancellationToken">The cancellation token.</param>
		/// <exception cref="OperationCanceledException"></exception>
		public void BindCancellation(CancellationToken cancellationToken)
		{
			if (cancellationToken == CancellationToken.None) { return; }

			// A token that can never be cancelled is ignored, since registering on it would do
			// nothing.
			if (cancellationToken.CanBeCanceled == false) { return; }

			if (cancellationToken.IsCancellationRequested)
			{
				throw new OperationCanceledException(cancellationToken);
			}

			// Only one registration is kept: binding again disposes the earlier registration.
			tokenRegistration?.Dispose();
			// The callback does not wait for the loop: the loop disposes this registration on its
			// way out, and that waits for the callback to finish.
			tokenRegistration = cancellationToken.Register(() =>
			{
				Stop(false);
			});
		}

		public Task StopAsync(bool wait = true, int timeout = Timeout.Infinite)
		{
			return StopAsync(CancellationToken.None, wait, timeout);
		}

		public async Task StopAsync(CancellationToken cancellationToken, bool wait = true, int timeout = Timeout.Infinite)
		{
			if (Running == false)
			{
				return;
			}

			if (loopExit is not null && loopExit.IsCancellationRequested == false)
			{
				await loopExit.CancelAsync();
			}

			if (loopContext.Value == true) // If we are inside the loop thread ignore wait.
			{
				return;
			}

			if (wait)
			{
				await WaitForStopAsync(cancellationToken, timeout);
			}
		}

		public void WaitForStop(int timeout = Timeout.Infinite)
		{
			if (loopTask is null)
			{
				return;
			}

			if (loopTask.IsCompleted) { return; }

			try
			{
				// Errors from the loop are swallowed here, so WaitForStop never throws because of
				// a fault. Faults are reported through loopStop.
				loopTask.Wait(timeout);
			}
			catch
			{ }
		}

		public Task WaitForStopAsync(int timeout = Timeout.Infinite)
		{
			return WaitForStopAsync(CancellationToken.None, timeout);
		}

		public async Task WaitForStopAsync(CancellationToken cancellationToken, int timeout = Timeout.Infinite)
		{
			if (loopTask is null)
			{
				return;
			}

			if (loopTask.IsCompleted) { return; }

			// Timeout.Infinite becomes TimeSpan.FromMilliseconds(-1), which WaitAsync treats as
			// infinite. A timeout throws TimeoutException, unlike WaitForStop. As there, the loop's
			// own outcome (cancelled after a normal stop, or a fault) is swallowed.
			await loopTask.ContinueWith(t => { }, TaskScheduler.Default).WaitAsync(TimeSpan.FromMilliseconds(timeout), cancellationToken);
		}

		private void internalStart(bool restart)
		{
			if (Running == true)
			{
				throw new InvalidOperationException("LoopTask already running.");
			}

			// Running is set before the task is queued, so a second Start made at the same time is
			// refused.
			Running = true;
			isAutoRestart = restart;

			loopExit = new CancellationTokenSource();

			// No token is given to Task.Run: a stop that comes before the loop has started must
			// still end in internalStop, so that Running turns false and OnStop fires.
			loopTask = Task.Run(internalLoop);

			// This continuation runs only on a fault. It reports the fault through internalStop
			// and then, if allowed, restarts with isAutoRestart set to true.
			loopTask.ContinueWith(t =>
			{
				if (loopExit.IsCancellationRequested == false)
				{
					loopExit.Cancel();
				}

				loopExit.Dispose();

				if (t.IsFaulted == false)
				{
					return;
				}

				internalStop(t.Exception);

				if (AutoRestart && CanAutoRestart)
				{
					internalStart(true);
				}
			}, TaskContinuationOptions.OnlyOnFaulted);

			ConsoleMainThread.Register(loopExit);
			ConsoleMainThread.Register(loopTask);
		}

		[DebuggerDisableUserUnhandledExceptions()]
		private async Task internalLoop()
		{
			loopContext.Value = true;

			try
			{
				await loopStart(loopExit.Token, isAutoRestart);

				do
				{
					await loop(loopExit.Token);
					// The yield keeps a loop body that finishes synchronously from holding on to
					// one thread without ever giving it up.
					await Task.Yield();
				}
				while (loopExit.IsCancellationRequested == false);
			}
			catch (OperationCanceledException)
			{
				if (loopExit.IsCancellationRequested == false)
				{
					loopExit.Cancel();
				}
			}

			loopContext.Value = false;

			internalStop();

			// Always throws after a normal stop, so the task ends as cancelled rather than
			// faulted, and the faulted continuation does not run.
			loopExit.Token.ThrowIfCancellationRequested();
		}

		private void internalStop(Exception exception = null)
		{
			tokenRegistration?.Dispose();

			Running = false;

			loopStop(exception);
		}

		protected Task RunChild(Func<CancellationToken, Task> function)
		{
			return Task.Run(() => function(StopToken), StopToken);
		}
	}
}
