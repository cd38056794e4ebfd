using System;
using System.Threading;
using System.Windows.Forms;

namespace Utilities.Progress
{
	/// <summary>
	/// The entry of the progress system: runs work behind the progress popup (with its Cancel
	/// button) and passes calls to the user interface thread.
	/// </summary>
	public static class ProgressUtils
	{
		/// <summary>Work that ends within this time shows no popup.</summary>
		private const int popupDelay = 300;

		/// <summary>
		/// Runs the action on a worker thread while a progress popup shows the caption and the
		/// progress the action reports through Progress.Mgr. Returns when the action is done;
		/// throws ProgressCancelledException when it was cancelled, or the exception it threw.
		/// </summary>
		public static void Execute(string caption, CancelModes cancelMode, ThreadStart action)
		{
			ProgressLauncher launcher = new ProgressLauncher(action, cancelMode);
			launcher.Start();
			if (launcher.Wait(popupDelay))
				return;
			using (ProgressPopupForm popup = new ProgressPopupForm(launcher, cancelMode, caption))
				popup.ShowDialog();
			// The popup closes once the action has completed.
			while (!launcher.Wait(100))
			{
			}
		}

		/// <summary>
		/// Runs the action on this (the user interface) thread while a progress popup shows.
		/// The action sees a cancel through Progress.Mgr.Cancelled and returns; an exception it
		/// throws is thrown again here.
		/// </summary>
		public static void ExecuteOnSameThread(string caption, CancelModes cancelMode, ThreadStart action)
		{
			Exception exception;
			using (ProgressPopupForm popup = new ProgressPopupForm(action, cancelMode, caption))
			{
				popup.ShowDialog();
				exception = popup.Exception;
			}
			if (exception != null)
			{
				SaveStackTrace(exception);
				throw exception;
			}
		}

		/// <summary>
		/// Runs the action on the user interface thread and waits for it, so the caller can read
		/// what it sets. Without a window to pass it to, it runs at once on this thread.
		/// </summary>
		public static void InvokeOnUIThread(ThreadStart action)
		{
			Control ui = UiControl();
			if (ui == null || !ui.InvokeRequired)
				action();
			else
				ui.Invoke(action);
		}

		/// <summary>
		/// Queues the action to run on the user interface thread and returns at once. Without a
		/// window to pass it to, it runs at once on this thread.
		/// </summary>
		public static void InvokeLaterOnUIThread(ThreadStart action)
		{
			Control ui = UiControl();
			if (ui == null)
				action();
			else
				ui.BeginInvoke(action);
		}

		/// <summary>
		/// True on the user interface thread (the one that owns the open windows), and on any
		/// thread while no window is open.
		/// </summary>
		public static bool OnMainUiThread
		{
			get
			{
				Control ui = UiControl();
				return ui == null || !ui.InvokeRequired;
			}
		}

		/// <summary>
		/// Keeps the exception's stack trace (in its Data, under "SavedStackTrace") before it is
		/// thrown again from another place, which replaces the trace.
		/// </summary>
		public static void SaveStackTrace(Exception exception)
		{
			if (exception != null && exception.StackTrace != null && !exception.Data.Contains("SavedStackTrace"))
				exception.Data["SavedStackTrace"] = exception.StackTrace;
		}

		/// <summary>An open window of the program, through which calls reach its thread.</summary>
		private static Control UiControl()
		{
			try
			{
				FormCollection forms = Application.OpenForms;
				for (int i = 0; i < forms.Count; i++)
				{
					Form form = forms[i];
					if (form != null && form.IsHandleCreated && !form.IsDisposed)
						return form;
				}
			}
			catch (InvalidOperationException)
			{
				// The collection changed while it was read (a window opened or closed).
			}
			catch (ArgumentOutOfRangeException)
			{
			}
			return null;
		}
	}
}
