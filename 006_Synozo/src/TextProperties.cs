/*
 * Flag properties of styled text; each value is a distinct bit, so values combine with bitwise OR.
 */
using System;

namespace Synozo
{
	/// <summary>
	/// Properties of text that a style applies to.
	/// </summary>
	[Flags]
	public enum TextProperties
	{
		scVerse = 0x1,
		scChapter = 0x2,
		scParagraph = 0x4,
		scPublishable = 0x8,
		scVernacular = 0x10,
		scPoetic = 0x20,
		scOtherTextBegin = 0x40,
		scOtherTextEnd = 0x80,
		/// <summary>
		/// The five level flags take consecutive bits, 0x100 through 0x1000.
		/// </summary>
		scLevel_1 = 0x100,
		scLevel_2 = 0x200,
		scLevel_3 = 0x400,
		scLevel_4 = 0x800,
		scLevel_5 = 0x1000,
		scCrossReference = 0x2000,
		scNonpublishable = 0x4000,
		scNonvernacular = 0x8000,
		scBook = 0x10000,
		scNote = 0x20000,
	}
}
