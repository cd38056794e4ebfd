using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Utilities.Progress
{
	/// <summary>
	/// Class used to implement the load, send/receive, and backup progress displays.  This class
	/// is threadsafe, so that the PopulateDataSet, TransCollSendReceive, and CreateBackup functions
	/// can call from separate threads.
	/// </summary>
	public sealed class ProgressManager
	{
		/// <summary>
		/// One level of nested progress. Start and Scale place this level's Min..Max range inside
		/// the absolute 0..1 range of the whole operation.
		/// </summary>
		private sealed class Context
		{
			public double Start; // Absolute start (0..1)
			public double Scale;
			public int Min;
			public int Max;
			public int Value; // between min and max
			public string Text;
			public bool AllowAbort; // Set to false if child progresses will not be aborted
			public bool ParentAllowAbort; // Set to false if child progresses will not be aborted

			/// <summary>
			/// Maps Value onto the absolute range. For example, Start 0.25, Scale 0.25, Min 0, Max
			/// 10 and Value 5 give 0.25 + 0.25 * 0.5 = 0.375. If Max &lt;= Min the result is just
			/// Start, and it is always clamped to 0..1.
			/// </summary>
			public double AbsVal()
			{
				double result;
				if (Max > Min)
					result = ((double)(Value - Min)) / (Max - Min);
				else
					result = 0;
				result = Scale * result + Start;
				if (result > 1)
					result = 1;
				if (result < 0)
					result = 0;
				return result;
			}
		}

		#region Attributes
		private readonly object lockObject = new object();
		private ProgressDisplay display;
		private readonly Stack<Context> contexts;
		private readonly Thread thread;
		private volatile bool cancelled;
		private bool allowAbort;
		private string text;
		private string stackTraceDone = "";
		#endregion

		#region Constructor and public methods

		public ProgressManager(Thread thread)
		{
			this.thread = thread;
			System.Diagnostics.Trace.TraceInformation("Progress Cancelled = {0} (Initializing new thread for ProgressManager. thread = {1})",
				cancelled, thread.ManagedThreadId);
			PrintStackTrace();
			contexts = new Stack<Context>();
		}

		/// <summary>
		/// Begin a new sub-progress, setting the text at the same time
		/// </summary>
		public void Begin(int min, int max, string text)
		{
			Begin(min, max);
			Text = text;
		}

		/// <summary>
		/// Begin a new sub-progress within the context of the overall progress
		/// </summary>
		public void Begin(int min, int max)
		{
			lock (lockObject)
			{
				Trace.TraceInformation("Progress Context = {0} (Beginning Progress Manager.  thread = {1})", contexts.Count, thread.ManagedThreadId);
				PrintStackTrace();
				Context c = new Context();
				c.Min = min;
				c.Max = max;
				c.Value = min;
				if (contexts.Count > 0)
				{
					Context parent = contexts.Peek();
					c.Start = parent.AbsVal();
					c.Scale = parent.Scale / (parent.Max - parent.Min);
					c.Text = parent.Text;
					c.AllowAbort = parent.AllowAbort;
					c.ParentAllowAbort = parent.AllowAbort;
				}
				else
				{
					c.Start = 0;
					c.Scale = 1;
					c.Text = text;
					c.AllowAbort = allowAbort;
					c.ParentAllowAbort = allowAbort;
				}
				contexts.Push(c);
				// Sends the new level's starting position to the display.
				Value = c.Min;
			}
		}

		/// <summary>
		/// End the current sub-progress, returning to the overall progress
		/// </summary>
		public void End()
		{
			lock (lockObject)
			{
				Trace.TraceInformation("Progress Context = {0} (Ending Progress Manager.  thread = {1})", contexts.Count, thread.ManagedThreadId);
				PrintStackTrace();
				// Setting the child to Max before popping moves the display to the end of the
				// child's span. Peek throws InvalidOperationException if Begin was never called.
				Context c = contexts.Peek();
				Value = c.Max;
				contexts.Pop();
				// Force the display to set to the absolute value now.
				Text = Text;
			}
		}

		/// <summary>
		/// Reset the progress manager
		/// </summary>
		public void Reset()
		{
			lock (lockObject)
			{
				// Starts from an abortable state with no cancel flag and no display.
				contexts.Clear();
				allowAbort = true;
				Trace.TraceInformation("Progress Cancelled = False (Resetting Progress Manager.  thread = {0})", thread.ManagedThreadId);
				PrintStackTrace();
				stackTraceDone = "";
				cancelled = false;
				Text = "";
				display = null;
			}
		}

		/// <summary>
		/// Increment the current progress by the supplied amount
		/// </summary>
		public void Incr(int val)
		{
			lock (lockObject)
			{
				if (contexts.Count == 0)
					throw new InvalidOperationException("Call Begin before incrementing value");
				Context c = contexts.Peek();
				// Clamped to Min..Max. The Value setter does not clamp, so only the absolute
				// result is limited there.
				c.Value = Math.Max(c.Min, Math.Min(c.Max, c.Value + val));
				if (display != null)
					display.SetProgressValue(AbsValue);
			}
		}

		/// <summary>
		/// Refresh the display with the current absolute value
		/// </summary>
		public void Incr()
		{
			lock (lockObject)
			{
				if (display != null)
					display.SetProgressValue(AbsValue);
			}
		}

		/// <summary>
		/// Getter/Setter for current Context value.
		/// Note that this is not an *absolute* value, i.e. it is between
		/// the min and max for the current Context.
		/// </summary>
		public int Value
		{
			get
			{
				lock (lockObject)
				{
					if (contexts.Count == 0)
						throw new InvalidOperationException("Call Begin before getting value");
					Context c = contexts.Peek();
					return c.Value;
				}
			}
			set
			{
				lock (lockObject)
				{
					if (contexts.Count == 0)
						throw new InvalidOperationException("Call Begin before setting value");
					Context c = contexts.Peek();
					// Not clamped to Min..Max.
					c.Value = value;
					if (display != null)
						display.SetProgressValue(c.AbsVal());
				}
			}
		}

		/// <summary>
		/// Getter for the absolute value
		/// </summary>
		public double AbsValue
		{
			get
			{
				lock (lockObject)
				{
					// Returns -1 when there is no level, which is outside the normal 0..1 range.
					if (contexts.Count == 0)
						return -1;
					return contexts.Peek().AbsVal();
				}
			}
		}

		/// <summary>
		/// Getter/Setter for text in current Context
		/// </summary>
		public string Text
		{
			get
			{
				lock (lockObject)
				{
					if (contexts.Count > 0)
					{
						Context c = contexts.Peek();
						return c.Text;
					}
					// With no level, the text is kept in the field and copied into the first level
					// by Begin.
					return text;
				}
			}
			set
			{
				lock (lockObject)
				{
					if (contexts.Count > 0)
					{
						Context c = contexts.Peek();
						c.Text = value;
					}
					else
						text = value;
					if (display != null)
						display.SetProgressText(value);
				}
			}
		}

		/// <summary>
		/// Set the progress display - called by ProgressLauncher - once the progress
		/// form is instantiated, then server data can be directed to the form.
		/// </summary>
		public void SetDisplay(ProgressDisplay display)
		{
			lock (lockObject)
			{
				// The old display is unregistered before the new one is registered, so a display
				// never stays registered with this manager after being replaced.
				if (this.display != null)
					this.display.UnregisterManager(this);

				this.display = display;
				if (this.display != null)
					this.display.RegisterManager(this);
			}
		}

		/// <summary>
		/// Call this to cancel the current progress.  The thread is aborted only if the
		/// current context allows it.
		/// </summary>
		public void Cancel()
		{
			System.Diagnostics.Trace.TraceInformation("Progress Cancelled = True (Cancelling Progress Manager.  thread = {0})", thread.ManagedThreadId);
			PrintStackTrace();
			// Set without the lock. The field is volatile, so other threads polling Cancelled see
			// the change. The thread is aborted only when the current level allows it.
			cancelled = true;
			if (AllowAbort)
				thread.Abort();
		}

		/// <summary>
		/// Return true if the progress has been cancelled
		/// </summary>
		public bool Cancelled
		{
			get
			{
				// Logs a stack trace only when the first caller outside the progress code comes
				// from a different file than last time. This keeps repeated polling from filling
				// the trace.
				stackTraceDone = MaybePrintStackTrace(stackTraceDone);
				return cancelled;
			}
		}
		
		/// <summary>
		/// Returns the file name of the first frame outside the progress code and the runner, or
		/// the previous name if every frame is inside.
		/// </summary>
		private String MaybePrintStackTrace(string stackFrame)
		{
			var stacktrace = new System.Diagnostics.StackTrace(true);
			StackFrame[] frames = stacktrace.GetFrames();
			foreach (var frame in frames)
			{
				if (!frame.ToString().Contains(@"\Utilities\Progress\") && !frame.ToString().Contains(@"\SynozoShared\ExeRunner"))
				{
					if (stackFrame != frame.GetFileName())
						PrintStackTrace();
					return frame.GetFileName();
				}
			}
			return stackFrame;
		}

		private void PrintStackTrace()
		{
			ErrorUtils.PrintStackTrace("Progress Manager Stack Trace (thread = " + thread.ManagedThreadId + ")");
		}

		/// <summary>
		/// Call to indicate that the current context will not allow cancellation.  Making any
		/// child contexts cancellable will have no effect.  Default is cancellable.
		/// </summary>
		public bool AllowAbort
		{
			get
			{
				lock (lockObject)
				{
					if (contexts.Count == 0)
						return allowAbort;
					Context c = contexts.Peek();
					return c.AllowAbort;
				}
			}
			set
			{
				lock (lockObject)
				{
					if (contexts.Count == 0)
						allowAbort = value;
					else
					{
						Context c = contexts.Peek();
						// A level can only turn abort off. It can never re-enable abort that its
						// parent had disabled when the level began.
						c.AllowAbort = c.ParentAllowAbort & value;
					}
				}
			}
		}

		/// <summary>
		/// Expose the underlying thread for aborting
		/// </summary>
		public Thread Thread
		{
			get { return thread; }
		}
		#endregion
	}
}
