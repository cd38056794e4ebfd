using System;
using System.Windows.Forms;

namespace Utilities
{
    partial class DebugConsole
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.uiCode = new System.Windows.Forms.TextBox();
            this.uiResults = new System.Windows.Forms.TextBox();
            this.uiExec = new System.Windows.Forms.Button();
            this.uiTabControl = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.uiSwitches = new System.Windows.Forms.CheckedListBox();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.uiTabControl.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Location = new System.Drawing.Point(6, 35);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.uiCode);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.uiResults);
            this.splitContainer1.Size = new System.Drawing.Size(477, 434);
            this.splitContainer1.SplitterDistance = 228;
            this.splitContainer1.TabIndex = 0;
            // 
            // uiCode
            // 
            this.uiCode.AcceptsReturn = true;
            this.uiCode.AcceptsTab = true;
            this.uiCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiCode.Location = new System.Drawing.Point(0, 0);
            this.uiCode.Multiline = true;
            this.uiCode.Name = "uiCode";
            this.uiCode.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.uiCode.Size = new System.Drawing.Size(473, 224);
            this.uiCode.TabIndex = 0;
            // 
            // uiResults
            // 
            this.uiResults.AcceptsReturn = true;
            this.uiResults.AcceptsTab = true;
            this.uiResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiResults.Location = new System.Drawing.Point(0, 0);
            this.uiResults.Multiline = true;
            this.uiResults.Name = "uiResults";
            this.uiResults.ReadOnly = true;
            this.uiResults.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.uiResults.Size = new System.Drawing.Size(473, 198);
            this.uiResults.TabIndex = 0;
            // 
            // uiExec
            // 
            this.uiExec.AutoSize = true;
            this.uiExec.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.uiExec.Location = new System.Drawing.Point(6, 6);
            this.uiExec.Name = "uiExec";
            this.uiExec.Size = new System.Drawing.Size(56, 23);
            this.uiExec.TabIndex = 1;
            this.uiExec.Text = "Execute";
            this.uiExec.UseVisualStyleBackColor = true;
            this.uiExec.Click += new System.EventHandler(this.uiExec_Click);
            // 
            // uiTabControl
            // 
            this.uiTabControl.Controls.Add(this.tabPage2);
            this.uiTabControl.Controls.Add(this.tabPage1);
            this.uiTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiTabControl.Location = new System.Drawing.Point(0, 0);
            this.uiTabControl.Name = "uiTabControl";
            this.uiTabControl.SelectedIndex = 0;
            this.uiTabControl.Size = new System.Drawing.Size(497, 501);
            this.uiTabControl.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.uiExec);
            this.tabPage1.Controls.Add(this.splitContainer1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(489, 475);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "C# Console";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.uiSwitches);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(489, 475);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Switches";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // uiSwitches
            // 
            this.uiSwitches.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiSwitches.FormattingEnabled = true;
            this.uiSwitches.Location = new System.Drawing.Point(3, 3);
            this.uiSwitches.Name = "uiSwitches";
            this.uiSwitches.Size = new System.Drawing.Size(483, 469);
            this.uiSwitches.TabIndex = 0;
            this.uiSwitches.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.uiSwitches_ItemCheck);
            // 
            // DebugConsole
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 501);
            this.Controls.Add(this.uiTabControl);
            this.Name = "DebugConsole";
            this.Text = "Debug Console";
            this.Shown += new System.EventHandler(this.DebugConsole_Shown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.uiTabControl.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox uiResults;
        private System.Windows.Forms.TextBox uiCode;
        private System.Windows.Forms.Button uiExec;
        private System.Windows.Forms.TabControl uiTabControl;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.CheckedListBox uiSwitches;
    }
}
