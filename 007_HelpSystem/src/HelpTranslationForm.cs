using System.Windows.Forms;

namespace HelpSystem
{
	/// <summary>
	/// Translates one help topic: the source topic (in the fallback language) is shown read-only
	/// above the translation's question, answer (wiki markup) and keywords. A translation with no
	/// text yet starts as an untranslated copy of the source.
	/// </summary>
	public class HelpTranslationForm : HelpItemForm
	{
		public HelpTranslationForm(HelpManager helpManager, HelpDataSet.HelpItemsRow source, HelpDataSet.HelpItemsRow translation)
			: base(helpManager, translation)
		{
			Name = "HelpTranslationForm";
			Text = "Translate Help";
			Height = 600;
			AddRow(source.Language + ":", new TextBox { Name = "uiSourceQuestion", Dock = DockStyle.Fill, ReadOnly = true, Text = source.Question });
			AddRow("", new TextBox
			{
				Name = "uiSourceAnswer", Dock = DockStyle.Fill, ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Vertical, Text = source.Answer
			}, 50F);
			AddRow(translation.Language + ":", uiQuestion);
			AddRow("", uiAnswer, 50F);
			AddRow("Keywords:", uiKeywords);
			AddButtons();

			uiQuestion.Text = translation.Question != "" ? translation.Question : source.Question;
			uiAnswer.Text = translation.Answer != "" ? translation.Answer : source.Answer;
			uiKeywords.Text = translation.Keywords != "" ? translation.Keywords : source.Keywords;
			ActiveControl = uiQuestion;
		}
	}
}
