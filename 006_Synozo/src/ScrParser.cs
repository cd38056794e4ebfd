using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Synozo
{
	#region ScrParser class
	/// <summary>
	/// This class is responsible for efficiently extracting text from Scripture objects that are coded
	/// in USFM.  It provides some caching of the text for the look up of individual verses, full books
	/// and verse ranges.
	/// </summary>
	public class ScrParser
	{
		#region Data members
		private readonly ScrText scrText;
		private readonly Dictionary<int, Dictionary<string, string>> bookCache = new Dictionary<int, Dictionary<string, string>>();
		private readonly Dictionary<int, Dictionary<string, List<UsfmToken>>> tokenCache = new Dictionary<int, Dictionary<string, List<UsfmToken>>>();
		private static readonly Regex nonTextMarksRegex = new Regex(@"\s*//\s*");
		#endregion
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="ScrParser"/> class.
		/// </summary>
		/// <param name="scrText">The Scripture object that will be queried.</param>
		internal ScrParser(ScrText scrText)
		{
			this.scrText = scrText;

			// Setup up a priority immediate listener to clear out caches
			WriteLockManager.Default.AddPriorityChangeListener(ChangeListener, true, WriteScope.AllProjects(),
				WriteLockManager.ListenerScopeTypes.Overlaps, 1000);
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Get the USFM tokens that comprise a verse, along with information about the verse itself.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <param name="exact">if set to <c>true</c> the provided <paramref name="verseRef"/> must specify a single, exact
		/// verse with particular chapter and verse numbers, but no verse bridge or verse segment (a single letter)
		/// can be specified.</param>
		/// <returns>An enumeration of VerseTokens with one set of tokens that represent the requested verse.</returns>
		public VerseTokens GetVerseTokens(VerseRef verseRef, bool doMapIn, bool exact)
		{
			// The GetUsfmTokens will cache it for us so we don't need to do that here
			List<UsfmToken> tokens = GetUsfmTokens(verseRef, true, doMapIn);

			// Get the verse tokens for this single verse
			return GetVerseTokens(tokens, verseRef, exact);
		}

		/// <summary>
		/// Get the USFM tokens that comprise a verse, along with information about the verse itself.
		/// </summary>
		/// <param name="tokens">The tokens.</param>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="exact">if set to <c>true</c> the provided <paramref name="verseRef"/> must specify a single, exact
		/// verse with particular chapter and verse numbers, but no verse bridge or verse segment (a single letter)
		/// can be specified.</param>
		/// <returns>An enumeration of VerseTokens with one set of tokens that represent the requested verse.</returns>
		public VerseTokens GetVerseTokens(List<UsfmToken> tokens, VerseRef verseRef, bool exact)
		{
			// Get the verse tokens for the single verse reference (this could include multiple tokens because
			// it could signify a verse bridge (or a verse segment?)
			return GetVerseTokensList(tokens, verseRef, verseRef, exact).FirstOrDefault();
		}

		/// <summary>
		/// Get the verses from the USFM tokens that fall within the given range.
		/// </summary>
		/// <param name="tokens">The USFM tokens being parsed.</param>
		/// <param name="verseStart">The starting verse reference.</param>
		/// <param name="verseEnd">The ending verse reference.</param>
		/// <param name="exact">if set to <c>true</c> the provided <paramref name="verseStart"/> and <paramref name="verseEnd"/>
		/// must specify a single, exact verse with particular chapter and verse numbers, but no verse bridge or verse segment
		/// (a single letter) can be specified.</param>
		/// <returns>An enumeration of VerseTokens.</returns>
		public IEnumerable<VerseTokens> GetVerseTokensList(List<UsfmToken> tokens, VerseRef verseStart,
			VerseRef verseEnd, bool exact)
		{
			// check params
			if (tokens == null)
				throw new ArgumentNullException("tokens");
			if (verseStart == null)
				throw new ArgumentNullException("verseStart");
			if (verseEnd == null)
				throw new ArgumentNullException("verseEnd");

			// check that start is before end
			if (verseStart > verseEnd || verseStart.BookNum != verseEnd.BookNum)
				throw new ArgumentException(
					"The start reference must be the same or come before the end reference and be for the same book.");

			// loop to parse each token to figure out the verse locations
			VerseRef curVerse = new VerseRef(verseStart.BookNum, 1, 0, scrText.Versification);
			// Tokens before the first verse marker are grouped under chapter 1 verse 0 of the
			// start book.
			VerseTokens curTokens = new VerseTokens(curVerse.Clone());
			foreach (UsfmToken tok in tokens)
			{
				// figure out the verse markers first (we need to capture the second marker since that's when we store the following
				// tokens)
				if (tok.Type == UsfmTokenType.Verse || (tok.Type == UsfmTokenType.Chapter && (curVerse.Chapter != tok.Data[0] || curVerse.VerseNum != 0)))
				{
					// if we started in range, we need to return our collected tokens before updating the verse ref so we return the right verse
					if (curVerse.InRange(verseStart, verseEnd, exact))
						yield return curTokens;

					// create new tokens for this verse
					if (tok.Type == UsfmTokenType.Verse)
						curVerse.Verse = tok.Data[0];
					else
					{
						curVerse.Chapter = tok.Data[0];
						curVerse.VerseNum = 0;
					}
					curTokens = new VerseTokens(curVerse.Clone());

					// since we're past our end verse, we need to just quit
					if (curVerse.BBBCCCVVV > verseEnd.AllVerses(true).Last().BBBCCCVVV)
						break;
				}

				// add to the current set of tokens
				curTokens.Tokens.Add(tok);
			}

			// handle the last verse (this isn't great because a verse might continue past a chapter division, but it makes the code smaller)
			if (curTokens.Tokens.Count > 0 && curVerse.InRange(verseStart, verseEnd, exact))
				yield return curTokens;
		}

		/// <summary>
		/// Get the USFM source that makes up a verse.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <param name="exact">if set to <c>true</c> the provided <paramref name="verseRef"/> must specify a single, exact
		/// verse with particular chapter and verse numbers, but no verse bridge or verse segment (a single letter)
		/// can be specified.</param>
		/// <returns>A <see cref="VerseUsfm"/> object if the specified verse is found; null otherwise</returns>
		public VerseUsfm GetVerseUsfm(VerseRef verseRef, bool doMapIn, bool exact)
		{
			VerseTokens tokens = GetVerseTokens(verseRef, doMapIn, exact);

			return (tokens == null) ? null : tokens.ToVerseUsfm();
		}

		/// <summary>
		/// Get the USFM that corresponds to the specified verse
		/// </summary>
		/// <param name="verseRef">The VerseRef that identifies the verse of interest</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <param name="exact">if set to <c>true</c> the provided <paramref name="verseRef"/> must specify a single, exact
		/// verse with particular chapter and verse numbers, but no verse bridge or verse segment (a single letter)
		/// can be specified.</param>
		/// <returns>The USFM for the indicated verse (or null of the verse is not found)</returns>
		/// ------------------------------------------------------------------------------------
		public string GetVerseUsfmText(VerseRef verseRef, bool doMapIn, bool exact)
		{
			VerseUsfm verse = GetVerseUsfm(verseRef, doMapIn, exact);

			return (verse != null) ? verse.Usfm : null;
		}

		/// <summary>
		/// Gets the verse usfm.
		/// </summary>
		/// <param name="usfm">The usfm.</param>
		/// <param name="bookNum">The book num.</param>
		/// <returns>Verse usfm for the given books's usfm</returns>
		public IEnumerable<VerseUsfm> VerseUsfm(string usfm, int bookNum)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, bookNum, usfm);
			return VerseUsfm(tokens, bookNum);
		}

		/// <summary>
		/// Gets the verse usfm.
		/// </summary>
		/// <param name="usfm">The source usfm.</param>
		/// <param name="startRef">Starting reference for the range.</param>
		/// <param name="endRef">Ending reference for the range.</param>
		/// <returns>VerseUsfm for those verses within the given range.</returns>
		public IEnumerable<VerseUsfm> VerseUsfm(string usfm, VerseRef startRef, VerseRef endRef)
		{
			// check params
			if (startRef == null)
				throw new ArgumentNullException("startRef");
			else if (endRef == null)
				endRef = new VerseRef(startRef.BookNum, startRef.ChapterNum, int.MaxValue, startRef.Versification);	// look until you run out the end of the chapter
			else if (startRef > endRef || startRef.Book != endRef.Book)
				throw new ArgumentException("The start reference must be the same or come before the end reference and be for the same book.");

			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, startRef.BookNum, usfm);
			foreach (VerseUsfm verse in VerseUsfm(tokens, startRef.BookNum))
			{
				// skip until we find the first one we need
				if (verse.VerseRef >= startRef && verse.VerseRef <= endRef)
					yield return verse;
				// Verses come in book order, so once one lies past the end nothing later can be in
				// range.
				if (verse.VerseRef > endRef)
					yield break;
			}
		}

		/// <summary>
		/// Gets all the verse usfm for this verse reference.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="singleChapter">if set to <c>true</c> considers only text from a single chapter.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <returns></returns>
		public IEnumerable<VerseUsfm> VerseUsfm(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			List<UsfmToken> tokens = GetUsfmTokens(vref, singleChapter, doMapIn);
			return VerseUsfm(tokens, vref.BookNum);
		}

		public IEnumerable<VerseUsfm> VerseUsfmAfter(VerseRef startVerseRef)
		{
			// start looking into the start book for the verses after the start verse ref
			foreach (VerseUsfm verseRange in VerseUsfm(startVerseRef, false, true))
			{
				// we are looking for verses whose first verse is past the end of our starting reference
				if (verseRange.VerseRef > startVerseRef)
					yield return verseRange;
			}

			// then continue with the verses of the successive books
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers)
			{
				// we've gone past our starting book, so return the verses of this book
				if (bookNum > startVerseRef.BookNum)
				{
					// Later books are read whole from verse 0 in the order of the selected book
					// numbers, and only books after the start book are included.
					foreach (VerseUsfm verseRange in VerseUsfm(new VerseRef(bookNum, 0, 0, scrText.Versification), false, true))
						yield return verseRange;
				}
			}
		}

		public IEnumerable<VerseUsfm> VerseUsfmBefore(VerseRef startVerseRef)
		{
			// start looking backwards into the start book for the verses before the start verse ref
			List<UsfmToken> tokens = GetUsfmTokens(startVerseRef, false, true);
			// The start book's verses are fully built and then reversed, so the nearest preceding
			// verse comes first.
			foreach (VerseUsfm verseRange in VerseUsfm(tokens, startVerseRef.BookNum).Reverse())
			{
				// we are looking for verses that come before our starting reference
				if (verseRange.VerseRef < startVerseRef)
					yield return verseRange;
			}

			// then continue backwards with the verses of the preceding books
			foreach (int bookNum in scrText.BooksPresentSet.SelectedBookNumbers.Reverse())
			{
				// we've gone past our starting book, so return the verses of this book from its end backwards
				if (bookNum < startVerseRef.BookNum)
				{
					tokens = GetUsfmTokens(new VerseRef(bookNum, 0, 0, scrText.Versification), false, true);
					foreach (VerseUsfm verseRange in VerseUsfm(tokens, bookNum).Reverse())
						yield return verseRange;
				}
			}
		}

		private IEnumerable<VerseUsfm> VerseUsfm(List<UsfmToken> tokens, int bookNum)
		{
			StringBuilder sb = new StringBuilder(1000);
			VerseRef currentRef = new VerseRef(bookNum, 1, 0, scrText.Versification);
			ScrParserState state = new ScrParserState(scrText, currentRef.Clone());
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				if (!Equals(state.VerseRef, currentRef))
				{
					// return the previous verse info
					string text = sb.ToString();
					// A group holding only whitespace is dropped, but the last group below is
					// returned whenever it has any characters.
					if (text.Trim().Length > 0)
						yield return new VerseUsfm(currentRef, text);

					currentRef = state.VerseRef.Clone();
					sb.Length = 0;
				}
				// The token that changed the verse is appended after the flush, so each verse's
				// USFM begins with its own marker.
				sb.Append(tokens[i].ToUsfm());
			}
			if (sb.Length > 0)
			{
				string text = sb.ToString();
				yield return new VerseUsfm(currentRef, text);
			}
		}

		public IEnumerable<VerseText> VerseText(int bookNum, int chapterNum, bool doMapIn)
		{
			// A chapter of 0 or less reads from chapter 1, and only a chapter of exactly 0 means
			// the whole book; a negative chapter reads chapter 1 alone.
			return VerseText(new VerseRef(bookNum, chapterNum <= 0 ? 1 : chapterNum, 0, scrText.Versification),
				chapterNum != 0, doMapIn); // 0 means "return me the whole book, please, thank you very much."
		}

		/// <summary>
		/// Gets the verses's text for the given VerseRef.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="singleChapter">if set to <c>true</c> considers only text from a single chapter.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <returns></returns>
		public IEnumerable<VerseText> VerseText(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			List<UsfmToken> tokens = GetUsfmTokens(vref, singleChapter, doMapIn);
			return VerseText(tokens, vref.BookNum);
		}

		[Obsolete]
		public IEnumerable<VerseText> VerseTextOld(string usfm, int bookNum)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, bookNum, usfm);
			return VerseTextOld(tokens, bookNum);
		}

		/// <summary>
		/// Gets the verses's text.
		/// </summary>
		/// <param name="usfm">The usfm.</param>
		/// <param name="bookNum">The book num.</param>
		/// <returns>Gets all the verse text for this book</returns>
		public IEnumerable<VerseText> VerseText(string usfm, int bookNum)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, bookNum, usfm);
			return VerseText(tokens, bookNum);
		}

		private IEnumerable<VerseText> VerseText(List<UsfmToken> tokens, int bookNum)
		{
			StringBuilder sb = new StringBuilder(1000);
			VerseRef currentRef = new VerseRef(bookNum, 1, 0, scrText.Versification);
			UsfmParserState state = new UsfmParserState(scrText.ScrStylesheet(bookNum), currentRef.Clone());
			UsfmParser usfmParser = new UsfmParser(scrText.ScrStylesheet(bookNum), tokens, state, null);
			while (usfmParser.ProcessToken())
			{
				if (!Equals(state.VerseRef, currentRef))
				{
					// return the previous verse info
					string text = UsfmToken.RegularizeSpaces(sb.ToString()).TrimStart(new char[] {});
					text = StripNonTextMarks(text);

					if (text.Trim().Length > 0)
						yield return new VerseText(currentRef, text);

					currentRef = state.VerseRef.Clone();
					sb.Length = 0;
				}
				// Only plain text tokens in verse text are kept; text marked as special by the
				// parser state is left out.
				if (state.IsVerseText && !state.IsSpecialText && usfmParser.Token.Type == UsfmTokenType.Text)
					sb.Append(usfmParser.Token.Text);
			}
			if (sb.Length > 0)
			{
				string text = UsfmToken.RegularizeSpaces(sb.ToString());
				text = StripNonTextMarks(text);
				yield return new VerseText(currentRef, text);
			}
		}

		private IEnumerable<VerseText> VerseTextOld(List<UsfmToken> tokens, int bookNum)
		{
			StringBuilder sb = new StringBuilder(1000);
			VerseRef currentRef = new VerseRef(bookNum, 1, 0, scrText.Versification);
			ScrParserState state = new ScrParserState(scrText, currentRef.Clone());
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				if (!Equals(state.VerseRef, currentRef))
				{
					// return the previous verse info
					string text = UsfmToken.RegularizeSpaces(sb.ToString()).TrimStart(new char[] { });
					text = StripNonTextMarks(text);

					if (text.Trim().Length > 0)
						yield return new VerseText(currentRef, text);

					currentRef = state.VerseRef.Clone();
					sb.Length = 0;
				}
				if (state.IsVerseText && !state.IsSpecialText && tokens[i].Type == UsfmTokenType.Text)
					sb.Append(tokens[i].Text);
			}
			if (sb.Length > 0)
			{
				string text = UsfmToken.RegularizeSpaces(sb.ToString());
				text = StripNonTextMarks(text);
				yield return new VerseText(currentRef, text);
			}
		}

		/// <summary>
		/// Get the Usfm tokens from a text for the given verse reference options.
		/// </summary>
		/// <param name="vref">The verse reference.</param>
		/// <param name="singleChapter">True to only use this chapter.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <returns>Usfm tokens for the given options</returns>
		public List<UsfmToken> GetUsfmTokens(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			List<UsfmToken> tokens;
			string key = GetCacheKey(vref.BookNum, vref.ChapterNum, singleChapter, doMapIn);
			Dictionary<string, List<UsfmToken>> bookTokens;
			// Tokens are cached per book, then per key from GetCacheKey. The cached list itself is
			// returned, so a caller that changes it changes what later callers receive.
			tokenCache.TryGetValue(vref.BookNum, out bookTokens);
			if (bookTokens != null && bookTokens.TryGetValue(key, out tokens))
				return tokens;
			// When the joined text for the book is null, an empty list is cached, so later calls
			// for the same key return empty without asking again.
			ScrText text = scrText.GetJoinedText(vref.Book);

			if (text != null)
			{
				string usfm = text.GetText(vref, singleChapter, doMapIn);
				tokens = UsfmToken.Tokenize(text, vref.BookNum, usfm);
			}
			else
				tokens = new List<UsfmToken>();

			// store them before returning them
			if (bookTokens == null)
				bookTokens = new Dictionary<string, List<UsfmToken>>();
			bookTokens[key] = tokens;
			tokenCache[vref.BookNum] = bookTokens;

			return tokens;
		}
		/// <summary>
		/// Gets the verses's text tokens.
		/// </summary>
		/// <param name="bookNum">The book num.</param>
		/// <param name="chapterNum">The chapter num.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <returns>Gets all the verse text for this book</returns>
		public List<SynozoTextToken> GetTextTokens(int bookNum, int chapterNum, bool doMapIn)
		{
			return GetTextTokens(new VerseRef(bookNum, chapterNum, 0, scrText.Versification),
				chapterNum != 0, doMapIn);
		}

		/// <summary>
		/// Gets the verse's text tokens.
		/// </summary>
		/// <returns>Gets all the verse text for this book</returns>
		public List<SynozoTextToken> GetTextTokens(VerseRef vref, bool singleChapter, bool doMapIn)
		{
			List<UsfmToken> tokens = GetUsfmTokens(vref, singleChapter, doMapIn);
			// Parsing always starts at chapter 1 verse 0 of the book, whatever chapter was asked
			// for, and the state then follows the chapter and verse markers.
			return GetTextTokens(new VerseRef(vref.Book, "1", "0", vref.Versification), tokens);
		}

		/// <summary>
		/// Gets the verse's text tokens.
		/// </summary>
		/// <returns>Gets all the verse text for this book</returns>
		public List<SynozoTextToken> GetTextTokens(VerseRef vref, List<UsfmToken> tokens)
		{
			var ret = new List<SynozoTextToken>();

			// Setup track variables
			bool isStartOfParagraph = false;
			bool isStartOfNoteParagraph = false;
			// Create a parser state for the given reference
			ScrParserState state = new ScrParserState(scrText, vref);
			for (int i = 0; i < tokens.Count; i++)
			{
				// Update the state for this token (e.g. the sentence, chapter and verse numbers)
				state.UpdateState(tokens, i);

				// Mark when out of note text.
				if (state.NoteTag == null)
					isStartOfNoteParagraph = false;

				// Determine some paragraph starts
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Unknown:
						if (state.ParaStart)
						{
							isStartOfParagraph = true;
							isStartOfNoteParagraph = false;
						}
						break;
					case UsfmTokenType.Character:
						break;
					case UsfmTokenType.Note:
						isStartOfNoteParagraph = true;
						break;
					case UsfmTokenType.End:
						break;
				}
				// Create appropriate synozo tokens based on the type of token specified
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Book:
						break;
					case UsfmTokenType.Chapter:
						ret.Add(new SynozoTextToken(tokens[i].Data[0], state.VerseRef, state.VerseOffset, state.ParaTag, state.NoteTag, state.CharTag, TextType.ChapterNumber, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
						break;
					case UsfmTokenType.Verse:
						ret.Add(new SynozoTextToken(tokens[i].Data[0], state.VerseRef, state.VerseOffset, state.ParaTag, state.NoteTag, state.CharTag, TextType.VerseNumber, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
						break;
					case UsfmTokenType.Text:
						if (state.IsPublishable)
						{
							// A link text holds two parts separated by '|'; only the second part
							// is kept, and its offset skips the first part and the separator. For
							// "a|b" the token is "b " at offset 2.
							if (state.CharTag != null && state.CharTag.Marker == "link" && tokens[i].Text.Split('|').Length == 2)
								ret.Add(new SynozoTextToken(tokens[i].Text.Split('|')[1] + " ", state.VerseRef, state.VerseOffset + tokens[i].Text.Split('|')[0].Length + 1, state.ParaTag, state.NoteTag, state.CharTag, TextType.Other, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
							else if (state.CharTag != null && state.CharTag.Marker == "fig" && tokens[i].Text.Split('|').Length == 7)
							{
								string[] figAtrributes = tokens[i].Text.Split('|');
								int newOffset = state.VerseOffset;
								// A figure text with seven '|'-separated parts yields the caption
								// (index 5) tagged "en_US" and the copyright and reference parts
								// (index 4 and 6); each offset adds the part length plus one for
								// its separator.
								for (int j = 0; j < 7; j++)
								{
									if (j == 4 || j == 6)
										ret.Add(new SynozoTextToken(figAtrributes[j] + " ", state.VerseRef, newOffset, state.ParaTag, state.NoteTag, state.CharTag, TextType.Other, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
									else if (j == 5) //caption
									{
										//Assumption: caption is not localizable so enUS
										var t = new SynozoTextToken(
											figAtrributes[j] + " ",
											state.VerseRef,
											newOffset,
											state.ParaTag,
											state.NoteTag,
											state.CharTag,
											TextType.Other,
											isStartOfParagraph,
											isStartOfNoteParagraph,
											state.CellStart,
											"en_US" // caption attribute
											);

										ret.Add(t);
									}
									newOffset += figAtrributes[j].Length + 1;
								}
							}
							else
							{
								TextType textType;
								if (state.NoteTag != null)
									textType = TextType.Note;
								else if (state.IsVerseText)
									textType = TextType.Verse;
								else
									textType = TextType.Other;
								ret.Add(new SynozoTextToken(tokens[i].Text, state.VerseRef, state.VerseOffset,
									state.ParaTag, state.NoteTag, state.CharTag, textType, isStartOfParagraph,
									isStartOfNoteParagraph,
									state.CellStart));
							}
							// Once a publishable text token is emitted, the paragraph and note
							// start flags have been carried by it and are cleared.
							isStartOfNoteParagraph = false;
							isStartOfParagraph = false;
						}
						break;
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Character:
					case UsfmTokenType.Note:
					case UsfmTokenType.End:
						break;
				}

				//  If we have some text that is not to be published or not a text portion
				// but we had the need to retain the starting paragraph or note string if any 
				// at the very next token.

				if (state.IsPublishable)
				{
					// When a paragraph start is not followed by text, an empty verse token is
					// added just after this token's USFM so the paragraph start is still recorded.
					if (isStartOfParagraph && i < tokens.Count - 1 && tokens[i + 1].Type != UsfmTokenType.Text
						&& state.IsVerseText)
					{
						ret.Add(new SynozoTextToken("", state.VerseRef, state.VerseOffset + tokens[i].ToUsfm().Length, state.ParaTag, state.NoteTag, state.CharTag, TextType.Verse, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
						isStartOfParagraph = false;
					}

					// An empty note token does the same for a note start that is not followed by
					// text.
					if (isStartOfNoteParagraph && i < tokens.Count - 1 && tokens[i + 1].Type != UsfmTokenType.Text)
					{
						// The last token was retained along with  paragraph marker information 
						// So not needed now.
						ret.Add(new SynozoTextToken("", state.VerseRef, state.VerseOffset + tokens[i].ToUsfm().Length, state.ParaTag, state.NoteTag, state.CharTag, TextType.Note, isStartOfParagraph, isStartOfNoteParagraph, state.CellStart));
						isStartOfNoteParagraph = false;
					}
				}
			}

			// Add the information about the previous/next tokens (this permits downstream code to do a bidirectional walk)
			for (int i = 0; i < ret.Count; i++)
			{
				// Links every token to its neighbours; the first has no previous token and the
				// last no next token.
				ret[i].PrevToken = (i > 0) ? ret[i - 1] : null;
				ret[i].NextToken = (i < ret.Count - 1) ? ret[i + 1] : null;
			}


			return ret;
		}

		/// <summary>
		/// Gets the verse's text.  It performs no error checking, mapping, etc., so it's not good for general
		/// use, but it is much faster than the other methods.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <returns>The text (or String.Empty if the text is not for a valid Scripture reference).</returns>
		public string GetVerseTextSafe(VerseRef verseRef)
		{
			try
			{
				return GetVerseText(verseRef);
			}
			catch (Exception e)
			{
				// Errors are returned as visible text of the form "*** reference: message ***"
				// instead of being thrown, so callers always get a string.
				return "*** " + verseRef + ": " + e.Message + " ***";
			}
		}

		/// <summary>
		/// Gets the verse's text.  It performs no error checking, mapping, etc., so it's not good for general
		/// use, but it is much faster than the other methods.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <returns></returns>
		/// -----------------------------------------------------------------------------------
		public string GetVerseText(VerseRef verseRef)
		{
			int bookNum = verseRef.BookNum;
			Dictionary<string, string> bookText;
			string key = GetVerseTextCacheKey(verseRef);
			// Builds and caches the whole book's verse text on first use. A book that is not
			// present is cached as null, so the lookup below yields an empty string.
			if (!bookCache.TryGetValue(bookNum, out bookText))
				bookCache[bookNum] = bookText = CacheBookText(bookNum);
			string verseText;
			if (bookText == null || !bookText.TryGetValue(key, out verseText))
				verseText = String.Empty;
			// A bridge or multi-verse reference with no stored entry of its own is rebuilt by
			// joining the text of each single verse it covers, in order.
			if (bookText != null && String.IsNullOrEmpty(verseText) && verseRef.HasMultiple)
			{
				StringBuilder sb = new StringBuilder();
				foreach (VerseRef vref in verseRef.AllVerses(false))
				{
					key = GetVerseTextCacheKey(vref);
					if (bookText.TryGetValue(key, out verseText))
						sb.Append(verseText);
				}
				verseText = sb.ToString();
			}
			return verseText;
		}

		/// <summary>
		/// Gets a value indicating whether a verse ref is valid in this scripture text.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <returns></returns>
		/// -----------------------------------------------------------------------------------
		public bool VerseExists(VerseRef verseRef)
		{
			int bookNum = verseRef.BookNum;
			Dictionary<string, string> bookText;
			string key = GetVerseTextCacheKey(verseRef);
			if (!bookCache.TryGetValue(bookNum, out bookText))
				bookCache[bookNum] = bookText = CacheBookText(bookNum);

			// True only when a key for this exact reference was cached, which happens only for
			// references met while walking the book or covered by a cached bridge.
			return bookText != null && bookText.ContainsKey(key);
		}

		/// <summary>
		/// Extract a verse in a range from a string containing USFM.
		/// Must be overlapping verses.
		/// Is not smart enough to notice when a chapter is missing but the verse may
		/// then be the same. -1|-1 is not considered in range of 1|0;
		/// </summary>
		/// <param name="usfm">Actual usfm text</param>
		/// <param name="usfmVerse">Verse reference for the given USFM</param>
		/// <param name="findVerse">Verse reference to find usfm within for.</param>
		/// <returns>USFM consisting entirely in the given verse.</returns>
		public string ExtractVerseUsfm(string usfm, VerseRef usfmVerse, VerseRef findVerse)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, usfmVerse.BookNum, usfm);

			return ExtractVerseUsfm(usfmVerse, findVerse, tokens);
		}

		/// <summary>
		/// Extract a verse in a range from a string containing USFM.
		/// Must be overlapping verses.
		/// Is not smart enough to notice when a chapter is missing but the verse may
		/// then be the same. -1|-1 is not considered in range of 1|0;
		/// </summary>
		/// <param name="tokens">USFM tokens from the usfm that is to be extracted</param>
		/// <param name="usfmVerse">Verse reference for the given USFM</param>
		/// <param name="findVerse">Verse reference to find usfm within for.</param>
		/// <returns>USFM consisting entirely in the given verse.</returns>
		private string ExtractVerseUsfm(VerseRef usfmVerse, VerseRef findVerse, List<UsfmToken> tokens)
		{
			ScrParserState state = new ScrParserState(scrText, usfmVerse);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				// Keeps every token whose current verse overlaps the wanted one, so a bridge such
				// as "3-4" is kept when asking for verse 4.
				if (VerseRef.AreOverlappingVersesRanges(state.VerseRef, findVerse))
					sb.Append(tokens[i].ToUsfm());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Extract a verse in a range from a string containing USFM.
		/// Must be overlapping verses.
		/// Is not smart enough to notice when a chapter is missing but the verse may
		/// then be the same. -1|-1 is not considered in range of 1|0;
		/// </summary>
		/// <param name="usfm">Actual usfm text</param>
		/// <param name="usfmVerse">Verse reference for the given USFM</param>
		/// <param name="startVerse"></param>
		/// <param name="endVerse"></param>
		/// <returns>USFM consisting entirely in the given verse.</returns>
		public string ExtractVerseRangeUsfm(string usfm, VerseRef usfmVerse, VerseRef startVerse, VerseRef endVerse)
		{
			List<UsfmToken> tokens = UsfmToken.Tokenize(scrText, usfmVerse.BookNum, usfm);
			ScrParserState state = new ScrParserState(scrText, usfmVerse);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				// Tokens are kept by comparing their current verse with both ends, so the marker
				// that starts the first verse inside the range is included.
				if (state.VerseRef >= startVerse && state.VerseRef <= endVerse)
					sb.Append(tokens[i].ToUsfm());
			}
			return sb.ToString();
		}

		#endregion

		#region Public properties and functions
		/// <summary>
		/// Gets the <see cref="ScrText"/> object that this class is parsing data from.
		/// </summary>
		/// <value>The <see cref="ScrText"/> object that this class is parsing data from..</value>
		public ScrText ScrText
		{
			get { return scrText; }
		}

		#region Static methods

		/// <summary>
		/// provides a list of vernacular scrip selections from passed tokens
		/// </summary>
		/// <param name="tokens"></param>
		/// <param name="state"></param>
		/// <returns>
		/// enumerable of IScriptSelection
		/// </returns>
		public static IEnumerable<ScriptureSelection> GetPublishableVernacularRanges(List<UsfmToken> tokens, ScrParserState state)
		{
			string[] figAttributes;
			string captionString;
			string figAttributesString;
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);

				if (tokens[i].Type == UsfmTokenType.Text && state.IsPublishableVernacular)
				{
					yield return new ScriptureSelection(state.VerseRef, tokens[i].Text, state.VerseOffset);
				}
				else if (tokens[i].Marker == "fig" && i < tokens.Count - 2 && tokens[i + 1].Text != null
					&& tokens[i + 1].Text.Split('|').Length == 7
					&& tokens[i + 2].Type == UsfmTokenType.End && tokens[i + 2].Marker == tokens[i].EndMarker)
				{
					// enumerable of IScriptSelection for figures
					//\fig |link=""EPH\ 1\:\ 1\ right.tif"" location=""EPH\ 1\:\ 1"" copy=""fig\ copyright\ null""size=""col""
					//ref=""EPH\ 1\:1\-2"" photo=""demo"" description=""\fig"")\fig*
					figAttributes = tokens[i + 1].Text.Split('|');
					captionString = figAttributes[5];

					figAttributesString = tokens[i].ToUsfm() + figAttributes[0] + "|" + figAttributes[1] + "|" + figAttributes[2] +
						"|" + figAttributes[3] + "|" + figAttributes[4] + "|";
					yield return new ScriptureSelection(state.VerseRef, captionString, state.VerseOffset + figAttributesString.Length);
				}
			}
		}
		#endregion
		#endregion

		#region Private methods
		internal void ClearCacheForBook(int bookNum)
		{
			bookCache.Remove(bookNum);
			tokenCache.Remove(bookNum);
		}

		private void ChangeListener(WriteLock writeLock, WriteScope writeScope)
		{
			// See if any of the scopes overlap with our scripture text's project
			if (writeScope.Overlaps(WriteScope.ProjectText(scrText.Name)))
			{
				// we can give more fine-grained control here if we need it
				string bookName = writeScope.BookName;
				if (string.IsNullOrEmpty(bookName))
				{
					bookCache.Clear();
					tokenCache.Clear();
				}
				else
				{
					ClearCacheForBook(Canon.BookIdToNumber(bookName));
				}
			}
		}

		private Dictionary<string, string> CacheBookText(int bookNum)
		{
			// Returns null for a book not in the project; callers store that null in bookCache, so
			// later lookups on that book report no text without rebuilding.
			if (!scrText.BooksPresentSet.IsSelected(bookNum))
				return null;
			VerseRef currentRef = new VerseRef(bookNum, 1, 0, scrText.Versification);
			// Whole book with mapping on, read through the project's parser, so this shares the
			// token cache entry with other whole-book requests.
			List<UsfmToken> tokens = scrText.Parser.GetUsfmTokens(currentRef, false, true);
			ScrParserState state = new ScrParserState(scrText, currentRef);
			VerseRef verseStart = currentRef.Clone();
			StringBuilder sb = new StringBuilder();
			Dictionary<string, string> bookText = new Dictionary<string, string>();
			for (int i = 0; i < tokens.Count; i++)
			{
				state.UpdateState(tokens, i);
				// A change in verse reference ends the previous verse. Its text is flushed even
				// when empty, so every verse seen gets a key, and VerseExists relies on that.
				if (!state.VerseRef.Equals(verseStart))
				{
					// Store the previous verse info
					string text = sb.ToString();
					CacheVerseText(bookText, verseStart, text);
					sb.Length = 0;
					verseStart = state.VerseRef.Clone();
				}

				if (tokens[i].Type == UsfmTokenType.Text && state.IsVerseText)
					sb.Append(tokens[i].Text);
			}
			// Store the last verse
			CacheVerseText(bookText, verseStart, sb.ToString());
			return bookText;
		}

		private static void CacheVerseText(Dictionary<string, string> bookText, VerseRef verseRef, string verseText)
		{
			string curtext;
			string key = GetVerseTextCacheKey(verseRef);
			// Prepend existing text because we don't get it in sequence, e.g. footnotes behind verse
			// text may come after the verse itself.
			bookText.TryGetValue(key, out curtext);
			string text = StripNonTextMarks(UsfmToken.RegularizeSpaces(verseText));
			// Text for a verse may arrive in more than one run, for example when verse text
			// resumes after a footnote, so a later run is appended to what is already stored for
			// that key rather than replacing it.
			bookText[key] = text = curtext == null ? text : curtext + text;
			// Store multiple verse references for both verses
			if (verseRef.HasMultiple)
			{
				// Each verse inside a bridge gets the combined text, so a lookup of verse 4 finds
				// the text of "3-4". These keys are overwritten rather than appended.
				foreach (VerseRef vref in verseRef.AllVerses())
				{
					key = GetVerseTextCacheKey(vref);
					bookText[key] = text;
				}
			}
		}

		private static string StripNonTextMarks(string str)
		{
			// Any "//" with the spaces around it becomes one space, and every '~' becomes a space,
			// e.g. "word // next~one" gives "word next one".
			return nonTextMarksRegex.Replace(str, " ").Replace('~', ' ');
		}

		/// <summary>
		/// Gets the cache key.
		/// </summary>
		/// <param name="bookNum">The book num.</param>
		/// <param name="chapterNum">The chapter num.</param>
		/// <param name="singleChapter">if set to <c>true</c> considers only text from a single chapter.</param>
		/// <param name="doMapIn">if set to <c>true</c> mapping will be applied to the source usfm.</param>
		/// <returns></returns>
		private static string GetCacheKey(int bookNum, int chapterNum, bool singleChapter, bool doMapIn)
		{
			return singleChapter
				? bookNum + "/" + chapterNum + "/" + doMapIn
				: bookNum + "/" + doMapIn;
		}

		/// <summary>
		/// Gets the cache key.
		/// </summary>
		/// <param name="verseRef">The verse reference.</param>
		/// <returns></returns>
		private static string GetVerseTextCacheKey(VerseRef verseRef)
		{
			// Keys by book, chapter and the verse string, e.g. "40/5/3" or "40/5/3-4" for a
			// bridge. A bridge entry is stored under its own key and under each single verse it
			// covers.
			return verseRef.BookNum + "/" + verseRef.ChapterNum + "/" + verseRef.Verse;
		}
		#endregion
	}
	#endregion
}
