/*
 * Adapts a Gecko DOM range to the IHTMLTxtRange and IHTMLTextRangeMetrics interfaces, so a range
 * can be addressed by character offsets into the document body. Each instance owns a
 * RangeDefinition that keeps three views of one span in step: the Offset and Length in characters,
 * a GeckoRange, and a Start and End RangePointer naming the nodes on each side of a boundary.
 * After Offset and Length change, UpdateRange rebuilds the GeckoRange through the offset-to-node
 * lookup and then the pointers. After the GeckoRange changes, UpdateRangePointersBasedUponRange
 * runs, and after the pointers change, UpdateRangeBasedUponRangePointers runs. select() copies the
 * range into the window's selection and registers this instance as the document selection in
 * SingleHtmlRangeObjectDocumentSelection, which SelectionChanged checks before it raises
 * "selectionchange".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Gecko;
using quavitra;
using Adaptor.GeckoExtenstions;

namespace Adaptor
{
	public class HtmlRangeObjectAdaptor : IHTMLTxtRange, IHTMLTextRangeMetrics, ICloneable
	{
		/// <summary>
		/// Whether this instance is the one registered as the document selection. The setter calls
		/// Set only when the value changes, so assigning false on an unregistered instance leaves
		/// another instance's registration in place.
		/// </summary>
		internal bool ActualSelection
		{
			get
			{
				return SingleHtmlRangeObjectDocumentSelection.IsDocumentSelection(this);
			}
			set
			{
				if (ActualSelection != value)
				{
					SingleHtmlRangeObjectDocumentSelection.Set(value ? this : null);
				}
			}
		}

		/// <summary>
		/// The window's selection, taken at construction and shared with clones; select() replaces
		/// its ranges and ScrollIntoView scrolls it.
		/// </summary>
		private readonly GeckoSelection m_selection;

		internal FirefoxHtmlEditor FirefoxHtmlEditor { get; private set; }

		/// <summary>
		/// Holds the offsets, the GeckoRange and the two boundary pointers; clones get a deep copy
		/// through RangeDefinition.Clone.
		/// </summary>
		private RangeDefinition m_rangeDefinition;

		/// <summary>
		/// May be null; when set, select() clears its cached range so it is read again.
		/// </summary>
		private HTMLSelectionObjectAdaptor m_parentSelectionObject;

		/// <summary>
		/// Skips the bounds checks of the Offset setter; move and moveStart use it after they have
		/// clamped or adjusted the value themselves.
		/// </summary>
		private void UncheckedSetOffset(int offset)
		{
			m_rangeDefinition.Offset = offset;
		}

		/// <summary>
		/// The setter checks the range 0..GetBodyLength() and throws ArgumentException outside it.
		/// It stores only the number, so callers must then rebuild the GeckoRange, as UpdateRange
		/// does.
		/// </summary>
		internal int Offset
		{
			get
			{
				return m_rangeDefinition.Offset;
			}
			private set
			{
				if (value > FirefoxHtmlEditor.GetBodyLength())
				{
					throw new ArgumentException("Offset > Body Length");
				}
				if (value < 0)
				{
					throw new ArgumentException("Offset < 0");
				}
				UncheckedSetOffset(value);
			}
		}

		/// <summary>
		/// Only negative values are rejected; the end is not checked against the body length.
		/// </summary>
		internal int Length
		{
			get
			{
				return m_rangeDefinition.Length;
			}
			private set
			{
				if (value < 0)
				{
					throw new ArgumentException("Length < 0");
				}
				m_rangeDefinition.Length = value;
			}
		}

		internal RangePointer GetStartPointer()
		{
			return m_rangeDefinition.Start;
		}

		internal RangePointer GetEndPointer()
		{
			return m_rangeDefinition.End;
		}


		/// <summary>
		/// Both arguments are cast to MarkupPointerAdaptor. The pointers are ordered by character
		/// offset so that Start comes before End. For example, a start at 10 and a finish at 4 are
		/// swapped, giving Offset 4 and Length 6. The GeckoRange is then rebuilt from the pointers.
		/// </summary>
		internal void SetFromMarkupPointers(IMarkupPointer pPointerStart, IMarkupPointer pPointerFinish)
		{
			var start = (MarkupPointerAdaptor)pPointerStart;
			var finish = (MarkupPointerAdaptor)pPointerFinish;
			m_rangeDefinition.Start = start.GetRangeDefinition();
			m_rangeDefinition.End = finish.GetRangeDefinition();

			var offsetStart = start.GetCharaterOffset();
			var offsetEnd = finish.GetCharaterOffset();
			if (offsetStart > offsetEnd)
			{
				// ReSharper disable once SwapViaDeconstruction
				var temp = offsetStart;
				m_rangeDefinition.Start = finish.GetRangeDefinition();
				m_rangeDefinition.End = start.GetRangeDefinition();
				offsetStart = offsetEnd;
				offsetEnd = temp;
			}

			// Offset is set first because Length is computed from it.
			Offset = offsetStart;
			Length = offsetEnd - Offset;

			m_rangeDefinition.UpdateRangeBasedUponRangePointers();
		}

		/// <summary>
		/// Sets the character span and lets UpdateRange place the GeckoRange and the pointers for
		/// the new values.
		/// </summary>
		public void SetOffsetAndLength(int offset, int length)
		{
			var oldOffset = Offset;
			var oldLength = Length;
			Offset = offset;
			Length = length;
			m_rangeDefinition.UpdateRange(oldOffset, oldLength, offset, length);
		}

		/// <summary>
		/// The caller supplies both the range and its offsets, and they are not checked against
		/// each other; the pointers are derived from the range.
		/// </summary>
		public void SetRange(GeckoRange range, int offset, int length)
		{
			Offset = offset;
			Length = length;
			m_rangeDefinition.Range = range;
			m_rangeDefinition.UpdateRangePointersBasedUponRange();
		}

		/// <summary>
		/// Covers the body from its first child position to just after the body node, with Offset 0
		/// and Length equal to the whole body length.
		/// </summary>
		public void SelectAll()
		{
			var document = FirefoxHtmlEditor.Document;
			var body = document.Body;

			Offset = 0;
			Length = FirefoxHtmlEditor.GetBodyLength();

			m_rangeDefinition.Range.SetStart(body, 0);
			m_rangeDefinition.Range.SetEndAfter(body);

			m_rangeDefinition.UpdateRangePointersBasedUponRange();
		}

		/// <summary>
		/// The node at the start boundary. After an end tag, it is the node that follows that
		/// element. For an element with children, it walks Range.StartOffset siblings from the
		/// first child, and the ?? keeps the last child rather than running off the end. For
		/// example, StartOffset 2 gives the third child.
		/// </summary>
		internal GeckoNode AnchorNode
		{
			get
			{
				if (m_rangeDefinition.Start.LeftNodeIsAnEndTag)
				{
					return m_rangeDefinition.Start.LeftNode.GetNextNode();
				}

				var node = m_rangeDefinition.Start.LeftNode;
				if (node is GeckoHtmlElement)
				{
					if (!node.HasChildNodes)
					{
						return node;
					}
					node = node.FirstChild;
					for (var i = 0; i < m_rangeDefinition.Range.StartOffset; i++)
					{
						node = node.NextSibling ?? node;
					}
				}
				return node;
			}
		}

		/// <summary>
		/// Text offset inside the start pointer's left node; text reads from AnchorNode at this
		/// offset.
		/// </summary>
		internal int AnchorLocalOffset
		{
			get { return m_rangeDefinition.Start.LocalTextOffset; }
		}

		/// <summary>
		/// Mirrors AnchorNode for the end boundary, counting siblings by Range.EndOffset.
		/// </summary>
		internal GeckoNode EndNode
		{
			get
			{

				if (m_rangeDefinition.End.LeftNodeIsAnEndTag)
				{
					return m_rangeDefinition.End.LeftNode.GetNextNode();
				}

				var node = m_rangeDefinition.End.LeftNode;
				if (node is GeckoHtmlElement)
				{
					if (!node.HasChildNodes)
					{
						return node;
					}
					node = node.FirstChild;

					for (var i = 0; i < m_rangeDefinition.Range.EndOffset; i++)
					{
						node = node.NextSibling ?? node;
					}
				}
				return node;
			}
		}

		internal int EndNodeLocalOffset
		{
			get { return m_rangeDefinition.End.LocalTextOffset; }
		}

		/// <summary>
		/// Copy constructor used by Clone. The range definition, including its GeckoRange, is
		/// deep-copied, while the editor, the selection and the parent selection object are shared.
		/// Assigning false calls Set(null) only if the new instance reports itself as the document
		/// selection.
		/// </summary>
		protected HtmlRangeObjectAdaptor(HtmlRangeObjectAdaptor toClone)
		{
			FirefoxHtmlEditor = toClone.FirefoxHtmlEditor;
			m_rangeDefinition = (RangeDefinition) toClone.m_rangeDefinition.Clone();
			m_selection = toClone.m_selection;
			ActualSelection = false;
			m_parentSelectionObject = toClone.m_parentSelectionObject;
		}

		/// <summary>
		/// Same as the three-argument form with no parent selection object.
		/// </summary>
		public HtmlRangeObjectAdaptor(FirefoxHtmlEditor adaptor, bool isSelection) : this(adaptor, isSelection, null)
		{
		}


		/// <summary>
		/// Offset and Length start at zero and are not derived from the initial range. A selection
		/// instance starts from the selection's first range, and any other instance starts from a
		/// new range created by the document.
		/// </summary>
		public HtmlRangeObjectAdaptor(FirefoxHtmlEditor adaptor, bool isSelection, HTMLSelectionObjectAdaptor parentSelectionObject)
		{
			FirefoxHtmlEditor = adaptor;
			ActualSelection = isSelection;
			// The lookup maps a body character offset to the node that contains it; UpdateRange
			// calls it to place both ends.
			m_rangeDefinition = new RangeDefinition(o => FirefoxHtmlEditor.FindNodeThatContainsOffset(o));
			m_selection = adaptor.Window.Selection;
			if (isSelection)
			{
				m_rangeDefinition.Range = m_selection.GetRangeAt(0);
			}
			else
			{
				m_rangeDefinition.Range = FirefoxHtmlEditor.Document.CreateRange();
			}
			m_parentSelectionObject = parentSelectionObject;
		}

		/// <summary>
		/// Raises the event only for the instance registered as the document selection, so
		/// duplicates and clones move silently.
		/// </summary>
		private void SelectionChanged()
		{
			if (ActualSelection)
			{
				FirefoxHtmlEditor.InvokeHtmlEvent("selectionchange");
			}
		}

		/// <summary>
		/// For each child of element, yields an element child together with all its descendant
		/// elements in preorder, and yields a non-element child directly. Text inside nested
		/// elements is not yielded. For example, body &gt; ["a", p &gt; ["b", span]] gives "a", p,
		/// span.
		/// </summary>
		internal IEnumerable<GeckoNode> GetAllElementsAndAllDirectNodes(GeckoHtmlElement element)
		{
			foreach (var node in element.ChildNodes)
			{
				if (node is GeckoHtmlElement)
				{
					foreach (var n in GetAllElementsInner(node as GeckoHtmlElement))
					{
						yield return n;
					}
				}
				else
				{
					yield return node;
				}
			}
		}

		/// <summary>
		/// Preorder walk that yields element nodes only.
		/// </summary>
		IEnumerable<GeckoNode> GetAllElementsInner(GeckoHtmlElement element)
		{
			yield return element;
			foreach (var node in element.ChildNodes)
			{
				if (node is GeckoHtmlElement)
				{
					foreach (var n in GetAllElementsInner(node as GeckoHtmlElement))
					{
						yield return n;
					}
				}
			}
		}

		/// <summary>
		/// Like GetAllElementsAndAllDirectNodes, but nothing is yielded until startElement is
		/// reached, and a yielded element's descendants are not. After the first yielded element,
		/// direct non-element children are included too.
		/// </summary>
		internal IEnumerable<GeckoNode> GetAllElementsAndAllDirectNodesFromElementToEnd(GeckoHtmlElement element, GeckoHtmlElement startElement)
		{
			var found = false;
			if (element.Equals(startElement))
			{
				found = true;
			}
			foreach (var node in element.ChildNodes)
			{
				if (node is GeckoHtmlElement)
				{
					foreach (var n in GetAllElementsInnerFromNodeToEnd(node as GeckoHtmlElement, startElement, found))
					{
						yield return n;
						// After anything has been yielded, the later non-element children of the
						// top element are yielded too.
						found = true;
					}
				}
				else if (found)
				{
					yield return node;
				}
			}
		}

		/// <summary>
		/// Carries the found flag down from the caller so that elements after startElement are
		/// yielded whole.
		/// </summary>
		IEnumerable<GeckoNode> GetAllElementsInnerFromNodeToEnd(GeckoHtmlElement element, GeckoHtmlElement startElement, bool inheritFound)
		{
			var found = inheritFound;
			if (element.Equals(startElement))
			{
				yield return element;
				// Non-element siblings that follow startElement inside its parent are yielded
				// right after it, because the recursion below visits only element children.
				var parent = startElement.Parent;
				foreach (var child in parent.ChildNodes)
				{
					if (found && !(child is GeckoHtmlElement))
					{
						yield return child;
					}
					if (child.Equals(startElement))
					{
						found = true;
					}
				}
			}
			else if (found)
			{
				yield return element;
			}
			// An element given holds its descendants' text, so they are not given again.
			if (found)
				yield break;
			foreach (var node in element.ChildNodes)
			{
				if (node is GeckoHtmlElement)
				{
					foreach (var n in GetAllElementsInnerFromNodeToEnd(node as GeckoHtmlElement, startElement, found))
					{
						yield return n;
					}
				}
			}
		}

		/// <summary>
		/// Returns the element that holds the start of the range, falling back to the body for a
		/// missing or document container. Two start positions are moved forward on a temporary
		/// clone before the common ancestor is taken, so the live range is untouched. The first is
		/// a start just after an end tag. The second is a non-empty range whose start sits at the
		/// end of a text node; for example, local offset 2 in the text "ab".
		/// </summary>
		internal GeckoHtmlElement ParentElementInternal()
		{
			if (m_rangeDefinition.Range.StartContainer == null)
			{
				return FirefoxHtmlEditor.Document.Body;
			}
			if (m_rangeDefinition.Range.StartContainer.NodeType == NodeType.Document)
			{
				return FirefoxHtmlEditor.Document.Body;
			}


			GeckoNode ancestor = null;
			if (m_rangeDefinition.Start.LeftNodeIsAnEndTag)
			{
				var tempRange = m_rangeDefinition.Range.CloneRange();
				var test = m_rangeDefinition.Start.LeftNode.NextSibling;
				// With no next sibling, the node after the left node's last child in document
				// order is used instead.
				if(test == null && m_rangeDefinition.Start.LeftNode.LastChild != null)
				{
					test = m_rangeDefinition.Start.LeftNode.LastChild.GetDocumentOrderNextNode();
				}
				if (test != null)
				{
					tempRange.SetStart(test, 0);
				}
				else
				{
					tempRange.SetStartAfter(m_rangeDefinition.Start.LeftNode);
				}
				ancestor = tempRange.CommonAncestorContainer;
			}
			else if (m_rangeDefinition.Length > 0 &&
				m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
				m_rangeDefinition.Start.LeftNode.GetNodeLength() == m_rangeDefinition.Start.LocalTextOffset)
			{
				var tempRange = m_rangeDefinition.Range.CloneRange();
				var nextNode = m_rangeDefinition.Start.LeftNode.GetDocumentOrderNextNode();
				if (nextNode != null)
				{
					tempRange.SetStart(nextNode,0);
				}
				else
				{
					tempRange.SetStartAfter(m_rangeDefinition.Start.LeftNode);
				}
				ancestor = tempRange.CommonAncestorContainer;
			}
			else
			{
				ancestor = m_rangeDefinition.Range.CommonAncestorContainer;
			}

			if (ancestor.NodeType == NodeType.Document)
			{
				return FirefoxHtmlEditor.Document.Body;
			}
			
			// A text common ancestor is mapped to its parent element.
			if (ancestor is GeckoHtmlElement)
			{
				return (GeckoHtmlElement)ancestor;
			}
			return ancestor.ParentElement;
		}

		/// <summary>
		/// Returns false and leaves str unchanged when it has no LF, CR or tab. Otherwise it escapes
		/// markup characters, then turns line breaks into &lt;br&gt; and tabs into &amp;nbsp;. CRLF is replaced first so it gives
		/// one &lt;br&gt;, not two. A space after a break becomes &amp;nbsp; so it is not
		/// collapsed.
		/// </summary>
		private static bool PerformCharacterReplacements(ref string str)
		{
			if (str.IndexOfAny("\x0A\x0D\x09".ToCharArray()) == -1)
			{
				return false;
			}

			var value = new StringBuilder(Utilities.StringUtils.EscapeHtml(str));

			value.Replace("\x0D\x0A", "<br>");
			// Example: "a\n b" becomes "a<br>&nbsp;b"; this runs before the lone "\n" rule, which
			// would otherwise take the break first.
			value.Replace("\x0A\x20", "<br>&nbsp;");
			value.Replace("\x0D\x20", "<br>&nbsp;");
			value.Replace("\x09", "&nbsp;");
			value.Replace("\x0A", "<br>");
			value.Replace("\x0D", "<br>");

			str = value.ToString();

			return true;
		}

		/// <summary>
		/// Returns the content-editable ancestor of the range end when focus should move to it;
		/// otherwise returns null. Null comes back when this window is not the focused one
		/// (compared by window name), when there is no editable ancestor, or when focus is already
		/// inside that ancestor. If the range has no end container, the body is returned.
		/// </summary>
		protected GeckoHtmlElement GetContentEditableBlockNeedingToBeFocus()
		{
			var node = m_rangeDefinition.Range.EndContainer;
			if (node == null)
			{
				return FirefoxHtmlEditor.Document.Body;
			}
			var focusedWindow = FirefoxHtmlEditor.WebBrowserFocus.GetFocusedWindowAttribute();
			using (var windowName = new nsAString())
			{
				focusedWindow.GetNameAttribute(windowName);
				if (FirefoxHtmlEditor.Window.Name != windowName.ToString())
				{
					return null; // Our window is NOT focused
				}
			}

			var element = node.NodeType == NodeType.Element ? (GeckoHtmlElement)node : node.ParentElement;
			var contentEditableAncestor = element.GetFirstContentEditableElement();
			if (contentEditableAncestor == null)
			{
				return null;
			}
			
			// ReSharper disable once PossibleNullReferenceException
			var focusedElement = FirefoxHtmlEditor.WebBrowserFocus.GetFocusedElementAttribute();
			// Walks up from the focused element. Reaching a non-element parent without meeting the
			// editable ancestor means focus lies outside it.
			while (focusedElement != null && focusedElement != contentEditableAncestor.DomObject)
			{
				var temp = focusedElement.GetParentNodeAttribute();
				if (!(temp is nsIDOMElement))
				{
					focusedElement = null;
					break;
				}
				focusedElement = (nsIDOMElement) temp;
			}
			if (focusedElement == null)
			{
				return contentEditableAncestor;
			}
			return null;
		}

		/// <summary>
		/// Acts on the window selection rather than on this object's own GeckoRange, so a range
		/// that isn't the selection should be selected first.
		/// </summary>
		public void ScrollIntoView()
		{
			var nSelectionPrivate = (nsISelectionPrivate) m_selection.DomSelection;
			nSelectionPrivate.ScrollIntoView((short) 1, false,
											 (short) 0,
											 (short) 0);
		}

		#region IHTMLTxtRange Members

		/// <summary>
		/// Returns null for an empty range. For a span within one element it returns its escaped text.
		/// Otherwise it concatenates nodes from the start element up to the end element, trimming
		/// the first by localStart and the last by the remaining localLength.
		/// </summary>
		public string htmlText
		{
			get
			{
				if (Length == 0) return null;
				// The end element is searched from startNode onward. localStartOffset is relative
				// to the start element and localEndOffset is relative to the end node. For
				// example, Offset 12, start StartOffset 10 and Length 3 take Substring(2, 3).
				var startNode = FirefoxHtmlEditor.FindElementThatContainsOffset(Offset);
				var endNode = FirefoxHtmlEditor.FindElementThatContainsOffset(Offset + Length, startNode);
				var start = FirefoxHtmlEditor.FindNodeThatContainsOffset(Offset, startNode);
				var end = FirefoxHtmlEditor.FindNodeThatContainsOffset(Offset + Length, endNode);
				var localStartOffset = Offset - startNode.StartOffset;
				var localEndOffset = Offset + Length - end.StartOffset;

				if (startNode.Element.Equals(end.Node))
				{
					return Utilities.StringUtils.EscapeHtml(startNode.Element.TextContent.Substring(localStartOffset, localEndOffset - localStartOffset));
				}
				// When the start element is the body and both ends fall in one node, the text is
				// cut from that node directly.
				if (startNode.Element.TagName.ToLowerInvariant() == "body" && start.Node.Equals(end.Node))
				{
					return Utilities.StringUtils.EscapeHtml(start.Node.TextContent.Substring(Offset - start.StartOffset, Length));
				}
				var htmlTextBuilder = new StringBuilder();
				// localLength counts the characters still to emit, and localStart counts the
				// characters still to skip before output begins.
				var localLength = Length;
				var localStart = localStartOffset;
				var found = false;
				foreach (var node in GetAllElementsAndAllDirectNodesFromElementToEnd(FirefoxHtmlEditor.Document.Body, startNode.Element))
				{
					if (start.Node.Equals(node) || startNode.Element.Equals(node))
					{
						found = true;
					}
					if (!found)
					{
						continue;
					}

					if (node is GeckoHtmlElement)
					{
						var element = (GeckoHtmlElement) node;
						// Whole nodes lying before the start are skipped. For example, localStart
						// 5 and a node of length 3 leave localStart 2 for the next node.
						if (localStart > 0)
						{
							if (localStart > node.TextContent.Length)
							{
								localStart -= node.TextContent.Length;
								continue;
							}
							// A deep clone is trimmed so that the live document is never changed
							// by reading htmlText.
							element = (GeckoHtmlElement) element.CloneNode(true);
							element.TextContent = node.TextContent.Substring(localStart);
							localStart = 0;
						}
						if (localLength < element.TextContent.Length)
						{
							element = (GeckoHtmlElement) element.CloneNode(true);
							// Cuts off the excess. For example, an element length of 10 with
							// localLength 4 trims 6 characters from the end.
							element.TrimInnerHtmlEnd(element.GetElementLength() - localLength);
						}
						localLength -= element.GetElementLength();
						if (element.GetElementLength() != 0)
						{
							// Elements after the start element lie in the range from their beginning.
							if (!startNode.Element.Equals(node) || ((GeckoNode)startNode.Element).FirstChild.Equals(start.Node))
							{
								htmlTextBuilder.Append(element.OuterHtml);
							}
							else
							{
								htmlTextBuilder.Append(Utilities.StringUtils.EscapeHtml(element.TextContent));
							}
						}
					}
					else
					{
						var markUp = node.TextContent;
						if (localStart > 0)
						{
							if (localStart > node.TextContent.Length)
							{
								localStart -= node.TextContent.Length;
								continue;
							}
							markUp = markUp.Substring(localStart);
							localStart = 0;
						}
						if (localLength < markUp.Length)
						{
							markUp = markUp.Substring(0, localLength);
						}
						localLength -= markUp.Length;
						htmlTextBuilder.Append(Utilities.StringUtils.EscapeHtml(markUp));
					}
					// Stops when the requested characters are used up or the end element has been
					// emitted.
					if (localLength <= 0 || endNode.Element.Equals(node))
					{
						break;
					}
				}
				// Non-breaking space characters are written back as the &nbsp; entity.
				return htmlTextBuilder.ToString().Replace("\xA0".ToString(), "&nbsp;");
			}
		}

		public string text
		{
			get
			{
				// Reads Length characters starting at the anchor node and its local offset, and
				// returns null for an empty result.
				var strToReturn = FirefoxHtmlEditor.GetCharacters(AnchorNode, AnchorLocalOffset, Length);
				if (string.IsNullOrEmpty(strToReturn))
				{
					return null;
				}

				// http://www.mozilla.org/editor/editordocs/FrequentlyAskedQuestions.html#oddcharacter
				return strToReturn.Replace('\xA0', ' ');
			}
			set
			{
				var oldOffset = Offset;
				var oldLength = Length;
				// Text with line breaks or tabs becomes markup. The selected text is deleted, the
				// markup is inserted at Offset, and Offset advances by the count that
				// InsertHtmlAdjustingSelection returns.
				if (PerformCharacterReplacements(ref value))
				{
					// Complex case

					if (Length > 0)
					{
						//Remove current selection.
						FirefoxHtmlEditor.DeleteText(Offset, Offset + Length);
					}

					Offset = Offset + FirefoxHtmlEditor.InsertHtmlAdjustingSelection(value.Replace('\xA0', ' '), Offset);
					
				}
				else
				{
					if (Length == 0 && m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text)
					{
						// This works when inserting text into an existing node.
						// Most keyboard keys go through here. 
						// Other letters, such as ']', are thrown back out to the 'else' below. 
						// For some reason, this only works when the selection length is 0.

						var anchorOffset = 0;
						var endPointOffset = 0;
						// The selection's anchor and end offsets are captured before the node
						// changes, so they can be shifted afterwards by the inserted length.
						FirefoxHtmlEditor.GetAnchorAndEndPointOffsets(out anchorOffset, out endPointOffset);
						
						m_rangeDefinition.Start.LeftNode.TextContent = m_rangeDefinition.Start.LeftNode.TextContent.Insert(m_rangeDefinition.Start.LocalTextOffset, value);

						FirefoxHtmlEditor.AdjustSelectionAfterTextInsertion(Offset, value.Length, anchorOffset, endPointOffset);
					}
					else if (m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text && 
						m_rangeDefinition.Start.LeftNode.Equals(m_rangeDefinition.End.LeftNode))
					{
						// Used when typing letters such as ']' and while text is selected.
						var anchorOffset = 0;
						var endPointOffset = 0;
						FirefoxHtmlEditor.GetAnchorAndEndPointOffsets(out anchorOffset, out endPointOffset);
						var node = m_rangeDefinition.Start.LeftNode;
						var localStart = m_rangeDefinition.Start.LocalTextOffset;
						var localLength = m_rangeDefinition.Length;
						// Replaces the selected part of a single text node in place. The selection
						// shift is the net change; for example, three characters replaced by one
						// give -2.
						node.TextContent = node.TextContent.Remove(localStart, localLength).Insert(localStart, value);
						
						FirefoxHtmlEditor.AdjustSelectionAfterTextInsertion(Offset, value.Length - localLength, anchorOffset, endPointOffset);
					}
					else
					{
						try
						{
							// Complex case
							var textNode = FirefoxHtmlEditor.Document.CreateTextNode(value);
							var containingElement = FirefoxHtmlEditor.Document.CreateElement("temp");
							// Wrapping the range in a scratch element and then swapping that
							// element for a text node replaces the range's contents. When Gecko
							// rejects the surround with a COMException, SetCharacters is used
							// instead.
							m_rangeDefinition.Range.SurroundContents(containingElement);
							// ReSharper disable once PossibleNullReferenceException
							containingElement.ParentElement.ReplaceChild(textNode, containingElement);
						}
						catch (COMException)
						{
							FirefoxHtmlEditor.SetCharacters(value, Offset, Length);
						}
					}

					// Moves the offset past the inserted text.
					Offset += value.Length;
				}

				// Every path leaves a collapsed range after the new text, and the GeckoRange and
				// pointers are rebuilt from it.
				Length = 0;

				m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);

				// The document selection is re-applied so the caret shows the new position.
				if (ActualSelection)
				{
					select();
				}
			}
		}

		public IHTMLElement parentElement()
		{
			return HTMLElementAdaptor.CreateElementAdaptor(FirefoxHtmlEditor, ParentElementInternal());
		}

		/// <summary>
		/// The new instance is not a selection and has no parent selection object. Its fresh range
		/// definition is replaced by a clone of this one.
		/// </summary>
		public IHTMLTxtRange duplicate()
		{
			var htmlRangeObjectAdaptor = new HtmlRangeObjectAdaptor(FirefoxHtmlEditor, false);
			htmlRangeObjectAdaptor.m_rangeDefinition = (RangeDefinition) m_rangeDefinition.Clone();
			return htmlRangeObjectAdaptor;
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

		/// <summary>
		/// Has no effect on an empty range. Otherwise the range collapses to its start, keeping
		/// Offset, or to its end, moving Offset by Length. The GeckoRange is then rebuilt from the
		/// copied pointer rather than through UpdateRange.
		/// </summary>
		public void collapse(bool start)
		{
			if (Length == 0)
			{
				return;
			}
			if (start)
			{
				Length = 0;

			}
			else
			{
				Offset += Length;
				Length = 0;
			}

			if (start)
			{
				m_rangeDefinition.End = (RangePointer) m_rangeDefinition.Start.Clone();
			}
			else
			{
				m_rangeDefinition.Start = (RangePointer) m_rangeDefinition.End.Clone();
			}
			
			m_rangeDefinition.UpdateRangeBasedUponRangePointers();
		}

		public void temp9()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Only the "character" unit is handled. The fast path covers a collapsed caret inside a
		/// text node that moves left without leaving the node. It shifts the pointer offsets
		/// directly and returns Count unchanged, without raising selectionchange; for example,
		/// local offset 5 and Count -3 give 2.
		/// </summary>
		public int move(string Unit, int Count)
		{
			var oldOffset = Offset;
			var oldLength = Length;

			if (Unit != "character")
			{
				throw new NotImplementedException();
			}

			if (Length == 0 && m_rangeDefinition.Start.LeftNode != null && m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
				Count < 0 && m_rangeDefinition.Start.LocalTextOffset >= -Count)
			{
				m_rangeDefinition.Start.LocalTextOffset -= -Count;
				m_rangeDefinition.End.LocalTextOffset = m_rangeDefinition.Start.LocalTextOffset;
				m_rangeDefinition.UpdateRangeBasedUponRangePointers();
				UncheckedSetOffset(Offset + Count);

				return Count;
			}
			else
			{
				var unCountedAmount = Count;
				// Clamps at the body start. For example, Offset 4 and Count -10 give Count -4, and
				// -4 is returned.
				if (Count < -Offset)
				{
					Count = -Offset;
					unCountedAmount = Count;
				}
				var bodyLength = FirefoxHtmlEditor.GetBodyLength();
				if (Count + Offset > bodyLength)
				{
					Count = FirefoxHtmlEditor.GetBodyLength() - Offset;
					unCountedAmount = FirefoxHtmlEditor.GetBodyLength() - Offset;
				}
				// This path always collapses the range, even when Count is 0, and raises
				// selectionchange only if it actually moved.
				Length = 0;
				UncheckedSetOffset(Offset + Count);
				m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
				if (Count != 0)
				{
					SelectionChanged();
				}
				return unCountedAmount;
			}
		}

		public int moveStart(string unit, int count)
		{
			var oldOffset = Offset;
			var oldLength = Length;
			if (unit != "character")
			{
				throw new NotImplementedException();
			}

			// Fast path: the start moves left inside its text node, and the length grows by the
			// same amount. The Int32.MinValue check is there because negating it would overflow.
			if (m_rangeDefinition.Start.LeftNode != null && m_rangeDefinition.Start.LeftNode.NodeType == NodeType.Text &&
				count < 0 && count > Int32.MinValue &&
				m_rangeDefinition.Start.LocalTextOffset >= -count)
			{
				m_rangeDefinition.Start.LocalTextOffset -= -count;
				m_rangeDefinition.UpdateRangeBasedUponRangePointers();
				UncheckedSetOffset(Offset + count);
				m_rangeDefinition.Length += -count;
				return count;
			}
			else if (count > 0 && count <= Length)
			{
				// Example: Offset 5, Length 4 and count 3 give Offset 8 and Length 1.
				Offset += count;
				Length -= count;
			}
			else if (count > 0 && count > Length)
			{
				// The start passes the end, so the range collapses at the new start, clamped to
				// the body length. For example, Offset 5, Length 2 and count 4 give Offset 9 and
				// Length 0.
				if (count + Offset > FirefoxHtmlEditor.GetBodyLength())
				{
					count = FirefoxHtmlEditor.GetBodyLength() - Offset;
				}
				Offset += count;
				Length = 0;
			}
			else if (count < 0)
			{
				// The start is clamped at 0, and the length grows by the distance actually moved.
				if (count + Offset < 0)
				{
					count = -Offset;
				}
				Offset += count;
				Length += Math.Abs(count);
			}

			m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);

			return count;
		}

		public int moveEnd(string unit, int count)
		{
			var oldOffset = Offset;
			var oldLength = Length;

			if (unit != "character")
			{
				throw new NotImplementedException();
			}
			// The fast path needs the new end to stay strictly inside the text node; an end that
			// lands exactly on the node's length takes the general path.
			if (m_rangeDefinition.End.LeftNode != null && m_rangeDefinition.End.LeftNode.NodeType == NodeType.Text &&
				count > 0 &&
				m_rangeDefinition.End.LeftNode.GetNodeLength() > m_rangeDefinition.End.LocalTextOffset + count)
			{
				m_rangeDefinition.End.LocalTextOffset += count;
				m_rangeDefinition.UpdateRangeBasedUponRangePointers();
				m_rangeDefinition.Length += count;
				return count;
			}
			// The end passes the start, so the range collapses at the new end. For example, Offset
			// 10, Length 3 and count -5 give Offset 8. Checking for MinValue first avoids the
			// OverflowException from Math.Abs.
			if (count < 0 && (count == Int32.MinValue || Math.Abs(count) > Length))
			{
				if (count + Offset + Length < 0)
				{
					count = -(Offset + Length);
				}
				Offset += count + Length;
				Length = 0;
			}
			else if (count > 0 && count + Offset + Length > FirefoxHtmlEditor.GetBodyLength())
			{
				// Clamps the end to the body length and returns the distance actually moved.
				count = FirefoxHtmlEditor.GetBodyLength() - (Offset + Length);
				Length += count;
			}
			else
			{
				Length += count;
			}

			m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);

			return count;
		}

		public void select()
		{
			// can't select an element accidentally slightly after html text
			m_rangeDefinition.EnsureInsertionPointIsInContentEditableBlock();
			// The insertion point is adjusted before the selection's ranges are replaced, so the
			// selection receives the final position.
			if (m_selection.RangeCount > 0)
			{
				m_selection.RemoveAllRanges();
			}
			m_selection.AddRange(m_rangeDefinition.Range);

			var contentEditableElement = GetContentEditableBlockNeedingToBeFocus();
			if (contentEditableElement != null)
			{
				FirefoxHtmlEditor.SelectionUpdaterManager.SetFocus(contentEditableElement);
			}

			if (m_parentSelectionObject != null)
			{
				m_parentSelectionObject.ClearCachedRange();
			}
			// Registration comes before SelectionChanged because the event is raised only for the
			// registered instance.
			ActualSelection = true;
			SelectionChanged();
		}

		/// <summary>
		/// The selected contents are deleted first and the range is collapsed. The markup is then
		/// inserted with one of four helpers, chosen by the nodes around the boundary, and Offset
		/// advances by the count the helper returns.
		/// </summary>
		public void pasteHTML(string html)
		{
			var oldOffset = Offset;
			var oldLength = Length;
			if (Length > 0)
			{
				m_rangeDefinition.Range.DeleteContents();
			}
			Length = 0;

			int offset;
			if (m_rangeDefinition.End.RightNode.NodeType == NodeType.Element && !m_rangeDefinition.End.RightNodeIsAndEndTag)
			{
				// The boundary sits just before an element's start tag. The holder is created
				// before the insertion, and the element it returns afterwards is where the caret
				// is placed.
				var holder = new ElementHolder(FirefoxHtmlEditor, (GeckoHtmlElement) m_rangeDefinition.End.RightNode);
				
				offset = FirefoxHtmlEditor.InsertHtmlBefore(html, m_rangeDefinition.End.RightNode);
				var element = holder.GetElement();
				m_rangeDefinition.Range.SetStartBefore(element);
				m_rangeDefinition.Range.Collapse(true);
				m_rangeDefinition.UpdateRangePointersBasedUponRange();
				try
				{
					Offset = oldOffset + offset;
				}
				catch (ArgumentException e)
				{
					// An out-of-bounds offset is rethrown with the pasted html, the offsets, the
					// body length and the body markup attached.
					string msg = string.Format("FB30103: Invalid update of Offset. \nhtml = '{0}'\noldOffset = {1}, oldLength = {2}, htmlCharacterOffsetLength = {3}, afterPasteBodyLength = {4}, afterPasteBodyOuterHtml = {5}",
					                           html, oldOffset, oldLength, offset, FirefoxHtmlEditor.GetBodyLength(), FirefoxHtmlEditor.Document.Body.OuterHtml);
					throw new ApplicationException(msg, e);
				}
				// Returns early because the range was already placed from the DOM.
				return;
			}
			else if (m_rangeDefinition.End.RightNode.NodeType == NodeType.Element && m_rangeDefinition.End.RightNodeIsAndEndTag && m_rangeDefinition.End.LeftNode.NodeType != NodeType.Text)
			{
				// The boundary is before an element's end tag and not after text, so the markup is
				// appended as the element's last child.
				offset = FirefoxHtmlEditor.AppendHtmlAfterLastChildOfElement(html, (GeckoHtmlElement)m_rangeDefinition.End.RightNode);
			}
			else if (m_rangeDefinition.Start.RightNode.NodeType == NodeType.Text && m_rangeDefinition.Start.LocalTextOffset == 0)
			{
				// The start is at the beginning of a text node. Markup goes after the left node
				// when that node is not an element, is a closed element or is a br; otherwise it
				// goes in as the first child of that element.
				offset = (m_rangeDefinition.Start.LeftNode.NodeType != NodeType.Element ||
				        m_rangeDefinition.Start.LeftNodeIsAnEndTag ||
				        m_rangeDefinition.Start.LeftNode.IsBr()) ?
				        	FirefoxHtmlEditor.InsertHtmlAfter(html, m_rangeDefinition.Start.LeftNode) :
				            FirefoxHtmlEditor.InsertHtmlBeforeFirstChildOfElement(html, (GeckoHtmlElement)m_rangeDefinition.Start.LeftNode);
			}
			else
			{
				offset = FirefoxHtmlEditor.InsertHtml(html, Offset);
			}
			Offset += offset;
			m_rangeDefinition.UpdateRange(oldOffset, oldLength, Offset, Length);
		}


		/// <summary>
		/// Offset and Length come from the element's start and end offsets. A single element is
		/// covered whole; otherwise the range runs from before the first child to after the last
		/// child, covering the contents but not the tags.
		/// </summary>
		public void moveToElementText(IHTMLElement element)
		{
			Offset = ((HTMLElementAdaptor) element).m_wrappedElement.GetStartOffset();
			Length = ((HTMLElementAdaptor)element).m_wrappedElement.GetEndOffset() - Offset;

			if (((HTMLElementAdaptor) element).m_wrappedElement.IsSingleElement())
			{
				m_rangeDefinition.Range.SetStartBefore(((HTMLElementAdaptor)element).m_wrappedElement);
				m_rangeDefinition.Range.SetEndAfter(((HTMLElementAdaptor)element).m_wrappedElement);
			}
			else
			{
				m_rangeDefinition.Range.SetStartBefore(((HTMLElementAdaptor)element).m_wrappedElement.FirstChild);
				m_rangeDefinition.Range.SetEndAfter(((HTMLElementAdaptor)element).m_wrappedElement.LastChild);
			}

			m_rangeDefinition.UpdateRangePointersBasedUponRange();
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

		#region IHTMLTextRangeMetrics Members

		int IHTMLTextRangeMetrics.boundingHeight
		{
			get
			{
				return m_rangeDefinition.Range.BoundingClientRect.Height;
			}
		}

		int IHTMLTextRangeMetrics.boundingLeft
		{
			get
			{
				return m_rangeDefinition.Range.BoundingClientRect.Left;
			}
		}

		int IHTMLTextRangeMetrics.boundingTop
		{
			get
			{
				return m_rangeDefinition.Range.BoundingClientRect.Top;
			}
		}

		int IHTMLTextRangeMetrics.boundingWidth
		{
			get
			{
				return m_rangeDefinition.Range.BoundingClientRect.Width;
			}
		}

		/// <summary>
		/// Takes the last client rect of the span from the body start to the range start and
		/// returns its right edge less ScrollX. For example, Left 40, Width 15 and ScrollX 10 give
		/// 45.
		/// </summary>
		int IHTMLTextRangeMetrics.offsetLeft
		{
			get
			{
				// This fixes a problem where the selection sometime appears after the end of the 
				// line when pressing the up arrow key where the line above wasn't as long as the start line.

				var node = m_rangeDefinition.Range;
				var testRange = node.CloneRange();
				testRange.SetStart(FirefoxHtmlEditor.Document.Body, 0);
				testRange.SetEnd(m_rangeDefinition.Range.StartContainer, m_rangeDefinition.Range.StartOffset);

				var clientRect = testRange.ClientRects.LastOrDefault();
				var rect = clientRect;
				return rect.Left + rect.Width
					   - FirefoxHtmlEditor.Window.ScrollX;
			}
		}

		int IHTMLTextRangeMetrics.offsetTop
		{
			get
			{
				var rect = m_rangeDefinition.Range.BoundingClientRect;
				return rect.Top;
			}
		}

		#endregion

		public object Clone()
		{
			return new HtmlRangeObjectAdaptor(this);
		}

		/// <summary>
		/// Describes the window selection rather than this range.
		/// </summary>
		public override string ToString()
		{
			var outerHtml = string.Empty;
			if (m_selection.AnchorNode is GeckoHtmlElement)
			{
				outerHtml = ((GeckoHtmlElement) m_selection.AnchorNode).OuterHtml;
			}
			return string.Format("Adaptor.HtmlRangeObjectAdaptor GeckoSelection.AnchorNode = {0} GeckoSelection.AnchorOffset = {1} OuterHtml = {2}",
			                     m_selection.AnchorNode, m_selection.AnchorOffset, outerHtml);
		}

		/// <summary>
		/// Describes a boundary by its neighbours: LeftNode and RightNode, with LocalTextOffset
		/// inside a text left node. LeftNodeIsAnEndTag means the boundary is after the left
		/// element's closing tag. RightNodeIsAndEndTag means RightNode is the container whose
		/// closing tag comes next.
		/// </summary>
		public sealed class RangePointer : ICloneable
		{
			internal GeckoNode LeftNode;
			internal GeckoNode RightNode;
			internal int LocalTextOffset;
			internal bool LeftNodeIsAnEndTag;
			internal bool RightNodeIsAndEndTag;

			public object Clone()
			{
				return new RangePointer
						   {
							   LeftNode = LeftNode,
							   RightNode = RightNode,
							   LeftNodeIsAnEndTag = LeftNodeIsAnEndTag,
							   RightNodeIsAndEndTag = RightNodeIsAndEndTag,
							   LocalTextOffset = LocalTextOffset
						   };
			}

			public bool Equals(RangePointer pointer)
			{
				return LeftNodeIsAnEndTag == pointer.LeftNodeIsAnEndTag &&
					   RightNodeIsAndEndTag == pointer.RightNodeIsAndEndTag &&
					   LocalTextOffset == pointer.LocalTextOffset &&
					   LeftNode.Equals(pointer.LeftNode) &&
					   RightNode.Equals(pointer.RightNode);
			}

			public override bool Equals(object obj)
			{
				if (!(obj is RangePointer))
				{
					return false;
				}
				return Equals((RangePointer) obj);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode() ^ LeftNode.GetHashCode() ^ RightNode.GetHashCode() + LocalTextOffset;
			}
		}

		/// <summary>
		/// The shared state of a range. Its Offset and Length fields are written directly in
		/// several places, which skips the checks in the outer properties.
		/// </summary>
		internal sealed class RangeDefinition : ICloneable
		{
			internal RangePointer Start = new RangePointer();
			internal RangePointer End = new RangePointer();

			internal int Offset;
			internal int Length;

			internal GeckoRange Range;

			private readonly Func<int, GeckoNodeInfo> m_locateNodeFromOffset;

			public RangeDefinition(Func<int, GeckoNodeInfo> locateNodeFromOffset)
			{
				m_locateNodeFromOffset = locateNodeFromOffset;
			}

			/// <summary>
			/// The pointers and the GeckoRange are copied, while the offset lookup is shared.
			/// </summary>
			public object Clone()
			{
				return new RangeDefinition(m_locateNodeFromOffset)
						   {
							   Start = (RangePointer) Start.Clone(),
							   End = (RangePointer) End.Clone(),
							   Length = Length,
							   Offset = Offset,
							   Range = Range.CloneRange()
						   };
			}

			/// <summary>
			/// Places the range from newOffset and newLength only. For example, newOffset 7 in a
			/// node starting at 5 gives SetStart(node, 2), and a position past the start of a br is
			/// put after it instead. The method returns unchanged when the lookup finds no node.
			/// </summary>
			internal void UpdateRange(int oldOffset, int oldLength, int newOffset, int newLength)
			{
				var startNode = m_locateNodeFromOffset(newOffset);
				if (startNode == null || startNode.Node == null) return;
				var startOffset = newOffset - startNode.StartOffset;

				if ((startOffset > 0) && (startNode.Node.IsBr()))
				{
					Range.SetStartAfter(startNode.Node);
				}
				else
				{
					Range.SetStart(startNode.Node, startOffset);
				}
					

				if (newLength == 0)
				{
					Range.Collapse(true);
					UpdateRangePointersBasedUponRange();
					return;
				}
				var endNode = m_locateNodeFromOffset(newOffset + newLength);
				var endOffset = newOffset + newLength - endNode.StartOffset;
				var endNodeLength = endNode.Node.TextContent.Length;
				// An end at a node's edge is set outside the node. For example, a 4-character node
				// starting at 10 with the end at 14 gets SetEndAfter, and an end offset of 0 gets
				// SetEndBefore.
				if (endNodeLength == 0 || endNodeLength == endOffset)
				{
					if (endOffset == 0)
					{
						Range.SetEndBefore(endNode.Node);
					}
					else
					{
						Range.SetEndAfter(endNode.Node);
					}
				}
				else
				{
					Range.SetEnd(endNode.Node, Math.Min(endNodeLength, endOffset));
				}

				UpdateRangePointersBasedUponRange();
			}

			/// <summary>
			/// Turns a DOM boundary (container, offset) into a RangePointer. In text, offset 0
			/// gives the previous sibling, or the parent as a start tag, on the left. A middle
			/// offset has the text on both sides, and the text's end gives the next sibling, or the
			/// parent's end tag, on the right.
			/// </summary>
			internal static void UpdateRangePointerBasedUponRange(RangePointer rangePointer, GeckoNode container, int offset)
			{
				switch (container.NodeType)
				{
					case NodeType.Text:

						if (offset == 0)
						{
							rangePointer.LeftNode = container.PreviousSibling;
							if (rangePointer.LeftNode == null)
							{
								rangePointer.LeftNode = container.ParentNode;
								rangePointer.LeftNodeIsAnEndTag = false;
							}
							else
							{
								rangePointer.LeftNodeIsAnEndTag = rangePointer.LeftNode.NodeType == NodeType.Element &&
																  !rangePointer.LeftNode.IsSingleElement();
							}
							rangePointer.RightNode = container;
							rangePointer.RightNodeIsAndEndTag = false;
							rangePointer.LocalTextOffset = rangePointer.LeftNode.NodeType == NodeType.Text
															   ? rangePointer.LeftNode.GetNodeLength()
															   : 0;
						}
						else if (offset < container.GetNodeLength())
						{
							rangePointer.LeftNode = container;
							rangePointer.LeftNodeIsAnEndTag = false;
							rangePointer.RightNode = container;
							rangePointer.RightNodeIsAndEndTag = false;
							rangePointer.LocalTextOffset = offset;
						}
						else
						{
							rangePointer.LeftNode = container;
							rangePointer.LeftNodeIsAnEndTag = false;
							var nextSibling = container.NextSibling;
							rangePointer.RightNode = nextSibling ?? container.ParentNode;
							rangePointer.RightNodeIsAndEndTag = (nextSibling == null);
							rangePointer.LocalTextOffset = offset;
						}
						break;

					// A boundary in a comment has the comment on both sides with offset 0.
					case NodeType.Comment:
						rangePointer.LeftNode = container;
						rangePointer.LeftNodeIsAnEndTag = false;
						rangePointer.RightNode = container;
						rangePointer.RightNodeIsAndEndTag = false;
						rangePointer.LocalTextOffset = 0;
						break;


					// For an element container the offset counts children. For example, a p with 3
					// children at offset 3 gives left child[2] and right the p's end tag, while
					// offset 1 gives child[0] and child[1].
					default:
						if (offset == 0 && container.IsSingleElement())
						{
							// A boundary at offset 0 in a void element takes the previous node in
							// the document as its left side.
							rangePointer.LeftNode = container.GetPreviousNode();
							rangePointer.LeftNodeIsAnEndTag = false;
							rangePointer.LocalTextOffset = rangePointer.LeftNode.NodeType == NodeType.Text
															? rangePointer.LeftNode.GetNodeLength()
															: 0;
							rangePointer.RightNode = container;
							rangePointer.RightNodeIsAndEndTag = false;
						}
						else if (offset == 0 && !container.HasChildNodes)
						{
							rangePointer.LeftNode = container;
							rangePointer.LeftNodeIsAnEndTag = false;
							rangePointer.LocalTextOffset = 0;
							rangePointer.RightNode = container;
							rangePointer.RightNodeIsAndEndTag = true;
						}
						else if (offset == 0 && container.HasChildNodes)
						{
							rangePointer.LeftNode = container;
							rangePointer.LeftNodeIsAnEndTag = false;
							rangePointer.LocalTextOffset = 0;
							rangePointer.RightNode = container.FirstChild;
							rangePointer.RightNodeIsAndEndTag = false;
						}
						else if (offset == container.ChildNodes.Count)
						{
							rangePointer.LeftNode = container.ChildNodes[offset - 1];
							rangePointer.LeftNodeIsAnEndTag = rangePointer.LeftNode.NodeType == NodeType.Element &&
															  !rangePointer.LeftNode.IsSingleElement();
							rangePointer.LocalTextOffset = rangePointer.LeftNode.NodeType == NodeType.Text
															   ? rangePointer.LeftNode.GetNodeLength()
															   : 0;
							rangePointer.RightNode = container;
							rangePointer.RightNodeIsAndEndTag = true;
						}
						else
						{
							rangePointer.LeftNode = container.ChildNodes[offset - 1];
							rangePointer.LeftNodeIsAnEndTag = rangePointer.LeftNode.NodeType == NodeType.Element &&
															  !rangePointer.LeftNode.IsSingleElement();
							rangePointer.LocalTextOffset = rangePointer.LeftNode.NodeType == NodeType.Text
															   ? rangePointer.LeftNode.GetNodeLength()
															   : 0;
							rangePointer.RightNode = container.ChildNodes[offset];
							rangePointer.RightNodeIsAndEndTag = false;
						}
						break;
				}
			}

			/// <summary>
			/// The inverse of the pointer update. The start goes after a closed or void left node;
			/// otherwise it goes into the left node at LocalTextOffset, and for a start-tag element
			/// that means before its first child. The end follows the same pattern.
			/// </summary>
			internal static void UpdateRangeBasedUponRangePointers(GeckoRange range, RangePointer start, RangePointer end)
			{
				if (start.LeftNodeIsAnEndTag)
				{
					range.SetStartAfter(start.LeftNode);
				}
				// Was this handling the case where the node was on the start and offset == node.length,
				// but rangePointer.LeftNode was set to the left most far inner node?
				else if (start.LeftNode.NodeType == NodeType.Element && start.RightNode.NodeType == NodeType.Text && 
					!start.LeftNode.IsSingleElement() && start.LeftNode.Equals(end.LeftNode))
				{
					// The boundary moves out to the ancestor returned by FindNonFirstChildParent:
					// to the end of its previous sibling when that sibling is text, or just before
					// the ancestor otherwise.
					var topChild = start.LeftNode.FindNonFirstChildParent();
					var prevSibling = topChild.PreviousSibling;
					if (prevSibling.NodeType == NodeType.Text)
					{
						range.SetStart(prevSibling, prevSibling.GetNodeLength());
					}
					else
					{
						range.SetStartBefore(start.LeftNode.FindNonFirstChildParent());
					}
				}
				else if (start.LeftNode.IsSingleElement())
				{
					range.SetStartAfter(start.LeftNode);
				}
				else
				{
					range.SetStart(start.LeftNode, start.LocalTextOffset);
				}

				if (end.LeftNodeIsAnEndTag)
				{
					range.SetEndAfter(end.LeftNode);
				}
				else if (end.LeftNode.NodeType == NodeType.Element && end.RightNode.NodeType == NodeType.Text &&
					!end.LeftNode.IsSingleElement() && start.LeftNode.Equals(end.LeftNode))
				{
					var topChild = start.LeftNode.FindNonFirstChildParent();
					var prevSibling = topChild.PreviousSibling;
					if (prevSibling.NodeType == NodeType.Text)
					{
						range.SetEnd(prevSibling, prevSibling.GetNodeLength());
					}
					else
					{
						range.SetEndBefore(end.LeftNode.FindNonFirstChildParent());
					}
				}
				else
				{
					range.SetEnd(end.LeftNode, end.LocalTextOffset);
				}
			}

			internal void UpdateRangeBasedUponRangePointers()
			{
				UpdateRangeBasedUponRangePointers(Range, Start, End);
			}

			/// <summary>
			/// Acts only on collapsed ranges and returns the number of characters the caret moved.
			/// A br inside an editable parent is restated in parent-offset terms, and other
			/// positions in an editable parent or in non-text containers stay. Any other position
			/// jumps forward to the node found by GetNextEditableNode, and Offset grows by the
			/// characters skipped.
			/// </summary>
			internal int EnsureInsertionPointIsInContentEditableBlock()
			{
				if (Length != 0)
				{
					return 0;
				}

				var container = Range.StartContainer;
				var parent = Range.StartContainer.ParentElement;
				var isContentEditable = parent.IsContentEditable();
				var isBr = container.IsBr();
				if (isBr)
				{
					if (isContentEditable)
					{
						// The boundary goes before the br when the start pointer's right side is
						// that br or is missing, and after it otherwise.
						SetRangeInParentOffsetTerms(container, parent, Start.RightNode == null || Start.RightNode.Equals(container));
						UpdateRangePointersBasedUponRange();
						return 0;
					}
				}
				else if (isContentEditable)
				{
					return 0;
				}
				else if (!isBr && container.NodeType != NodeType.Text)
				{
					return 0;
				}
				// If we get here we are in either a bad BR or inside non-editable section.
				int charactersMoved;
				var nextEditableNode = GetNextEditableNode(container, out charactersMoved);
				if (nextEditableNode == null)
				{
					return 0;
				}
				// Counting starts from the caret, not from the start of its text node. For
				// example, 5 characters counted from a node where the caret sat at 2 give 3.
				charactersMoved -= Start.LocalTextOffset;
				Range.SetStart(nextEditableNode, 0);
				Range.SetEnd(nextEditableNode, 0);
				parent = Range.StartContainer.ParentElement;
				isContentEditable = parent.IsContentEditable();
				if (nextEditableNode.IsBr())
				{
					if (isContentEditable)
					{
						SetRangeInParentOffsetTerms(nextEditableNode, parent, true);
					}
				}
			
				Offset += charactersMoved;
				UpdateRangePointersBasedUponRange();
				return charactersMoved;
			}

			/// <summary>
			/// Collapses the range at the child's index in the parent. For example, a br at index 2
			/// gives (parent, 2) before it or (parent, 3) after it.
			/// </summary>
			private void SetRangeInParentOffsetTerms(GeckoNode start, GeckoHtmlElement parent, bool beforeStart)
			{
				var offset = parent.ChildOffset(start);
				Range.SetStart(parent, offset + (beforeStart ? 0 : 1));
				Range.SetEnd(parent, offset + (beforeStart ? 0 : 1));
			}


			/// <summary>
			/// Walks forward in document order, skipping comments. It stops at an element for which
			/// IsContentEditable is true, or at a text node whose parent element is not
			/// content-editable. The lengths of the start text and of every text or br passed are
			/// added, and null is returned at the end of the document.
			/// </summary>
			private GeckoNode GetNextEditableNode(GeckoNode start, out int charactersMoved)
			{
				charactersMoved = 0;
				GeckoNode result = start;
				if (result.NodeType == NodeType.Text)
				{
					charactersMoved += start.GetNodeLength();
				}
				while (true)
				{
					result = result.GetDocumentOrderNextNode();
					if (result == null)
					{
						break;
					}
					if (result.NodeType == NodeType.Comment)
					{
						continue;
					}
					if (result.NodeType == NodeType.Element && ((GeckoHtmlElement) result).IsContentEditable() ||
						result.NodeType == NodeType.Text && !result.ParentElement.IsContentEditable())
					{
						break;
					}
					if (result.NodeType == NodeType.Text || result.IsBr())
					{
						charactersMoved += result.GetNodeLength();
					}
				}
				return result;
			}

			/// <summary>
			/// The start and end pointers are each recomputed from the range's own container and
			/// offset.
			/// </summary>
			internal void UpdateRangePointersBasedUponRange()
			{
				UpdateRangePointerBasedUponRange(Start, Range.StartContainer, Range.StartOffset);
				UpdateRangePointerBasedUponRange(End, Range.EndContainer, Range.EndOffset);
			}
		}
	}
}
