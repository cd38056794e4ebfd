/*
 * Hosts a given control in a borderless form that stays out of the taskbar and sits at an offset
 * from a parent control. The form closes when it loses activation or when the hosted control is
 * hidden. Display creates, places and shows the form, and the caller's callback runs once when the
 * form closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// A custom form used primarily for showing popup-like lists with "owner-drawn" controls
    /// </summary>
    [Utilities.WMClassAttribute("synozo", "Synozo")] // Specify form as being on behalf of Synozo
    public class PopupForm : Form
    {
        private Control control;
        private EventHandler formClosed;

        /// <summary>
        /// x and y are measured from the parent's top-left corner. Any overhang past the working
        /// area shifts the form left or up; for example, a right edge at 1100 on a 1024-wide area
        /// moves the form 76 left.
        /// </summary>
        public static void Display(Control control, Control parent, int x, int y, EventHandler formClosed)
        {
            // Calculate screen position
            int dx = parent.PointToScreen(Point.Empty).X + x;
            int dy = parent.PointToScreen(Point.Empty).Y + y;

            // Display popup form
            PopupForm f = new PopupForm(control);
            // Set first so that Right and Bottom can be measured at the requested spot.
            f.Location = new Point(dx, dy);

            // Bump form left if needed to ensure it fits on-screen
            if (f.Right > Screen.GetWorkingArea(parent).Right)
                dx -= (f.Right - Screen.GetWorkingArea(parent).Right);

            // Bump form up if needed to ensure it fits on-screen
            if (f.Bottom > Screen.GetWorkingArea(parent).Bottom)
                dy -= (f.Bottom - Screen.GetWorkingArea(parent).Bottom);

            f.Location = new Point(dx, dy);
            f.formClosed = formClosed;

            f.Show();
            f.BringToFront();
        }

        public PopupForm(Control control)
        {
            InitializeComponent();

            this.control = control;
            // The form takes the control's size, and the control then fills the form.
            Size = control.Size;
            control.Dock = DockStyle.Fill;
            Controls.Add(control);

            control.VisibleChanged += new EventHandler(control_VisibleChanged);
        }

        private void control_VisibleChanged(object sender, EventArgs e)
        {
            if (!control.Visible)
                Close();
        }

        private void PopupForm_Deactivate(object sender, EventArgs e)
        {
            Close();
        }

        private void PopupForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (formClosed != null)
            {
                formClosed.Invoke(sender, e);
                // Cleared after the call so a second FormClosed does not run the callback again.
                formClosed = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        IContainer components = null;

        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(184, 176);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(2, 2, 2, 2);
            Name = "PopupForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            Text = "PopupForm";
            Deactivate += new EventHandler(PopupForm_Deactivate);
            FormClosed += new FormClosedEventHandler(PopupForm_FormClosed);
            ResumeLayout(false);
        }
    }
}
