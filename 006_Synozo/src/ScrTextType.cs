using System;

namespace Synozo
{

	/// <summary>
	/// Describes the different types of {@link TextType text type} that a {@link IScrStyleRule style rule} can apply to.
	/// </summary>
	[Flags]
	public enum ScrTextType
	{
		/// <summary>
		/// title text
		/// </summary>
		scTitle = 0x1,
		/// <summary>
		/// heading text
		/// </summary>
		scSection = 0x2,
		/// <summary>
		/// vernacular text that is not a {@link TextType.Note note} and not locked    
		/// </summary>
		scVerseText = 0x4,
		/// <summary>
		/// note text in the pane (not the text window)
		/// </summary>
		scNoteText = 0x8,
		/// <summary>
		/// copyright, info, etc. given in the translation project
		/// </summary>
		scOther = 0x10,
		/// <summary>
		/// back translation
		/// </summary>
		scBackTranslation = 0x20,
		/// <summary>
		/// note to translator
		/// </summary>
		scTranslationNote = 0x40
	}
}
