using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using Utilities.Progress;

namespace Synozo
{
	/// <summary>
	/// Optional extra data for notifications about progress processing an indefinite step count.
	/// </summary>
	public class IndefiniteProgressEventArgs : EventArgs
	{
		public readonly int Ticks;
		public readonly string Message;

		public IndefiniteProgressEventArgs(int ticks, string message)
		{
			Ticks = ticks;
			Message = message;
		}

		public override string ToString()
		{
			return Message;
		}

	}

	/// <summary>
	/// Class to help run some binary
	/// </summary>
	public class ExeRunner : ShellFinder, IDisposable
	{
		/// <summary>
		/// Raised once per line of stdout or stderr, on the thread that called Run (the reader
		/// threads queue the lines, and Run raises them while it waits), so a form that calls Run
		/// may update its controls.
		/// </summary>
		public event EventHandler<IndefiniteProgressEventArgs> ProgressChanged;

		/// <summary>Lines read and not yet raised as ProgressChanged.</summary>
		private readonly Queue<IndefiniteProgressEventArgs> pendingProgress = new Queue<IndefiniteProgressEventArgs>();
		public string WorkingDirectory;
		/// <summary>
		/// The allowed silence in milliseconds before the process is killed; zero or negative means
		/// no limit.
		/// </summary>
		public int WaitMilliseconds;
		public string StandardInputData = "";
		protected System.Diagnostics.Process process;

		/// <summary>
		/// Set this flag to true when the process has output a line, so that the monitor knows the process isn't hung.
		/// </summary>
		private volatile bool gotOutput;

		StringBuilder buildStderr;
		StringBuilder buildStdout;

		Encoding outputEncoding;

		Thread stdoutThread, stderrThread;

		/// <summary>
		/// The mere presence of lines in standard error, does not mean the process failed.
		/// This flag adds that interpretation (and is used by WasError).
		/// </summary>
		public bool StderrIsException;
		/// <summary>
		/// An exit code of non-zero interpreted as a thrown exception
		/// This is false by default.
		/// </summary>
		public bool ExitCodeIsException;

		/// <summary>
		/// Run the configured executable and wait for it to complete.
		/// The exit code is captured and available when run returns.
		/// Upon return, the console outputs are captured and available as properties.
		/// </summary>
		/// <param name="WorkingDirectory"></param>
		/// <param name="args"></param>
		/// <remarks>The method monitors consoel output and kills the subprocess if none is seen for some period of time.
		/// Periods of time that fall within legitimate subprocess delays, may cause false positive timeouts here.
		/// These events should be rare, but are still a candidate cause of any random failures.
		/// </remarks>
		public virtual void Run(string WorkingDirectory, string args, Dictionary<string, string> Environment)
		{
			try
			{
				this.WorkingDirectory = WorkingDirectory;

				SetupRun(args, Environment);

				StartRun();

				// Readers start before stdin is written so a child filling its output pipe cannot
				// block while this thread is still writing input.
				StartIOThreads();

				// Write any input; then close the stream
				if (StandardInputData.Length > 0)
					process.StandardInput.Write(StandardInputData);
				// Closed even when nothing was written so a child that reads stdin sees end of
				// input instead of waiting.
				process.StandardInput.Close();

				// Wait for the process to end.
				// Timeout if the process stops producing output.
				WaitWhileRunning();

				// The process is still running here only when WaitWhileRunning gave up on silence.
				if (!process.HasExited)
				{
					process.Kill();
					string m = string.Format("Timed out: (Calling {0}, Args={1}.", ExecutableFullPath, args);
					Trace.TraceInformation("ExeRunner: " + m);
					throw new ApplicationException(m);
				}

				// Joining makes StandardError complete before WasError reads it; the readers
				// finish when the child closes its streams.
				StopIOThreads();
				RaisePendingProgress();

				if (WasError)
				{
					string e = "{0} (Calling {1}, Args={3}, ExitCode={2}, Environment = {4}.";
					string errMsg = string.Format(e, StandardError, ExecutableFullPath, ExitCode, args, "not available");
					Trace.TraceInformation("ExeRunner error: " + errMsg);

					throw new ApplicationException(errMsg);
				}
			}
			finally
			{
				// Also reached after cancellation or a failed start; HasExited throws when the
				// process never started, and the empty catch absorbs that.
				try
				{
					//	If timed out, the process may stll bew running; we kill it now (we probably won't get here if so, throwing above)
					if (!process.HasExited)
						process.Kill();
				}
				catch
				{
				}

				// StopIOThreads nulls both threads on the normal path, so only timeout, error or
				// cancellation paths abort readers.
				CleanupIOThreads();
			}
		}

		private void StartIOThreads()
		{
			stdoutThread = new Thread(StdoutRun);
			stderrThread = new Thread(StderrRun);
			stdoutThread.IsBackground = true;
			stderrThread.IsBackground = true;
			stdoutThread.Start();
			stderrThread.Start();
		}

		private void StopIOThreads()
		{
			stdoutThread.Join();
			stderrThread.Join();
			stdoutThread = null;
			stderrThread = null;
		}
		private void CleanupIOThreads()
		{
			// Finished, so kill off the capture threads
			if (stdoutThread != null)
			{
				try { stdoutThread.Abort(); }
				catch { }
			}
			if (stderrThread != null)
			{
				try { stderrThread.Abort(); }
				catch { }
			}
		}

		/// <summary>
		/// Indicates if the process returned an exit code that was non-zero.
		/// </summary>
		public bool WasError
		{
			get
			{
				// Both checks are opt-in: with neither flag set this is false whatever the exit
				// code or stderr.
				if (ExitCode != 0 && ExitCodeIsException)
					return true;

				return string.IsNullOrEmpty(StandardError) == false && StderrIsException;
			}
		}

		/// <summary>
		/// Run in the specified directory, using the properties
		///	for arguments and timeout.
		/// </summary>
		public virtual void Run(string workingDirectory, string args, int WaitMilliseconds)
		{
			this.WaitMilliseconds = WaitMilliseconds;
			Run(workingDirectory, args, null);
		}

		/// <summary>
		/// Run in the current working directory, using the properties
		///	for arguments and timeout.
		/// </summary>
		public virtual void Run(string args, int WaitMilliseconds)
		{
			if (string.IsNullOrEmpty(WorkingDirectory))
			{
				WorkingDirectory = System.Environment.CurrentDirectory;
			}
			Run(WorkingDirectory, args, WaitMilliseconds);
		}

		/// <summary>
		/// Run in the current working directory, using the properties
		///	for arguments and timeout.
		/// </summary>
		public virtual void Run(string args)
		{
			Run(args, WaitMilliseconds);
		}

		/// <summary>
		/// Wait for the process to produce signs of life at least as often as the timeout.
		/// </summary>
		private void WaitWhileRunning()
		{
			// If there is no explicit timeout, then use infinity
			int maxWaitTime = (WaitMilliseconds <= 0) ? int.MaxValue : WaitMilliseconds;

			// Silence is judged per window. With WaitMilliseconds 2000, a silent process is killed
			// at the 2500 ms check, but one line early in a window resets it, allowing about 4900
			// ms of silence.
			int elapsedMs = 0;

			// Give subprocesses some wait time, so we don't kill a lot of cycles in this loop!
			const int pausetime = 500;
			var indefProgress = new IndefiniteProgressEventArgs(1, "");

			while (true)
			{
				process.WaitForExit(pausetime);
				RaisePendingProgress();

				// Cancellation is polled every pause; the exception leaves Run, whose finally
				// kills the process.
				if (Utilities.Progress.Progress.Mgr.Cancelled)
					throw new ProgressCancelledException();

				if (process.HasExited)
					return;

				elapsedMs += pausetime;

				if (elapsedMs > maxWaitTime)
				{
					if (gotOutput == false)
					{
						return;
					}

					elapsedMs = 0;
					gotOutput = false;
				}
			}
		}

		public string StandardOutput
		{
			get
			{
				// Valid only after SetupRun has created the builders; leading and trailing
				// whitespace, including the final newline, is removed.
				return buildStdout.ToString().Trim();
			}
		}
		public string StandardError
		{
			get
			{
				return buildStderr.ToString().Trim();
			}
		}
		public int ExitCode
		{
			get
			{
				return process.ExitCode;
			}
		}

		public bool StillRunning
		{
			get
			{
				return process.HasExited == false;
			}
		}

		public bool StillResponding
		{
			get
			{
				return process.Responding;
			}
		}

		/// <summary>
		/// Setup the exe to run.
		/// This may be subclassed to do more configuration;
		/// at least cal setupStartInfo and setupIOCapture.
		/// </summary>
		/// <param name="args"></param>
		public virtual void SetupRun(string args, Dictionary<string, string> Environment)
		{
			process = new Process();
			System.Collections.Specialized.StringDictionary vars = process.StartInfo.EnvironmentVariables;
			// This lets the child find files beside the executable; reading ExecutableDirectory
			// also runs the search, which throws before anything starts.
			vars["PATH"] = ExecutableDirectory + System.IO.Path.PathSeparator + vars["PATH"];

			if (Environment != null)
				foreach (string key in Environment.Keys)
				{
					string envValue = Environment[key];
					// This marker removes the variable instead of setting it. Caller entries are
					// applied after the PATH change, so they can override or remove PATH.
					if (envValue == "***delete***")
						vars.Remove(key);
					else
						vars[key] = envValue;
				}
			SetupStartInfo(args);
			SetupIOCapture();
		}

		public void StartRun()
		{
			process.Start();
		}

		/// <summary>
		/// Configure the given startinfo structure with the exe and necessary args.
		/// </summary>
		/// <param name="args"></param>
		protected virtual void SetupStartInfo(string args)
		{
			ProcessStartInfo startInfo = process.StartInfo;

			startInfo.FileName = ExecutableFullPath;
			startInfo.WorkingDirectory = WorkingDirectory;
			startInfo.Arguments = args;

			startInfo.CreateNoWindow = true;

			if (string.IsNullOrEmpty(WorkingDirectory) == false)
			{
				startInfo.WorkingDirectory = WorkingDirectory;
			}

			startInfo.StandardOutputEncoding = outputEncoding;
			startInfo.StandardErrorEncoding = outputEncoding;
		}

		/// <summary>
		/// Configure the given startinfo structure with necessary args for
		/// capturing IO.
		/// </summary>
		protected virtual void SetupIOCapture()
		{
			ProcessStartInfo startInfo = process.StartInfo;

			this.buildStderr = new StringBuilder();
			this.buildStdout = new StringBuilder();

			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			startInfo.RedirectStandardError = true;
			startInfo.RedirectStandardInput = true;
		}

		public Encoding OutputEncoding
		{
			get { return outputEncoding; }
			set { outputEncoding = value; }
		}

		/// <summary>
		/// Read the stdout line by line;
		/// store it and dispatch it.
		/// </summary>
		private void StdoutRun()
		{
			string line;
			// ReadLine returns null once the child closes the stream, which ends the thread.
			while (null != (line = process.StandardOutput.ReadLine()))
			{
				buildStdout.AppendLine(line);
				// Volatile because both reader threads set it while WaitWhileRunning reads and
				// clears it.
				gotOutput = true;
				lock (pendingProgress)
					pendingProgress.Enqueue(new IndefiniteProgressEventArgs(1, line));
			}
		}

		/// <summary>
		/// Read the stderr line by line;
		/// store it and dispatch it.
		/// </summary>
		private void StderrRun()
		{
			string line;
			while (null != (line = process.StandardError.ReadLine()))
			{
				buildStderr.AppendLine(line);
				gotOutput = true;
				lock (pendingProgress)
					pendingProgress.Enqueue(new IndefiniteProgressEventArgs(1, line));
			}
		}

		/// <summary>
		/// Raises ProgressChanged, on this thread, for each line the reader threads have queued.
		/// </summary>
		private void RaisePendingProgress()
		{
			while (true)
			{
				IndefiniteProgressEventArgs e;
				lock (pendingProgress)
				{
					if (pendingProgress.Count == 0)
						return;
					e = pendingProgress.Dequeue();
				}
				OnProgressChanged(e);
			}
		}

		private static void timedProcessMonitorFired(object state)
		{
			ExeRunner monitor = state as ExeRunner;
			if (monitor == null)
				throw new ApplicationException("Programmer error: unexpected state object in ExeRunner monitor callback.");
		}

		public virtual void OnProgressChanged(IndefiniteProgressEventArgs e)
		{
			if (ProgressChanged != null)
				ProgressChanged(this, e);
		}

		/// <summary>
		/// Kill the underlying process
		/// </summary>
		public void Kill()
		{
			process.Kill();
		}

		#region IDisposable Members

		public void Dispose()
		{
			if (process == null)
				return;

			process.Dispose();
			process = null;
		}

		#endregion
	}
}
