namespace Synozo.ProjectComments
{
	partial class CommentEditorForm
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private Synozo.FormattedEditor.XmlEditorControl uiXmlEditorControl;
		private System.Windows.Forms.Button uiOK;
		private System.Windows.Forms.Button uiCancel;
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripButton uiBold;
		private System.Windows.Forms.ToolStripButton uiItalic;
		private System.Windows.Forms.ToolStripComboBox uiLanguage;
		private System.Windows.Forms.ToolStripButton uiMulti;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolTip uiToolTip;
		private System.Windows.Forms.Button uiHide;
		private System.Windows.Forms.ToolStripButton uiUndo;
		private System.Windows.Forms.ToolStripButton uiRedo;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripButton uiDifferences;
		private Synozo.UsfmDiff.ScrDiffControl uiVerseDifferences;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ToolStripComboBox uiNoteScrTextSelector;
		private System.Windows.Forms.ToolStripButton uiShareNote;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.ComboBox uiGlobalRepositoryStatus;
		private System.Windows.Forms.ToolStripButton uiRepeatAssignment;
		private System.Windows.Forms.ToolStripDropDownButton uiTodo;
		private System.Windows.Forms.ComboBox uiAssignToCbx;
		private System.Windows.Forms.Label uiAssignToLabel;
		private System.Windows.Forms.ToolTip assignToToolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommentEditorForm));
			this.uiOK = new System.Windows.Forms.Button();
			this.uiCancel = new System.Windows.Forms.Button();
			this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.uiHide = new System.Windows.Forms.Button();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.uiXmlEditorControl = new Synozo.FormattedEditor.XmlEditorControl();
			this.uiVerseDifferences = new Synozo.UsfmDiff.ScrDiffControl();
			this.lblStatus = new System.Windows.Forms.Label();
			this.uiGlobalRepositoryStatus = new System.Windows.Forms.ComboBox();
			this.uiAssignToCbx = new System.Windows.Forms.ComboBox();
			this.uiAssignToLabel = new System.Windows.Forms.Label();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.uiTodo = new System.Windows.Forms.ToolStripDropDownButton();
			this.uiRepeatAssignment = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.uiUndo = new System.Windows.Forms.ToolStripButton();
			this.uiRedo = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.uiBold = new System.Windows.Forms.ToolStripButton();
			this.uiItalic = new System.Windows.Forms.ToolStripButton();
			this.uiLanguage = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.uiMulti = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.uiDifferences = new System.Windows.Forms.ToolStripButton();
			this.uiNoteScrTextSelector = new System.Windows.Forms.ToolStripComboBox();
			this.uiShareNote = new System.Windows.Forms.ToolStripButton();
			this.uiToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.assignToToolTip = new System.Windows.Forms.ToolTip(this.components);
			this.toolStripContainer1.ContentPanel.SuspendLayout();
			this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
			this.toolStripContainer1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// uiOK
			// 
			this.uiOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiOK.AutoSize = true;
			this.uiOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.uiOK.Location = new System.Drawing.Point(479, 314);
			this.uiOK.Margin = new System.Windows.Forms.Padding(2);
			this.uiOK.Name = "uiOK";
			this.uiOK.Size = new System.Drawing.Size(112, 27);
			this.uiOK.TabIndex = 3;
			this.uiOK.Text = "&OK";
			this.uiToolTip.SetToolTip(this.uiOK, "Alt-Enter will also save and close");
			this.uiOK.UseVisualStyleBackColor = true;
			this.uiOK.Click += new System.EventHandler(this.uiOK_Click);
			// 
			// uiCancel
			// 
			this.uiCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiCancel.AutoSize = true;
			this.uiCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.uiCancel.Location = new System.Drawing.Point(595, 314);
			this.uiCancel.Margin = new System.Windows.Forms.Padding(2);
			this.uiCancel.Name = "uiCancel";
			this.uiCancel.Size = new System.Drawing.Size(112, 27);
			this.uiCancel.TabIndex = 4;
			this.uiCancel.Text = "Cancel";
			this.uiCancel.UseVisualStyleBackColor = true;
			this.uiCancel.Click += new System.EventHandler(this.uiCancel_Click);
			// 
			// toolStripContainer1
			// 
			// 
			// toolStripContainer1.ContentPanel
			// 
			this.toolStripContainer1.ContentPanel.Controls.Add(this.tableLayoutPanel1);
			this.toolStripContainer1.ContentPanel.Margin = new System.Windows.Forms.Padding(2);
			this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(709, 343);
			this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
			this.toolStripContainer1.Margin = new System.Windows.Forms.Padding(2);
			this.toolStripContainer1.Name = "toolStripContainer1";
			this.toolStripContainer1.Size = new System.Drawing.Size(709, 368);
			this.toolStripContainer1.TabIndex = 1;
			this.toolStripContainer1.Text = "toolStripContainer1";
			// 
			// toolStripContainer1.TopToolStripPanel
			// 
			this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 7;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.uiOK, 5, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiCancel, 6, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiHide, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.splitContainer, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.lblStatus, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiGlobalRepositoryStatus, 2, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiAssignToCbx, 4, 1);
			this.tableLayoutPanel1.Controls.Add(this.uiAssignToLabel, 3, 1);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(709, 343);
			this.tableLayoutPanel1.TabIndex = 2;
			// 
			// uiHide
			// 
			this.uiHide.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiHide.AutoSize = true;
			this.uiHide.Image = ((System.Drawing.Image)(resources.GetObject("uiHide.Image")));
			this.uiHide.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.uiHide.Location = new System.Drawing.Point(2, 315);
			this.uiHide.Margin = new System.Windows.Forms.Padding(2);
			this.uiHide.Name = "uiHide";
			this.uiHide.Size = new System.Drawing.Size(98, 25);
			this.uiHide.TabIndex = 5;
			this.uiHide.Text = "&Resolve Note";
			this.uiHide.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.uiHide.UseVisualStyleBackColor = true;
			this.uiHide.Click += new System.EventHandler(this.uiHide_Click);
			// 
			// splitContainer
			// 
			this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.SetColumnSpan(this.splitContainer, 7);
			this.splitContainer.Location = new System.Drawing.Point(3, 3);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.uiXmlEditorControl);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.uiVerseDifferences);
			this.splitContainer.Size = new System.Drawing.Size(703, 306);
			this.splitContainer.SplitterDistance = 160;
			this.splitContainer.TabIndex = 8;
			// 
			// uiXmlEditorControl
			// 
			this.uiXmlEditorControl.AutomaticReformating = true;
			this.uiXmlEditorControl.BackColor = System.Drawing.Color.White;
			this.uiXmlEditorControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiXmlEditorControl.KeyboardZoomEnabled = true;
			this.uiXmlEditorControl.Location = new System.Drawing.Point(0, 0);
			this.uiXmlEditorControl.Margin = new System.Windows.Forms.Padding(2);
			this.uiXmlEditorControl.Name = "uiXmlEditorControl";
			this.uiXmlEditorControl.Size = new System.Drawing.Size(703, 160);
			this.uiXmlEditorControl.TabIndex = 2;
			// 
			// uiVerseDifferences
			// 
			this.uiVerseDifferences.Dock = System.Windows.Forms.DockStyle.Fill;
			this.uiVerseDifferences.Location = new System.Drawing.Point(0, 0);
			this.uiVerseDifferences.Margin = new System.Windows.Forms.Padding(2);
			this.uiVerseDifferences.Name = "uiVerseDifferences";
			this.uiVerseDifferences.Size = new System.Drawing.Size(703, 142);
			this.uiVerseDifferences.TabIndex = 7;
			this.uiVerseDifferences.Zoom = 1D;
			// 
			// lblStatus
			// 
			this.lblStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(105, 321);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(40, 13);
			this.lblStatus.TabIndex = 9;
			this.lblStatus.Text = "Status:";
			// 
			// uiGlobalRepositoryStatus
			// 
			this.uiGlobalRepositoryStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiGlobalRepositoryStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiGlobalRepositoryStatus.FormattingEnabled = true;
			this.uiGlobalRepositoryStatus.Items.AddRange(new object[] {
            "Unreviewed",
            "Accepted",
            "Declined"});
			this.uiGlobalRepositoryStatus.Location = new System.Drawing.Point(151, 317);
			this.uiGlobalRepositoryStatus.Name = "uiGlobalRepositoryStatus";
			this.uiGlobalRepositoryStatus.Size = new System.Drawing.Size(121, 21);
			this.uiGlobalRepositoryStatus.TabIndex = 10;
			this.uiGlobalRepositoryStatus.SelectedIndexChanged += new System.EventHandler(this.uiGlobalRepositoryStatus_SelectedIndexChanged);
			// 
			// uiAssignToCbx
			// 
			this.uiAssignToCbx.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.uiAssignToCbx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiAssignToCbx.FormattingEnabled = true;
			this.uiAssignToCbx.Location = new System.Drawing.Point(353, 317);
			this.uiAssignToCbx.Name = "uiAssignToCbx";
			this.uiAssignToCbx.Size = new System.Drawing.Size(121, 21);
			this.uiAssignToCbx.TabIndex = 11;
			this.uiToolTip.SetToolTip(this.uiAssignToCbx, "Assign this note to a user");
			this.uiAssignToCbx.SelectedIndexChanged += new System.EventHandler(this.uiAssignedTo_SelectedIndexChanged);
			// 
			// uiAssignToLabel
			// 
			this.uiAssignToLabel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.uiAssignToLabel.AutoSize = true;
			this.uiAssignToLabel.Location = new System.Drawing.Point(290, 321);
			this.uiAssignToLabel.Name = "uiAssignToLabel";
			this.uiAssignToLabel.Size = new System.Drawing.Size(57, 13);
			this.uiAssignToLabel.TabIndex = 12;
			this.uiAssignToLabel.Text = "Assign To:";
			// 
			// toolStrip1
			// 
			this.toolStrip1.Dock = System.Windows.Forms.DockStyle.None;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.uiTodo,
            this.uiRepeatAssignment,
            this.toolStripSeparator1,
            this.uiUndo,
            this.uiRedo,
            this.toolStripSeparator2,
            this.uiBold,
            this.uiItalic,
            this.uiLanguage,
            this.toolStripSeparator3,
            this.uiMulti,
            this.toolStripSeparator4,
            this.uiDifferences,
            this.uiNoteScrTextSelector,
            this.uiShareNote});
			this.toolStrip1.Location = new System.Drawing.Point(3, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(572, 25);
			this.toolStrip1.TabIndex = 0;
			// 
			// uiTodo
			// 
			this.uiTodo.Image = ((System.Drawing.Image)(resources.GetObject("uiTodo.Image")));
			this.uiTodo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiTodo.Name = "uiTodo";
			this.uiTodo.Size = new System.Drawing.Size(59, 22);
			this.uiTodo.Text = "Tag:";
			this.uiTodo.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
			this.uiTodo.ToolTipText = "Change note tag";
			this.uiTodo.Click += new System.EventHandler(this.uiTodo_Click);
			// 
			// uiRepeatAssignment
			// 
			this.uiRepeatAssignment.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.uiRepeatAssignment.Image = ((System.Drawing.Image)(resources.GetObject("uiRepeatAssignment.Image")));
			this.uiRepeatAssignment.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiRepeatAssignment.Name = "uiRepeatAssignment";
			this.uiRepeatAssignment.Size = new System.Drawing.Size(23, 22);
			this.uiRepeatAssignment.Text = "Repeat Assignment";
			this.uiRepeatAssignment.Visible = false;
			this.uiRepeatAssignment.Click += new System.EventHandler(this.uiRepeatAssignment_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// uiUndo
			// 
			this.uiUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.uiUndo.Image = ((System.Drawing.Image)(resources.GetObject("uiUndo.Image")));
			this.uiUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiUndo.Name = "uiUndo";
			this.uiUndo.Size = new System.Drawing.Size(23, 22);
			this.uiUndo.Text = "Undo";
			this.uiUndo.ToolTipText = "Undo";
			this.uiUndo.Click += new System.EventHandler(this.uiUndo_Click);
			// 
			// uiRedo
			// 
			this.uiRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.uiRedo.Image = ((System.Drawing.Image)(resources.GetObject("uiRedo.Image")));
			this.uiRedo.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiRedo.Name = "uiRedo";
			this.uiRedo.Size = new System.Drawing.Size(23, 22);
			this.uiRedo.Text = "Redo";
			this.uiRedo.ToolTipText = "Redo";
			this.uiRedo.Click += new System.EventHandler(this.uiRedo_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
			// 
			// uiBold
			// 
			this.uiBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiBold.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiBold.Image = ((System.Drawing.Image)(resources.GetObject("uiBold.Image")));
			this.uiBold.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiBold.Name = "uiBold";
			this.uiBold.Size = new System.Drawing.Size(23, 22);
			this.uiBold.Text = "B";
			this.uiBold.ToolTipText = "Bold (Ctrl-B)";
			this.uiBold.Click += new System.EventHandler(this.uiBold_Click);
			// 
			// uiItalic
			// 
			this.uiItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiItalic.Font = new System.Drawing.Font("Tahoma", 7.8F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.uiItalic.Image = ((System.Drawing.Image)(resources.GetObject("uiItalic.Image")));
			this.uiItalic.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiItalic.Name = "uiItalic";
			this.uiItalic.Size = new System.Drawing.Size(23, 22);
			this.uiItalic.Text = "I";
			this.uiItalic.ToolTipText = "Italic (Ctrl+I)";
			this.uiItalic.Click += new System.EventHandler(this.uiItalic_Click);
			// 
			// uiLanguage
			// 
			this.uiLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiLanguage.Items.AddRange(new object[] {
            "(none)"});
			this.uiLanguage.Name = "uiLanguage";
			this.uiLanguage.Size = new System.Drawing.Size(121, 25);
			this.uiLanguage.SelectedIndexChanged += new System.EventHandler(this.uiLanguage_SelectedIndexChanged);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
			// 
			// uiMulti
			// 
			this.uiMulti.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.uiMulti.Image = ((System.Drawing.Image)(resources.GetObject("uiMulti.Image")));
			this.uiMulti.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiMulti.Name = "uiMulti";
			this.uiMulti.Size = new System.Drawing.Size(39, 22);
			this.uiMulti.Text = "Multi";
			this.uiMulti.ToolTipText = "Applies note to multiple texts";
			this.uiMulti.Click += new System.EventHandler(this.uiMulti_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
			// 
			// uiDifferences
			// 
			this.uiDifferences.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.uiDifferences.Image = global::Synozo.Properties.Resources.View_Differences;
			this.uiDifferences.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiDifferences.Name = "uiDifferences";
			this.uiDifferences.Size = new System.Drawing.Size(23, 22);
			this.uiDifferences.Text = "toolStripButton1";
			this.uiDifferences.ToolTipText = "Show changes since this note was created";
			this.uiDifferences.Click += new System.EventHandler(this.uiDifferences_Click);
			// 
			// uiNoteScrTextSelector
			// 
			this.uiNoteScrTextSelector.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.uiNoteScrTextSelector.Name = "uiNoteScrTextSelector";
			this.uiNoteScrTextSelector.Size = new System.Drawing.Size(121, 25);
			this.uiNoteScrTextSelector.ToolTipText = "Change the consultant notes project to hold this note";
			this.uiNoteScrTextSelector.SelectedIndexChanged += new System.EventHandler(this.uiNoteScrTextSelector_SelectedIndexChanged);
			// 
			// uiShareNote
			// 
			this.uiShareNote.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.uiShareNote.Image = ((System.Drawing.Image)(resources.GetObject("uiShareNote.Image")));
			this.uiShareNote.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.uiShareNote.Name = "uiShareNote";
			this.uiShareNote.Size = new System.Drawing.Size(23, 22);
			this.uiShareNote.ToolTipText = "Select this note to be considered for Global Consultant Notes";
			this.uiShareNote.Click += new System.EventHandler(this.uiShareNote_Click);
			// 
			// CommentEditorForm
			// 
			this.AcceptButton = this.uiOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.uiCancel;
			this.ClientSize = new System.Drawing.Size(709, 368);
			this.Controls.Add(this.toolStripContainer1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Location = new System.Drawing.Point(20, 20);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(350, 223);
			this.Name = "CommentEditorForm";
			this.Text = "Note";
			this.toolStripContainer1.ContentPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
			this.toolStripContainer1.TopToolStripPanel.PerformLayout();
			this.toolStripContainer1.ResumeLayout(false);
			this.toolStripContainer1.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
