/*
 * Runs a caller-supplied step again and again on a background task, with an optional start step,
 * through the LoopTaskHandler base. Every constructor form is adapted into one Func<LoopTask,
 * CancellationToken, Task> step and one start function, which the last constructor stores. This
 * covers synchronous and asynchronous forms, with or without the token or the instance. The base
 * awaits loopStart once, then calls loop until its stop token is cancelled, and reports the end
 * through loopStop. This class forwards those calls to the start action and to the OnStart and
 * OnStop events, and Run builds an instance with startImmediately set.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace garsaLio.Threading
{
	public class LoopTask : LoopTaskHandler
	{
		/// <summary>
		/// The stored step. The base awaits it once per iteration with the stop token and yields
		/// between iterations.
		/// </summary>
		private readonly Func<LoopTask, CancellationToken, Task> loopAction;
		private readonly Func<LoopTask, CancellationToken, bool, Task> loopStartAction;

		/// <summary>
		/// isAutoRestart is true when this start follows a faulted run that was restarted
		/// automatically.
		/// </summary>
		public delegate void LoopTaskStartHandler(LoopTask sender, bool isAutoRestart);
		/// <summary>
		/// exception is null after a normal or cancelled stop. It carries the task's exception when
		/// the loop faulted.
		/// </summary>
		public delegate void LoopTaskStopHandler(LoopTask sender, Exception exception);

		public event LoopTaskStartHandler OnStart;
		public event LoopTaskStopHandler OnStop;

		#region Synchronous

		/// <summary>
		/// Synchronous forms call the action inside the wrapper and return a completed task, so the
		/// whole step finishes before the wrapper returns. A missing start action becomes a no-op.
		/// </summary>
		public LoopTask(Action loopAction, Action<bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false) : this(
			new Func<LoopTask, CancellationToken, Task>((LoopTask lt, CancellationToken ct) =>
			{
				loopAction();

				return Task.CompletedTask;
			}),
			new Func<LoopTask, CancellationToken, bool, Task>((LoopTask lt, CancellationToken ct, bool isAutoRestart) =>
			{
				loopStartAction?.Invoke(isAutoRestart);

				return Task.CompletedTask;
			}),
			stopCallback,
			autoRestart,
			startImmediately)
		{
		}

		public LoopTask(Action<CancellationToken> loopAction, Action<CancellationToken, bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false) : this(
			new Func<LoopTask, CancellationToken, Task>((LoopTask lt, CancellationToken ct) =>
			{
				loopAction(ct);

				return Task.CompletedTask;
			}),
			new Func<LoopTask, CancellationToken, bool, Task>((LoopTask lt, CancellationToken ct, bool isAutoRestart) =>
			{
				loopStartAction?.Invoke(ct, isAutoRestart);

				return Task.CompletedTask;
			}),
			stopCallback,
			autoRestart,
			startImmediately)
		{
		}

		public LoopTask(Action<LoopTask, CancellationToken> loopAction, Action<LoopTask, CancellationToken, bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false) : this(
			new Func<LoopTask, CancellationToken, Task>((LoopTask lt, CancellationToken ct) =>
			{
				loopAction(lt, ct);

				return Task.CompletedTask;
			}),
			new Func<LoopTask, CancellationToken, bool, Task>((LoopTask lt, CancellationToken ct, bool isAutoRestart) =>
			{
				loopStartAction?.Invoke(lt, ct, isAutoRestart);

				return Task.CompletedTask;
			}),
			stopCallback,
			autoRestart,
			startImmediately)
		{
		}

		#endregion

		#region Asynchronous

		/// <summary>
		/// Asynchronous forms hand back the caller's own task. A missing start action yields a
		/// completed task through the ?? operator.
		/// </summary>
		public LoopTask(Func<Task> loopAction, Func<bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false) : this(
			new Func<LoopTask, CancellationToken, Task>((LoopTask lt, CancellationToken ct) =>
			{
				return loopAction();
			}),
			new Func<LoopTask, CancellationToken, bool, Task>((LoopTask lt, CancellationToken ct, bool isAutoRestart) =>
			{
				return loopStartAction?.Invoke(isAutoRestart) ?? Task.CompletedTask;
			}),
			stopCallback,
			autoRestart,
			startImmediately)
		{
		}

		public LoopTask(Func<CancellationToken, Task> loopAction, Func<CancellationToken, bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false) : this(
			new Func<LoopTask, CancellationToken, Task>((LoopTask lt, CancellationToken ct) =>
			{
				return loopAction(ct);
			}),
			new Func<LoopTask, CancellationToken, bool, Task>((LoopTask lt, CancellationToken ct, bool isAutoRestart) =>
			{
				return loopStartAction?.Invoke(ct, isAutoRestart) ?? Task.CompletedTask;
			}),
			stopCallback,
			autoRestart,
			startImmediately)
		{
		}

		public LoopTask(Func<LoopTask, CancellationToken, Task> loopAction, Func<LoopTask, CancellationToken, bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false, bool startImmediately = false)
		{
			if (loopAction == null)
			{
				throw new ArgumentNullException(nameof(loopAction));
			}

			AutoRestart = autoRestart;

			this.loopAction = loopAction;
			this.loopStartAction = loopStartAction;

			// The stop callback is subscribed before Start, so it also sees a run that ends right
			// away.
			if (stopCallback is not null) OnStop += stopCallback;

			// Start launches the loop on the thread pool and returns without waiting for the start
			// step.
			if (startImmediately) Start();
		}

		#endregion

		#region Instance

		/// <summary>
		/// Same as the matching constructor with startImmediately true, so the returned instance is
		/// already running.
		/// </summary>
		public static LoopTask Run(Action loopAction, Action<bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		public static LoopTask Run(Action<CancellationToken> loopAction, Action<CancellationToken, bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		public static LoopTask Run(Action<LoopTask, CancellationToken> loopAction, Action<LoopTask, CancellationToken, bool> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		public static LoopTask Run(Func<Task> loopAction, Func<bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		public static LoopTask Run(Func<CancellationToken, Task> loopAction, Func<CancellationToken, bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		public static LoopTask Run(Func<LoopTask, CancellationToken, Task> loopAction, Func<LoopTask, CancellationToken, bool, Task> loopStartAction = null, LoopTaskStopHandler stopCallback = null, bool autoRestart = false)
		{
			return new LoopTask(loopAction, loopStartAction, stopCallback, autoRestart, true);
		}

		protected override Task loop(CancellationToken cancellationToken)
		{
			return loopAction(this, cancellationToken);
		}

		/// <summary>
		/// The start action is awaited before OnStart is raised. If it throws anything but
		/// OperationCanceledException, OnStart is skipped, the run faults, and OnStop reports that
		/// exception.
		/// </summary>
		protected async override Task loopStart(CancellationToken cancellationToken, bool isAutoRestart)
		{
			if (loopStartAction is not null)
			{
				await loopStartAction(this, cancellationToken, isAutoRestart);
			}

			OnStart?.Invoke(this, isAutoRestart);
		}

		/// <summary>
		/// The base calls this after setting Running to false, so handlers already see the loop as
		/// stopped.
		/// </summary>
		protected override void loopStop(Exception exception)
		{
			OnStop?.Invoke(this, exception);
		}

		#endregion
	}
}
