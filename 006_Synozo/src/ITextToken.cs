using System;

namespace Synozo
{
	/// <summary>
	/// Interface for a text token
	/// </summary>
	public interface ITextToken
	{
		/// <summary>
		/// contents of this token
		/// </summary>
		string Text { get; }
	
		/// <summary>
		/// returns true if this token is the the start of a paragraph
		/// </summary>
		bool IsParagraphStart { get; }

		/// <summary>
		/// returns true if this token is the the start of a note
		/// </summary>
		bool IsNoteStart { get; }

		/// <summary>
		/// Returns true if this token is a cell start
		/// </summary>
		bool IsCellStart { get; }

		/// <summary>
		/// Locale for this token
		/// </summary>
		string Locale { get; }

		/// <summary>
		/// Type of this text token
		/// </summary>
		TextType TextType { get; }

		/// <summary>
		/// Gets the rendered style name as a string
		/// </summary>
		string StyleName { get; }

		/// <summary>
		/// Gets a reference of the form "XXX000000" for where this token is
		/// </summary>
		string ScrRefString {get;}
	}
}
