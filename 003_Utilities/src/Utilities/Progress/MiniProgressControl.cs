/*
 * A small WinForms status widget. On each timer tick it rebuilds its label from Title and the
 * attached ProgressManager's text, then shows either a partly filled bar or a row of five squares
 * with one square lit in turn. Setup attaches the manager; until then only the label is updated
 * and the panels keep their designer state. The tick counter n drives both the moving square and
 * the bar's pulsing shade. The cancel button passes the request to the manager and then disables
 * itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Utilities.Progress
{
    [System.Obsolete]
    public class MiniProgressControl : UserControl
    {
        #region Initialize

        public MiniProgressControl()
        {
            InitializeComponent();

            // The squares are added in column order, so a list index equals its column and the lit
            // square moves left to right.
            progress.Add(uiSquare1);
            progress.Add(uiSquare2);
            progress.Add(uiSquare3);
            progress.Add(uiSquare4);
            progress.Add(uiSquare5);
        }

        #endregion
        #region Properties

        List<Panel> progress = new List<Panel>();
        /// <summary>
        /// Counts timer ticks and is incremented after each redraw, so the first tick draws with n
        /// = 0.
        /// </summary>
        int n;

        ProgressManager mgr;

        string title;
        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                uiStatus.Text = title;
            }
        }

        #endregion

        public void Setup(ProgressManager mgr, CancelModes cancelMode)
        {
            this.mgr = mgr;

            // The button is re-enabled here because a click disables it, so each Setup allows one
            // new cancel request.
            uiCancel.Visible = cancelMode != CancelModes.NonCancelable;
            uiCancel.Enabled = true;
        }

        private void uiTimer_Tick(object sender, System.EventArgs e)
        {
            RedrawPopup();
            n++;
        }

        private void RedrawPopup()
        {
            #region get label text

            // Joins Title and the manager's text with ": " when both are non-empty, and otherwise
            // shows whichever one is set.
            string txt = (mgr != null) ? mgr.Text : "";

            if (txt != "" && title != "")
            {
                uiStatus.Text = title + ": " + txt;
            }
            else if (title != "")
            {
                uiStatus.Text = title;
            }
            else
            {
                uiStatus.Text = txt;
            }

            #endregion

            #region indefinite mode?

            // A negative AbsValue selects the indefinite display, which has no bar.
            if (mgr != null && mgr.AbsValue < 0.0)
            {
                uiDefinitePanel.Visible = false;
                uiIndefinitePanel.Visible = true;

                for (var i = 0; i < progress.Count; i++)
                {
                    // With n = 7, 7 % 5 = 2, so the third square is dark blue and the rest are
                    // silver.
                    progress[i].BackColor = (n % progress.Count == i) ? Color.DarkBlue : Color.Silver;
                }
            }

            #endregion
            #region no indefinite mode, progress bar

            else if (mgr != null)
            {
                uiDefinitePanel.Visible = true;
                uiIndefinitePanel.Visible = false;

                // Refresh forces a Paint, so the bar width follows AbsValue on every tick.
                uiDefinitePanel.Refresh();
            }

            #endregion
        }

        private void uiDefinitePanel_Paint(object sender, PaintEventArgs e)
        {
            if (mgr != null)
            {
                // The blue level is 0x8c + |n % 12 - 6| * 16, which is 236 at n = 0 and 140 at n =
                // 6, so it pulses over 12 ticks. The width scales with AbsValue, so 0.5 on the
                // 107-pixel panel fills 53 pixels.
                e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(0, 0, 0x8c + System.Math.Abs(n % 12 - 6) * 16)), 0, 0,
                    (int) (uiDefinitePanel.Width*mgr.AbsValue), uiDefinitePanel.Height);
            }
        }

        private void uiCancel_Click(object sender, System.EventArgs e)
        {
            if (mgr != null)
            {
                mgr.Cancel();
                uiCancel.Enabled = false;
            }
        }

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer fields

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel uiMainPanel;
        private Panel uiDefinitePanel;
        private TableLayoutPanel uiIndefinitePanel;
        private Panel uiSquare5;
        private Panel uiSquare4;
        private Panel uiSquare3;
        private Panel uiSquare2;
        private Panel uiSquare1;
        private Label uiStatus;
        private Button uiCancel;
        private TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Timer uiTimer;
        private Panel uiBorder;

        #endregion

        #region InitializeComponent

        private void InitializeComponent()
        {
            components = new Container();
            tableLayoutPanel1 = new TableLayoutPanel();
            uiMainPanel = new Panel();
            uiDefinitePanel = new Panel();
            uiIndefinitePanel = new TableLayoutPanel();
            uiSquare5 = new Panel();
            uiSquare4 = new Panel();
            uiSquare3 = new Panel();
            uiSquare2 = new Panel();
            uiSquare1 = new Panel();
            uiStatus = new Label();
            uiCancel = new Button();
            tableLayoutPanel2 = new TableLayoutPanel();
            uiBorder = new Panel();
            uiTimer = new System.Windows.Forms.Timer(components);
            tableLayoutPanel1.SuspendLayout();
            uiMainPanel.SuspendLayout();
            uiIndefinitePanel.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            uiBorder.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.AutoSize = true;
            tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel1.BackColor = Color.Transparent;
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120f));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Controls.Add(uiMainPanel, 1, 1);
            tableLayoutPanel1.Controls.Add(uiStatus, 0, 0);
            tableLayoutPanel1.Controls.Add(uiCancel, 0, 1);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle());
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            tableLayoutPanel1.Size = new Size(176, 43);
            tableLayoutPanel1.TabIndex = 2;
            // 
            // uiMainPanel
            // 
            uiMainPanel.Anchor = AnchorStyles.None;
            uiMainPanel.Controls.Add(uiDefinitePanel);
            uiMainPanel.Controls.Add(uiIndefinitePanel);
            uiMainPanel.Location = new Point(58, 15);
            uiMainPanel.Margin = new Padding(2);
            uiMainPanel.Name = "uiMainPanel";
            uiMainPanel.Size = new Size(116, 26);
            uiMainPanel.TabIndex = 0;
            // 
            // uiDefinitePanel
            // 
            uiDefinitePanel.BackColor = Color.Silver;
            uiDefinitePanel.BorderStyle = BorderStyle.FixedSingle;
            uiDefinitePanel.Location = new Point(5, 6);
            uiDefinitePanel.Margin = new Padding(0);
            uiDefinitePanel.Name = "uiDefinitePanel";
            uiDefinitePanel.Size = new Size(107, 13);
            uiDefinitePanel.TabIndex = 2;
            uiDefinitePanel.Visible = false;
            uiDefinitePanel.Paint += uiDefinitePanel_Paint;
            // 
            // uiIndefinitePanel
            // 
            uiIndefinitePanel.BackColor = Color.Transparent;
            uiIndefinitePanel.ColumnCount = 5;
            uiIndefinitePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            uiIndefinitePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            uiIndefinitePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            uiIndefinitePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            uiIndefinitePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20f));
            uiIndefinitePanel.Controls.Add(uiSquare5, 4, 0);
            uiIndefinitePanel.Controls.Add(uiSquare4, 3, 0);
            uiIndefinitePanel.Controls.Add(uiSquare3, 2, 0);
            uiIndefinitePanel.Controls.Add(uiSquare2, 1, 0);
            uiIndefinitePanel.Controls.Add(uiSquare1, 0, 0);
            uiIndefinitePanel.Location = new Point(0, 0);
            uiIndefinitePanel.Margin = new Padding(2);
            uiIndefinitePanel.Name = "uiIndefinitePanel";
            uiIndefinitePanel.RowCount = 1;
            uiIndefinitePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            uiIndefinitePanel.Size = new Size(117, 24);
            uiIndefinitePanel.TabIndex = 0;
            uiIndefinitePanel.UseWaitCursor = true;
            // 
            // uiSquare5
            // 
            uiSquare5.Anchor = AnchorStyles.None;
            uiSquare5.BackColor = Color.DarkGray;
            uiSquare5.BorderStyle = BorderStyle.FixedSingle;
            uiSquare5.Location = new Point(98, 5);
            uiSquare5.Margin = new Padding(2);
            uiSquare5.Name = "uiSquare5";
            uiSquare5.Size = new Size(12, 13);
            uiSquare5.TabIndex = 4;
            uiSquare5.UseWaitCursor = true;
            // 
            // uiSquare4
            // 
            uiSquare4.Anchor = AnchorStyles.None;
            uiSquare4.BackColor = Color.DarkGray;
            uiSquare4.BorderStyle = BorderStyle.FixedSingle;
            uiSquare4.Location = new Point(74, 5);
            uiSquare4.Margin = new Padding(2);
            uiSquare4.Name = "uiSquare4";
            uiSquare4.Size = new Size(12, 13);
            uiSquare4.TabIndex = 3;
            uiSquare4.UseWaitCursor = true;
            // 
            // uiSquare3
            // 
            uiSquare3.Anchor = AnchorStyles.None;
            uiSquare3.BackColor = Color.DarkGray;
            uiSquare3.BorderStyle = BorderStyle.FixedSingle;
            uiSquare3.Location = new Point(51, 5);
            uiSquare3.Margin = new Padding(2);
            uiSquare3.Name = "uiSquare3";
            uiSquare3.Size = new Size(12, 13);
            uiSquare3.TabIndex = 2;
            uiSquare3.UseWaitCursor = true;
            // 
            // uiSquare2
            // 
            uiSquare2.Anchor = AnchorStyles.None;
            uiSquare2.BackColor = Color.DarkGray;
            uiSquare2.BorderStyle = BorderStyle.FixedSingle;
            uiSquare2.Location = new Point(28, 5);
            uiSquare2.Margin = new Padding(2);
            uiSquare2.Name = "uiSquare2";
            uiSquare2.Size = new Size(12, 13);
            uiSquare2.TabIndex = 1;
            uiSquare2.UseWaitCursor = true;
            // 
            // uiSquare1
            // 
            uiSquare1.Anchor = AnchorStyles.None;
            uiSquare1.BackColor = Color.DarkGray;
            uiSquare1.BorderStyle = BorderStyle.FixedSingle;
            uiSquare1.Location = new Point(5, 5);
            uiSquare1.Margin = new Padding(2);
            uiSquare1.Name = "uiSquare1";
            uiSquare1.Size = new Size(12, 13);
            uiSquare1.TabIndex = 0;
            uiSquare1.UseWaitCursor = true;
            // 
            // uiStatus
            // 
            uiStatus.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            uiStatus.AutoSize = true;
            tableLayoutPanel1.SetColumnSpan(uiStatus, 3);
            uiStatus.Font = new Font("Microsoft Sans Serif", 7.8F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            uiStatus.ForeColor = Color.Black;
            uiStatus.Location = new Point(2, 0);
            uiStatus.Margin = new Padding(2, 0, 2, 0);
            uiStatus.Name = "uiStatus";
            uiStatus.Size = new Size(172, 13);
            uiStatus.TabIndex = 0;
            // 
            // uiCancel
            // 
            uiCancel.Anchor = AnchorStyles.Left;
            uiCancel.AutoSize = true;
            uiCancel.BackColor = Color.Silver;
            uiCancel.Enabled = false;
            uiCancel.FlatAppearance.BorderColor = Color.Black;
            uiCancel.FlatStyle = FlatStyle.Flat;
            uiCancel.Location = new Point(2, 15);
            uiCancel.Margin = new Padding(2);
            uiCancel.Name = "uiCancel";
            uiCancel.Size = new Size(52, 25);
            uiCancel.TabIndex = 1;
            uiCancel.Text = "Cancel";
            uiCancel.UseVisualStyleBackColor = false;
            uiCancel.Click += uiCancel_Click;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.AutoSize = true;
            tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            tableLayoutPanel2.BackColor = SystemColors.Control;
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
            tableLayoutPanel2.Controls.Add(uiBorder, 0, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(0, 0);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 1;
            tableLayoutPanel2.RowStyles.Add(new RowStyle());
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 162f));
            tableLayoutPanel2.Size = new Size(396, 162);
            tableLayoutPanel2.TabIndex = 3;
            // 
            // uiBorder
            // 
            uiBorder.Anchor = AnchorStyles.None;
            uiBorder.AutoSize = true;
            uiBorder.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            uiBorder.BackColor = Color.Silver;
            uiBorder.BorderStyle = BorderStyle.FixedSingle;
            uiBorder.Controls.Add(tableLayoutPanel1);
            uiBorder.Location = new Point(109, 58);
            uiBorder.Margin = new Padding(0);
            uiBorder.Name = "uiBorder";
            uiBorder.Size = new Size(178, 45);
            uiBorder.TabIndex = 3;
            // 
            // uiTimer
            // 
            uiTimer.Enabled = true;
            uiTimer.Tick += uiTimer_Tick;
            // 
            // MiniProgressControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = SystemColors.Control;
            Controls.Add(tableLayoutPanel2);
            Name = "MiniProgressControl";
            Size = new Size(396, 162);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            uiMainPanel.ResumeLayout(false);
            uiIndefinitePanel.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            uiBorder.ResumeLayout(false);
            uiBorder.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
