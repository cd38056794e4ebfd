/*
 * A dialog that builds USFM markup for an empty table. The user picks a row count, a column count,
 * whether the first row is a header, and an alignment for each column in a grid. The columns list
 * backs that grid and is kept the same length as the column count. Clicking OK builds the markup
 * into the Usfm property. The button's DialogResult then closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using HelpSystem;
using NetLoc;
using Utilities;

namespace Synozo.ScriptureEditor
{
    #region InsertTableForm class
    [SuppressMessage("Gendarme.Rules.Performance", "AvoidRepetitiveCallsToPropertiesRule",
        Justification = "Reviewed; cleanest solution")]
    [WMClass("synozo", "Synozo")]
    public class InsertTableForm : Form
    {
        /// <summary>
        /// Holds one Column per table column and is the grid's data source; its index matches the
        /// cell number minus one.
        /// </summary>
        private List<Column> columns;
        /// <summary>
        /// Stays null until OK is clicked, so a cancelled dialog leaves Usfm null.
        /// </summary>
        private string usfm;

        #region Windows Form Designer generated code

        IContainer components;

        Label label1;
        CheckBox uiHeader;
        Label label2;
        Label label3;
        private Button uiOK;
        private Button uiCancel;
        private FlowLayoutPanel flowLayoutPanel1;
        private NumericUpDown uiRowCount;
        private NumericUpDown uiColumnCount;
        private SimpleGrid uiColumnProps;
        private TableLayoutPanel tableLayoutPanel1;
        private HelpBoxControl helpBoxControl1;

        #endregion

        #region Constructors
        public InsertTableForm()
        {
            columns = new List<Column>();
            InitializeComponent();
            Localizer.Ctrl(this);

            // The list is first filled after InitializeComponent, from the spin box's initial
            // value of 2. The ValueChanged handler is attached only after that value is set, so it
            // does not do this.
            for (int i = 0; i < uiColumnCount.Value; i++)
                columns.Add(new Column());

            uiColumnProps.DataTable = columns;
            uiColumnProps.ColumnOrder = "Alignment";
        }
        #endregion

        #region enum ColumnAlignment
        [Localize]
        public enum ColumnAlignment
        {
            Left,
            Right
        }
        #endregion

        #region Column class
        /// <summary>
        /// A class with an Alignment property, so the grid can bind to and edit it; a new Column is
        /// Left, the enum's first value.
        /// </summary>
        public class Column
        {
            private ColumnAlignment alignment;

            public ColumnAlignment Alignment
            {
                get { return alignment; }
                set { alignment = value; }
            }
        }
        #endregion

        public string Usfm
        {
            get { return usfm; }
        }

        /// <summary>
        /// Growing appends Left columns; shrinking removes from the end, so earlier columns keep
        /// their alignments. Going from 4 to 2 removes index 2 twice.
        /// </summary>
        void uiColumnCount_ValueChanged(object sender, EventArgs e)
        {
            for (int i = columns.Count; i < uiColumnCount.Value; i++)
                columns.Add(new Column());
            
            while (columns.Count > (int)uiColumnCount.Value)
                columns.RemoveAt((int)uiColumnCount.Value);

            // The data table is reassigned so the grid shows the resized list.
            uiColumnProps.DataTable = columns;
        }

        /// <summary>
        /// Example: 2 rows and 2 columns, header checked, alignments Left then Right, gives a
        /// newline, "\tr \th1 \thr2 ", newline, newline, "\tr \tc1 \tcr2 ", newline, then "\p ".
        /// </summary>
        void uiOK_Click(object sender, EventArgs e)
        {
            StringBuilder builder = new StringBuilder();
            
            for (int r = 0; r < (int)uiRowCount.Value; r++)
            {
                builder.AppendLine();
                builder.Append("\\tr ");
                for (int c = 0; c < (int)uiColumnCount.Value; c++)
                {
                    // Header markers are used only for row 0; every other row uses cell markers.
                    if (r == 0 && uiHeader.Checked)
                    {
                        if (columns[c].Alignment == ColumnAlignment.Left)
                            builder.AppendFormat("\\th{0} ", c + 1);
                        else if (columns[c].Alignment == ColumnAlignment.Right)
                            builder.AppendFormat("\\thr{0} ", c + 1);
                    }
                    else
                    {
                        if (columns[c].Alignment == ColumnAlignment.Left)
                            builder.AppendFormat("\\tc{0} ", c + 1);
                        else if (columns[c].Alignment == ColumnAlignment.Right)
                            builder.AppendFormat("\\tcr{0} ", c + 1);
                    }
                }
                builder.AppendLine();
            }
            // The closing "\p " starts a new paragraph, so text after the table is not part of the
            // last row.
            builder.Append("\\p ");
            usfm = builder.ToString();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        #region InitializeComponent
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertTableForm));
            this.uiColumnCount = new System.Windows.Forms.NumericUpDown();
            this.uiRowCount = new System.Windows.Forms.NumericUpDown();
            this.uiColumnProps = new Synozo.SimpleGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.uiHeader = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.uiOK = new System.Windows.Forms.Button();
            this.uiCancel = new System.Windows.Forms.Button();
            this.helpBoxControl1 = new HelpBoxControl();
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiRowCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnProps)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiColumnCount
            // 
            this.uiColumnCount.Location = new System.Drawing.Point(117, 47);
            this.uiColumnCount.Margin = new System.Windows.Forms.Padding(2);
            this.uiColumnCount.Name = "uiColumnCount";
            this.uiColumnCount.Size = new System.Drawing.Size(50, 21);
            this.uiColumnCount.TabIndex = 2;
            this.uiColumnCount.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.uiColumnCount.ValueChanged += new System.EventHandler(this.uiColumnCount_ValueChanged);
            // 
            // uiRowCount
            // 
            this.uiRowCount.Location = new System.Drawing.Point(117, 2);
            this.uiRowCount.Margin = new System.Windows.Forms.Padding(2);
            this.uiRowCount.Name = "uiRowCount";
            this.uiRowCount.Size = new System.Drawing.Size(44, 21);
            this.uiRowCount.TabIndex = 3;
            this.uiRowCount.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // uiColumnProps
            // 
            this.uiColumnProps.AllowReclassingColumns = true;
            this.uiColumnProps.AllowUserToAddRows = false;
            this.uiColumnProps.AllowUserToDeleteRows = false;
            this.uiColumnProps.AllowUserToResizeRows = false;
            this.uiColumnProps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.uiColumnProps.AutoGenerateColumns = false;
            this.uiColumnProps.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.uiColumnProps.ColumnOrder = "";
            this.tableLayoutPanel1.SetColumnSpan(this.uiColumnProps, 2);
            this.uiColumnProps.DataTable = null;
            this.uiColumnProps.Location = new System.Drawing.Point(2, 84);
            this.uiColumnProps.Margin = new System.Windows.Forms.Padding(2);
            this.uiColumnProps.Name = "uiColumnProps";
            this.uiColumnProps.RowTemplate.Height = 24;
            this.uiColumnProps.Size = new System.Drawing.Size(158, 178);
            this.uiColumnProps.TabIndex = 0;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(2, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(97, 13);
            this.label1.TabIndex = 4;
            this.label1.Text = "Number of Rows:";
            // 
            // uiHeader
            // 
            this.uiHeader.AutoSize = true;
            this.uiHeader.Location = new System.Drawing.Point(2, 26);
            this.uiHeader.Margin = new System.Windows.Forms.Padding(2);
            this.uiHeader.Name = "uiHeader";
            this.uiHeader.Size = new System.Drawing.Size(111, 17);
            this.uiHeader.TabIndex = 5;
            this.uiHeader.Text = "First row is header";
            this.uiHeader.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(2, 45);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(110, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Number of Columns:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(2, 69);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(107, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Column Alignments:";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.flowLayoutPanel1, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.uiColumnProps, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.uiRowCount, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.uiColumnCount, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiHeader, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.helpBoxControl1, 0, 5);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(9, 10);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 7;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(354, 363);
            this.tableLayoutPanel1.TabIndex = 8;
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowLayoutPanel1.Controls.Add(this.uiOK);
            this.flowLayoutPanel1.Controls.Add(this.uiCancel);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(195, 334);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(159, 27);
            this.flowLayoutPanel1.TabIndex = 0;
            // 
            // uiOK
            // 
            this.uiOK.AutoSize = true;
            this.uiOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.uiOK.Location = new System.Drawing.Point(2, 2);
            this.uiOK.Margin = new System.Windows.Forms.Padding(2);
            this.uiOK.Name = "uiOK";
            this.uiOK.Size = new System.Drawing.Size(74, 23);
            this.uiOK.TabIndex = 0;
            this.uiOK.Text = "OK";
            this.uiOK.UseVisualStyleBackColor = true;
            this.uiOK.Click += new System.EventHandler(this.uiOK_Click);
            // 
            // uiCancel
            // 
            this.uiCancel.AutoSize = true;
            this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.uiCancel.Location = new System.Drawing.Point(80, 2);
            this.uiCancel.Margin = new System.Windows.Forms.Padding(2);
            this.uiCancel.Name = "uiCancel";
            this.uiCancel.Size = new System.Drawing.Size(77, 23);
            this.uiCancel.TabIndex = 1;
            this.uiCancel.Text = "Cancel";
            this.uiCancel.UseVisualStyleBackColor = true;
            // 
            // helpBoxControl1
            // 
            this.helpBoxControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.helpBoxControl1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tableLayoutPanel1.SetColumnSpan(this.helpBoxControl1, 2);
            this.helpBoxControl1.HelpText = "Use this dialog to insert a table into your text.";
            this.helpBoxControl1.Location = new System.Drawing.Point(2, 266);
            this.helpBoxControl1.Margin = new System.Windows.Forms.Padding(2);
            this.helpBoxControl1.MoreHelpTags = null;
            this.helpBoxControl1.Name = "helpBoxControl1";
            this.helpBoxControl1.OverrideBackgroundColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.helpBoxControl1.OverrideFormName = "";
            this.helpBoxControl1.Size = new System.Drawing.Size(350, 64);
            this.helpBoxControl1.TabIndex = 8;
            // 
            // InsertTableForm
            // 
            this.AcceptButton = this.uiOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.uiCancel;
            this.ClientSize = new System.Drawing.Size(369, 377);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "InsertTableForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Insert Table";
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiRowCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiColumnProps)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
    #endregion
}
