/*
 * Implements IPutText for a secondary view; ObtainLock returns whatever the delegate given at
 * construction yields for the book and chapter.
 */
using System;

namespace Synozo.ScriptureEditor
{
	internal class SecondaryViewIPutText : IPutText
	{
		private readonly Func<string, string, ITextLock> textLocker;

		public SecondaryViewIPutText(Func<string, string, ITextLock> textLocker)
		{
			this.textLocker = textLocker;
		}

		public void PutText(string book, string chapter, bool doMapOut, string usfm, ITextLock textLock)
		{
		}

		public ITextLock ObtainLock(string book, string chapter)
		{
			return textLocker(book, chapter);
		}
	}
}
