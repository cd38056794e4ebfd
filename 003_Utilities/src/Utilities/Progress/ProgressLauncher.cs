using System;
using System.Diagnostics;
using System.Threading;

namespace Utilities.Progress
{
	/// <summary>
	/// Similar to ProgressInvoker, but runs the subject method on a worker thread and lets the
	/// calling code wait for it, check its state, or abort it.
	/// </summary>
	internal class ProgressLauncher
	{
		private volatile ProgressManager mgr;	// progress manager used by the action, set on the worker thread
		private readonly CancelModes cancelMode;	// controls whether the worker thread may be aborted
		private readonly ThreadStart action;	// client method to execute
		private Thread thread;			// created if a debugger is attached
		private IAsyncResult ar;			// created if no debugger is attached
		private ThreadStart dlgt;	// delegate that will be invoked asynchronously
		private readonly ManualResetEvent actionStartedEvent = new ManualResetEvent(false);	// indicates when dlgt() has initialized the progress manager
		private readonly ManualResetEvent actionCompletedEvent = new ManualResetEvent(false);	// indicates when the client method dlgt() has completed execution.
		private volatile Exception exception;	// holds an exception that was thrown by dlgt
		private volatile bool cancelled;	// mgr.Cancelled as it stood when the action ended (RunAction then resets mgr)
		private bool cleanedup;		// set once we have cleaned up and called any delegate's EndInvoke
		/// <summary>
		/// Fixed at construction: with a debugger attached an explicit Thread is used, otherwise
		/// BeginInvoke.
		/// </summary>
		private readonly bool useAsyncDelegates = !Debugger.IsAttached;

		/// <summary>
		/// constructor saves args for later use.
		/// </summary>
		public ProgressLauncher(ThreadStart action, CancelModes cancelMode)
		{
			this.action = action;
			this.cancelMode = cancelMode;
		}

		/// <summary>
		/// This property lets the client code test on the calling main thread whether the action has cancelled the operation.
		/// (It hasn't happened yet at the time Start() returns)
		/// </summary>
		public ProgressManager Manager
		{
			get { return mgr; }
		}

		/// <summary>
		/// Start the task on a worker thread.
		/// </summary>
		public void Start()
		{
			dlgt = RunAction;
			if (useAsyncDelegates)
			{
				ar = dlgt.BeginInvoke(null, null);
			}
			else
			{
				thread = new Thread(dlgt) { Name = "Progress Launcher Task" };
				thread.Start();
			}
			actionStartedEvent.WaitOne(10000, false); // Wait ten seconds for our thread to be prepped for action
			// IsAlive check doesn't work for using async delegates.
			var elapsed = 0;
			// The event is manual-reset, so once set each wait returns at once. Otherwise the loop
			// adds three more 10-second waits, up to about 40 seconds in all, before giving up.
			while (mgr == null && exception == null && elapsed <= 20)
			{
				elapsed += 10;
				Trace.TraceInformation("Waited {0} seconds.  Still waiting for the thread to start.", elapsed);
				// wait until the thread has a chance to start.
				actionStartedEvent.WaitOne(10000, false);
			}
			if (mgr == null)
			{
				if (exception != null)
					Trace.TraceError("Error running task on background thread: " + exception.Message);
				throw new InvalidOperationException("Worker thread died unexpectedly");
			}
		}

		/// <summary>
		/// Wait a fixed number of milliseconds for the action to complete.
		/// </summary>
		/// <param name="milliseconds"></param>
		/// <returns>True if the action has completed.</returns>
		public bool Wait(int milliseconds)
		{
			// if we've already cleaned up, return consistent values
			if (cleanedup)
				return true;

			if (!actionCompletedEvent.WaitOne(milliseconds, false))
			{
				// The ManualResetEvent actionCompletedEvent only gets set *after*
				// RunAction is finished execution. (using a try...finally block)
				// If the thread died without reaching the finally block, the event
				// would never be set, resulting in an infinite wait.
				if (thread != null && !thread.IsAlive)
				{
					// The only indication that the thread was lost is the
					// thread.IsAlive property, so assume it died and do the
					// appropriate cleanups.
					actionCompletedEvent.Set();
					mgr.Reset();
					cleanedup = true;
					if (exception != null)
					{
						throw exception;
					}
					return true; // it's done, things look normal.
				}
				return false;
			}
			try
			{
				// Set before EndInvoke or Join, so only the first call to reach completion throws
				// the stored exception or ProgressCancelledException; later calls return true.
				cleanedup = true;
				if (useAsyncDelegates)
				{
					// Per advice on MSDN, preferred way to cleanup after BeginInvoke is to
					// complete op with EndInvoke, even if you don't care about a return
					// value.
					dlgt.EndInvoke(ar);
					// RunAction keeps the manager's cancel flag in cancelled, so it
					// represents the state of things after action completes.
				}
				else
				{
					thread.Join();
					if (exception != null)
					{
						ProgressUtils.SaveStackTrace(exception);
						throw exception;
					}
				}
				if (cancelled)
				{
					// The manager's cancel flag, kept by RunAction before it reset the
					// manager, is the only record of a cancel.
					cleanedup = true;
					throw new ProgressCancelledException();
				}
				return true;
			}
			catch (ThreadAbortException)
			{
				cleanedup = true;
				throw new ProgressCancelledException();
			}
		}

		/// <summary>
		/// Indicates whether a client's abort was requested but has not yet completed.
		/// This value should only be relevant if Progress was "Abortable"
		/// </summary>
		public bool Aborting
		{
			get
			{
				// True only while an Abortable worker is still running after cancellation was
				// requested.
				return thread != null && thread.IsAlive
					&& cancelMode == CancelModes.Abortable && mgr.Cancelled;
			}
		}

		/// <summary>
		/// Indicates whether the operation being run was completed.
		/// </summary>
		public bool Completed
		{
			get
			{
				// We need to ensure that we handle cases of the action throwing an unhandled exception
				// (which kills the thread) in which the event will never get Set() otherwise. In this case we need to pinpoint the failure
				// using the IsAlive property, which isn't too desirable, but it works.
				if (cleanedup)
					return true;
				if (actionCompletedEvent.WaitOne(0, false))
					return true;
				// If for some reason our worker thread died for some unknown reason, our delegate for running
				// the action (RunAction) was never able to update or set the actionCompleted event. If this
				// is the case, the caller would wait forever. So, check the IsAlive property as well.
				if (thread != null && !thread.IsAlive)
				{
					actionCompletedEvent.Set();
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Causes the Thread running action to abort.
		/// </summary>
		public void Abort()
		{
			// if there's no action to cancel, don't bother.
			if (cleanedup || actionCompletedEvent.WaitOne(0, false))
				return;
			// signal that we're done. if this prevents the UI from querying Progress state
			// properly, then we'll have to remove it:
			cleanedup = true;
			// resets Progress Mgr object to clear any internal state. Mainly need to set canceled flag to false.
			mgr.Reset();
			if (thread != null && thread.IsAlive)
			{
				// The abort is caught in RunAction as an ordinary exception; since cleanedup is
				// already true, Wait then returns true without throwing it.
				thread.Abort();
			}
			// set action completed event since it won't be done by running action since it was aborted.
			actionCompletedEvent.Set();
		}

		/// <summary>
		/// method to run the supplied action.  Will be run on a separate thread.
		/// </summary>
		private void RunAction()
		{
			try
			{
				// After this, thread is non-null in both modes by the time Start returns, so
				// Aborting and Abort can reach the worker.
				if (thread == null)
				{
					// using async delegates, no Thread has yet been created
					thread = Thread.CurrentThread;
				}
				Progress.Mgr.Reset();
				// enable Progress Abort functionality as per cancel mode.
				Progress.Mgr.AllowAbort = cancelMode == CancelModes.Abortable;
				// Published only after Reset and AllowAbort, and before actionStartedEvent is set,
				// so Start never sees a half-prepared manager once the event fires.
				mgr = Progress.Mgr;
				actionStartedEvent.Set();
				action();
			}
			catch (Exception e)
			{
				// With async delegates the exception is rethrown and later surfaces from EndInvoke
				// in Wait. On an explicit Thread an unhandled exception would end the process, so
				// it is only stored, and Wait throws it after Join.
				exception = e;
				// we want to throw any other exceptions encountered while running the action.
				// we can only do this if async invoke was used rather than an explicit thread.
				if (useAsyncDelegates)
					throw;
			}
			finally
			{
				// Set on every exit path, so Wait and Completed do not block forever when the
				// action throws.
				cancelled = mgr.Cancelled;
				actionCompletedEvent.Set();
				mgr.Reset();
			}
		}
	}
}
