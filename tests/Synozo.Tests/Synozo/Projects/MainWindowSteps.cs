using System;
using System.Windows.Forms;

namespace Synozo.Tests.Synozo.Projects
{
	/// <summary>
	/// Shows a main window and runs a test's steps in its message loop (the editor loads its page
	/// there): each step is tried on every tick until it says it is done, then the next one. After the
	/// last step, or after 20 seconds, the window is closed (tried again on each tick: a window under
	/// a modal one doesn't close). A step that opens a modal window clicks through BeginInvoke, so
	/// that the ticks go on in that window's loop. A loop still going 5 seconds past that limit with
	/// its window gone (its quit message lost) is ended, and that fails.
	/// </summary>
	public static class MainWindowSteps
	{
		public static void Run(MainForm form, params Func<bool>[] steps)
		{
			int step = 0;
			DateTime end = DateTime.Now.AddSeconds(20);
			ApplicationContext context = new ApplicationContext(form);
			bool outlived = false;
			using (Timer timer = new Timer { Interval = 30 })
			{
				timer.Tick += (s, e) =>
				{
					if (step < steps.Length && DateTime.Now < end)
					{
						if (steps[step]())
							step++;
						return;
					}
					form.Close();
					if (form.IsDisposed && DateTime.Now > end.AddSeconds(5))
					{
						outlived = true;
						// the quit message goes to the main window, or with none to the thread
						context.MainForm = null;
						Application.ExitThread();
					}
				};
				form.Shown += (s, e) => timer.Start();
				Application.Run(context);
			}
			if (outlived)
				throw new TimeoutException("the loop went on after its window was gone");
		}

		/// <summary>Whether the editor shows the open project (at a reference in the given book).</summary>
		public static bool EditorShows(MainForm form, int bookNum)
		{
			return form.Editor.Reference != null && form.Editor.Reference.BookNum == bookNum;
		}
	}
}
