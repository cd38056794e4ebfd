using Utilities;

namespace HelpSystem
{
    partial class HelpLauncherControl
    {
        private System.ComponentModel.IContainer components;
        private EnterTextBox uiSearch;
        private System.Windows.Forms.PictureBox uiIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Timer uiSearchTimer;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpLauncherControl));
            this.uiIcon = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiSearch = new EnterTextBox();
            this.uiSearchTimer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.uiIcon)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            //
            // uiIcon
            //
            this.uiIcon.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.uiIcon.BackColor = System.Drawing.SystemColors.Control;
            this.uiIcon.Image = ((System.Drawing.Image)(resources.GetObject("uiIcon.Image")));
            this.uiIcon.Location = new System.Drawing.Point(2, 0);
            this.uiIcon.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uiIcon.Name = "uiIcon";
            this.uiIcon.Size = new System.Drawing.Size(18, 19);
            this.uiIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.uiIcon.TabIndex = 1;
            this.uiIcon.TabStop = false;
            this.uiIcon.Click += new System.EventHandler(this.uiIcon_Click);
            //
            // contextMenuStrip1
            //
            this.contextMenuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiSearch, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiIcon, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(166, 19);
            this.tableLayoutPanel1.TabIndex = 2;
            //
            // uiSearch
            //
            this.uiSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.uiSearch.BackColor = System.Drawing.SystemColors.Window;
            this.uiSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiSearch.Location = new System.Drawing.Point(24, 0);
            this.uiSearch.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uiSearch.Name = "uiSearch";
            this.uiSearch.Size = new System.Drawing.Size(140, 18);
            this.uiSearch.TabIndex = 0;
            this.uiSearch.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uiSearch_KeyPress);
            this.uiSearch.TextChanged += new System.EventHandler(this.uiSearch_TextChanged);
            //
            // uiSearchTimer
            //
            this.uiSearchTimer.Interval = 700;
            this.uiSearchTimer.Tick += new System.EventHandler(this.uiSearchTimer_Tick);
            //
            // HelpLauncherControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(5F, 9F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "HelpLauncherControl";
            this.Size = new System.Drawing.Size(166, 19);
            ((System.ComponentModel.ISupportInitialize)(this.uiIcon)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
