/*
 * Turns a stretch of the editor's HTML back into USFM text and uses that text to save and restore
 * the selection. GetUsfmAfter walks a markup pointer forward. Text becomes output, elements whose
 * class names carry usfmopen or usfmclosed become \marker openings and closings, and comments that
 * begin with "usfm:" contribute their stored text. The walk ends at a stop pointer, at a length
 * limit, or on leaving the body. SeekUsfmPosition reuses that walk with a length limit to move a
 * pointer a given number of USFM characters. UsfmSelectionRestorer records the selection's
 * character offset, its USFM text, up to 15 characters of USFM on each side and the scroll
 * position; Restore re-reads a window around the old offset and seeks pointers to the matched USFM
 * offsets.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using quavitra;
using Synozo.FormattedEditor;
using Utilities;
using Utilities.Progress;

namespace Synozo.ScriptureEditor
{
	public class UsfmHtmlUtilities
	{
		/// <summary>
		/// Reads with no length limit, either until stopAt or until the walk leaves the body or
		/// reaches the end of the document.
		/// </summary>
		public static string GetUsfmAfter(IMarkupPointer startAt, IMarkupPointer stopAt)
		{
			bool exact;
			return GetUsfmAfter(startAt, stopAt, -1, out exact);
		}

		/// <summary>
		/// startAt is moved in place, so on return it marks where reading stopped. A maxUsfmLength
		/// of -1 means no limit. exact can only be true when a limit is given.
		/// </summary>
		public static string GetUsfmAfter(IMarkupPointer startAt, IMarkupPointer stopAt, int maxUsfmLength, out bool exact)
		{
			string str = null;
			IHTMLElement parentElement = null;
			bool isLeftOf = false;
			MARKUP_CONTEXT_TYPE markupContextType = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			IHTMLElement context = null;
			int cchMax = -1;
			var usfmAfter = new StringBuilder();
			while (true)
			{
				if (stopAt != null)
				{
					startAt.IsLeftOf(stopAt, ref isLeftOf);
					if (!isLeftOf)
						break;
				}
				if (maxUsfmLength != -1 && usfmAfter.Length >= maxUsfmLength)
					break;
				// With a stop pointer, text is read one character at a time so the IsLeftOf check
				// on the next pass cannot overshoot it. Otherwise the read asks only for what the
				// limit still allows: with a limit of 10 and 7 characters built, cchMax is 3.
				if (stopAt != null)
					cchMax = 1;
				else if (maxUsfmLength == -1)
					cchMax = 1024;
				else
					cchMax = maxUsfmLength - usfmAfter.Length;
				// Taken before the move, because the move changes what lies to the pointer's left.
				bool isStartOfEditableText = IsStartOfEditableText(startAt);
				HtmlUtilities.IMarkupPointer_Right(startAt, true, out markupContextType, out context, ref cchMax, out str);

				if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
				{
					startAt.CurrentScope(ref parentElement);
					// The first character of editable text, read alone because of the stop
					// pointer, is a non-breaking space placeholder and is not emitted. The call
					// with false looks at the rest of the run without moving.
					if (isStartOfEditableText && stopAt != null && str == "\u00A0")
					{
						cchMax = 1024;
						HtmlUtilities.IMarkupPointer_Right(startAt, false, out markupContextType, out context, ref cchMax, out str);
						if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
						{
							// Only when the run ends in five non-breaking spaces is it read whole.
							// If not, nothing is appended here and the loop goes on character by
							// character.
							if (str.EndsWith("\u00A0\u00A0\u00A0\u00A0\u00A0"))
							{
								if (maxUsfmLength == -1)
									cchMax = 1024;
								else
									cchMax = maxUsfmLength - usfmAfter.Length;
								HtmlUtilities.IMarkupPointer_Right(startAt, true, out markupContextType, out context, ref cchMax, out str);
								// A stop pointer inside this text is passed by reading it whole: step
								// back and take the text a character at a time as above.
								stopAt.IsLeftOf(startAt, ref isLeftOf);
								if (isLeftOf)
								{
									cchMax = str.Length;
									HtmlUtilities.IMarkupPointer_Left(startAt, true, out markupContextType, out context, ref cchMax, out str);
									continue;
								}
								// Only a read that reached the padding drops it; one cut short by
								// maxUsfmLength holds text alone.
								usfmAfter.Append(PostprocessUsfm(str.EndsWith("\u00A0\u00A0\u00A0\u00A0\u00A0") ? str.Substring(0, str.Length - 5) : str));
							}
						}
					}
					else if (isStartOfEditableText && str.StartsWith("\u00A0") && str.EndsWith("\u00A0\u00A0\u00A0\u00A0\u00A0") && str.Length > 5)
					{
						// Drops the leading placeholder and the five trailing spaces, e.g. a
						// 9-character run of one space, "abc" and five spaces gives Substring(1,
						// 3) = "abc".
						usfmAfter.Append(PostprocessUsfm(str.Substring(1, str.Length - 6)));
					}
					else if (isStartOfEditableText && str.StartsWith("\u00A0"))
					{
						usfmAfter.Append(PostprocessUsfm(str.Substring(1)));
					}
					else if (IsElementTextIncluded(parentElement))
					{
						// Text whose nearest include or exclude ancestor is an exclude is dropped.
						usfmAfter.Append(PostprocessUsfm(str));
					}
				}
				else if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
				{
					// Entering a div or tr acts as a word break: one space is added unless the
					// output is empty or already ends in white space.
					if (context.tagName.ToLowerInvariant() == "div" || context.tagName.ToLowerInvariant() == "tr")
					{
						if (IsElementTextIncluded(context) && IsElementTextIncluded(context.parentElement))
						{
							if (usfmAfter.Length > 0 && !Char.IsWhiteSpace(usfmAfter[usfmAfter.Length - 1]))
								usfmAfter.Append(' ');
						}
					}
					string className = context.className;
					if (className == null) className = "";
					// Elements without a marker class add nothing of their own; their text is
					// picked up as the walk moves on.
					if (!className.Contains("usfmopen") && !className.Contains("usfmclosed"))
						continue;
					// For example, class "usfmclosed nested usfm_nd" gives "\+nd ".
					usfmAfter.AppendFormat("\\{0}{1} ", className.Contains("nested") ? "+" : "",
						ElementToTagName(context));
				}
				else if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
				{
					// Leaving body or html means the content has ended. The pointer is stepped
					// back so it stays inside the body, and the output gets a trailing space.
					if (context.tagName.ToLowerInvariant() == "body" || context.tagName.ToLowerInvariant() == "html")
					{
						HtmlUtilities.IMarkupPointer_Left(startAt, true, out markupContextType, out context, ref cchMax, out str);
						if (usfmAfter.Length > 0 && usfmAfter[usfmAfter.Length - 1] != ' ')
							usfmAfter.Append(' ');
						break;
					}
					string className = context.className;
					if (className == null) className = "";
					// Only usfmclosed elements write a closing marker, such as "\nd*" or "\+nd*".
					if (className.Contains("usfmclosed"))
					{
						usfmAfter.AppendFormat("\\{0}{1}*", className.Contains("nested") ? "+" : "",
							ElementToTagName(context));
					}
				}
				else if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					// node type 8 is a comment node
					if (((IHTMLDOMNode)context).nodeType == 8)
					{
						var node = context as IHTMLDOMNode;
						if (node.nodeValue != null)
						{
							if (node.nodeValue.ToString().StartsWith("usfm:"))
							{
								// Strips the "usfm:" prefix, then unescapes and normalizes the
								// rest.
								string usfmComment = PostprocessUsfm(XsltExtensions.UnescapeComment(
									node.nodeValue.ToString().Substring(5)));
								// A leading newline becomes a separating space.
								if (usfmComment.StartsWith("\n"))
								{
									if (usfmAfter.Length > 0 && !Char.IsWhiteSpace(usfmAfter[usfmAfter.Length - 1]))
										usfmAfter.Append(' ');
									usfmComment = usfmComment.Substring(1);
								}
								// " \n" is replaced before "\n" so that a space followed by a
								// newline yields one space, not two.
								usfmComment = usfmComment.Replace(" \n", " ");
								usfmComment = usfmComment.Replace("\n", " ");
								usfmAfter.Append(usfmComment);
							}
						}
					}
					else if (context.tagName.ToLowerInvariant() == "br")
					{
						if (IsElementTextIncluded(context))
						{
							if (IsElementTextIncluded(context.parentElement))
							{
								// Unlike the div case, a br also writes a space when the output is
								// still empty.
								if (!(usfmAfter.Length > 0) || !char.IsWhiteSpace(usfmAfter[usfmAfter.Length - 1]))
								{
									usfmAfter.Append(' ');
								}
							}
						}
					}
				}
				else if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
				{
					// None means the end of the document was reached.
					break;
				}
			}
			// Markers are appended whole and can overshoot the limit. With a limit of 20, output
			// of 22 characters gives exact = false.
			if (maxUsfmLength != -1)
				exact = usfmAfter.Length == maxUsfmLength;
			else
				exact = false;

			// The call with false only looks left. wasText records whether the last item before
			// the stopping point was text.
			if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None)
				HtmlUtilities.IMarkupPointer_Left(startAt, false, out markupContextType, out context, ref cchMax, out str);
			bool wasText = markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text;
			// Looks ahead through elements that are neither marker nor excluded elements and moves
			// into them, so the pointer ends inside the text and not before its container.
			do
			{
				cchMax = 100;
				HtmlUtilities.IMarkupPointer_Right(startAt, false, out markupContextType, out context, ref cchMax, out str);
				if (markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope)
				{
					string className = context.className;
					if (className == null) className = "";
					if (!className.Contains("usfmopen") && !className.Contains("usfmclosed") &&
						IsElementTextIncluded(context))
					{
						// we're in the middle of text, so advance through it
						cchMax = 100;
						HtmlUtilities.IMarkupPointer_Right(startAt, true, out markupContextType, out context, ref cchMax, out str);
						if (className == "editabletext")
						{
							cchMax = 1;
							// Inside editabletext, it also steps over the leading placeholder
							// character.
							HtmlUtilities.IMarkupPointer_Right(startAt, true, out markupContextType, out context, ref cchMax, out str);
							break;
						}
						continue;
					}
				}
				break;
			} while (true);
			// A leading byte order mark contributes nothing to the USFM, because PostprocessUsfm
			// removes it, so the pointer is moved past it.
			if (str.Length > 0 && str[0] == '\uFEFF')
			{
				cchMax = 1;
				HtmlUtilities.IMarkupPointer_Right(startAt, true, out markupContextType, out context, ref cchMax, out str);
			}
			// A stop inside excluded content does not count as exact.
			startAt.CurrentScope(ref parentElement);
			// we're not exact if we stopped inside something we're deleting
			if (!IsElementTextIncluded(parentElement))
				exact = false;
			if (markupContextType != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
				exact &= wasText;
			return usfmAfter.ToString();
		}

		/// <summary>
		/// Moves pointer forward by pos USFM characters and reports whether it landed exactly on
		/// that count.
		/// </summary>
		public static bool SeekUsfmPosition(IMarkupPointer pointer, int pos, IMarkupPointer stopAt)
		{
			bool exact;
			GetUsfmAfter(pointer, stopAt, pos, out exact);
			return exact;
		}

		/// <summary>
		/// True when the pointer is inside an editabletext element and moving left would leave it,
		/// meaning it sits right after the opening tag.
		/// </summary>
		private static bool IsStartOfEditableText(IMarkupPointer pointer)
		{
			IHTMLElement scope = null;
			pointer.CurrentScope(ref scope);
			if (scope == null || scope.className != "editabletext")
				return false;

			MARKUP_CONTEXT_TYPE markupContextType = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			IHTMLElement context = null;
			int cchMax = -1;
			string str = null;
			HtmlUtilities.IMarkupPointer_Left(pointer, false, out markupContextType, out context, ref cchMax, out str);
			return markupContextType == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope;
		}

		/// <summary>
		/// The nearest element, self first, whose class contains "exclude" or "include" decides;
		/// exclude wins on the same element. With no such ancestor the text is included.
		/// </summary>
		public static bool IsElementTextIncluded(IHTMLElement scope)
		{
			for (; scope != null; scope = scope.parentElement)
			{
				string className = scope.className;
				if (className == null) className = "";
				if (className.Contains("exclude"))
					return false;
				if (className.Contains("include"))
					return true;
			}
			return true;
		}

		/// <summary>
		/// Matches a whole class token, so class "caller note" matches but "callers" does not.
		/// </summary>
		public static IHTMLElement GetCallerElement(IHTMLElement elem)
		{
			for (; elem != null; elem = elem.parentElement)
			{
				string className = elem.className;
				if (className == null) className = "";
				if (className.Split(' ').Any(cl => cl == "caller"))
					return elem;
			}
			return null;
		}

		public static string PostprocessUsfm(string htmlUsfm)
		{
			// Non-breaking spaces become plain spaces and byte order marks are removed, so the
			// result can be shorter than the input.
			string usfm = htmlUsfm.Replace('\u00A0', ' ');
			usfm = usfm.Replace("\uFEFF", "");
			return usfm;
		}

		/// <summary>
		/// Returns the marker associated with a particular element, without a forward slash.
		/// eg if the element has class="usfm_xt", this method will return "xt".  Returns null
		/// if unable to determine marker from element.
		/// </summary>
		public static string ElementToTagName(IHTMLElement elem)
		{
			if (elem.className == null)
				return null;
			string tagCss = elem.className.Split(' ').FirstOrDefault(c => c.StartsWith("usfm_"));
			if (tagCss == null)
				return null;
			return tagCss.Substring(5);
		}

		/// <summary>
		/// Null when the element has no usfm_ class; otherwise the result is the stylesheet's tag
		/// for that marker.
		/// </summary>
		public static ScrTag ElementToTag(IHTMLElement elem, ScrStylesheet scrStylesheet)
		{
			string tag = ElementToTagName(elem);
			if (tag == null)
				return null;
			return scrStylesheet.GetTag(tag);
		}

		public static ScrTag MarkerToTag(string marker, ScrStylesheet scrStylesheet)
		{
			return scrStylesheet.GetTag(marker);
		}
    }

	/// <summary>
	/// Snapshots the selection in USFM terms so it can be found again after the HTML has been
	/// rebuilt.
	/// </summary>
	public class UsfmSelectionRestorer : SelectionRestorer
	{
		/// <summary>
		/// Each context holds at most 15 USFM characters.
		/// </summary>
		readonly string contextBefore, contextAfter, selection;
		/// <summary>
		/// Stays -1 when there is no document or selection, which makes Restore do nothing.
		/// </summary>
		readonly int selStart = -1;
		readonly int scrollPos;

		public UsfmSelectionRestorer(Adaptor.IHtmlEditorAdaptor editor)
		{
			if (!editor.IsDocumentLoaded)
				return;

			scrollPos = ((IHTMLElement2)editor.HtmlDocument2.GetBody()).GetScrollTop();

			IHTMLTxtRange selection = HtmlUtilities.GetSelection(editor.HtmlDocument2);
			if (selection == null)
				return;

			var tmpRng = selection.duplicate();
			// Moving back by a huge count stops at the document start, and move returns the
			// negative count actually moved. A selection 37 characters in gives -(-37) = 37.
			selStart = -tmpRng.move("character", -2147483647);

			tmpRng = selection.duplicate();
			tmpRng.collapse(true);
			// Fifteen HTML characters can give more USFM characters once markers are added, hence
			// the trim to the last 15 below.
			tmpRng.moveStart("character", -15);
			try
			{
				contextBefore = UsfmHtmlUtilities.GetUsfmAfter(tmpRng.GetStartPointer(), selection.GetStartPointer());
			}
			catch (InvalidCastException)
			{
				throw;
			}
			if (contextBefore.Length > 15)
				contextBefore = contextBefore.Substring(contextBefore.Length - 15);

			tmpRng = selection.duplicate();
			tmpRng.collapse(false);
			tmpRng.moveEnd("character", 15);
			// Takes the first 15 USFM characters after the selection end.
			contextAfter = UsfmHtmlUtilities.GetUsfmAfter(selection.GetEndPointer(), tmpRng.GetEndPointer());
			if (contextAfter.Length > 15)
				contextAfter = contextAfter.Substring(0, 15);

			this.selection = UsfmHtmlUtilities.GetUsfmAfter(selection.GetStartPointer(), selection.GetEndPointer());
		}

		public void Restore(Adaptor.IHtmlEditorAdaptor editor)
		{
			if (selStart == -1)
				return;

			var body = (IHTMLBodyElement)editor.HtmlDocument2.GetBody();
			try
			{
				var selection = body.createTextRange();
				// Places a collapsed range at the saved character offset as a first guess.
				selection.move("character", selStart);

				if (contextBefore != "" || contextAfter != "" || this.selection != "")
				{
					var searchRange = selection.duplicate();
					int relSelStart;
					// The window starts up to 100 characters earlier, clamped by -selStart so it
					// cannot go before the document start.
					searchRange.move("character", Math.Max(-100, -selStart));
					var searchEnd = selection.duplicate();
					// The window end covers the old selection length plus 100 characters.
					searchEnd.move("character", 100 + this.selection.Length);
					string before = UsfmHtmlUtilities.GetUsfmAfter(searchRange.GetStartPointer(), selection.GetStartPointer());
					string after = UsfmHtmlUtilities.GetUsfmAfter(selection.GetStartPointer(), searchEnd.GetStartPointer());
					int relSelEnd = 0;
					// The guessed offset inside the window text is passed in. The values that come
					// back are used below as USFM offsets from the window start.
					relSelStart = before.Length;
					StringUtils.MatchContexts(before + after, contextBefore, this.selection, contextAfter,
											  null, ref relSelStart, ref relSelEnd);
					IMarkupPointer selStartPtr = searchRange.GetStartPointer();
					// Seeks the start pointer from the window start by relSelStart USFM
					// characters.
					UsfmHtmlUtilities.SeekUsfmPosition(selStartPtr, relSelStart, null);
					IMarkupPointer endSelPtr = searchRange.GetStartPointer();
					endSelPtr.MoveToPointer(selStartPtr);
					// The end pointer starts at the new start and seeks the selection's matched
					// USFM length.
					UsfmHtmlUtilities.SeekUsfmPosition(endSelPtr, relSelEnd - relSelStart, null);
					selection = HtmlUtilities.GetRangeFromPointers(selStartPtr, endSelPtr);
				}

				// If the selection is empty and includes a byte order mark, skip it, so that no footnote is dropped.
				if (selection.text == null)
				{
					var testRange = selection.duplicate();
					testRange.moveEnd("character", 1);
					if (testRange.text == "\uFEFF")
					{
						selection.move("character", 1);
					}
				}
					
				// move the selection so that it is within an editable region and does not start or end with white space
				var selStartPointer = selection.GetStartPointer();
				// Both ends are moved separately, and the range is rebuilt from them afterwards.
				var selEndPointer = selection.GetEndPointer();
				HtmlUtilities.MoveToEditableRegion(selStartPointer);
				HtmlUtilities.MoveToEditableRegion(selEndPointer);

				selection = HtmlUtilities.GetRangeFromPointers(selStartPointer, selEndPointer);
				selection.select();
				// Scrolling is restored later on the UI thread so the selection change does not
				// override it.
				ProgressUtils.InvokeLaterOnUIThread(delegate
				{
					// Give this DoEvents to allow the Select statement to execute
					// Otherwise we'll writeover the scrolling we just did.
					System.Windows.Forms.Application.DoEvents();
					// The body may be gone by the time the delegate runs.
					if (editor.HtmlDocument2 != null && editor.HtmlDocument2.GetBody() != null)
						((IHTMLElement2)editor.HtmlDocument2.GetBody()).SetScrollTop(scrollPos);
				});
			}
			catch (Exception e)
			{
				// Any failure is only logged; the editor keeps whatever selection it has.
				Trace.TraceWarning("Select exception: " + e.Message + "\nStack trace: " + e.StackTrace);
			}
		}
	}
}
