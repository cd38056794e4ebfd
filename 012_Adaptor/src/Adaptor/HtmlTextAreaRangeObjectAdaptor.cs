using System;
using System.Text.RegularExpressions;
using Gecko;
using quavitra;

namespace Adaptor
{
	/// <summary>
	/// Presents a textarea selection in Windows offsets, where every newline counts as two
	/// characters. Internally it keeps Gecko's "\n"-based offsets plus the number of newlines
	/// before each end.
	/// </summary>
	public class HtmlTextAreaRangeObjectAdaptor : IHTMLTxtRange
	{
		private readonly FirefoxHtmlEditor _adaptor;
		private readonly HTMLTextAreaElementAdaptor _textAreaAdaptor;
		private readonly nsIDOMHTMLTextAreaElement _textArea;

		/// <summary>
		/// Stored as "\n"-based offsets, which select() sends straight back to Gecko.
		/// </summary>
		private int _selectionStart;
		private int _selectionEnd;
		/// <summary>
		/// Number of newlines before the matching offset. Adding it to the stored offset gives the
		/// Windows offset.
		/// </summary>
		private int _selectionStartLine;
		private int _selectionEndLine;

		public HtmlTextAreaRangeObjectAdaptor(FirefoxHtmlEditor adaptor, HTMLTextAreaElementAdaptor textAreaAdaptor)
		{
			_adaptor = adaptor;
			_textAreaAdaptor = textAreaAdaptor;
			_textArea = (nsIDOMHTMLTextAreaElement) textAreaAdaptor.m_wrappedElement.DomObject;
			_selectionStart = _textArea.GetSelectionStartAttribute();
			_selectionEnd = _textArea.GetSelectionEndAttribute();

			// Firefox offers selectionStart and selectionEnd attributes, but they are based on Unix endings -> "\n".
			// On Windows, we need to know that which line we start and end on to compute that actual caret positions.
			// Example: "ab\r\ncd\r\nef". Let's say only 'd' is selected.
			// On Unix ending, selectionStart is 4 and selectionEnd is 5.
			// On Windows ending, selectionStart is 5 and selectionEnd is 6.
			// To compute the mapping we need to keep track of the count of newlines so far in the Unix
			// text. In the previous example, the newline count at selectionStart is 1 (the newline at
			// position 2), and the newline count for selectionEnd is also 1.
			// To calculate the Windows-based caret position, we add the newline count to the
			// Unix selection start and end positions.

			// Calculate the Windows selection start, selection end, line number for start, and line number for end.
			string linuxTextModel = GetTextLinuxEndings();
			// Both counts are taken once, at construction. Later edits to the textarea text are
			// not reflected in them.
			_selectionStartLine = CountNewlines(linuxTextModel, 0, _selectionStart);
			_selectionEndLine = CountNewlines(linuxTextModel, 0, _selectionEnd);
		}

		protected int SelectionStart
		{
			get
			{
				return _selectionStart + _selectionStartLine;
			}
			// The value is a Windows offset and must not exceed the Windows length of the text. A
			// larger value makes ComputeLineNumber index past the end of the string.
			set
			{
				_selectionStartLine = ComputeLineNumber(GetTextLinuxEndings(), value);
				_selectionStart = value - _selectionStartLine;
				// Keeps start <= end by collapsing the end onto the new start.
				if (_selectionStart > _selectionEnd)
				{
					_selectionEnd = _selectionStart;
					_selectionEndLine = _selectionStartLine;
				}
			}
		}
		protected int SelectionEnd
		{
			get
			{
				return _selectionEnd + _selectionEndLine;
			}
			set
			{
				_selectionEndLine = ComputeLineNumber(GetTextLinuxEndings(), value);
				_selectionEnd = value - _selectionEndLine;
				// Keeps start <= end by collapsing the start onto the new end.
				if (_selectionEnd < _selectionStart)
				{
					_selectionStart = _selectionEnd;
					_selectionStartLine = _selectionEndLine;
				}
			}
		}

		#region IHTMLTxtRange members

		public string htmlText
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public string text
		{
			get
			{
				// Cuts by "\n"-based offsets and only then widens the endings. For "ab\ncd" with
				// offsets 1..4 this gives "b\r\nc".
				string textWithLinuxEndings = GetTextLinuxEndings().Substring(_selectionStart, _selectionEnd - _selectionStart);
				return textWithLinuxEndings.Replace("\n", "\r\n");
			}
			set
			{
				throw new NotImplementedException();
			}
		}

		public IHTMLElement parentElement()
		{
			throw new NotImplementedException();
		}

		public IHTMLTxtRange duplicate()
		{
			throw new NotImplementedException();
		}

		public void temp5()
		{
			throw new NotImplementedException();
		}

		public void temp6()
		{
			throw new NotImplementedException();
		}

		public void temp7()
		{
			throw new NotImplementedException();
		}

		public void collapse(bool start)
		{
			throw new NotImplementedException();
		}

		public void temp9()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only the "character" unit is handled. Any other unit throws.
		/// </summary>
		public int move(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			// Windows offsets are used, so stepping over a newline consumes two from the count.
			int moveAmount = MoveWithinValidRegion(countInt, SelectionStart);
			SelectionStart += moveAmount;
			// Collapses the range to the new start, as a move does.
			_selectionEnd = _selectionStart;
			_selectionEndLine = _selectionStartLine;
			return moveAmount;
		}

		public int moveStart(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			int moveAmount = MoveWithinValidRegion(countInt, SelectionStart);
			SelectionStart += moveAmount;
			return moveAmount;
		}

		public int moveEnd(string unit, int countInt)
		{
			if (unit != "character")
				throw new NotImplementedException();

			int moveAmount = MoveWithinValidRegion(countInt, SelectionEnd);
			SelectionEnd += moveAmount;
			return moveAmount;
		}

		/// <summary>
		/// Sends the stored "\n"-based offsets, because those are what Gecko expects.
		/// </summary>
		public void select()
		{
			_textArea.SetSelectionStartAttribute(_selectionStart);
			_textArea.SetSelectionEndAttribute(_selectionEnd);
		}

		public void pasteHTML(string html)
		{
			throw new NotImplementedException();
		}

		public void moveToElementText(IHTMLElement element)
		{
			throw new NotImplementedException();
		}

		public void setEndPoint(string how, IHTMLTxtRange sourceRange)
		{
			throw new NotImplementedException();
		}

		public int compareEndPoints(string how, IHTMLTxtRange sourceRange)
		{
			throw new NotImplementedException();
		}

		public void temp18()
		{
			throw new NotImplementedException();
		}

		public void temp19()
		{
			throw new NotImplementedException();
		}

		public string getBookmark()
		{
			throw new NotImplementedException();
		}

		public bool moveToBookMark(string bookmark)
		{
			throw new NotImplementedException();
		}

		public void temp22()
		{
			throw new NotImplementedException();
		}

		public void temp23()
		{
			throw new NotImplementedException();
		}

		public void temp24()
		{
			throw new NotImplementedException();
		}

		public void temp25()
		{
			throw new NotImplementedException();
		}

		public void temp26()
		{
			throw new NotImplementedException();
		}

		public void temp27()
		{
			throw new NotImplementedException();
		}

		public bool execCommand(string cmdID, bool showUI, object value)
		{
			throw new NotImplementedException();
		}

		public void temp29()
		{
			throw new NotImplementedException();
		}

		#endregion

		private string GetTextLinuxEndings()
		{
			using (var val = new nsAString())
			{
				_textArea.GetValueAttribute(val);

				return val.ToString();
			}
		}

		/// <summary>
		/// Clamps a step so cursor + result stays within 0..Windows length. The return value is the
		/// step actually taken. Example: text "a\nb" has Windows length 4; with cursor 3 and count
		/// 5 the result is 1.
		/// </summary>
		protected int MoveWithinValidRegion(long count, int cursor)
		{
			string text = GetTextLinuxEndings();
			int maxPos = text.Length;
			// Windows range is 1 char longer than Linux range for every newline.
			maxPos += CountNewlines(text, 0, maxPos);

			// Written as a comparison against -count rather than cursor + count.
			if (cursor < -count)
			{
				return -cursor;
			}
			else if (cursor > maxPos - count)
			{
				return maxPos - cursor;
			}
			return (int) count;
		}

		/// <summary>
		/// end is exclusive and must not exceed text.Length. Substring throws otherwise.
		/// </summary>
		protected static int CountNewlines(string text, int start, int end)
		{
			var r = new Regex("\n");
			MatchCollection mc = r.Matches(text.Substring(start, end - start));
			return mc.Count;
		}

		/// <summary>
		/// Walks the "\n" text until the original index plus the newlines seen reaches windowsPos.
		/// Example: "ab\ncd" with windowsPos 4 gives 1, which maps to "\n"-offset 3.
		/// </summary>
		protected static int ComputeLineNumber(string text, int windowsPos)
		{
			int origIndex = 0;
			int lineNumber = 0;
			while (origIndex + lineNumber < windowsPos)
			{
				if (text[origIndex++] == '\n')
					lineNumber++;
			}
			return lineNumber;
		}
	}
}
