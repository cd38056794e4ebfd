using System;
using System.Linq;
using System.Diagnostics;

namespace Utilities
{
	/// <summary>
	/// Summary description for ErrorUtilities.
	/// </summary>
	public static class ErrorUtils
	{
		public static void IgnoreErrors(Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				Trace.TraceWarning("### Ignored error:\n" + e);
			}
		}

		/// <summary>
		/// Runs the action up to maxRetries times and stops at the first success. Zero or fewer
		/// retries never runs it. If the last attempt fails, the failure is only logged.
		/// </summary>
		public static void IgnoreErrorsWithRetry(Action action, int maxRetries, int pause)
		{
			for(int retryCount=0; retryCount<maxRetries; retryCount++)
			{
				try
				{
					action();
					return;
				}
				catch(Exception e)
				{
					Trace.TraceError(string.Format("### Ignored exception:\r\n{0}", e));
				}
			}
		}

		public static void LogErrors(Action action)
		{
			try
			{
				action();
			}
			catch(Exception e)
			{
				Trace.TraceError(string.Format("### Ignored exception:\r\n{0}", e));
			}
		}

		/// <summary>
		/// Returns default(T) on failure, so callers cannot tell a failure from a genuine default
		/// result.
		/// </summary>
		public static T IgnoreErrors<T>(Func<T> function)
		{
			try
			{
				return function();
			}
			catch(Exception e)
			{
				Trace.TraceWarning("Ignored error:\n" + e);
			}
			return default(T);
		}

		public static void PrintStackTrace(string comment)
		{
			string modStackTrace = "";
			StackTrace theStackTrace = new StackTrace(true); // create a StackTrace object for this thread

			foreach (StackFrame theStackFrame in theStackTrace.GetFrames())
			{
				string currentFrame = theStackFrame.ToString();

				// This is a documented exception when collecting the stack trace. This can happen in Dynamic, IL Stubs, CLR Helpers, etc.
				// It will also not include the code file or line number
				// This section removes the problem so we don't flood the log with unneeded records.

				if (currentFrame.Contains("filename unknown") || currentFrame.Contains("PrintStackTrace"))
				{
					continue;
				}

				modStackTrace += "     " + currentFrame;
			}
			Trace.TraceInformation("{0}\r\n{1}", comment, modStackTrace);
		}

		/// <summary>
		/// Log the exception object.
		/// </summary>
		/// <param name="e">The exception to be logged.</param>
		public static void LogException(Exception e)
		{
			// Skipping one frame makes frame 0 the caller of LogException.
			StackFrame frame = new StackTrace(1, true).GetFrame(0);
			Trace.TraceInformation("{0}{1} {2}", "##", "# Exception reported on line:  ", frame);
			Trace.TraceInformation("{0}{1} {2}", "##", "# ", e.ToString());
		}

		/// <summary>
		/// Log a set of parameters to a method.
		/// </summary>
		/// <param name="list">The parameters</param>
		public static void LogParameters(params object[] list)
		{
			Trace.TraceInformation("{0}  {1}", "%%% Parameters reported on line:", new StackTrace(1, true).GetFrame(0).ToString().Trim());
			// Each value is quoted and followed by ", ", e.g. (1, "a") logs "1", "a", with a
			// trailing separator.
			Trace.TraceInformation("{0} {1}", "%%%", list.Aggregate("", (current, o) => current + ("\"" + o + "\", ")));
		}
	}
}
