using System;

namespace Synozo.UsfmDiff
{
	/// <summary>
	/// The old text of a comparison, read through the IGetText it came from. A passage that text
	/// lacks reads as empty ("", never null), since the comparison trims, normalizes and diffs what
	/// it reads.
	/// </summary>
	internal class ScrDiffIGetText : IGetText
	{
		private readonly IGetText getText;

		public ScrDiffIGetText(IGetText getText)
		{
			this.getText = getText;
		}

		public string GetText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			return getText.GetText(vref, singleChapter, doMapIn) ?? "";
		}

		public event EventHandler<TextChangedEventArgs> TextChanged
		{
			add { getText.TextChanged += value; }
			remove { getText.TextChanged -= value; }
		}
	}
}
