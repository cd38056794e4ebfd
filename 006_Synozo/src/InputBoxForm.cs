using System;
using System.Windows.Forms;
using HelpSystem;

namespace Synozo
{
	/// <summary>
	/// Opens a small modal dialog box for prompting the user for a string value
	/// </summary>
	public class InputBoxForm
	{
		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, Func<string, string> validator)
		{
			// Same as the default form, with a validator and without a project or help text.
			return Show(parent, prompt, title, initialValue, null, "", "", validator);
		}

		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue)
		{
			// An empty help string hides the help box.
			return Show(parent, prompt, title, initialValue, null, "", "");
		}

		/// <summary>
		/// Display an input box using the direct rich edit control instead of the HTML version
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="prompt"></param>
		/// <param name="title"></param>
		/// <param name="initialValue"></param>
		/// <param name="usehtml"></param>
		/// <returns></returns>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, bool usehtml)
		{
			// A maxInputLength of 0 applies no length limit.
			return Show(parent, prompt, title, initialValue, null, "", "", 0, null, usehtml);
		}

		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, ScrText scrText, string help, string helpFormName)
		{
			return Show(parent, prompt, title, initialValue, scrText, help, helpFormName,
				0);
		}

		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, ScrText scrText, string help, string helpFormName,
			Func<string, string> validator)
		{
			return Show(parent, prompt, title, initialValue, scrText, help, helpFormName,
				0, validator);
		}

		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value. If maxValueLength is zero, no value length checking takes place.
		/// If maxValueLength is not zero, an error message is displayed if the
		/// entered value has a length greater than maxValueLength.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, ScrText scrText, string help, string helpFormName,
			int maxInputLength)
		{
			return Show(parent, prompt, title, initialValue, scrText, help, helpFormName,
				maxInputLength, null);
		}

		/// <summary>
		/// Displays a dialog box containing specified prompt and returns its
		/// value. If maxValueLength is zero, no value length checking takes place.
		/// If maxValueLength is not zero, an error message is displayed if the
		/// entered value has a length greater than maxValueLength.
		/// </summary>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, ScrText scrText, string help, string helpFormName,
			int maxInputLength, Func<string, string> validator)
		{
			// The HTML input box is the default for every overload that does not pass useHtml.
			return Show(parent, prompt, title, initialValue, scrText, help, helpFormName,
				maxInputLength, validator, true);
		}

		/// <summary>
		/// A complex call to the Input Box dialog, having an add-on whether to use HTML
		/// </summary>
		/// <param name="parent"></param>
		/// <param name="prompt"></param>
		/// <param name="title"></param>
		/// <param name="initialValue"></param>
		/// <param name="scrText"></param>
		/// <param name="help"></param>
		/// <param name="helpFormName"></param>
		/// <param name="maxInputLength"></param>
		/// <param name="validator"></param>
		/// <param name="useHtml"></param>
		/// <returns></returns>
		public static string Show(Form parent, string prompt, string title,
			string initialValue, ScrText scrText, string help, string helpFormName,
			int maxInputLength, Func<string, string> validator, bool useHtml)
		{
			IInputBoxForm ibf;
			if (useHtml)
				ibf = new HtmlInputBoxForm();
			else
				ibf = new TextInputBoxForm();

			// The form is disposed on exit, so FieldText must be read inside this block.
			using (ibf)
			{
				ibf.Validator = validator;
				ibf.Text = title;
				ibf.PromptText = prompt;
				ibf.FieldText = initialValue;
				// Zero or a negative value leaves the form's own maximum length unchanged.
				if (maxInputLength > 0)
					ibf.FieldMaxLength = maxInputLength;
				if (scrText != null)
					ibf.ScrText = scrText;
				// Null help is shown as empty text, and the help box is visible only when help is
				// non-empty.
				ibf.HelpBoxControl.HelpText = (help == null) ? "" : help;
				ibf.HelpBoxControl.Visible = !string.IsNullOrEmpty(help);
				ibf.HelpBoxControl.OverrideFormName = helpFormName;

				// Returns null for any result other than OK, which lets callers tell a cancel from
				// an empty entry.
				if (ibf.ShowDialog(parent) == DialogResult.OK)
					return ibf.FieldText;
			}

			return null;
		}
	}
}
