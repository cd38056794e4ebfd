using System.Threading;

namespace Utilities.Progress
{
	/// <summary>
	/// This handles the background execution of a series of tasks as one contiguous
	/// operation.
	/// </summary>
	public class BackgroundExecution
	{
		private readonly ProgressLauncher launcher;
		private readonly ManualResetEvent completedEvent = new ManualResetEvent(false);
		/// <summary>
		/// The events serve as flags visible across threads and are tested with a zero timeout.
		/// </summary>
		private readonly ManualResetEvent abortedEvent = new ManualResetEvent(false);
		
		internal BackgroundExecution(ProgressLauncher launcher)
		{
			this.launcher = launcher;
		}

		internal void MarkCompleted()
		{
			completedEvent.Set();
		}

		/// <summary>
		/// Canceling a background execution means to shut down any popup that is
		/// busy telling the user what steps are being completed.
		/// </summary>
		public void Cancel()
		{
			// if this execution is already completed, then setting cancel will have
			// no effect.
			if (!completedEvent.WaitOne(0, false))
				launcher.Manager.Cancel();
		}

		/// <summary>
		/// Abort should only be called on exiting the application when we need to
		/// cleanup the background processing.  It is safe to call this method multiple
		/// times from multiple locations - it will only be aborted one time.
		/// </summary>
		public void Abort()
		{
			// Once aborted or completed, later calls return without calling the launcher again.
			if (abortedEvent.WaitOne(0, false) ||
				completedEvent.WaitOne(0, false))
			{
				return;
			}

			abortedEvent.Set();
			launcher.Abort();
			// Marking the execution complete releases anyone blocked in Wait, so Wait returns true
			// after an abort.
			MarkCompleted();
		}

		/// <summary>
		/// After Abort is called, this method will return true
		/// </summary>
		public bool Aborted
		{
			get { return abortedEvent.WaitOne(0, false); }
		}

		/// <summary>
		/// This waits until milliseconds have elapsed or execution is complete.
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <returns>true if the wait finished because execution is complete, false if
		/// wait ended because milliseconds elapsed.</returns>
		public bool Wait(int milliseconds)
		{
			return completedEvent.WaitOne(milliseconds, false);
		}
	}
}
