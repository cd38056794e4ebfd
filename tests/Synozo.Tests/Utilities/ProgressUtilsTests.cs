/*
 * Checks ProgressUtils.Execute. The task runs on another thread while a popup is shown, and calls
 * passed to InvokeOnUIThread run on the test's thread. Cancelling from the popup makes Execute
 * throw ProgressCancelledException, and an exception from the task reaches the caller with its
 * message.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Utilities.Progress;
using Xunit;

namespace Synozo.Tests.Utilities
{
	[Collection("UI")]
	public class ProgressUtilsTests
	{
		[Fact]
		public void ExecuteRunsTheTaskBehindThePopupAndPassesCallsToTheUiThread()
		{
			int testThread = Thread.CurrentThread.ManagedThreadId;
			int workerThread = 0, uiCallThread = 0;
			bool popupShown = false;
			ProgressUtils.Execute("Working", CancelModes.NonCancelable, () =>
			{
				workerThread = Thread.CurrentThread.ManagedThreadId;
				Progress.Mgr.Begin(0, 10, "counting");
				for (int i = 0; i < 10; i++)
				{
					Thread.Sleep(60);
					Progress.Mgr.Incr(1);
				}
				// The popup (a window of this test's thread) is open by now: the call runs there.
				ProgressUtils.InvokeOnUIThread(() =>
				{
					uiCallThread = Thread.CurrentThread.ManagedThreadId;
					popupShown = Application.OpenForms.Count > 0;
				});
				Progress.Mgr.End();
			});
			Assert.NotEqual(testThread, workerThread);
			Assert.Equal(testThread, uiCallThread);
			Assert.True(popupShown);
		}

		[Fact]
		public void CancelOnThePopupStopsTheTaskAndExecuteSaysSo()
		{
			bool sawCancel = false;
			// A WinForms timer ticks on this thread's message loop, which keeps running while
			// Execute waits, so the click happens while the task is still running.
			System.Windows.Forms.Timer clicker = new System.Windows.Forms.Timer { Interval = 100 };
			clicker.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					Control[] cancel = form.Controls.Find("uiCancel", true);
					// Only a visible Cancel button on the progress popup is clicked, and the timer
					// is stopped first so the click happens once.
					if (form.Name == "ProgressPopupForm" && cancel.Length == 1 && cancel[0].Visible)
					{
						clicker.Stop();
						((Button)cancel[0]).PerformClick();
						return;
					}
				}
			};
			clicker.Start();
			try
			{
				Assert.Throws<ProgressCancelledException>(() =>
					ProgressUtils.Execute("Cancel me", CancelModes.Cancelable, () =>
					{
						// The task polls Cancelled itself; if no click arrives, 200 rounds of 50
						// ms end the loop after about ten seconds.
						for (int i = 0; i < 200 && !Progress.Mgr.Cancelled; i++)
							Thread.Sleep(50);
						sawCancel = Progress.Mgr.Cancelled;
					}));
			}
			finally
			{
				clicker.Dispose();
			}
			Assert.True(sawCancel);
		}

		[Fact]
		public void ExceptionOfTheTaskReachesTheCaller()
		{
			InvalidOperationException thrown = Assert.Throws<InvalidOperationException>(() =>
				ProgressUtils.Execute("Failing", CancelModes.NonCancelable, () => { throw new InvalidOperationException("broken"); }));
			Assert.Equal("broken", thrown.Message);
		}
	}
}
