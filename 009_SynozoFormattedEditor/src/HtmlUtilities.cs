namespace Synozo.FormattedEditor
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;
	using Adaptor;
	using quavitra;

	#region Public methods and helpers

	public static class HtmlUtilities
	{
		#region Public methods

		/// <summary>
		/// Return the current selection
		/// </summary>
		public static IHTMLTxtRange GetSelection(IHTMLDocument2 doc)
		{
			// Returns null rather than throwing when there is no document, no selection, or the
			// range cannot be made; the result is also null when the selection is a control range
			// rather than text.
			if (doc == null || doc.GetSelection() == null)
				return null;
			try
			{
				return doc.GetSelection().createRange() as IHTMLTxtRange;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Prevents elements of the editor from being selected as controls.
		/// </summary>
		public static void PreventControlSelection(IHtmlEditorAdaptor htmlEditor)
		{
			htmlEditor.HtmlEvent += PreventControlSelectionHandler;
		}

		/// <summary>
		/// Return the start marker for the given range
		/// </summary>
		public static IMarkupPointer GetStartPointer(this IHTMLTxtRange txtRange)
		{
			// Kept outside the try so the catch can log which object failed the cast.
			object doc = null;
			try
			{
				doc = txtRange.parentElement().document;
				var services = (IMarkupServices2) doc;
				IMarkupPointer start, end;
				services.CreateMarkupPointer(out start);
				services.CreateMarkupPointer(out end);
				services.MovePointersToRange(txtRange, start, end);
				return start;
			}
			catch (InvalidCastException)
			{
				// List the elements up to where we get a bad cast.
				Trace.TraceInformation("### FB 26935 txtRange.text = {0}", txtRange.text);
				Trace.TraceInformation("{0}", doc);
				// Only the innermost element's markup is logged; for the ancestors, only class
				// names are logged.
				bool i = true;
				foreach (var element in Ancestors(txtRange.parentElement(), includeSelf: true))
				{
					Trace.TraceInformation("### element.className = {0}", element.className ?? "null");
					if (i)
					{
						Trace.TraceInformation("### element.innerHTML = {0}", element.innerHTML);
						i = false;
					}
				}
				// Rethrows after logging, so callers still see the InvalidCastException.
				throw;
			}
		}


		/// <summary>
		/// Return a markup pointer to the single point at the end of the given range.
		/// DOES NOT EXPAND THE RANGE the way GetEndMarker(IHTMLControlRange) seems to.
		/// </summary>
		public static IMarkupPointer GetEndPointer(this IHTMLTxtRange txtRange)
		{
			var services = (IMarkupServices2)txtRange.parentElement().document;
			IMarkupPointer start, end;
			services.CreateMarkupPointer(out start);
			services.CreateMarkupPointer(out end);
			services.MovePointersToRange(txtRange, start, end);
			return end;
		}

		public static IHTMLTxtRange GetRangeFromPointers(IMarkupPointer start, IMarkupPointer end)
		{
			IHTMLDocument2 doc;
			start.OwningDoc(out doc);
			// Markup services are taken from the body's document, and a body text range is the
			// range that gets repositioned.
			var services = (IMarkupServices2)doc.GetBody().document;
			var range = ((IHTMLBodyElement) doc.GetBody()).createTextRange();
			services.MoveRangeToPointers(start, end, range);
			return range;
		}

		/// <summary>
		/// Given an element, creates a markup pointer immediately before it.
		/// </summary>
		public static IMarkupPointer GetStartPointer(this IHTMLElement elem)
		{
			var services = (IMarkupServices2)elem.document;
			IMarkupPointer start;
			services.CreateMarkupPointer(out start);
			start.MoveAdjacentToElement(elem, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);
			return start;
		}

		/// <summary>
		/// Given an element, creates a markup pointer immediately after it.
		/// </summary>
		public static IMarkupPointer GetEndPointer(this IHTMLElement elem)
		{
			var services = (IMarkupServices2)elem.document;
			IMarkupPointer end;
			services.CreateMarkupPointer(out end);
			end.MoveAdjacentToElement(elem, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterEnd);
			return end;
		}

		public static IMarkupPointer DuplicatePointer(IMarkupPointer ptr)
		{
			IHTMLDocument2 doc;
			ptr.OwningDoc(out doc);
			var services = (IMarkupServices2)doc;
			IMarkupPointer newptr;
			services.CreateMarkupPointer(out newptr);
			newptr.MoveToPointer(ptr);
			return newptr;
		}

		/// <summary>
		/// Walks left from the pointer and moves it as it goes, yielding each element whose end or
		/// empty tag is crossed; comment nodes (nodeType 8) are skipped.
		/// </summary>
		public static IEnumerable<IHTMLElement> PreviousElements(this IMarkupPointer start)
		{
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				// cch of -1 asks for no text, so a whole text run is stepped over at once.
				int cch = -1;
				IHTMLElement elem;
				string text;
				IMarkupPointer_Left(start, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (((IHTMLDOMNode)elem).nodeType != 8)
						yield return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		/// <summary>
		/// Walks right from the pointer and moves it, yielding each element whose start tag or
		/// empty tag is entered; comment nodes are skipped.
		/// </summary>
		public static IEnumerable<IHTMLElement> NextElements(this IMarkupPointer start)
		{
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				int cch = -1;
				IHTMLElement elem;
				string text;
				IMarkupPointer_Right(start, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (((IHTMLDOMNode)elem).nodeType != 8)
						yield return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}


		#endregion

		static void PreventControlSelectionHandler(object s, HtmlEventArgs e)
		{
			var editor = (IHtmlEditorAdaptor) s;
			if (e.Event.EventType == "selectionchange")
			{
				var sel = editor.HtmlDocument2.GetSelection();
				// When a non-body element is selected as a control, the selection is replaced by
				// an empty text range placed just before that element.
				if (sel.SelectionType == "Control")
				{
					var range = sel.createRange() as IHTMLControlRange;
					if (range != null && !(range.Item(0) is IHTMLBodyElement))
					{
						var newRange = GetRangeFromPointers(GetStartPointer(range.Item(0)), GetStartPointer(range.Item(0)));
						newRange.select();
					}
				}
			}
		}

		public static IHTMLElement GetPreviousElement(IHTMLTxtRange range)
		{
			return GetPreviousElement(range, false);
		}

		/// <summary>
		/// Gets the first element before the given range.
		/// </summary>
		/// <param name="range">Range to begin searching before.</param>
		/// <param name="skipComments">Pass true to exclude comment nodes from consideration; false to include comment nodes.</param>
		public static IHTMLElement GetPreviousElement(IHTMLTxtRange range, bool skipComments)
		{
			var services = (IMarkupServices2) range.parentElement().document;
			IMarkupPointer start, end;
			services.CreateMarkupPointer(out start);
			services.CreateMarkupPointer(out end);
			services.MovePointersToRange(range, start, end);
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				IHTMLElement elem;
				int cch = -1;
				string text;
				// Walks left from the range start; the first element whose end or empty tag is
				// crossed is returned, or null at the document start.
				IMarkupPointer_Left(start, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (!skipComments || ((IHTMLDOMNode)elem).nodeType != 8)
						return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
			return null;
		}

		/// <summary>
		/// Gets the first element after the given range.
		/// </summary>
		/// <param name="range">Range to begin searching after.</param>
		public static IHTMLElement GetNextElement(IHTMLTxtRange range)
		{
			// This overload skips comments, unlike the previous-element overload, which includes
			// them.
			return GetNextElement(range, true);
		}
		
		/// <summary>
		/// Gets the first element after the given range.
		/// </summary>
		/// <param name="range">Range to begin searching at.</param>
		/// <param name="skipComments">Pass true to exclude comment nodes from consideration; false to include comment nodes.</param>
		public static IHTMLElement GetNextElement(IHTMLTxtRange range, bool skipComments)
		{
			var services = (IMarkupServices2) range.parentElement().document;
			IMarkupPointer start, end;
			services.CreateMarkupPointer(out start);
			services.CreateMarkupPointer(out end);
			services.MovePointersToRange(range, start, end);
            MARKUP_CONTEXT_TYPE mctype;
			do
			{
				IHTMLElement elem;
                string text;
				int cch = -1;
                // The walk starts from the range end, so elements inside the range are not
                // returned.
                IMarkupPointer_Right(end, true, out mctype, out elem, ref cch, out text);
                if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (!skipComments || ((IHTMLDOMNode)elem).nodeType != 8)
						return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
			return null;
		}

		public static IEnumerable<IHTMLElement> Ancestors(this IHTMLElement elem, bool includeSelf)
		{
			if (includeSelf)
				yield return elem;
			var parent = elem.parentElement;
			while (parent != null)
			{
				yield return parent;
				parent = parent.parentElement;
			}
		}

		/// <summary>
		/// Yields elements before start in reverse document order, beginning with the markup just
		/// before its opening tag.
		/// </summary>
		public static IEnumerable<IHTMLElement> Reverse(IHTMLElement start, bool includeSelf)
		{
			IMarkupPointer mptr;
			var markupServices = (IMarkupServices2)start.document;
			markupServices.CreateMarkupPointer(out mptr);
			mptr.MoveAdjacentToElement(start, _ELEMENT_ADJACENCY.ELEM_ADJ_BeforeBegin);
			if (includeSelf)
				yield return start;
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				int cch = -1;
				IHTMLElement elem;
				string text;
				IMarkupPointer_Left(mptr, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (((IHTMLDOMNode)elem).nodeType != 8)
						yield return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		public static void IMarkupPointer_Left(this IMarkupPointer pointer, bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, out string pchText)
		{
			// A negative pcch means no text is wanted; pchText is then null.
			bool haveText = pcch >= 0;
			// The buffer needs at least one element, because chars[0] is passed by reference even
			// when no text is requested.
			char[] chars = new char[pcch > 0 ? pcch : 1];
			pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			ppElement = null;
			// On return pcch holds the number of characters actually produced, so pchText uses
			// only that many.
			int hr = pointer.Left(fMove, ref pContext, ref ppElement, ref pcch, ref chars[0]);
			pchText = haveText ? new string(chars, 0, pcch) : null;
			// Any failing HRESULT, not only negative ones, is turned into an exception.
			if (hr != 0)
				throw new InvalidOperationException();
		}

		public static void IMarkupPointer_Right(this IMarkupPointer pointer, bool fMove, out MARKUP_CONTEXT_TYPE pContext, out IHTMLElement ppElement, ref int pcch, out string pchText)
		{
			bool haveText = pcch >= 0;
			char[] chars = new char[pcch > 0 ? pcch : 1];
			pContext = MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None;
			ppElement = null;
			int hr = pointer.Right(fMove, ref pContext, ref ppElement, ref pcch, ref chars[0]);
			pchText = haveText ? new string(chars, 0, pcch) : null;
			if (hr != 0)
				throw new InvalidOperationException();
		}

		public static IEnumerable<IHTMLElement> Forward(IHTMLElement start, bool includeSelf)
		{
			IMarkupPointer mptr;
			var markupServices = (IMarkupServices2)start.document;
			markupServices.CreateMarkupPointer(out mptr);
			// Starts inside start's opening tag, so its descendants come first, followed by
			// everything after it in the document.
			mptr.MoveAdjacentToElement(start, _ELEMENT_ADJACENCY.ELEM_ADJ_AfterBegin);
			if (includeSelf)
				yield return start;
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				int cch = -1;
				IHTMLElement elem;
				string text;
				IMarkupPointer_Right(mptr, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_NoScope)
				{
					if (((IHTMLDOMNode)elem).nodeType != 8)
						yield return elem;
				}
			}
			while (mctype != MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None);
		}

		/// <summary>
		/// Move backwards (towards the beginning of the document) through an element's descendants in the following order:
		/// Children, Children's Children, ..., Child's next sibling, ..., Parent
		/// </summary>
		public static IEnumerable<IHTMLElement> ReverseDescendants(IHTMLElement parent)
		{
			var parentNode = (IHTMLDOMNode)parent;
			var children = parentNode.childNodes;
			// Each child's descendants are yielded before the child itself, in last-to-first
			// order; text and comment nodes are not IHTMLElement and are skipped.
			for (int i = children.length - 1; i >= 0; i--)
			{
				var child = children.item(i) as IHTMLElement;
				if (child != null)
				{
					foreach (var desc in ReverseDescendants(child))
						yield return desc;
					yield return child;
				}
			}
		}

		/// <summary>
		/// Move forwards mm(towards the end of the document) through an element's descendants in the following order:
		/// Children, Children's Children, ..., Child's next sibling, ..., Parent
		/// </summary>
		public static IEnumerable<IHTMLElement> Descendants(IHTMLElement parent)
		{
			var parentNode = (IHTMLDOMNode)parent;
			var children = parentNode.childNodes;
			for (int i = 0; i < children.length; i++)
			{
				var child = children.item(i) as IHTMLElement;
				if (child != null)
				{
					// Pre-order: each child comes before its own descendants.
					yield return child;
					foreach (var desc in Descendants(child))
						yield return desc;
				}
			}
		}

		/// <summary>
		/// Trims whitespace off of the start and end of <paramref name="sel"/>
		/// </summary>
		/// <param name="sel"></param>
		public static void TrimSelection(IHTMLTxtRange sel)
		{
			// Whitespace is trimmed one character at a time, and the text is read again after each
			// move; an all-whitespace range ends up empty.
			if (sel.text == null)
				return;
			while (!string.IsNullOrEmpty(sel.text) && char.IsWhiteSpace(sel.text[0]))
				sel.moveStart("character", 1);
			while (!string.IsNullOrEmpty(sel.text) && char.IsWhiteSpace(sel.text[sel.text.Length-1]))
				sel.moveEnd("character", -1);
		}

		public static IEnumerable<IHTMLDOMNode> ForwardDOM(this IHTMLDOMNode start, bool includeSelf)
		{
			IHTMLDOMNode node = start;
			do
			{
				if (includeSelf || node != start)
					yield return node;

				// Pre-order walk that continues past start's own subtree to the end of the
				// document, not just through start's descendants.
				if (node.hasChildNodes())
					node = node.childNodes.item(0) as IHTMLDOMNode;
				else if (node.nextSibling != null)
					node = node.nextSibling;
				else
				{
					// go to first ancestor that has a next sibling
					while (node != null && node.nextSibling == null)
						node = node.parentNode;
					// Null here means the root was reached with no further sibling, which ends the
					// walk.
					if (node != null)
						node = node.nextSibling;
				}
			} while (node != null);
		}

		public static IEnumerable<IHTMLDOMNode> ReverseDOM(IHTMLDOMNode start, bool includeSelf)
		{
			IHTMLDOMNode node = start;
			do
			{
				if (includeSelf || node != start)
					yield return node;

				// Exact reverse of ForwardDOM: the previous sibling's deepest last descendant
				// comes before the sibling itself, and the parent comes after all its children.
				if (node.previousSibling != null)
				{
					node = node.previousSibling;
					while (node.lastChild != null)
						node = node.lastChild;
				}
				else
					node = node.parentNode;
			} while (node != null);
		}

		/// <summary>
		/// Moves <paramref name="range"/> to reference where <paramref name="node"/> is in the DOM.
		/// </summary>
		/// <remarks>If you want to move to the text of the element, not its start, use
		/// MoveToElementText(elem) for an enclosing ancestor elem of <paramref name="node"/>.
		/// </remarks>
		public static void MoveRangeToTextNode(IHTMLTxtRange range, IHTMLDOMNode node)
		{
			// Text ranges count characters, so the position is found from the nearest preceding
			// element sibling, or else from the parent's start, plus the lengths of the text nodes
			// in between.
			if (node.nodeType != 3) // a text node
				throw new ArgumentException("Not a text node");
			IHTMLDOMNode prev = node.previousSibling;
			int offset = 0;
			while (prev != null)
			{
				// For example, with [b-element, "ab", "cd", node], the range is placed after the
				// b-element, moved 4 characters, then extended by node's length.
				if (prev.nodeType == 1)
				{
					var prevElem = (IHTMLElement)prev;
					range.moveToElementText(prevElem);
					range.collapse(false);
					range.move("character", offset);
					range.moveEnd("character", node.nodeValue.ToString().Length);
					return;
				}
				if (prev.nodeType == 3)
					offset += prev.nodeValue.ToString().Length;
				prev = prev.previousSibling;
			}
			var parent = (IHTMLElement)node.parentNode;
			range.moveToElementText(parent);
			range.collapse(true);
			range.move("character", offset);
			range.moveEnd("character", node.nodeValue.ToString().Length);
		}

		public static void NewMakeRangeInsideSameParentElement(IHTMLTxtRange range, int charsToMove)
		{
			// Moves the range start backward, or the range end forward, by at most |charsToMove|
			// characters of text, stopping when a tag boundary is reached; the other end stays
			// where it was.
			if (charsToMove == 0)
				throw new ArgumentException("charsToMove must not be zero");

			bool backward = charsToMove < 0;
			var services = (IMarkupServices2)range.parentElement().document;
			IMarkupPointer start;
			services.CreateMarkupPointer(out start);
			IMarkupPointer end;
			services.CreateMarkupPointer(out end);
			services.MovePointersToRange(range, start, end);
			var mover = backward ? start : end;
			int delta = 0;
			MARKUP_CONTEXT_TYPE mctype;
			do
			{
				string text;
				// Only as many characters as are still owed are requested, so the total never goes
				// beyond |charsToMove|.
				int cch = Math.Abs(charsToMove) - delta;
				IHTMLElement elem;
				if (backward)
					IMarkupPointer_Left(mover, true, out mctype, out elem, ref cch, out text);
				else
					IMarkupPointer_Right(mover, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_Text)
					delta += cch;
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_EnterScope ||
					mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_ExitScope)
				{
					// Step back over the scope boundary that was just crossed.
					cch = 1;
					// The step back leaves the pointer on the text side of the boundary, inside
					// the same parent as before.
					if (backward)
						IMarkupPointer_Right(mover, true, out mctype, out elem, ref cch, out text);
					else
						IMarkupPointer_Left(mover, true, out mctype, out elem, ref cch, out text);
					break;
				}
			}
			while (delta < Math.Abs(charsToMove));

			// If no text was crossed, the range is left unchanged.
			if (delta == 0)
				return;
			services.MoveRangeToPointers(start, end, range);
		}

		/// <summary>
		/// Make (range.Start ... range.End) a range which is no longer than it was, but
		/// which is contained within the same parent element. i.e. if charsToMove &lt; 0,
		/// then change range.Start to be after the parent element start marker (if it's not already after the
		/// parent element start marker), removing charsToMove / 2 chars (and moving further till
		/// range.Start is beyond something which at the same level as the initial range.ParentElement.
		/// This will
		/// be either the first char of the parent element, or the start of a sibling element),
		/// else leaving range.Start unchanged.
		/// Similarly for a range going forwards.
		/// </summary>
		/// <param name="range">Range to be constrained</param>
		/// <param name="charsToMove">Chars to move Start or End forwards</param>
		public static void MakeRangeInsideSameParentElement(IHTMLTxtRange range, int charsToMove, bool allowExtraCharWhenMovingBackwards)
		{
			// Adaptor ranges take the markup-pointer path instead;
			// allowExtraCharWhenMovingBackwards has no effect there.
			if (range is HtmlRangeObjectAdaptor)
			{
				NewMakeRangeInsideSameParentElement(range, charsToMove);
				return;
			}

			if (charsToMove == 0)
				throw new ArgumentException("charsToMove must not be zero");
			bool backward = charsToMove < 0;
			var parent = range.parentElement();

			var testRange = range.duplicate();
			// Probing starts from the range end, one character at a time, until the parent element
			// changes or |charsToMove| is reached.
			testRange.collapse(false);
			int delta = 0;
			do
			{
				testRange.move("character", backward ? -1 : 1);
				if (parent != testRange.parentElement())
				{
					if (backward && allowExtraCharWhenMovingBackwards)
						delta++;
					break;
				}
				delta++;
			}
			while (delta != Math.Abs(charsToMove));


			if (delta == 0)
				return;
			// The range is collapsed to its end and then grown by delta characters, so the old
			// start is discarded. For example, with charsToMove -5 and a parent change on the
			// third step, delta is 2, or 3 when the extra character is allowed.
			range.collapse(false);
			if (backward)
				range.moveStart("character", -delta);
			else
				range.moveEnd("character", delta);
		}

		public static bool MoveToEditableRegion(IMarkupPointer pointer)
		{
			MARKUP_CONTEXT_TYPE mctype;
			IHTMLElement elem;
			int cch;
			string text;

			// Duplicate the pointer so we can roam away if we have to.
			var tryPtr = DuplicatePointer(pointer);
			// Look forward to find an editable surrounding element.
			// Don't try hopping sibling regions, that's just a lot of work and
			// we aren't likely to find something nice.
			for (int i = 0; i < 5; i++)
			{
				IHTMLElement forwardCurrentElement = null;
				// A failing HRESULT from CurrentScope is raised as an exception; reaching a null
				// scope means there is nothing left to check.
				if (tryPtr.CurrentScope(ref forwardCurrentElement) != 0)
					throw new InvalidOperationException();
				if (forwardCurrentElement == null)
					return false;
				if (IsScopeEditable(forwardCurrentElement))
				{
					pointer.MoveToPointer(tryPtr);
					return true;
				}
				cch = -1;
				IMarkupPointer_Right(tryPtr, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None) // end of doc
					break;
				// When heading forward, if we find a Body, we know we've
				// left the realm of editable regions which STAY in their location
				// relative to the root, and have passed into the sea of
				// child nodes we did not actually work with in AddPageMarkers.
				if (elem is IHTMLBodyElement)
				{
					cch = -1;
					// Step back out of the body, so the forward attempt stops before it.
					IMarkupPointer_Left(tryPtr, true, out mctype, out elem, ref cch, out text);
					break;
				}
			}

			// On the way forward, we did not find an acceptable element, or we
			// went out of bounds, so try backing up.
			tryPtr = DuplicatePointer(pointer);
			for (int i = 0; i < 5; i++)
			{
				IHTMLElement backwardCurrentElement = null;
				if (tryPtr.CurrentScope(ref backwardCurrentElement) != 0)
					throw new InvalidOperationException();
				if (backwardCurrentElement == null)
					return false;
				if (IsScopeEditable(backwardCurrentElement))
				{
					pointer.MoveToPointer(tryPtr);
					return true;
				}
				cch = -1;
				IMarkupPointer_Left(tryPtr, true, out mctype, out elem, ref cch, out text);
				if (mctype == MARKUP_CONTEXT_TYPE.CONTEXT_TYPE_None) // start of doc
					return false;
				// Although we're close to giving up, we didn't leave because
				// we encountered the body.
				if (elem is IHTMLBodyElement)
				{
					cch = -1;
					// The body was crossed going backwards, so the pointer is stepped back to its
					// side; this copy is then discarded and false is returned.
					IMarkupPointer_Right(tryPtr, true, out mctype, out elem, ref cch, out text);
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// E.g. for the WYSIWYG editor, the entire doc is generally not editable, but the style markups &lt; p &gt;
		/// within it are. Loses of our content marginalia are editable as well.
		/// </summary>
		public static bool IsScopeEditable(IHTMLElement elem)
		{
			if (elem == null)
				throw new ArgumentNullException("elem");
			do
			{
				// The nearest explicit contentEditable of "true" or "false" decides; the body, or
				// running out of ancestors, counts as editable.
				object o = elem.GetAttribute("contentEditable", 0);
				if (Equals(o, "false"))
					return false;
				if (Equals(o, "true") || elem is IHTMLBodyElement)
					return true; // all the way up
				elem = elem.parentElement;
			}
			while (elem != null);
			return true;
		}

		/// <summary>
		/// helper for debugging, not used in release code
		/// </summary>
		public static void DumpDOM(IHTMLDOMNode node)
		{
			while (node.parentNode != null)
				node = node.parentNode;
			DumpDOMNode(node, 0);
		}
		
		/// <summary>
		/// helper for debugging, not used in release code
		/// </summary>
		private static void DumpDOMNode(IHTMLDOMNode node, int indent)
		{
			for (int i = 0; i < indent; ++i)
				Console.Write("    ");
			Console.WriteLine("+{0}:{1}:{2}", node.nodeType, node.nodeName, node.nodeValue);
			var children = node.childNodes;
			for (int j = 0; j < children.length; ++j)
			{
				DumpDOMNode(children.item(j) as IHTMLDOMNode, indent+1);
			}
		}

		/// <summary>
		/// helper for debugging, not used in release code
		/// </summary>
		public static void PrintPos(IMarkupPointer ptr)
		{
			MARKUP_CONTEXT_TYPE mct;
			IHTMLElement elem;
			string text;
			// Peeks up to 1000 characters on each side without moving the pointer; the results are
			// left unused so that they can be inspected in a debugger.
			int cch = 1000;
			IMarkupPointer_Left(ptr, false, out mct, out elem, ref cch, out text);
			cch = 1000;
			IMarkupPointer_Right(ptr, false, out mct, out elem, ref cch, out text);
		}

	}
	#endregion
}
