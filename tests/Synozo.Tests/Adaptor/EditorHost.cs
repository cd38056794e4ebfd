using System;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace Synozo.Tests.Adaptor
{
	/// <summary>
	/// Shows a control on a form (or a form itself) and runs its message loop (the editor loads its page on idle)
	/// until a condition holds; then runs the test's steps inside the loop and closes the form.
	/// </summary>
	static class EditorHost
	{
		public static void Run(Control control, Func<bool> ready, Action steps, int timeoutMs = 20000)
		{
			// A control is put on a form placed away from the diagonal, so screen x and y differ.
			using (Form form = control as Form ?? new Form { Width = 500, Height = 300, StartPosition = FormStartPosition.Manual, Location = new System.Drawing.Point(300, 40) })
			{
				if (form != control)
				{
					control.Dock = DockStyle.Fill;
					form.Controls.Add(control);
				}
				Exception failure = null;
				DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
				var timer = new Timer { Interval = 20 };
				timer.Tick += (s, e) =>
				{
					if (!ready() && DateTime.Now < end)
						return;
					timer.Stop();
					try
					{
						if (!ready())
							throw new TimeoutException("the editor did not get ready");
						steps();
					}
					catch (Exception ex)
					{
						failure = ex;
					}
					form.Close();
				};
				form.Shown += (s, e) => timer.Start();
				// A modal loop, as Mono raises ApplicationExit at the end of each Application.Run, and
				// ControlExtensions closes its X display then (the program runs one loop).
				form.ShowDialog();
				timer.Dispose();
				if (failure != null)
					ExceptionDispatchInfo.Capture(failure).Throw();
			}
		}

		/// <summary>Lets the loop handle what the steps so far have queued.</summary>
		public static void Pump()
		{
			for (int i = 0; i < 5; i++)
				Application.DoEvents();
		}
	}
}
