using quavitra;

namespace Synozo
{
	/// <summary>
	/// The input box (InputBoxForm.Show) whose field is drawn by the HTML editor, so that any
	/// script the project's font can show is typed and shown as in the Scripture text.
	/// </summary>
	public class HtmlInputBoxForm : TextInputBoxForm
	{
		private readonly HtmlTextBox uiHtmlField;

		public HtmlInputBoxForm()
			: this(new HtmlTextBoxFirefox())
		{
		}

		private HtmlInputBoxForm(HtmlTextBox field)
			: base(field)
		{
			uiHtmlField = field;
		}

		public override int FieldMaxLength
		{
			get { return uiHtmlField.MaxLength; }
			set { uiHtmlField.MaxLength = value; }
		}
	}
}
