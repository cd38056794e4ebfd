using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Utilities.Extensions;
using Utilities;

namespace Utilities.Progress
{
    public class ProgressControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Button uiCancel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Timer uiTimer;
        private ProgressBar progressBar1;
        private System.ComponentModel.IContainer components;
        private int n;
        private ProgressManager mgr;
        private static int glowPosition = -300;
        private string title;
        
        public ProgressControl()
        {
            InitializeComponent();
            progressBar1.GlowPosition = glowPosition;
        }

        public string Title
        {
            get { return title; }
            set { title = value; Invalidate(); }
        }

        public void Setup(ProgressManager mgr, CancelModes cancelMode)
        {
            this.mgr = mgr;
            uiCancel.Visible = !(cancelMode == CancelModes.NonCancelable);
            uiCancel.Enabled = true;
        }

        private void uiTimer_Tick(object sender, EventArgs e)
        {
            RedrawPopup();
            ++n;
        }

        private void RedrawPopup()
        {
            if (mgr != null && mgr.AbsValue < 0)
            {
                progressBar1.Value = 999;
                progressBar1.StartColor = Color.Silver;
                progressBar1.EndColor = Color.Silver;
                progressBar1.GlowColor = Color.FromArgb(255, 0, 211, 40);
            }
            else if (mgr != null)
            {
                progressBar1.Value = (int)(mgr.AbsValue * 1000);
                progressBar1.StartColor = Color.FromArgb(255, 0, 211, 40);
                progressBar1.EndColor = Color.FromArgb(255, 0, 211, 40);
                progressBar1.GlowColor = Color.FromArgb(120, 255, 255, 255);
            }
            glowPosition = progressBar1.GlowPosition;

            string managerText = mgr != null ? mgr.Text : "";

            if (managerText != "" && title != "")
                progressBar1.BarText = title + ": " + managerText;
            else if (title != "")
                progressBar1.BarText = title;
            else
                progressBar1.BarText = managerText;
        }

        private void uiCancel_Click(object sender, EventArgs e)
        {
            if (mgr != null)
            {
                mgr.Cancel();
                uiCancel.Enabled = false;
            }
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.uiCancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.progressBar1 = new Utilities.Progress.ProgressBar();
            this.uiTimer = new System.Windows.Forms.Timer( this.components);
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiCancel
            // 
            this.uiCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.uiCancel.AutoSize = true;
            this.uiCancel.Enabled = false;
            this.uiCancel.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.uiCancel.Location = new System.Drawing.Point(317, 133);
            this.uiCancel.Margin = new System.Windows.Forms.Padding(2, 2, 2, 3);
            this.uiCancel.Name = "uiCancel";
            this.uiCancel.Size = new System.Drawing.Size(81, 24);
            this.uiCancel.TabIndex = 1;
            this.uiCancel.Text = "Cancel";
            this.uiCancel.Click += new System.EventHandler(this.uiCancel_Click);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.Controls.Add( this.progressBar1, 0, 0);
            this.tableLayoutPanel2.Controls.Add( this.uiCancel, 1, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding( 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(400, 160);
            this.tableLayoutPanel2.TabIndex = 3;
            // 
            // progressBar1
            // 
            this.progressBar1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.progressBar1.BackColor = System.Drawing.Color.Transparent;
            this.progressBar1.BackgroundColor = System.Drawing.Color.Silver;
            this.progressBar1.Location = new System.Drawing.Point(3, 133);
            this.progressBar1.MaxValue = 1000;
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(309, 24);
            this.progressBar1.StartColor = System.Drawing.Color.FromArgb(0, 211, 40);
            this.progressBar1.TabIndex = 2;
            // 
            // uiTimer
            // 
            this.uiTimer.Enabled = true;
            this.uiTimer.Tick += new System.EventHandler(this.uiTimer_Tick);
            // 
            // MiniProgressControl2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add( this.tableLayoutPanel2);
            this.Name = "MiniProgressControl2";
            this.Size = new System.Drawing.Size(400, 160);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }

}
