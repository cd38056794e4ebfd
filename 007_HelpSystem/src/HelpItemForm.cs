using System;
using System.Data;
using System.Windows.Forms;
using NetLoc;
using Utilities;

namespace HelpSystem
{
	/// <summary>
	/// What the help editor and the translation editor share: a help topic's question, answer (in
	/// wiki markup) and keywords in rows of labelled fields, with OK and Cancel below. OK writes
	/// the fields to the topic, puts a new topic in the help and saves the help file.
	/// </summary>
	[WMClass("synozo", "Synozo")]
	public class HelpItemForm : Form
	{
		private readonly HelpManager helpManager;
		protected readonly HelpDataSet.HelpItemsRow helpItem;
		protected readonly TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2 };
		protected readonly TextBox uiQuestion = new TextBox { Name = "uiQuestion", Dock = DockStyle.Fill };
		protected readonly TextBox uiAnswer = new TextBox
		{
			Name = "uiAnswer", Dock = DockStyle.Fill, Multiline = true, AcceptsReturn = true, ScrollBars = ScrollBars.Vertical
		};
		protected readonly TextBox uiKeywords = new TextBox { Name = "uiKeywords", Dock = DockStyle.Fill };

		protected HelpItemForm(HelpManager helpManager, HelpDataSet.HelpItemsRow helpItem)
		{
			this.helpManager = helpManager;
			this.helpItem = helpItem;
			Width = 600;
			Height = 500;
			StartPosition = FormStartPosition.CenterParent;
			layout.ColumnStyles.Add(new ColumnStyle());
			layout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		}

		/// <summary>A row of a label and its field; a row given a percent shares the height left.</summary>
		protected void AddRow(string label, Control field, float percent = 0)
		{
			layout.RowStyles.Add(percent > 0 ? new RowStyle(SizeType.Percent, percent) : new RowStyle());
			layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left | AnchorStyles.Top });
			layout.Controls.Add(field);
		}

		/// <summary>Puts OK and Cancel below the rows and localizes the form.</summary>
		protected void AddButtons()
		{
			var ok = new Button { Name = "uiOK", Text = "OK", DialogResult = DialogResult.OK };
			var cancel = new Button { Name = "uiCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };
			ok.Click += uiOK_Click;
			var buttons = new FlowLayoutPanel { AutoSize = true, Anchor = AnchorStyles.Right, FlowDirection = FlowDirection.RightToLeft };
			buttons.Controls.Add(cancel);
			buttons.Controls.Add(ok);
			AddRow("", buttons);
			CancelButton = cancel;	// no accept button: Enter starts a new line in the answer
			Controls.Add(layout);
			Localizer.Ctrl(this);
		}

		/// <summary>Writes the fields to the topic.</summary>
		protected virtual void WriteFields()
		{
			helpItem.Question = uiQuestion.Text;
			helpItem.Answer = uiAnswer.Text;
			helpItem.Keywords = uiKeywords.Text;
		}

		private void uiOK_Click(object sender, EventArgs e)
		{
			WriteFields();
			if (helpItem.RowState == DataRowState.Detached)
				helpManager.DataSet.HelpItems.Rows.Add(helpItem);
			helpManager.Save();
		}
	}
}
