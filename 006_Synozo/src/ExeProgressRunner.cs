using System;
using System.Threading;
using System.Windows.Forms;
using Utilities;
using System.Drawing;

namespace Synozo
{
	/// <summary>
	/// This object presents a simple form with an indefinite progress bar to indicate
	/// that a time consuming external process is running. The bar advances whenever the
	/// ExeRunner passed to the constructor reports progress.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class ExeProgressRunner : Form
	{
		private System.ComponentModel.IContainer components;
		private ProgressBar uiProgress;

		private ExeRunner runner;
		/// <summary>
		/// The delegate is kept so the same instance can be unsubscribed.
		/// </summary>
		private EventHandler<IndefiniteProgressEventArgs> handler;
		/// <summary>
		/// Amount added per parameterless PerformStep call.
		/// </summary>
		public int Step = 1;

		/// <summary>
		/// Construct an ExeProgressRunner that monitors progress from an ExeRunner.
		/// </summary>
		/// <param name="executableRunner"></param>
		public ExeProgressRunner(ExeRunner executableRunner)
		{
			InitializeComponent();
			runner = executableRunner;
			handler = ProgressChangedHandler;
			runner.ProgressChanged += handler;
		}

		/// <summary>
		/// Indicates that we're done with the exe runner.
		/// </summary>
		~ExeProgressRunner()
		{
			runner.ProgressChanged -= handler;
			handler = null;
		}

		/// <summary>
		/// Advances the progress bar by the current Step, wrapping around
		/// when it reaches its maximum.
		/// </summary>
		public void PerformStep()
		{
			PerformStep(Step);
		}

		/// <summary>
		/// Advances the progress bar, wrapping around when it reaches its maximum.
		/// </summary>
		/// <param name="amount">How much to increment it by</param>
		void PerformStep(int amount)
		{
			// ProgressBar.PerformStep stops at Maximum, so the value is reset to 0 to make the bar
			// cycle. For example, with Maximum 100, value 98 and step 5, the bar hits 100 and then
			// returns to 0.
			uiProgress.Step = amount;
			uiProgress.PerformStep();
			if (uiProgress.Value >= uiProgress.Maximum)
				uiProgress.Value = 0;
		}

		/// <summary>
		/// Make the progress bar move.
		/// </summary>
		/// <param name="times">How often to make it move</param>
		/// <param name="millisecondDelay">How long to wait between each move</param>
		public void DemoProgressDisplay(int times, int millisecondDelay)
		{
			for (int i = 0; i < times; i ++)
			{
				PerformStep();
				// Blocks the calling thread for times × millisecondDelay ms in total, e.g. 10 × 50
				// = 500 ms.
				Thread.Sleep(millisecondDelay);
			}
		}

		/// <summary>
		/// Handle an update from the progress runner.
		/// </summary>
		public void ProgressChangedHandler(object sender, IndefiniteProgressEventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new EventHandler<IndefiniteProgressEventArgs>(ProgressChangedHandler), sender, e);
				return;
			}
			// Ticks from the runner is used as the step size.
			PerformStep(e.Ticks);
			uiProgress.Refresh();
			// Refresh and DoEvents let the bar repaint while the caller is busy. DoEvents also
			// processes other queued input, so handlers may run re-entrantly.
			Application.DoEvents();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExeProgressRunner));
			uiProgress = new System.Windows.Forms.ProgressBar();
			SuspendLayout();
			//
			// uiProgress
			//
			uiProgress.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			uiProgress.ForeColor = Color.Chartreuse;
			uiProgress.Location = new System.Drawing.Point(38, 12);
			uiProgress.Name = "uiProgress";
			uiProgress.Size = new System.Drawing.Size(335, 23);
			uiProgress.TabIndex = 0;
			//
			// ExeProgressRunner
			//
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(411, 54);
			ControlBox = false;
			Controls.Add(uiProgress);
			Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			Name = "ExeProgressRunner";
			ShowInTaskbar = false;
			Text = "Working...";
			ResumeLayout(false);
		}
		#endregion
	}
}
