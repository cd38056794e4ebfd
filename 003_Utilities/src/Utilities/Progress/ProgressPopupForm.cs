/*
 * Shows a borderless popup that wraps a ProgressControl and works in one of two modes. Given an
 * action, it routes Progress.Mgr updates to itself once shown and runs the action on the UI
 * thread. Each update pumps pending window messages, so the popup can repaint and handle a cancel
 * while the action works. The popup closes when the action ends, and any failure other than a
 * cancel is kept in Exception. Given a launcher instead, a 50 ms timer polls launcher.Completed
 * and closes the popup once it is true.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Utilities.Progress
{
	/// <summary>
	/// Summary description for ProgressPopup2.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	internal class ProgressPopupForm : Form, ProgressDisplay
	{
		private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer uiTimer;
        private ProgressControl uiMiniProgressControl;		private ThreadStart action;
		private Exception exception;
		private ProgressLauncher launcher;
		private CancelModes cancelMode;

		#region Constructor and public methods

		public ProgressPopupForm(ProgressLauncher launcher, CancelModes cancelMode, string title)
		{
			InitializeComponent();
			this.launcher = launcher;
			uiMiniProgressControl.Title = title;

			uiMiniProgressControl.Setup(launcher.Manager, cancelMode);
		}
		
		/// <summary>
		/// Abort is turned off on the shared manager, so Cancel only sets its cancelled flag
		/// instead of aborting the manager's thread.
		/// </summary>
		public ProgressPopupForm(ThreadStart action, CancelModes cancelMode, string title)
		{
			InitializeComponent();
			uiMiniProgressControl.Title = title;
			uiMiniProgressControl.Setup(Progress.Mgr, cancelMode);
			
			this.cancelMode = cancelMode;
			this.action = action;
			Progress.Mgr.Reset();
			Progress.Mgr.AllowAbort = false;
		}
		public Exception Exception
		{
			get { return exception; }
		}
		#endregion

        #region ProgressDisplay Members

        /// <summary>
        /// Registration needs no bookkeeping here; both methods are empty.
        /// </summary>
        public void RegisterManager(ProgressManager mgr)
        {
        }

        public void UnregisterManager(ProgressManager mgr)
        {
        }

		/// <summary>
		/// In Abortable mode, a cancel seen during the message pump throws out of the running
		/// action.
		/// </summary>
		public void SetProgressText(string text)
		{
			Application.DoEvents();
			if (Progress.Mgr.Cancelled && cancelMode == CancelModes.Abortable)
				throw new ProgressCancelledException();
		}

		public void SetProgressValue(double val)
		{
			Application.DoEvents();
			if (Progress.Mgr.Cancelled && cancelMode == CancelModes.Abortable)
				throw new ProgressCancelledException();
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// The action path runs only when an action was supplied; otherwise the timer watches the
		/// launcher.
		/// </summary>
		private void ProgressPopup2_Shown(object sender, EventArgs e)
		{
			if (action != null)
			{
				Progress.Mgr.SetDisplay(this);
				Refresh();
				try
				{
					action();
				}
				catch (ProgressCancelledException)
				{
					// Do nothing.  This exception is simply used as a "go to" kind of statement
					// to cut out of the thread when we're canceling.
				}
				catch (Exception ex)
				{
					// Kept for the caller to read through Exception after the popup closes.
					exception = ex;
				}
				finally
				{
					// Runs whether the action succeeds, is cancelled or fails, so the popup never
					// stays open.
					Close();
				}
			}
			else
				uiTimer.Enabled = true;
		}

		private void uiTimer_Tick(object sender, EventArgs e)
		{
			if (launcher != null && launcher.Completed)
			{
				uiTimer.Enabled = false;
				Close();
			}
		}

		/// <summary>
		/// Centres on the screen when no form is active, or when the active form has this popup's
		/// Name.
		/// </summary>
		private void ProgressPopupForm_Load(object sender, EventArgs e)
		{
			Form activeForm = ActiveForm;
			if (ActiveForm == null ||
				(ActiveForm != null && ActiveForm.Name == Name))
			{
				CenterToScreen();
			}
		}
		#endregion

        #region Windows Form Designer generated code

		#region Dispose

		protected override void Dispose(bool disposing)
		{
			if(disposing) 
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region InitializeComponent
		
		private void InitializeComponent() 
		{
            this.components = new System.ComponentModel.Container();
            this.uiTimer = new System.Windows.Forms.Timer(this.components);
            this.uiMiniProgressControl = new Utilities.Progress.ProgressControl();
            this.SuspendLayout();
            // 
            // uiTimer
            // 
            this.uiTimer.Interval = 50;
            this.uiTimer.Tick += new System.EventHandler(this.uiTimer_Tick);
            // 
            // uiMiniProgressControl
            // 
            this.uiMiniProgressControl.AutoSize = true;
            this.uiMiniProgressControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uiMiniProgressControl.BackColor = System.Drawing.Color.Silver;
            this.uiMiniProgressControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.uiMiniProgressControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiMiniProgressControl.Location = new System.Drawing.Point(0, 0);
            this.uiMiniProgressControl.Margin = new System.Windows.Forms.Padding(0);
            this.uiMiniProgressControl.Name = "uiMiniProgressControl";
            this.uiMiniProgressControl.Size = new System.Drawing.Size(394, 81);
            this.uiMiniProgressControl.TabIndex = 0;
            this.uiMiniProgressControl.Title = null;
            this.uiMiniProgressControl.UseWaitCursor = true;
            // 
            // ProgressPopupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(394, 81);
            this.ControlBox = false;
            this.Controls.Add(this.uiMiniProgressControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ProgressPopupForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ProgressPopup2";
            this.UseWaitCursor = true;
            this.Load += new System.EventHandler(this.ProgressPopupForm_Load);
            this.Shown += new System.EventHandler(this.ProgressPopup2_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#endregion

    }
}
