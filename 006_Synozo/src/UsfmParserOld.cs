using System.Collections.Generic;
using Synozo.ScriptureEditor;

namespace Synozo
{
	/// <summary>
	/// An abstract base class that sits on top of UsfmTokenizer API which will build a
	/// tree structure based on the tokenized input allowing easier access to the data
	/// contained in the input.
	/// </summary>
	/// <remarks>
	/// This class has been depreciated. Please use the new UsfmParser and UsfmParserSink classes.
	/// Consider this class for removal from the project.
	/// </remarks>
	[System.Obsolete("Use UsfmParser and UsfmParserSink", false)]
	public abstract class UsfmParserOld
	{
		protected List<UsfmToken> tokens;
		protected ScrText scrText;
		/// <summary>
		/// Each marker field is non-null only while that style is open; the Close methods test
		/// these fields.
		/// </summary>
		protected string paraMarker;
		protected string noteMarker;
		protected string charMarker;
		protected string charEndMarker;
		protected string noteEndMarker;
		/// <summary>
		/// True while the open paragraph was started by a Book token, so closing it calls
		/// HandleEndBookLine instead of HandleEndPara.
		/// </summary>
		bool inBookLine;

		/// <summary>
		/// Constructs an instance of UsfmParser
		/// </summary>
		/// <param name="scrText">ScrText object to use when tokenizing USFM</param>
		public UsfmParserOld(ScrText scrText)
		{
			this.scrText = scrText;
		}

		/// <summary>
		/// Resets the state of the UsfmParser to its initial state and calls HandleBegin()
		/// which is the first function called in the order of abstract functions called by
		/// the UsfmParser.
		/// </summary>
		public virtual void BeginParsing()
		{
			paraMarker = null;
			noteMarker = null;
			charMarker = null;
			charEndMarker = null;
			noteEndMarker = null;
			tokens = null;
			inBookLine = false;
			HandleBegin();
		}

		/// <summary>
		/// This is the last function called when using the UsfmParser. It closes any open
		/// character, note and paragraph styles and then calls HandleEnd().
		/// </summary>
		public virtual void EndParsing()
		{
			// Closes innermost first: character, then note, then paragraph.
			CloseCharStyle();
			CloseNoteStyle();
			CloseParaStyle();

			HandleEnd();
		}

		/// <summary>
		/// Parses and tokenizes the given usfm string using the information in the current
		/// scrText and calls Parse with the tokenized results.
		/// </summary>
		/// <param name="usfm">The usfm to tokenize and parse</param>
		/// <param name="bookNum">This is the book number from which our USFM was loaded</param>
		public virtual void Parse(string usfm, int bookNum)
		{
			Parse(UsfmToken.Tokenize(scrText, bookNum, usfm), bookNum);
		}

		/// <summary>
		/// The Handle methods defined in the UsfmParser class will only be called when a
		/// preceding or matching token is present.  UsfmParser will not check that the
		/// handlers are called in the correct order.  This Parse method is called by the
		/// public method. You may create your own tokens rather than tokenizing the
		/// text, if you want.
		/// </summary>
		/// <param name="tokens">Tokenized results to be parsed</param>
		/// <param name="bookNum">This is the book number from which our USFM was loaded</param>
		public virtual void Parse(List<UsfmToken> tokens, int bookNum)
		{
			// Stored so the lookahead helpers can scan past index i.
			this.tokens = tokens;

			for (int i = 0; i < tokens.Count; i++)
			{
				UsfmToken token = tokens[i];

				// Check for an unknown tag that may look like a paragraph
				// (i.e. one not contained in a note or character style tag)
				bool maybePara = false;
				// An unknown marker starts a paragraph only outside a note and when no matching
				// end marker follows it; otherwise it is handled as a character style.
				if (token.Type == UsfmTokenType.Unknown && noteMarker == null && !IsCharOrUnknownTagClosed(i))
					maybePara = true;

				// First check for end tags and close any char and note styles as needed
				switch (token.Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Paragraph:
						CloseCharStyle();
						CloseNoteStyle();
						CloseParaStyle();
						break;

					// Verses and character markers close only the character style; character
					// styles do not nest, so a new one ends the previous one.
					case UsfmTokenType.Verse:
					case UsfmTokenType.Character:
						CloseCharStyle();
						break;

					case UsfmTokenType.Text:
						break;

					case UsfmTokenType.Note:
						CloseCharStyle();
						CloseNoteStyle();
						break;

					case UsfmTokenType.End:
						// When nothing is open the end marker fields are null, Equals returns
						// false, and the token goes to HandleUnmatchedEndMarker without changing
						// any state.
						if (token.Marker.Equals(charEndMarker))
							CloseCharStyle();
						else if (token.Marker.Equals(noteEndMarker))
						{
							CloseCharStyle();
							CloseNoteStyle();
						}
						else
							HandleUnmatchedEndMarker(tokens, i, bookNum);
						break;

					case UsfmTokenType.Unknown:
						if (maybePara)
						{
							CloseCharStyle();
							CloseNoteStyle();
							CloseParaStyle();
						}
						else
							CloseCharStyle();
						break;
				}

				// Now handle the token
				switch (token.Type)
				{
					case UsfmTokenType.Book:
						paraMarker = token.Marker;
						inBookLine = true;
						// Data[0] holds the book id here, the number for chapters and verses, and
						// the caller for notes.
						HandleBeginBookLine(tokens, i, token.Data[0], bookNum);
						break;

					case UsfmTokenType.Chapter:
						HandleChapter(tokens, i, token.Data[0], bookNum);
						break;

					case UsfmTokenType.Verse:
						HandleVerse(tokens, i, token.Data[0], bookNum);
						break;

					case UsfmTokenType.Text:
						HandleText(tokens, i, token.Text);
						break;

					case UsfmTokenType.Paragraph:
						paraMarker = token.Marker;
						HandleBeginPara(tokens, i, false, bookNum);
						break;

					case UsfmTokenType.Character:
						// Only a link marker immediately followed by text containing '|' and then
						// its own end marker qualifies. Text before the first '|' is the display
						// and the rest is the target: "Gen|GEN 1:1" gives "Gen" and "GEN 1:1".
						if (UsfmHtmlUtilities.MarkerToTag(token.Marker, scrText.ScrStylesheet(bookNum)).Name.EndsWith("- link")
							&& i < tokens.Count - 2
							&& tokens[i + 1].Text != null
							&& tokens[i + 1].Text.Contains("|")
							&& tokens[i + 2].Type == UsfmTokenType.End
							&& tokens[i + 2].Marker == token.EndMarker)
						{
							HandleLink(tokens, i,
								tokens[i + 1].Text.Substring(0, tokens[i + 1].Text.IndexOf('|')),
								tokens[i + 1].Text.Substring(tokens[i + 1].Text.IndexOf('|') + 1),
								bookNum);
							// Skips the text and end tokens, so no character style is opened for
							// the link or figure.
							i += 2;
						}
						else if (token.Marker == "fig"
							&& i < tokens.Count - 2
							&& tokens[i + 1].Text != null
							&& tokens[i + 1].Text.Split('|').Length == 7
							&& tokens[i + 2].Type == UsfmTokenType.End
							&& tokens[i + 2].Marker == token.EndMarker)
						{
							string[] parts = tokens[i + 1].Text.Split('|');
							HandleFigure(tokens, i, parts[0], parts[1], parts[2], parts[3], parts[4],
								parts[5], parts[6],
								bookNum);
							i += 2;
						}
						else
						{
							charMarker = token.Marker;
							charEndMarker = token.EndMarker;
							HandleBeginChar(tokens, i, IsCharOrUnknownTagClosed(i), false, bookNum);
						}
						break;

					case UsfmTokenType.Note:
						noteMarker = token.Marker;
						// Must be set before the call below, because IsNoteTagClosed matches
						// against noteEndMarker.
						noteEndMarker = token.EndMarker;
						HandleBeginNote(tokens, i, token.Data[0], IsNoteTagClosed(i), bookNum);
						break;

					case UsfmTokenType.End:
						// Ignore end markers (other than the ones we already treat: \f*, \x*, \fe*)
						break;

					case UsfmTokenType.Unknown: // Treat Unknown just like Character
						if (maybePara)
						{
							paraMarker = token.Marker;
							HandleBeginPara(tokens, i, true, bookNum);
						}
						else
						{
							charMarker = token.Marker;
							charEndMarker = token.EndMarker;
							HandleBeginChar(tokens, i, IsCharOrUnknownTagClosed(i), true, bookNum);
						}
						break;
				}
			}
		}

		#region Close methods
		private void CloseParaStyle()
		{
			if (paraMarker != null)
			{
				if (inBookLine)
					HandleEndBookLine();
				else
					HandleEndPara();

				paraMarker = null;
				inBookLine = false;
			}
		}

		private void CloseNoteStyle()
		{
			if (noteMarker != null)
			{
				// State is cleared before HandleEndNote runs, so the handler already sees no open
				// note.
				noteMarker = null;
				noteEndMarker = null;
				HandleEndNote();
			}
		}

		private void CloseCharStyle()
		{
			if (charMarker != null)
			{
				charMarker = null;
				charEndMarker = null;
				HandleEndChar();
			}
		}
		#endregion

		/// <summary>
		/// Returns true if the note marker at the given index is followed by
		/// a matching end marker.
		/// </summary>
		private bool IsNoteTagClosed(int index)
		{
			// Text and character markers may appear inside a note. Any structural marker or
			// another note ends the search unclosed, as does reaching the end of the list.
			for (int i = index + 1; i < tokens.Count; i++)
			{
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Verse:
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Note:
						return false;
					case UsfmTokenType.Text:
					case UsfmTokenType.Character:
						break;
					case UsfmTokenType.End:
						if (tokens[i].Marker == noteEndMarker)
							return true;

						break;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns true if the character marker or unknown marker at the given index
		/// is followed by a matching end marker without an intervening paragraph
		/// marker, a nested character marker, or a nested unknown marker.
		/// </summary>
		private bool IsCharOrUnknownTagClosed(int index)
		{
			// Only text may come between the marker and its end marker; any other marker, or the
			// end of the enclosing note, counts as unclosed.
			for (int i = index + 1; i < tokens.Count; i++)
			{
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Verse:
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Character:
					case UsfmTokenType.Note:
					case UsfmTokenType.Unknown:
						return false;
					case UsfmTokenType.Text:
						break;
					case UsfmTokenType.End:
						if (tokens[i].Marker == tokens[index].EndMarker)
							return true;
						if (noteEndMarker != null && tokens[i].Marker == noteEndMarker)
							return false;
						break;
				}
			}
			return false;
		}

		#region Handler method stubs

		protected abstract void HandleBegin();
		protected abstract void HandleEnd();
		protected abstract void HandleBeginBookLine(List<UsfmToken> tokens, int i, string id, int bookNum);
		protected abstract void HandleEndBookLine();
		protected abstract void HandleBeginPara(List<UsfmToken> tokens, int i, bool unknown, int bookNum);
		protected abstract void HandleEndPara();
		protected abstract void HandleBeginChar(List<UsfmToken> tokens, int i, bool closed, bool unknown, int bookNum);
		protected abstract void HandleEndChar();
		protected abstract void HandleBeginNote(List<UsfmToken> tokens, int i, string caller, bool closed, int bookNum);
		protected abstract void HandleEndNote();
		protected abstract void HandleText(List<UsfmToken> tokens, int i, string text);
		protected abstract void HandleChapter(List<UsfmToken> tokens, int i, string number, int bookNum);
		protected abstract void HandleVerse(List<UsfmToken> tokens, int i, string number, int bookNum);
		protected abstract void HandleUnmatchedEndMarker(List<UsfmToken> tokens, int i, int bookNum);
		protected abstract void HandleFigure(List<UsfmToken> tokens, int i, string desc, string file, string size, string loc, string copy, string cap, string reference, int bookNum);
		protected abstract void HandleLink(List<UsfmToken> tokens, int i, string display, string target, int bookNum);
		#endregion
	}
}
