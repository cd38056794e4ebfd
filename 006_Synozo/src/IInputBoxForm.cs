using System;
using System.Windows.Forms;
using HelpSystem;

namespace Synozo
{
	/// <summary>
	/// Interface for the input box form used by the spellchecker.
	/// This allows SynozoData to avoid referencing windows forms. 
	/// </summary>
	public interface IInputBoxForm : IDisposable
	{
		Func<string, string> Validator { get; set; }

		string Text
		{
			get;
			set;
		}

		string PromptText
		{
			get;
			set;
		}

		string FieldText
		{
			get;
			set;
		}

		/// <summary>
		/// Maximum number of characters the input field accepts.
		/// </summary>
		int FieldMaxLength
		{
			get;
			set;
		}

		/// <summary>
		/// Get or set the ScrText involved with the help system so that we can easily
		/// connect the InputBoxForm to the appropriate custom help file.
		/// </summary>
		ScrText ScrText
		{
			get;
			set;
		}

		HelpBoxControl HelpBoxControl
		{
			get;
			set;
		}

		DialogResult ShowDialog();

		/// <summary>
		/// Overload taking an owner window, so the dialog opens modal to it.
		/// </summary>
		DialogResult ShowDialog(IWin32Window f);
	}
}
