using System;
using System.Threading;

namespace Utilities.Progress
{
	#region ProgressCancelledException class
	/// <summary>
	/// This exception is thrown in calling code by ProgressLauncher.Wait
	/// if the progress manager was cancelled after the operation completed.
	/// It isn't used by code being invoked. That code just indicates that it was cancelled
	/// by returning from the delegate normally.
	/// </summary>
	public class ProgressCancelledException : Exception
	{
		/// <summary/>
		public ProgressCancelledException() : base()
		{
		}
	}
	#endregion ProgressCancelledException class

	#region ProgressInvoker class
	/// <summary>
	/// This class wraps the management of a ProgressDisplay. The client code constructs a
	/// ProgressDisplay and a delegate; Run resets the progress manager, attaches the display,
	/// and runs the delegate on the current thread. Afterwards it records whether the operation
	/// was cancelled, either through the progress manager or by a ThreadAbortException.
	/// </summary>
	[Obsolete]
	public class ProgressInvoker
	{
		private readonly ThreadStart dlgt;
		private readonly ProgressDisplay display;
		private volatile bool cancelled;   // indicates cancellation however it occurred.

		/// <summary>
		/// constructor saves args for later use.
		/// </summary>
		public ProgressInvoker(ProgressDisplay display, ThreadStart dlgt)
		{
			this.display = display;
			this.dlgt = dlgt;
			cancelled = false;
		}

		/// <summary>
		/// Indicates whether the operation was cancelled.
		/// </summary>
		public bool Cancelled	//readonly
		{
			get { return cancelled; }
		}

		/// <summary>
		/// This method invokes the actual delegate and updates the Cancelled property.
		/// </summary>
		public void Run()
		{
			// The inner catch records an abort, and the runtime re-raises ThreadAbortException at
			// its end, so the outer finally still runs and the abort keeps propagating to the
			// caller.
			try
			{
				try
				{
					Progress.Mgr.Reset();
					Progress.Mgr.SetDisplay(display);
					dlgt();
				}
				catch (ThreadAbortException)
				{
					cancelled = true;
				}
			}
			finally
			{
				// The delegate signals cancellation by returning normally, so the manager's flag
				// is the only evidence of it.
				if (Progress.Mgr.Cancelled)
				{
					cancelled = true;
				}
				// Detached on every exit path, including exceptions from the delegate.
				Progress.Mgr.SetDisplay(null);
			}
		}
	}
	#endregion ProgressInvoker class
}
