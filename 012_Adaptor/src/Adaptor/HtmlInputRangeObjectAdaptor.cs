using System;
using System.Windows.Forms;

namespace Adaptor
{
	/// <summary>
	/// A fake scanning range used to find Html input fields.
	/// Limited ability to simulate a real IHtmlTxtRange, which can
	/// search for specific words within a range.  All we want to do
	/// is scan for existing text or enter some new text.
	/// </summary>
	public class HtmlInputRangeObjectAdaptor : quavitra.IHTMLTxtRange
	{
		FirefoxHtmlEditor _adaptor;
		HTMLInputAdaptor _inputAdaptor;
		Gecko.nsIDOMHTMLInputElement _input;
		int _selectionStart;
		int _selectionEnd;

		public HtmlInputRangeObjectAdaptor(FirefoxHtmlEditor adaptor, HTMLInputAdaptor inputAdaptor)
		{
			_adaptor = adaptor;
			_inputAdaptor = inputAdaptor;
			// The wrapped element's DOM object must be an input element, or this cast throws.
			_input = (Gecko.nsIDOMHTMLInputElement)inputAdaptor.m_wrappedElement.DomObject;
			// The initial range mirrors the field's selection at construction time; later page
			// changes are not picked up until a new range is made.
			_selectionStart = _input.GetSelectionStartAttribute();
			_selectionEnd = _input.GetSelectionEndAttribute();
		}

		/// <summary>
		/// Change the selection so it's a point near the start.
		/// </summary>
		protected int SelectionStart
		{
			get { return _selectionStart; }
			// Keeps start never greater than end by dragging end forward, e.g. start 2, end 5, set
			// start 7 gives 7..7.
			set
			{
				_selectionStart = value;
				if (_selectionStart > _selectionEnd)
				{
					_selectionEnd = _selectionStart;
				}
			}
		}

		/// <summary>
		/// Change the selection so it's a point near the end.
		/// </summary>
		protected int SelectionEnd
		{
			get { return _selectionEnd; }
			// Mirror of SelectionStart: moving end before start drags start back, e.g. 4..6, set
			// end 1 gives 1..1.
			set
			{
				_selectionEnd = value;
				if (_selectionEnd < _selectionStart)
				{
					_selectionStart = _selectionEnd;
				}
			}
		}

		/// <summary>
		/// Returns a copy of the input field's current state.
		/// </summary>
		private string GetFieldValue()
		{
			return _inputAdaptor.value;
		}

		/// <summary>
		/// Given a count of characters, validate and return a choice of characters based on the input
		/// field's current state.
		/// </summary>
		/// <param name="count">A move request which might move beyound the end of the field's state string.</param>
		/// <param name="cursor">The zero-relative position to begin to move count spaces relative to the field's state string.</param>
		/// <returns>1 more than the last zero-relative offset in the string to retrieve.  A count of 0 indicates that the parameter
		/// Count resolved to an empty space.  A count of -Length indicates the first character possible.  A count of Length indicates the last
		/// character possible.  The last count
		/// equal to a value of a position within the offset specified Count.</returns>
		protected int MoveWithinValidRegion(long count, int cursor)
		{
			// Clamps a signed move so cursor plus the result stays within 0..Length. With a value
			// of length 5 and cursor 3: count -10 returns -3, count 10 returns 2, count 1 returns
			// 1.
			string s = GetFieldValue();
			int len = s.Length;

			if (cursor < -count)
			{
				return -cursor;
			}
			else if (cursor > len - count)
			{
				return (len - cursor);
			}

			return (int)count;
		}

		public string htmlText
		{
			get
			{
				return this.text;
			}
		}

		/// <summary>
		/// Simulation of IHTMLTxtRange interface.
		/// </summary>
		public string text
		{
			get
			{
				// An empty or collapsed range reports null rather than an empty string.
				if (_selectionEnd - _selectionStart <= 0)
				{
					return null;
				}
				else
				{
					// Reads the field value fresh, so offsets past a since-shortened value make
					// Substring throw.
					return GetFieldValue().Substring(_selectionStart, _selectionEnd - _selectionStart);
				}
			}

			set
			{
				throw new NotImplementedException();
			}
		}

        public quavitra.IHTMLElement parentElement()
        {
            throw new NotImplementedException();
        }

        public quavitra.IHTMLTxtRange duplicate()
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

public int move(string unit, int Count)
		{
			// Only character units are simulated; any other unit throws.
			if (unit != "character")
			{
				throw new NotImplementedException();
			}
			// Moves the start by the clamped amount, then collapses the range to that point; the
			// return is the distance actually moved.
			int offset = MoveWithinValidRegion(Count, SelectionStart);
			SelectionStart += offset;
			_selectionEnd = _selectionStart;
			return offset;
		}

public int moveStart(string unit, int count)
		{
			if (unit != "character")
			{
				throw new NotImplementedException();
			}
			// Only the start moves; if it passes the end, the SelectionStart setter pushes the end
			// along with it.
			int offset = MoveWithinValidRegion(count, SelectionStart);
			SelectionStart += offset;
			return offset;
		}

public int moveEnd(string unit, int count)
		{
			if (unit != "character")
			{
				throw new NotImplementedException();
			}
			// Only the end moves; if it passes the start, the SelectionEnd setter pulls the start
			// back with it.
			int offset = MoveWithinValidRegion(count, SelectionEnd);
			SelectionEnd += offset;
			return offset;
		}

        /// <summary>
        /// Update this object's state to the page
        /// </summary>
        public void select()
		{
			// Nothing changes on the page until this is called; the move methods alter only this
			// object's fields.
			_input.SetSelectionStartAttribute(_selectionStart);
			_input.SetSelectionEndAttribute(_selectionEnd);
		}

		public void pasteHTML(string html)
		{
			throw new NotImplementedException();
		}

        public void moveToElementText(quavitra.IHTMLElement element)
        {
            throw new NotImplementedException();
        }

        public void setEndPoint(string how, quavitra.IHTMLTxtRange sourceRange)
        {
            throw new NotImplementedException();
        }

public int compareEndPoints(string how, quavitra.IHTMLTxtRange sourceRange)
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
        }public bool execCommand(
          string cmdID,
          bool showUI,
          object value)
        {
            throw new NotImplementedException();
        }

        public void temp29()
        {
            throw new NotImplementedException();
        }
    }
}
