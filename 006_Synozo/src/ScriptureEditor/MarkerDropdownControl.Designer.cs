using System;


#region Created using Visual Studio Designer
namespace Synozo.ScriptureEditor
{
    partial class MarkerDropdownControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiMarkerGrid = new System.Windows.Forms.DataGridView();
            this.uiMarkerColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.uiDescriptionColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.uiMarkerText = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.uiMarkerGrid)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiMarkerGrid
            // 
            this.uiMarkerGrid.AllowUserToAddRows = false;
            this.uiMarkerGrid.AllowUserToDeleteRows = false;
            this.uiMarkerGrid.AllowUserToResizeRows = false;
            this.uiMarkerGrid.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.uiMarkerGrid.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.uiMarkerGrid.BackgroundColor = System.Drawing.Color.White;
            this.uiMarkerGrid.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.uiMarkerGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uiMarkerGrid.ColumnHeadersVisible = false;
            this.uiMarkerGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.uiMarkerColumn,
            this.uiDescriptionColumn});
            this.uiMarkerGrid.Location = new System.Drawing.Point(2, 26);
            this.uiMarkerGrid.Margin = new System.Windows.Forms.Padding(2);
            this.uiMarkerGrid.MultiSelect = false;
            this.uiMarkerGrid.Name = "uiMarkerGrid";
            this.uiMarkerGrid.ReadOnly = true;
            this.uiMarkerGrid.RowHeadersVisible = false;
            this.uiMarkerGrid.RowTemplate.Height = 24;
            this.uiMarkerGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.uiMarkerGrid.Size = new System.Drawing.Size(450, 297);
            this.uiMarkerGrid.TabIndex = 0;
            this.uiMarkerGrid.VirtualMode = true;
            this.uiMarkerGrid.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.uiMarkerGrid_CellValueNeeded);
            this.uiMarkerGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.uiMarkerGrid_CellFormatting);
            this.uiMarkerGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.uiMarkerGrid_CellClick);
            this.uiMarkerGrid.KeyDown += new System.Windows.Forms.KeyEventHandler(this.uiMarkerGrid_KeyDown);
            this.uiMarkerGrid.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.uiMarkerGrid_KeyPress);
            // 
            // uiMarkerColumn
            // 
            this.uiMarkerColumn.HeaderText = "Column1";
            this.uiMarkerColumn.Name = "uiMarkerColumn";
            this.uiMarkerColumn.ReadOnly = true;
            this.uiMarkerColumn.Width = 80;
            // 
            // uiDescriptionColumn
            // 
            this.uiDescriptionColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.uiDescriptionColumn.HeaderText = "Column1";
            this.uiDescriptionColumn.Name = "uiDescriptionColumn";
            this.uiDescriptionColumn.ReadOnly = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiMarkerGrid, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.uiMarkerText, 0, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(454, 325);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // uiMarkerText
            // 
            this.uiMarkerText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.uiMarkerText.AutoSize = true;
            this.uiMarkerText.BackColor = System.Drawing.Color.White;
            this.uiMarkerText.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.uiMarkerText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uiMarkerText.Location = new System.Drawing.Point(2, 0);
            this.uiMarkerText.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.uiMarkerText.Name = "uiMarkerText";
            this.uiMarkerText.Size = new System.Drawing.Size(450, 24);
            this.uiMarkerText.TabIndex = 1;
            this.uiMarkerText.Text = "\\";
            // 
            // MarkerDropdownControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "MarkerDropdownControl";
            this.Size = new System.Drawing.Size(458, 329);
            ((System.ComponentModel.ISupportInitialize)(this.uiMarkerGrid)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView uiMarkerGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn uiMarkerColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn uiDescriptionColumn;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label uiMarkerText;
    }
}
#endregion
