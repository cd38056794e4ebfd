using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Synozo
{
	/// <summary>
	/// Walks a list of USFM tokens one at a time, keeping a UsfmParserState (verse and open
	/// elements) and reporting the structure to a UsfmParserSink: start and end of book,
	/// sidebar, paragraph, table, row, cell, note and character style, chapters, verses,
	/// figures, links and text. Open elements stay open when the tokens run out, so the state
	/// can go on with the next list; CloseAll ends them.
	/// </summary>
	public class UsfmParser
	{
		private static readonly Regex cellMarker = new Regex(@"^t[hc][rc]?\d*$");

		private readonly ScrStylesheet scrStylesheet;
		private readonly List<UsfmToken> tokens;
		private readonly UsfmParserState state;
		private readonly UsfmParserSink sink;
		private int index = -1;
		/// <summary>
		/// Tokens up to this index belong to the marker before them (see UsfmParserState).
		/// </summary>
		private int specialUntil = -1;

		public UsfmParser(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, VerseRef verseRef, UsfmParserSink sink)
			: this(scrStylesheet, tokens, new UsfmParserState(scrStylesheet, verseRef), sink)
		{
		}

		public UsfmParser(ScrStylesheet scrStylesheet, List<UsfmToken> tokens, UsfmParserState state, UsfmParserSink sink)
		{
			this.scrStylesheet = scrStylesheet;
			this.tokens = tokens;
			this.state = state;
			this.sink = sink ?? new UsfmParserSink();
		}

		public UsfmParserState State
		{
			get { return state; }
		}

		/// <summary>
		/// Index of the token handled last, -1 before the first.
		/// </summary>
		public int Index
		{
			get { return index; }
		}

		/// <summary>
		/// The token handled last, or null before the first.
		/// </summary>
		public UsfmToken Token
		{
			get { return index >= 0 && index < tokens.Count ? tokens[index] : null; }
		}

		public void ProcessTokens()
		{
			while (ProcessToken())
			{
			}
		}

		/// <summary>
		/// Handles the next token. Returns false, doing nothing, when there is none.
		/// </summary>
		public bool ProcessToken()
		{
			if (index + 1 >= tokens.Count)
				return false;
			index++;
			UsfmToken token = tokens[index];

			if (index <= specialUntil)
			{
				state.SpecialToken = true;
				ProcessSpecialToken(token);
				return true;
			}
			state.SpecialToken = false;

			if (token.Type != UsfmTokenType.Text)
				sink.GotMarker(state, token.Marker);

			switch (token.Type)
			{
				case UsfmTokenType.Book:
					CloseAll();
					Push(UsfmElementTypes.Book, token.Marker);
					sink.StartBook(state, token.Marker, Data(token));
					break;

				case UsfmTokenType.Chapter:
					ProcessChapter(token);
					break;

				case UsfmTokenType.Verse:
					ProcessVerse(token);
					break;

				case UsfmTokenType.Paragraph:
					ProcessParagraph(token);
					break;

				case UsfmTokenType.Character:
					ProcessCharacter(token);
					break;

				case UsfmTokenType.Note:
					ProcessNote(token);
					break;

				case UsfmTokenType.End:
					ProcessEnd(token);
					break;

				case UsfmTokenType.Unknown:
					// an unknown marker outside notes with no end marker after it starts a paragraph
					if (state.NoteTag == null && !IsCharClosed(index))
					{
						CloseBlock();
						Push(UsfmElementTypes.Para, token.Marker);
						sink.StartPara(state, token.Marker, true);
					}
					else
					{
						string marker = token.Marker.TrimStart('+');
						if (!token.Marker.StartsWith("+"))
							CloseCharStyles();
						bool closed = IsCharClosed(index);
						Push(UsfmElementTypes.Char, marker);
						sink.StartChar(state, marker, closed, true);
					}
					break;

				case UsfmTokenType.Text:
					ProcessText(token.Text);
					break;
			}
			return true;
		}

		/// <summary>
		/// Ends every open element, innermost first.
		/// </summary>
		public void CloseAll()
		{
			while (state.Stack.Count > 0)
				Pop();
		}

		#region Token kinds
		private void ProcessChapter(UsfmToken token)
		{
			CloseAll();
			string altNumber = null;
			string pubNumber = null;
			int i = index + 1;
			int last = index;
			SkipSpaces(ref i);
			if (IsCharSpan(i, "ca"))
			{
				altNumber = tokens[i + 1].Text.Trim();
				last = i + 2;
				i += 3;
				SkipSpaces(ref i);
			}
			if (i + 1 < tokens.Count && tokens[i].Type == UsfmTokenType.Paragraph && tokens[i].Marker == "cp" &&
				tokens[i + 1].Type == UsfmTokenType.Text)
			{
				pubNumber = tokens[i + 1].Text.Trim();
				last = i + 1;
			}
			specialUntil = last;

			// a new reference, so that those handed out before keep theirs
			string number = Data(token);
			VerseRef verseRef = state.VerseRef.Clone();
			verseRef.Chapter = number;
			verseRef.VerseNum = 0;
			state.VerseRef = verseRef;
			sink.Chapter(state, number, token.Marker, altNumber, pubNumber);
		}

		private void ProcessVerse(UsfmToken token)
		{
			// a verse ends the character styles and an unclosed note before it
			CloseCharStylesAndNote();

			string altNumber = null;
			string pubNumber = null;
			int i = index + 1;
			int last = index;
			if (IsCharSpan(i, "va"))
			{
				altNumber = tokens[i + 1].Text.Trim();
				last = i + 2;
				i += 3;
			}
			if (IsCharSpan(i, "vp"))
			{
				pubNumber = tokens[i + 1].Text.Trim();
				last = i + 2;
			}
			specialUntil = last;

			string number = Data(token);
			VerseRef verseRef = state.VerseRef.Clone();
			verseRef.Verse = number;
			state.VerseRef = verseRef;
			sink.Verse(state, number, token.Marker, altNumber, pubNumber);
		}

		private void ProcessParagraph(UsfmToken token)
		{
			string marker = token.Marker;
			if (marker == "tr")
			{
				while (state.Stack.Count > 0 && (Top.Type == UsfmElementTypes.Char || Top.Type == UsfmElementTypes.Note ||
					Top.Type == UsfmElementTypes.Cell || Top.Type == UsfmElementTypes.Row))
					Pop();
				if (state.Stack.Count == 0 || Top.Type != UsfmElementTypes.Table)
				{
					CloseBlock();
					Push(UsfmElementTypes.Table, marker);
					sink.StartTable(state);
				}
				Push(UsfmElementTypes.Row, marker);
				sink.StartRow(state, marker);
			}
			else if (marker == "esb")
			{
				CloseAll();
				string category = ReadCategory();
				Push(UsfmElementTypes.Sidebar, marker);
				sink.StartSidebar(state, marker, category, IsSidebarClosed(index));
			}
			else if (marker == "esbe" && state.Stack.Any(e => e.Type == UsfmElementTypes.Sidebar))
			{
				while (Top.Type != UsfmElementTypes.Sidebar)
					Pop();
				Pop();
			}
			else
			{
				CloseBlock();
				Push(UsfmElementTypes.Para, marker);
				sink.StartPara(state, marker, false);
			}
		}

		private void ProcessCharacter(UsfmToken token)
		{
			string marker = token.Marker.TrimStart('+');
			if (cellMarker.IsMatch(marker) && state.Stack.Any(e => e.Type == UsfmElementTypes.Row))
			{
				while (Top.Type != UsfmElementTypes.Row)
					Pop();
				Push(UsfmElementTypes.Cell, marker);
				string align = marker.StartsWith("thr") || marker.StartsWith("tcr") ? "end" :
					marker.StartsWith("thc") || marker.StartsWith("tcc") ? "center" : "start";
				sink.StartCell(state, marker, align);
				return;
			}

			if (!token.Marker.StartsWith("+"))
				CloseCharStyles();

			// a figure or link whose fields are followed by its own end marker
			bool whole = index + 2 < tokens.Count && tokens[index + 1].Type == UsfmTokenType.Text &&
				tokens[index + 1].Text != null && tokens[index + 2].Type == UsfmTokenType.End &&
				tokens[index + 2].Marker == token.EndMarker;
			ScrTag tag = scrStylesheet.GetTag(marker);
			if (whole && marker == "fig" && tokens[index + 1].Text.Split('|').Length == 7)
			{
				string[] parts = tokens[index + 1].Text.Split('|');
				Push(UsfmElementTypes.Char, marker);
				specialUntil = index + 2;
				sink.Figure(state, marker, parts[0], parts[1], parts[2], parts[3], parts[4], parts[5], parts[6]);
				return;
			}
			if (whole && tag != null && tag.Name.EndsWith("- link") && tokens[index + 1].Text.Contains("|"))
			{
				string text = tokens[index + 1].Text;
				int bar = text.IndexOf('|');
				Push(UsfmElementTypes.Char, marker);
				specialUntil = index + 2;
				sink.Link(state, marker, text.Substring(0, bar), text.Substring(bar + 1));
				return;
			}

			bool closed = IsCharClosed(index);
			Push(UsfmElementTypes.Char, marker);
			sink.StartChar(state, marker, closed, false);
		}

		private void ProcessNote(UsfmToken token)
		{
			CloseCharStylesAndNote();
			string category = ReadCategory();
			bool closed = IsNoteClosed(index);
			Push(UsfmElementTypes.Note, token.Marker);
			sink.StartNote(state, token.Marker, Data(token), category, closed);
		}

		private void ProcessEnd(UsfmToken token)
		{
			string marker = token.Marker.TrimStart('+');
			for (int i = state.Stack.Count - 1; i >= 0; i--)
			{
				UsfmParserElement elem = state.Stack[i];
				if (elem.Type != UsfmElementTypes.Char && elem.Type != UsfmElementTypes.Note)
					break;
				if (state.TagOf(elem.Marker).Endmarker == marker)
				{
					while (state.Stack.Count > i)
						Pop();
					return;
				}
				if (elem.Type == UsfmElementTypes.Note)
					break;
			}
			sink.Unmatched(state, token.Marker);
		}

		/// <summary>
		/// Text, with each "//" an optional line break.
		/// </summary>
		private void ProcessText(string text)
		{
			string[] parts = text.Split(new[] { "//" }, StringSplitOptions.None);
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0)
					sink.OptBreak(state);
				if (parts[i].Length > 0)
					sink.Text(state, parts[i]);
			}
		}

		/// <summary>
		/// Tokens of a chapter's, verse's, note's, sidebar's, figure's or link's own fields: their
		/// character markers are kept on the stack (so CharTag names them) without telling the sink.
		/// </summary>
		private void ProcessSpecialToken(UsfmToken token)
		{
			if (token.Type == UsfmTokenType.Character)
				Push(UsfmElementTypes.Char, token.Marker.TrimStart('+'));
			else if (token.Type == UsfmTokenType.End && state.Stack.Count > 0 && Top.Type == UsfmElementTypes.Char &&
				state.TagOf(Top.Marker).Endmarker == token.Marker.TrimStart('+'))
				state.Stack.RemoveAt(state.Stack.Count - 1);
		}
		#endregion

		#region Stack
		private UsfmParserElement Top
		{
			get { return state.Stack[state.Stack.Count - 1]; }
		}

		private void Push(UsfmElementTypes type, string marker)
		{
			state.Stack.Add(new UsfmParserElement(type, marker));
		}

		private void Pop()
		{
			UsfmParserElement elem = Top;
			state.Stack.RemoveAt(state.Stack.Count - 1);
			switch (elem.Type)
			{
				case UsfmElementTypes.Book:
					sink.EndBook(state, elem.Marker);
					break;
				case UsfmElementTypes.Para:
					sink.EndPara(state, elem.Marker);
					break;
				case UsfmElementTypes.Char:
					sink.EndChar(state, elem.Marker);
					break;
				case UsfmElementTypes.Note:
					sink.EndNote(state, elem.Marker);
					break;
				case UsfmElementTypes.Table:
					sink.EndTable(state);
					break;
				case UsfmElementTypes.Row:
					sink.EndRow(state, elem.Marker);
					break;
				case UsfmElementTypes.Cell:
					sink.EndCell(state, elem.Marker);
					break;
				case UsfmElementTypes.Sidebar:
					sink.EndSidebar(state, elem.Marker);
					break;
			}
		}

		private void CloseCharStyles()
		{
			while (state.Stack.Count > 0 && Top.Type == UsfmElementTypes.Char)
				Pop();
		}

		private void CloseCharStylesAndNote()
		{
			while (state.Stack.Count > 0 && (Top.Type == UsfmElementTypes.Char || Top.Type == UsfmElementTypes.Note))
				Pop();
		}

		/// <summary>
		/// Ends everything inside the innermost sidebar (everything when there is none).
		/// </summary>
		private void CloseBlock()
		{
			while (state.Stack.Count > 0 && Top.Type != UsfmElementTypes.Sidebar)
				Pop();
		}
		#endregion

		#region Looking ahead
		private static string Data(UsfmToken token)
		{
			return token.Data.Length > 0 ? token.Data[0] : "";
		}

		private void SkipSpaces(ref int i)
		{
			while (i < tokens.Count && tokens[i].Type == UsfmTokenType.Text && tokens[i].Text.Trim() == "")
				i++;
		}

		/// <summary>
		/// True if tokens i, i+1, i+2 are "\marker text\marker*".
		/// </summary>
		private bool IsCharSpan(int i, string marker)
		{
			return i + 2 < tokens.Count && tokens[i].Type == UsfmTokenType.Character && tokens[i].Marker == marker &&
				tokens[i + 1].Type == UsfmTokenType.Text && tokens[i + 2].Type == UsfmTokenType.End &&
				tokens[i + 2].Marker == tokens[i].EndMarker;
		}

		/// <summary>
		/// Reads a "\cat category\cat*" right after the current token, marking it (and a space
		/// after it) special.
		/// </summary>
		private string ReadCategory()
		{
			if (!IsCharSpan(index + 1, "cat"))
				return null;
			int i = index + 4;
			SkipSpaces(ref i);
			specialUntil = i - 1;
			return tokens[index + 2].Text.Trim();
		}

		private bool IsNoteClosed(int start)
		{
			string endMarker = tokens[start].EndMarker;
			for (int i = start + 1; i < tokens.Count; i++)
			{
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Verse:
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Note:
						return false;
					case UsfmTokenType.End:
						if (tokens[i].Marker == endMarker)
							return true;
						break;
				}
			}
			return false;
		}

		/// <summary>
		/// True if the character (or unknown) marker at start has its end marker before the
		/// paragraph, verse, note or enclosing note's end, or (for a marker without "+") the next
		/// marker without "+", that would end it.
		/// </summary>
		private bool IsCharClosed(int start)
		{
			UsfmToken token = tokens[start];
			bool nested = token.Marker.StartsWith("+");
			ScrTag noteTag = state.NoteTag;
			for (int i = start + 1; i < tokens.Count; i++)
			{
				switch (tokens[i].Type)
				{
					case UsfmTokenType.Book:
					case UsfmTokenType.Chapter:
					case UsfmTokenType.Verse:
					case UsfmTokenType.Paragraph:
					case UsfmTokenType.Note:
						return false;
					case UsfmTokenType.Character:
					case UsfmTokenType.Unknown:
						if (!nested && !tokens[i].Marker.StartsWith("+"))
							return false;
						break;
					case UsfmTokenType.End:
						if (tokens[i].Marker == token.EndMarker)
							return true;
						if (noteTag != null && tokens[i].Marker == noteTag.Endmarker)
							return false;
						break;
				}
			}
			return false;
		}

		private bool IsSidebarClosed(int start)
		{
			for (int i = start + 1; i < tokens.Count; i++)
			{
				if (tokens[i].Type == UsfmTokenType.Book || tokens[i].Type == UsfmTokenType.Chapter)
					return false;
				if (tokens[i].Type == UsfmTokenType.Paragraph && tokens[i].Marker == "esb")
					return false;
				if (tokens[i].Type == UsfmTokenType.Paragraph && tokens[i].Marker == "esbe")
					return true;
			}
			return false;
		}
		#endregion
	}
}
