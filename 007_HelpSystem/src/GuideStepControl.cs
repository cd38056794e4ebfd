using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NetLoc;

namespace HelpSystem
{
	/// <summary>
	/// Shows an indication of the next step in a guide
	/// </summary>
	public class GuideStepControl : UserControl
	{
		private readonly Control guidedControl;
		private readonly Form owningForm;
		private Control owningControl;

		private System.ComponentModel.IContainer components;
		private Label uiLabel;

		/// <summary>
		/// Initializes a new instance of the <see cref="GuideStepControl"/> class.
		/// </summary>
		public GuideStepControl(Form owningForm, Control guidedControl, string label)
		{
			InitializeComponent();

			// Localize the interface
			Localizer.Ctrl(this);

			this.owningForm = owningForm;
			this.guidedControl = guidedControl;
			uiLabel.Text = label;
		}

		/// <summary>
		/// Puts the control on the parent form and moves it to its guide location
		/// </summary>
		public void Attach()
		{
			// Climb to the nearest auto-scrolling container, TabPage or the owning form, so the
			// marker scrolls and hides with the content. If the climb never reaches owningForm,
			// nothing is attached.
			owningControl = guidedControl.Parent;
			while (owningControl != owningForm && owningControl != null &&
				// Stop at containers that can scroll
				((!(owningControl is ScrollableControl) || !(owningControl as ScrollableControl).AutoScroll) &&
				// Stop at tabs
				!(owningControl is TabPage)))
				owningControl = owningControl.Parent;

			if (owningControl != null)
			{
				owningControl.Controls.Add(this);
				// Drawn above the sibling controls it points at.
				BringToFront();
				UpdatePosition();
				if (owningControl is ScrollableControl)
				{
					(owningControl as ScrollableControl).ClientSizeChanged += GuideStepControl_ClientSizeChanged;
				}
				guidedControl.Move += guidedControl_Move;
			}
		}

		private void guidedControl_Move(object sender, EventArgs e)
		{
			UpdatePosition();
		}

		private void GuideStepControl_ClientSizeChanged(object sender, EventArgs e)
		{
			UpdatePosition();
		}

		/// <summary>
		/// Takes off the parent form
		/// </summary>
		public void Detach()
		{
			// Nothing to undo when Attach found no container.
			if (owningControl == null) return;
			owningControl.Controls.Remove(this);
			if (owningControl is ScrollableControl)
			{
				(owningControl as ScrollableControl).ClientSizeChanged -= GuideStepControl_ClientSizeChanged;
			}
			guidedControl.Move -= guidedControl_Move;
		}

		/// <summary>
		/// Puts the control by the side of its guided control
		/// </summary>
		public void UpdatePosition()
		{
			if (owningControl == null) return;
			Point loc;
			// && binds tighter than ||: this branch runs when the help is right-to-left on a form
			// that is not mirrored, or when the control itself is right-to-left. The marker
			// overlaps the control's corner by 4 px and sits 6 px above its top.
			if (HelpManager.Default.RightToLeft && !owningForm.RightToLeftLayout || guidedControl.RightToLeft == RightToLeft.Yes)
			{
				// When the window is right-to-left or the guided control is explicitly right-to-left, put the bubble on its left.
				loc = new Point(guidedControl.Bounds.Left - uiLabel.Width + 4, guidedControl.Bounds.Top - 6);
			}
			else
			{
				// Otherwise, put it on the right
				loc = new Point(guidedControl.Bounds.Right - 4, guidedControl.Bounds.Top - 6);
			}

			// Find the location of the guide control in owningControl. This is complicated as Locations are 
			// relative to the Control's container.
			for (Control component = guidedControl.Parent; component != owningControl; component = component.Parent)
				loc.Offset(component.Location);

			// Assigned first so that Right and Bottom reflect the marker's real bounds for the
			// clamping below.
			Location = loc;

			// Pull the marker back inside the visible area. For example, a display right of 400
			// and a marker right of 410 move it 10 left. Left is checked after right, so it wins
			// when the marker is wider than the area.
			if (Right > owningControl.DisplayRectangle.Right)
				loc.X -= Right - owningControl.DisplayRectangle.Right;
			if (Left < owningControl.DisplayRectangle.Left)
				loc.X += owningControl.DisplayRectangle.Left - Left;
			if (Bottom > owningControl.DisplayRectangle.Bottom)
				loc.Y -= Bottom - owningControl.DisplayRectangle.Bottom;
			if (Top < owningControl.DisplayRectangle.Top)
				loc.Y += owningControl.DisplayRectangle.Top - Top;

			Location = loc;
		}

		/// <summary>
		/// Gets a map of all controls by name, starting at the specified parent, 
		/// which may be nested, and may have a prefix
		/// </summary>
		public static void GetAllControlsByName(Dictionary<string, Control> controlMap, Control parent, string prefix)
		{
			foreach (Control ctrl in parent.Controls)
			{
				// Unnamed controls are still searched. Only a UserControl adds its name as a
				// prefix, and a later duplicate name replaces an earlier one.
				if (ctrl.Name != "")
					controlMap[prefix + ctrl.Name] = ctrl;
				if (ctrl is UserControl)
					GetAllControlsByName(controlMap, ctrl, prefix + ctrl.Name + ".");
				else
					GetAllControlsByName(controlMap, ctrl, prefix);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.uiLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// uiLabel
			// 
			this.uiLabel.AutoSize = true;
			this.uiLabel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
			this.uiLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.uiLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiLabel.ForeColor = System.Drawing.Color.White;
			this.uiLabel.Location = new System.Drawing.Point(0, 0);
			this.uiLabel.Name = "uiLabel";
			this.uiLabel.Size = new System.Drawing.Size(19, 20);
			this.uiLabel.TabIndex = 0;
			this.uiLabel.Text = "1";
			// 
			// GuideStepControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.uiLabel);
			this.Name = "GuideStepControl";
			this.Size = new System.Drawing.Size(19, 20);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
