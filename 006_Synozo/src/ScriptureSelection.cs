namespace Synozo
{
	/// <summary>
	/// A place in Scripture: the reference (or the start and end of a range), the selected text,
	/// where it starts in the verse's USFM, and the text of the verse just before and just after
	/// the selection.
	/// </summary>
	public class ScriptureSelection
	{
		/// <summary>A whole reference with nothing selected.</summary>
		public ScriptureSelection(VerseRef verseRef)
			: this(verseRef, string.Empty, 0)
		{
		}

		/// <summary>A selection within one reference.</summary>
		public ScriptureSelection(VerseRef verseRef, string selectedText, int startPosition)
			: this(verseRef, selectedText, startPosition, string.Empty, string.Empty)
		{
		}

		/// <summary>A selection within one reference, with the text around it.</summary>
		public ScriptureSelection(VerseRef verseRef, string selectedText, int startPosition,
			string contextBefore, string contextAfter)
			: this(verseRef, verseRef, selectedText, startPosition, contextBefore, contextAfter)
		{
		}

		/// <summary>A selection from one reference to another, with the text around it.</summary>
		public ScriptureSelection(VerseRef verseRef, VerseRef endVerseRef, string selectedText, int startPosition,
			string contextBefore, string contextAfter)
		{
			VerseRef = verseRef;
			EndVerseRef = endVerseRef;
			SelectedText = selectedText ?? string.Empty;
			StartPosition = startPosition;
			ContextBefore = contextBefore ?? string.Empty;
			ContextAfter = contextAfter ?? string.Empty;
		}

		/// <summary>Reference where the selection starts.</summary>
		public VerseRef VerseRef { get; private set; }

		/// <summary>Reference where the selection ends (the start reference for a selection within one verse).</summary>
		public VerseRef EndVerseRef { get; private set; }

		/// <summary>The selected text.</summary>
		public string SelectedText { get; private set; }

		/// <summary>Offset of the selection in the USFM of its verse.</summary>
		public int StartPosition { get; private set; }

		/// <summary>Text of the verse before the selection.</summary>
		public string ContextBefore { get; private set; }

		/// <summary>Text of the verse after the selection.</summary>
		public string ContextAfter { get; private set; }

		/// <summary>
		/// A copy of this selection with its references in the given versification.
		/// </summary>
		public ScriptureSelection ChangeVersification(ScrVers versification)
		{
			VerseRef start = VerseRef == null ? null : VerseRef.Clone();
			if (start != null)
				start.ChangeVersificationWithRanges(versification);
			VerseRef end = EndVerseRef == null ? null : EndVerseRef.Clone();
			if (end != null)
				end.ChangeVersificationWithRanges(versification);
			return new ScriptureSelection(start, end, SelectedText, StartPosition, ContextBefore, ContextAfter);
		}

		/// <summary>
		/// Moves white space at the end of the selected text into the text after it.
		/// </summary>
		public void TrimEnd()
		{
			string trimmed = SelectedText.TrimEnd();
			ContextAfter = SelectedText.Substring(trimmed.Length) + ContextAfter;
			SelectedText = trimmed;
		}

		/// <summary>
		/// Widens the selection to whole words: its start back and its end forward over the word
		/// characters (with diacritics and word-medial punctuation inside a word) of the text around
		/// it. An empty selection just before a word takes that word.
		/// </summary>
		public void ExpandSelectionToNearestWord(CharacterCategorizer categorizer)
		{
			int before = ContextBefore.Length;
			while (before > 0 && IsInWord(categorizer, ContextBefore, before - 1))
				before--;
			int after = 0;
			while (after < ContextAfter.Length && IsInWord(categorizer, ContextAfter, after))
				after++;

			SelectedText = ContextBefore.Substring(before) + SelectedText + ContextAfter.Substring(0, after);
			StartPosition -= ContextBefore.Length - before;
			ContextBefore = ContextBefore.Substring(0, before);
			ContextAfter = ContextAfter.Substring(after);
		}

		private static bool IsInWord(CharacterCategorizer categorizer, string text, int index)
		{
			char c = text[index];
			if (categorizer.IsWordFormingCharacter(c) || categorizer.IsDiacritic(c))
				return true;
			// Medial punctuation (as in "don't") belongs to a word only between word characters.
			return categorizer.IsWordMedialPunctuation(c) && index > 0 && index < text.Length - 1 &&
				categorizer.IsWordFormingCharacter(text[index - 1]) && categorizer.IsWordFormingCharacter(text[index + 1]);
		}

		/// <summary>A copy of this selection, with copies of its references.</summary>
		public ScriptureSelection Clone()
		{
			return new ScriptureSelection(VerseRef == null ? null : VerseRef.Clone(),
				EndVerseRef == null ? null : EndVerseRef.Clone(),
				SelectedText, StartPosition, ContextBefore, ContextAfter);
		}
	}
}
