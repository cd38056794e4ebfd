using System;
using System.Collections.Generic;
using System.Linq;

namespace Synozo.ScriptureEditor
{
		/// <summary>
		/// Splits a USFM selection into before, selection and after token lists and rewrites
		/// markers so the joined text stays well formed. Instances hold per-call state in fields,
		/// so one instance should not run two note operations at once.
		/// </summary>
		public class StyleApplicator
		{
			private readonly ScrStylesheet stylesheet;
			/// <summary>
			/// Footnote and cross-reference markers are paired by position, so both arrays must
			/// keep the same length and order; "fq" maps to "xq", "f*" to "x*".
			/// </summary>
			private readonly string[] xMarkers = new[] {"x", "xq", "xk", "xo", "xt", "xdc", "x*"};
			private readonly string[] fMarkers = new[] { "f", "fq", "fk", "fr", "ft", "fdc", "f*" }; 
			List<UsfmToken> beforeTokens;
			List<UsfmToken> selectionTokens;
			List<UsfmToken> afterTokens;
			private int startIndex;
			private int endIndex;

			public StyleApplicator(ScrStylesheet stylesheet)
			{
				this.stylesheet = stylesheet;
			}

			public UsfmSelection ConvertNote(UsfmSelection usfmSelection)
			{
				if (!FindNote(usfmSelection))
					return usfmSelection;

				string[] fromMarkers, toMarkers;
				if (beforeTokens[startIndex].Marker == "f")
				{
					fromMarkers = fMarkers;
					toMarkers = xMarkers;
				}
				else if (beforeTokens[startIndex].Marker == "x")
				{
					fromMarkers = xMarkers;
					toMarkers = fMarkers;
				}
				else
				{
					throw new ArgumentException("Invalid note selection");
				}

				// The note spans all three parts: from the opening marker to the end of before,
				// the whole selection, and the after part up to and including the closing marker.
				SwitchMarkers(startIndex, beforeTokens.Count-1, beforeTokens, fromMarkers, toMarkers);
				SwitchMarkers(0, selectionTokens.Count-1, selectionTokens, fromMarkers, toMarkers);
				SwitchMarkers(0, endIndex, afterTokens, fromMarkers, toMarkers);
				// The first data item is the caller field; a cross-reference gets "-" and a
				// footnote gets "+". The check runs after switching, so Marker already holds the
				// new kind.
				if (beforeTokens[startIndex].Data.Length > 0)
					beforeTokens[startIndex].Data[0] = beforeTokens[startIndex].Marker == "x" ? "-" : "+";

				return new UsfmSelection(
					UsfmToken.ToUsfm(beforeTokens),
					UsfmToken.ToUsfm(selectionTokens),
					UsfmToken.ToUsfm(afterTokens));
			}

			/// <summary>
			/// Removes the note from its opening marker through its closing marker, including the
			/// selected text. If no enclosing note is found, the selection is returned unchanged.
			/// </summary>
			public UsfmSelection DeleteNote(UsfmSelection usfmSelection)
			{
				if (!FindNote(usfmSelection))
					return usfmSelection;

				// GetRange(0, startIndex) keeps everything before the opening marker and drops the
				// marker itself.
				var before = UsfmToken.ToUsfm(beforeTokens.GetRange(0, startIndex));
				// When the closing marker is the last token of after, nothing follows it and after
				// becomes empty.
				var after = (endIndex != afterTokens.Count - 1) ? UsfmToken.ToUsfm(afterTokens.GetRange(endIndex + 1,
					afterTokens.Count - endIndex - 1)) : "";
				return new UsfmSelection(before, "", after);
			}

			public UsfmSelection ApplyStyle(UsfmSelection usfmSelection, ScrTag style)
			{
				if (style == null)
					return usfmSelection;

				// An empty marker means clearing formatting, which goes through the character path
				// even though it has no style type.
				if (style.Marker == "" || style.StyleType == ScrStyleType.scCharacterStyle)
					return ApplyCharacterStyle(usfmSelection, style);

				if (style.StyleType == ScrStyleType.scParagraphStyle)
					return ApplyParagraphStyle(usfmSelection, style);

				throw new ArgumentException("Invalid style type");
			}

			/// <summary>
			/// Finds the nearest opening note marker before the selection and the first closing
			/// marker after it. Both must exist, and the opening marker must not already be closed
			/// before the selection.
			/// </summary>
			private bool FindNote(UsfmSelection usfmSelection)
			{
				beforeTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Before, false);
				selectionTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Selection, false);
				afterTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.After, false);

				startIndex = beforeTokens.FindLastIndex(t => t.Marker == "x" || t.Marker == "f");
				endIndex = afterTokens.FindIndex(t => t.Marker == "x*" || t.Marker == "f*");
				var closedIndex = beforeTokens.FindLastIndex(t => t.Marker == "x*" || t.Marker == "f*");
				return startIndex != -1 && endIndex != -1 && closedIndex < startIndex;
			}

			private void SwitchMarkers(int startToken, int endToken, List<UsfmToken> selectionTokens, string[] fromMarkers,
				string[] toMarkers)
			{
				for (var i = startToken; i <= endToken; i++)
				{
					var token = selectionTokens[i];
					if (string.IsNullOrEmpty(token.Marker))
						continue;
					var curIndex = Array.IndexOf(fromMarkers, token.Marker);
					// The end marker maps by its own position, so an "f*" end on a start token
					// becomes "x*"; a token with no end marker keeps null.
					var endIndex = Array.IndexOf(fromMarkers, token.EndMarker);
					// Any marker inside the note that is not in the from list aborts the whole
					// conversion, before anything is returned.
					if (curIndex ==  -1)
					{
						throw new UnhandledNoteMarkerException(token.Marker);
					}
					selectionTokens[i] = new UsfmToken(token.Type, toMarkers[curIndex], token.Text, 
						endIndex == -1 ? null : toMarkers[endIndex], token.Data);
				}
			}

			private UsfmSelection ApplyCharacterStyle(UsfmSelection usfmSelection, ScrTag style)
			{
				var beforeTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Before, false);
				var selectionTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Selection, false);
				var afterTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.After, false);

				// Parses before then selection to capture the character style stack at the
				// insertion point and at the end of the selection; the reopening step later
				// compares against stateAtSelStart.
				var parser = new UsfmParser(stylesheet, beforeTokens, new VerseRef(), null);
				parser.ProcessTokens();
				var stateAtIns = parser.State.Clone();

				var parser2 = new UsfmParser(stylesheet, selectionTokens, parser.State.Clone(), null);
				parser2.ProcessTokens();
				var stateAtSelStart = parser2.State.Clone();

				var nest = (style.OccursUnderList.Contains("NEST"));
				if (style.Marker != "")
				{ // open this style if not already open
					if (!parser.State.CharTags.Contains(style))
					{
						// Nesting markers get a "+" prefix only when another character style is
						// already open and the style allows NEST.
						var startMarker = (parser.State.CharTags.Any() && nest) ? "+" : "";
						startMarker += style.Marker;
						// insert and parse this character marker
						beforeTokens.Add(new UsfmToken(UsfmTokenType.Character, startMarker, null, startMarker + "*"));
						parser.ProcessToken();
					}
				}
				else
				{ // unapply character styles
					CloseAllCharStyles(beforeTokens, parser.State);
				}
				
				// Move through our main selection, changing markers as needed
				parser = new UsfmParser(stylesheet, selectionTokens, parser.State, null);
				// Each step looks at the token after parser.Index, so the loop stops one short of
				// the end to keep Index + 1 in range.
				for (; parser.Index < selectionTokens.Count-1; parser.ProcessToken())
				{
					// Text inside a note that began within the selection is left unstyled, unless
					// the selection itself started inside a note.
					if (parser.State.NoteTag != null && stateAtIns.NoteTag == null)
						continue;
					if (parser.State.IsSpecialText)
						continue;
					if (style.Marker != "")
					{
						if (!parser.State.CharTags.Any(ct => ct == style))
						{
							var insertMarker = parser.State.CharTags.Any() ? "+" : "";
							insertMarker += style.Marker;
							// After the insert, the next ProcessToken parses the new marker, so
							// later tokens see this style as open.
							selectionTokens.Insert(parser.Index+1, new UsfmToken(UsfmTokenType.Character, insertMarker,
									null, insertMarker + "*"));
							continue;
						}
					}
					var nextToken = selectionTokens[parser.Index + 1];
					if (style.Marker != "")
					{
						if (nextToken.Type == UsfmTokenType.Character)
						{
							if (nextToken.Marker.TrimStart('+').TrimEnd('*') == style.Marker)
							{
								// remove this one, since we've handled it
								selectionTokens.RemoveAt(parser.Index+1);
								continue;
							}
						}
						// check if next token is a plain (not nested) character style
						if (nextToken.Type == UsfmTokenType.Character && !nextToken.Marker.StartsWith("+"))
						{
							// set up for nesting
							selectionTokens[parser.Index + 1] = new UsfmToken(UsfmTokenType.Character,
								"+" + nextToken.Marker, null, "+" + nextToken.Marker + "*");
							continue;
						}
						// for closing tokens, too, but only if not the last token
						if (nextToken.Type == UsfmTokenType.End && !nextToken.Marker.StartsWith("+") 
							&& parser.State.CharTags.Any(ct => ct.Endmarker == nextToken.Marker) 
							&& parser.State.CharTags.Last().Endmarker != nextToken.Marker)
						{
							selectionTokens[parser.Index + 1] = new UsfmToken(UsfmTokenType.End, "+" + nextToken.Marker);
							continue;
						}
					}
					else 
					{
						// remove existing character style markers
						if (nextToken.Type == UsfmTokenType.Character ||
						    (nextToken.Type == UsfmTokenType.End &&
						     stylesheet.GetTag(nextToken.Marker.TrimStart('+').TrimEnd('*')).StyleType ==
						     ScrStyleType.scCharacterStyle))
						{
							selectionTokens.RemoveAt(parser.Index + 1);
							continue;
						}
					}
				}

				// Continues from the state left at the end of the selection, so the tags still
				// open here are the ones that need closing before after.
				parser = new UsfmParser(stylesheet, afterTokens, parser.State, null);
				if (style.Marker != "")
				{
					if (nest)
					{
						// close the tags that are still open at the end of our selection
						while (parser.State.CharTag != null)
						{
							var stag = parser.State.CharTag;
							var inserted = "" + (parser.State.CharTags.Count() > 1 ? "+" : "") + stag.Marker + "*";
							afterTokens.Insert(parser.Index+1, new UsfmToken(UsfmTokenType.End, inserted));
							parser.ProcessToken();
							if (stag == style)
							{
								break;
							}
						}
					}
					else
					{
						// Without nesting, all open tags are closed with end markers in the text.
						while (parser.State.CharTag != null)
						{
							var ctag = parser.State.CharTag;
							afterTokens.Insert(parser.Index + 1, new UsfmToken(UsfmTokenType.End,
								(parser.State.CharTags.Count() > 1 ? "+" : "") + ctag.Marker + "*"));
							parser.ProcessToken();
						}
					}
				}

				// next, reopen the character styles that were open at the start of the selection
				if (afterTokens.Count > 0)
				{
					// first, find styles that were in stack at the start of the selection
					// note: this is stored in the same order we put them on the stack
					var stylesFromBeforeSelection = stateAtSelStart.CharTags.ToList();
					// next, see which of these styles are still active in the stack at the end of our formatting
					var stylesStillActiveAfterSelection = parser.State.CharTags.ToList();
					// now compare the two
					for (int i = 0; i < stylesFromBeforeSelection.Count(); i++)
					{
						// check if styles differ..note that we depend on short-circuiting when !(a <= b) here
						if (stylesStillActiveAfterSelection.Count <= i ||
						    stylesStillActiveAfterSelection[i] != stylesFromBeforeSelection[i])
						{
							// keep a leading space in front of the inserted marker
							if (afterTokens[parser.Index + 1].Type == UsfmTokenType.Text &&
							    afterTokens[parser.Index + 1].Text.StartsWith(" "))
							{
								// The leading space is moved into its own text token ahead of the
								// reopened marker, so the space stays outside the reopened style.
								afterTokens[parser.Index + 1].Text = afterTokens[parser.Index + 1].Text.Substring(1);
								afterTokens.Insert(parser.Index + 1, new UsfmToken(UsfmTokenType.Text, null, " "));
								parser.ProcessToken();
							}
							// Only the first reopened style is written without "+"; the rest are
							// nested inside it.
							var sInserted = (i > 0 ? "+" : "") + stylesFromBeforeSelection[i].Marker;
							afterTokens.Insert(parser.Index + 1,
								new UsfmToken(UsfmTokenType.Character, (i > 0 ? "+" : "") + stylesFromBeforeSelection[i].Marker,
									null, sInserted + "*"));
							
							parser.ProcessToken();
						}
					}
				}

				return new UsfmSelection(string.Join("", beforeTokens.Select(t => t.ToUsfm()).ToArray()),
					string.Join("", selectionTokens.Select(t => t.ToUsfm()).ToArray()),
					string.Join("", afterTokens.Select(t => t.ToUsfm()).ToArray()));
			}

			/// <summary>
			/// Closes open character styles at the end of tokens, innermost first. A start marker
			/// that was the last token is removed instead of being followed by an empty span.
			/// </summary>
			private void CloseAllCharStyles(List<UsfmToken> tokens, UsfmParserState state)
			{
				while (state.CharTag != null && tokens.Count > 0)
				{
					var tag = state.CharTag;
					var sInserted = (state.CharTags.Count() > 1 ? "+" : "") + tag.Marker;
					var endInserted = (state.CharTags.Count() > 1 ? "+" : "") + tag.Marker + "*";
					// just remove marker if the marker we're using is the start marker of this style, and it matches
					if (tokens[tokens.Count - 1].Marker == sInserted)
						tokens.RemoveAt(tokens.Count - 1);
					else
						tokens.Add(new UsfmToken(UsfmTokenType.End, endInserted));
					state.Stack.RemoveAt(state.Stack.Count - 1);
				}
			}

			private UsfmSelection ApplyParagraphStyle(UsfmSelection usfmSelection, ScrTag style)
			{
				var beforeTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Before, false);
				var selectionTokens = UsfmToken.Tokenize(stylesheet, usfmSelection.Selection, false);

				// "cp" is a paragraph type but is skipped, so a published chapter number is not
				// restyled as a paragraph.
				Predicate<UsfmToken> isParaOrChapter = t => ((t.Type == UsfmTokenType.Paragraph && t.Marker != "cp") || t.Type == UsfmTokenType.Chapter || t.Type == UsfmTokenType.Book);
				// find token of selection start in before-selection or marker for where to stick new content
				var iBeforeSelectionTokenBeforeSelection = beforeTokens.FindLastIndex(isParaOrChapter);
				if (iBeforeSelectionTokenBeforeSelection == -1) // strange situation
					return usfmSelection;
				var endOfIndex = selectionTokens.FindIndex(isParaOrChapter);

				// next change/create the paragraph token to have the new style
				if (endOfIndex != 0)
				{
					if (beforeTokens[iBeforeSelectionTokenBeforeSelection].Type == UsfmTokenType.Chapter)
					{
						// find the end of the chapter formatting stuff
						var parser = new UsfmParser(stylesheet, beforeTokens, new VerseRef(), null);
						// Walks past the chapter marker and any following special text, "ca" or
						// "cp", so the new paragraph comes after the chapter's own markers.
						for ( ; parser.Index < iBeforeSelectionTokenBeforeSelection || parser.State.IsSpecialText || NextTokenIsSpecialChapterMarker(parser, beforeTokens); )
						{
							if (!parser.ProcessToken())
								break;
						}
						// insert the new paragraph after the chapter
						beforeTokens.Insert(parser.Index + 1, new UsfmToken(UsfmTokenType.Paragraph, style.Marker, null, style.Endmarker));
					}
					else if (beforeTokens[iBeforeSelectionTokenBeforeSelection].Type == UsfmTokenType.Book)
					{
						// A book marker is never replaced with a paragraph style; the selection
						// comes back unchanged.
						return usfmSelection;
					}
					else
					{
						var para = beforeTokens[iBeforeSelectionTokenBeforeSelection];
						beforeTokens[iBeforeSelectionTokenBeforeSelection] = new UsfmToken(para.Type, style.Marker,
							para.Text, style.Endmarker, para.Data);
					}
				}

				// change all paragraph tokens in the selection afterwards
				for (var i = 0; i < selectionTokens.Count; i++)
				{
					var token = selectionTokens[i];
					if (token.Type == UsfmTokenType.Paragraph)
						selectionTokens[i] = new UsfmToken(token.Type, style.Marker, token.Text, style.Endmarker, token.Data);
				}

				return new UsfmSelection(UsfmToken.ToUsfm(beforeTokens), UsfmToken.ToUsfm(selectionTokens), usfmSelection.After);
			}

			private static bool NextTokenIsSpecialChapterMarker(UsfmParser parser, List<UsfmToken> tokens)
			{
				int i = parser.Index + 1;
				return i < tokens.Count && (tokens[i].Marker == "ca" || tokens[i].Marker == "cp");
			}
		}

		public class UnhandledNoteMarkerException : InvalidOperationException
		{
			public readonly string Marker;

			public UnhandledNoteMarkerException(string marker)
			{
				this.Marker = marker;
			}
		}
	
}
