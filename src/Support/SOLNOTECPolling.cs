/*
 * Calls onTimedout every so many seconds on a thread of its own, from Start until Dispose. Failed
 * doubles the wait before the next tick, up to backoffMaximum seconds, and Succeeded returns it to
 * the interval Start was given. An exception from onTimedout goes to onException and polling goes
 * on. While lowPriority is on, as it is unless set off, the ticks run at below-normal priority.
 */
using System;
using System.Threading;

namespace SOLNOTEC.Support
{
	/// <summary>
	/// Calls a routine at an interval, backing off after failures.
	/// </summary>
	public class SOLNOTECPolling : IDisposable
	{
		/// <summary>
		/// Called at each tick.
		/// </summary>
		public Action onTimedout;

		/// <summary>
		/// Reports a problem, by passing.
		/// </summary>
		public Action<string, Exception> onException;

		/// <summary>
		/// Reports a console message, by passing.
		/// </summary>
		public Action<string> onConsole;

		private bool lowPriorityPriv = true;
		private int backoffMaximumPriv = 3600;
		private int intervalSeconds;
		private int waitSeconds;
		private readonly ManualResetEvent stopped = new ManualResetEvent(false);

		/// <summary>
		/// Runs the ticks at below-normal thread priority; set before Start.
		/// </summary>
		public bool lowPriority
		{
			get { return lowPriorityPriv; }
			set { lowPriorityPriv = value; }
		}

		/// <summary>
		/// The longest wait, in seconds, that failures back off to.
		/// </summary>
		public int backoffMaximum
		{
			get { return backoffMaximumPriv; }
			set { backoffMaximumPriv = value; }
		}

		/// <summary>
		/// Starts calling onTimedout every so many seconds.
		/// </summary>
		/// <param name="seconds">Seconds between ticks.</param>
		public void Start(int seconds)
		{
			onConsole?.Invoke($"Polling every {seconds} seconds.");

			intervalSeconds = seconds;
			waitSeconds = seconds;
			Thread pollThread = new Thread(run);
			pollThread.IsBackground = true;
			pollThread.Priority = lowPriority ? ThreadPriority.BelowNormal : ThreadPriority.Normal;
			pollThread.Start();
		}

		/// <summary>
		/// Doubles the wait before the next tick, up to backoffMaximum.
		/// </summary>
		public void Failed()
		{
			waitSeconds = Math.Max(intervalSeconds, Math.Min(waitSeconds * 2, backoffMaximum));
			onConsole?.Invoke($"Polling backs off to {waitSeconds} seconds.");
		}

		/// <summary>
		/// Returns the wait to the interval Start was given.
		/// </summary>
		public void Succeeded()
		{
			waitSeconds = intervalSeconds;
		}

		/// <summary>
		/// Stops polling; a tick already running finishes.
		/// </summary>
		public void Dispose()
		{
			onConsole?.Invoke(@"Polling stopped.");
			stopped.Set();
		}

		// Waits and ticks until stopped.

		private void run()
		{
			while (!stopped.WaitOne(TimeSpan.FromSeconds(waitSeconds)))
			{
				try
				{
					onTimedout?.Invoke();
				}
				catch (Exception e)
				{
					onException?.Invoke(@"Polling routine failed.", e);
				}
			}
		}
	}
}
