using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace HelpSystem
{
	/// <summary>
	/// Writes one help topic: its question, its answer in wiki markup, its search keywords and its
	/// tags. A guide's editor (one with a target form) also offers the target form's controls, to
	/// insert a guide step that points at one.
	/// </summary>
	public class HelpEditorForm : HelpItemForm
	{
		private readonly TextBox uiTags = new TextBox { Name = "uiTags", Dock = DockStyle.Fill };
		private readonly ComboBox uiGuideControls = new ComboBox { Name = "uiGuideControls", DropDownStyle = ComboBoxStyle.DropDownList };

		public HelpEditorForm(HelpManager helpManager, HelpDataSet.HelpItemsRow helpItem, Form targetForm, string targetFormName)
			: base(helpManager, helpItem)
		{
			Name = "HelpEditorForm";
			Text = "Edit Help";
			AddRow("Question:", uiQuestion);
			AddRow("Answer:", uiAnswer, 100F);
			AddRow("Keywords:", uiKeywords);
			AddRow("Tags:", uiTags);
			if (targetForm != null)
			{
				var controls = new Dictionary<string, Control>();
				GuideStepControl.GetAllControlsByName(controls, targetForm, "");
				uiGuideControls.Items.AddRange(controls.Keys.OrderBy(n => n).ToArray<object>());
				var insertStep = new Button { Name = "uiInsertGuideStep", Text = "Insert Guide Step", AutoSize = true };
				insertStep.Click += (s, e) => InsertGuideStep();
				var stepPanel = new FlowLayoutPanel { AutoSize = true, Dock = DockStyle.Fill };
				stepPanel.Controls.Add(uiGuideControls);
				stepPanel.Controls.Add(insertStep);
				AddRow(targetFormName + ":", stepPanel);
			}
			AddButtons();

			uiQuestion.Text = helpItem.Question;
			uiAnswer.Text = helpItem.Answer;
			uiKeywords.Text = helpItem.Keywords;
			uiTags.Text = helpItem.Tags;
		}

		/// <summary>
		/// Puts a step pointing at the chosen control at the caret, numbered after the steps
		/// already in the answer.
		/// </summary>
		private void InsertGuideStep()
		{
			if (uiGuideControls.SelectedItem == null)
				return;
			int steps = uiAnswer.Text.Split(new[] { "{guidestep:" }, StringSplitOptions.None).Length;
			uiAnswer.SelectedText = "{guidestep:" + uiGuideControls.SelectedItem + "|" + steps + "}";
		}

		protected override void WriteFields()
		{
			base.WriteFields();
			helpItem.Tags = uiTags.Text.Trim();
		}
	}
}
