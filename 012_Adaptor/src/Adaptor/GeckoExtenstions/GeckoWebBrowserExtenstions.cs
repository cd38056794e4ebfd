using System;
using System.Text;
using Gecko;
using Gecko.DOM;

namespace Adaptor.GeckoExtenstions
{
	/// <summary>
	/// Extension methods that map flat character offsets in the editable body onto Gecko DOM nodes
	/// and ranges, and use them to read, insert, delete and select text. Every offset counts body
	/// text characters plus one per br element.
	/// </summary>
	public static class GeckoWebBrowserExtenstions
	{

		/// <summary>
		/// Body Length necessary because w/ Trident a '<br>' = 0 length and w/ FireFox it is one...
		/// </summary>
		/// <param name="browser"></param>
		/// <returns></returns>
		public static Int32 GetBodyLength(this GeckoWebBrowser browser)
		{
			// add one char per seen <br> in the HTML - NOTE m_editableIframeDocument.body.TextContent now returns a '/n' for each '<br>' so this is here FireFox only

			Int32 breakElementsLength = 0;
			// Only direct children of the body are visited; br elements deeper down are counted by
			// CountNumberOfBreakElements on each child element.
			foreach (GeckoNode node in browser.Document.Body.ChildNodes)
			{
				var element = node as GeckoHtmlElement;
				// NOTE: Check for content, C# empty Xml tags end up as elements also.
				if (element != null)
				{
					breakElementsLength += element.CountNumberOfBreakElements();
				}
			}

			// The br count is added because TextContent gives nothing for a br, so an empty body
			// with one br gives a length of 1.
			return browser.Document.Body.TextContent.Length + breakElementsLength;
		}

		/// <summary>
		/// With no focus node the offset helpers would have nothing to measure, so the caret is
		/// placed at the start of the body.
		/// </summary>
		public static void EnsureASelectionExists(this GeckoWebBrowser browser)
		{
			if (browser.Window.Selection.FocusNode == null)
			{
				var selection = browser.Window.Selection;
				selection.SelectAllChildren(browser.Document.Body);
				selection.CollapseToStart();
			}
		}

		public static Int32 GetAnchorOffset(this GeckoWebBrowser browser)
		{
			return GetAnchorOffset(browser, null);
		}

		public static Int32 GetAnchorOffset(this GeckoWebBrowser browser, GeckoRange range)
		{
			if (browser == null)
				throw new ArgumentException("browser");
			if (browser.Window == null)
				return 0;

			if (range == null)
			{
				if (browser.Window == null || browser.Window.Selection == null)
					return 0;
				if (browser.Window.Selection.RangeCount == 0)
					return 0;

				// The range is cloned so that collapsing and re-anchoring it below leaves the
				// user's selection as it is.
				range = browser.Window.Selection.GetRangeAt(0).CloneRange();
			}

			// Collapsing to the start and stretching back to the body start makes the range length
			// equal the anchor's distance from the body start.
			range.Collapse(true);
			range.SetStart(browser.Document.Body, 0);

			return range.GetRangeLength();
		}

		public static Int32 GetEndPointOffset(this GeckoWebBrowser browser)
		{
			return GetEndPointOffset(browser, null);
        }

		public static Int32 GetEndPointOffset(this GeckoWebBrowser browser, GeckoRange range)
		{
			if (browser == null)
				throw new ArgumentException("browser");
			if (browser.Window == null)
				return 0;

			if (range == null)
			{
				if (browser.Window == null || browser.Window.Selection == null)
					return 0;
				if (browser.Window.Selection.RangeCount == 0)
					return 0;

				range = browser.Window.Selection.GetRangeAt(0).CloneRange();
			}

			// Same as the anchor case, but it collapses to the end, so the result is the offset of
			// the selection's end point.
			range.Collapse(false);
			range.SetStart(browser.Document.Body, 0);

			return range.GetRangeLength();
		}

		public static void GetAnchorAndEndPointOffsets(this GeckoWebBrowser browser,
			out Int32 anchorOffset,
			out Int32 anchorEndPoint)
		{
			anchorOffset = 0;
			anchorEndPoint = 0;

			if (browser.Window == null || browser.Window.Selection == null)
				return;
			if (browser.Window.Selection.RangeCount == 0)
				return;

			GeckoRange range = browser.Window.Selection.GetRangeAt(0).CloneRange();
			// This length is taken before the collapse, because the collapse brings it to zero.
			int currentSelectionLength = range.GetRangeLength();

			range.Collapse(true);
			range.SetStart(browser.Document.Body, 0);

			anchorOffset = range.GetRangeLength();
			// The end is the anchor plus the old length, so one clone gives both offsets. A
			// selection of 3 starting at 5 gives 5 and 8.
			anchorEndPoint = anchorOffset + currentSelectionLength;
		}

		public static void GetSelectionOffsets(this GeckoWebBrowser browser,
			out Int32 startOffset,
			out Int32 endOffset,
			out Int32 selectionLength)
		{
			GetAnchorAndEndPointOffsets(browser, out startOffset, out endOffset);
			selectionLength = endOffset - startOffset;
		}

		public static String GetCharacters(this GeckoWebBrowser browser, int offset, int length)
		{
			return GetCharacters(browser, offset, length, null, null);
		}

		public static String GetCharacters(this GeckoWebBrowser browser, int offset, int length,
			GeckoNodeInfo startInfo, GeckoNodeInfo endInfo)
		{
			if (browser.Document == null)
				return String.Empty;

			if (offset < 0)
				throw new ArgumentException("offset");

			if (length < 0)
				throw new ArgumentException("length");

			if (length == 0)
				return String.Empty;

			GeckoRange range;

			if (startInfo == null || endInfo == null || startInfo.Node == null || endInfo.Node == null)
			{
				range = browser.CreateRange(offset, length);
			}
			else
			{
				// Falls back to a fresh search from the body when the cached node infos cannot
				// hold the offsets and the call returns null.
				range = browser.CreateRange(offset, length, startInfo, endInfo) ??
							browser.CreateRange(offset, length);
			}

			// The result is cut to the length asked for because the extracted text can be longer
			// than the range covers.
			string result = range.CloneContents().TextContent;

			// NOTE: Firefox includes padding at the beginning and end of the string in some instances!
			return (result.Length <= length) ?
						 result :
						 result.Substring(0, length);
		}

		public static String GetCharacters(this GeckoWebBrowser browser, GeckoNode startNode,
			int localOffset, int length)
		{
			if (startNode == null)
				return String.Empty;

			if (length == 0)
				return String.Empty;

			if (length < 0)
				throw new ArgumentException("length");

			if (localOffset < 0)
				throw new ArgumentException("localOffset");

			// A non-zero local offset only has a meaning inside a text node.
			if (startNode.NodeType != NodeType.Text && localOffset != 0)
				throw new NotImplementedException();

			GeckoNode node = startNode;
			StringBuilder builder = new StringBuilder();
			int breakLength = 0;

			// The walk stops once the text gathered plus the br count reaches localOffset +
			// length, or when the document runs out.
			while (node != null && (breakLength + builder.Length) < (localOffset + length))
			{
				switch (node.NodeType)
				{
					case NodeType.Text:
						builder.Append(node.TextContent);
						break;
					case NodeType.Element:
						if (node.IsBr())
							breakLength++;
						break;
				}

				node = node.GetDocumentOrderNextNode();
			}

			string text = builder.ToString();

			if (localOffset > text.Length)
				throw new ArgumentException("localOffset");

			// Each br counts as a character but adds no text, so it is taken off the length. The
			// Math.Min keeps the substring within text that was actually gathered.
			return text.Substring(localOffset, Math.Min(length - breakLength, text.Length - localOffset));
		}

		public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length)
		{
			//Length, in this case, is to know within what boundaries we need to work in OTHER cases.
			GeckoNodeInfo start = browser.FindNodeThatContainsOffset(offset);

			return browser.CreateRange(offset, length, start);
		}

		public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length, GeckoNodeInfo start)
		{
			// The search for the end starts from the start node, so it does not walk again from
			// the body.
			GeckoNodeInfo end = browser.FindNodeThatContainsOffset(offset + length, start);

			return browser.CreateRange(offset, length, start, end);
		}

		public static GeckoRange CreateRange(this GeckoWebBrowser browser, int offset, int length,
			GeckoNodeInfo startInfo, GeckoNodeInfo endInfo)
		{
			int start = startInfo.StartOffset;
			int end = endInfo.StartOffset;

			GeckoRange range = browser.Document.CreateRange();
			int localStart = offset - start;
			// A negative local offset means the node info starts after the wanted offset, and the
			// caller gets null back.
			int localEnd = (offset + length) - end;

			if (localStart < 0 || localEnd < 0)
			    return null;

			// A local offset larger than the node's text puts the boundary after the node.
			// Otherwise the boundary goes into the first text node at or after it.
			if (localStart == 0)
				range.SetStartBefore(startInfo.Node);
			else if (startInfo.Node.TextContent.Length < localStart)
				range.SetStartAfter(startInfo.Node);
			else
			{
				GeckoNode node = startInfo.Node;

				while (node.NodeType != NodeType.Text)
					node = node.GetDocumentOrderNextNode();

				range.SetStart(node, localStart);
			}

			if (localEnd == 0)
				range.SetEndBefore(endInfo.Node);
			else if (endInfo.Node.TextContent.Length < localEnd)
				range.SetEndAfter(endInfo.Node);
			else
			{
				GeckoNode node = endInfo.Node;

				while (node.NodeType != NodeType.Text)
					node = node.GetDocumentOrderNextNode();

				range.SetEnd(node, localEnd);
			}

			return range;
		}

		public static void SetCharacters(this GeckoWebBrowser browser, String text, int offset, int length)
		{
			if (offset < 0)
				throw new ArgumentException("offset");
			if (length < 0)
				throw new ArgumentException("length");

			//Delete the text
			if (length > 0)
				browser.DeleteText(offset, offset + length);

			if (!String.IsNullOrEmpty(text))
				browser.InsertText(text, offset);
		}

		public static void SetInsertionPoint(this GeckoWebBrowser browser, Int32 offset)
		{
			if (offset < 0)
				throw new ArgumentException("offset");

			// NOTE: don't ever clear selection first
			//		 as if we clear the selection then get an offset of it - it will be 0
			EnsureASelectionExists(browser);

			// This is read after a selection is made sure to exist, because reading it with no
			// selection would give 0.
			Int32 anchorOffsetCurrently = browser.GetAnchorOffset();

			// NOTE: NOTE: don't not work further if we're not actually moving! COLLAPSE DOWN!
			//		 as if we don't collapse we end up with lots of JS errors ('uncaught exception:2152203248 [nsIScriptError.warningFlag = 1 source file: chrome://global/content/bindings/textbox.xml line: 1641')
			if (anchorOffsetCurrently == offset)
			{
				// COMException from the collapse is swallowed, and the caret stays where it
				// already is.
				try
				{
					browser.Window.Selection.CollapseToStart();

				}
				catch (System.Runtime.InteropServices.COMException)
				{
				}

				return;
			}

			GeckoNodeInfo start = browser.FindNodeThatContainsOffset(offset);

			GeckoRange range = browser.Window.Selection.GetRangeAt(0);
			// The start node's StartOffset is taken off so that the global offset becomes an
			// offset local to that node.
			range.SetStart(start.Node, offset - start.StartOffset);
			range.Collapse(true);
		}

		public static GeckoHtmlElementInfo FindElementThatContainsOffset(this GeckoWebBrowser browser, int offset)
		{
			// The search starts at the body with offset 0.
			return FindElementThatContainsOffset(browser, offset, new GeckoHtmlElementInfo(browser.Document.Body, 0));
		}

		public static GeckoHtmlElementInfo FindElementThatContainsOffset(this GeckoWebBrowser browser, int offset,
			GeckoHtmlElementInfo startInfo)
		{
			GeckoNodeInfo nodeInfo = browser.FindNodeThatContainsOffset(offset, startInfo);

			// C# Can't cast the class because it isn't really the only element it is pretending to be as far as C# is concerned.
			if (nodeInfo.Node is GeckoBodyElement)
				return new GeckoHtmlElementInfo(browser.Document.Body, 0);

			// The search climbs from the node's parent until it reaches an HTML element, which
			// skips non-element parents. The element's offset is measured from the body start.
			GeckoNode node = nodeInfo.Node.ParentNode;

			while (!(node is GeckoHtmlElement))
				node = node.ParentNode;

			return new GeckoHtmlElementInfo((GeckoHtmlElement)node,
				browser.Measure(browser.Document.Body, 0, node, 0));
		}

		public static GeckoNodeInfo FindNodeThatContainsOffset(this GeckoWebBrowser browser, int offset)
		{
			GeckoNode parent = browser.Document.Body;
			// The search starts with the first node after the body in document order, and that
			// node is given offset 0.
			GeckoNode node = parent.GetDocumentOrderNextNode();

			return browser.FindNodeThatContainsOffset(offset, new GeckoNodeInfo(node, 0));
		}

		public static GeckoNodeInfo FindNodeThatContainsOffset(this GeckoWebBrowser browser, int offset,
			GeckoNodeInfo startFrom)
		{
			if (startFrom == null)
				throw new ArgumentNullException("startFrom");

			GeckoNode node = null;

			GeckoNode searching = startFrom.Node;

			// A StartOffset of -1 means "not known yet", so it is measured from the body start and
			// written back into startFrom.
			if (startFrom.StartOffset == -1)
				startFrom.Set(startFrom.Node, browser.Measure(browser.Document.Body, 0, startFrom.Node, 0));

			int nodeEndIndex = startFrom.StartOffset;
			int nodeStartIndex = startFrom.StartOffset;

			while (searching != null)
			{
				node = searching;

				if (node.NodeType == NodeType.Text)
				{
					nodeEndIndex += node.TextContent.Length;
					// For text the match is inclusive (>=), so an offset at a node's end falls
					// into that node. A br uses a strict > so that the offset just after it falls
					// into the next node.
					if (nodeEndIndex >= offset)
						break;
				}

				if (node.NodeType == NodeType.Element)
				{
					GeckoHtmlElement element = node as GeckoHtmlElement;

					//Br is special cased because it is singular
					if (element.IsBr())
					{
						nodeEndIndex += 1;

						if (nodeEndIndex > offset)
							break;
					}
					else
					{
						GeckoNode next;
						if ((next = node.NextSibling) != null)
						{
							Int32 count = ((GeckoHtmlElement)node).CountNumberOfBreakElements();
							Int32 length = node.TextContent.Length;

							//If offset - nodeEndIndex > 0 then we check if the text at this node contains the offset
							if (length + count + nodeEndIndex < offset)
							{
								searching = next;

								nodeEndIndex += length + count;
								nodeStartIndex = nodeEndIndex;
								if (nodeEndIndex <= offset)
									continue;

								break;
							}
						}
					}
				}

				// An element that holds the offset is descended into by moving to the next node in
				// document order.
				searching = node.GetDocumentOrderNextNode();
				if (searching != null)
				{
					nodeStartIndex = nodeEndIndex;
				}
			}

			return (new GeckoNodeInfo(node, nodeStartIndex));
		}

		public static Int32 Measure(this GeckoWebBrowser browser, GeckoNode start, int startNodeOffset, GeckoNode end, Int32 endNodeOffset)
		{
			GeckoRange range = browser.Document.CreateRange();
			range.SetStart(start, startNodeOffset);
			range.SetEnd(end, endNodeOffset);

			return range.GetRangeLength();
		}

		public static void MoveSelectionAnchorPoint(this GeckoWebBrowser browser, int delta)
		{
			if (delta == 0)
				return;

			Int32 anchorOffset = browser.GetAnchorOffset();
			Int32 endPointOffset = browser.GetEndPointOffset();

			// Moving the insertion point collapses the selection, so the end point is read first
			// and restored after.
			browser.SetInsertionPoint(anchorOffset + delta);

			//If the selection is being moved closer to the point and there's a selection
			//the selection is shrunk.
			if ((endPointOffset - delta) >= anchorOffset)
				browser.MoveSelectionEndPoint((endPointOffset - anchorOffset) - delta);
		}

		public static void MoveSelectionEndPoint(this GeckoWebBrowser browser, int delta)
		{
			if (delta == 0)
				return;

			// A forward move searches from the current node. A backward move has to search again
			// from the body start.
			Int32 originalOffset = browser.GetEndPointOffset();
			GeckoNodeInfo startNode = browser.FindNodeThatContainsOffset(originalOffset);
			GeckoNode nodeAtDestination;
			if (delta > 0)
				nodeAtDestination = browser.FindNodeThatContainsOffset(originalOffset + delta, startNode).Node;
			else
				nodeAtDestination = browser.FindNodeThatContainsOffset(originalOffset + delta).Node;

			//NOTE: can't use just one select.GetRangeAt(0) as if we do then we end up with XP ' containsNode' always returning TRUE
			//		BUT we can use one selection because we should have one in this instance! - correct?

			GeckoRange range = browser.Window.Selection.GetRangeAt(0);

			if (startNode.Node.DomObject == nodeAtDestination.DomObject)
				range.SetEnd(startNode.Node, range.EndOffset + delta);
			else
			{
				// Otherwise the end is first put at the node's start and measured, and the
				// leftover distance becomes the local offset in that node.
				range.SetEnd(nodeAtDestination, 0);

				int newOffset = browser.GetEndPointOffset();

				//NOTE: 	(wish I could explain the background behind this calculation, frustrating to debug and worked out of luck later!)))
				int localOffset = ((originalOffset + delta) - newOffset);

				range.SetEnd(nodeAtDestination, localOffset);
			}
		}

		public static String GetSelectionText(this GeckoWebBrowser browser)
		{
			Int32 startOffset;
			Int32 endOffset;
			Int32 selectionLength;
			browser.GetSelectionOffsets(out startOffset, out endOffset, out selectionLength);

			return browser.GetCharacters(startOffset, selectionLength);
		}

		public static void DeleteSelectionText(this GeckoWebBrowser browser)
		{
			Int32 startOffset;
			Int32 endOffset;
			Int32 selectionLength;
			browser.GetSelectionOffsets(out startOffset, out endOffset, out selectionLength);

			if (selectionLength > 0)
				browser.DeleteText(startOffset, endOffset);
		}

		/// <summary>
		/// As this is targetting Firefox this may affect the offset as appends buffers String.Empty to '<br>'
		/// So to make things fair you may need to add GetAnchorOffset/browser.GetAnchorOffset()..
		/// </summary>
		/// <param name="text"></param>
		/// <param name="offset"></param>
		public static void InsertText(this GeckoWebBrowser browser, String text, Int32 offset)
		{
			// The selection is recorded before the DOM changes, so that it can be placed again
			// relative to the new text afterwards.
			Int32 originalOffset = browser.GetAnchorOffset();
			Int32 originalEndPointOffset = browser.GetEndPointOffset();

			GeckoNodeInfo start = browser.FindNodeThatContainsOffset(offset);
			Int32 nodeOffset = offset - start.StartOffset;

			//NOTE: OPTIMIZATION: review innerhtml property.
			if (start.Node.NodeType == NodeType.Text)
			{
				browser.InsertText(text, start.Node, nodeOffset);
			}
			//NOTE: OPTIMIZATION: review innerhtml?
			//NOTE: OPTIMIZATION: below not affected by Firefox only as '<br>' don't have length 1
			else if (nodeOffset == 0 && start.Node.NodeType == NodeType.Element)
			{
				GeckoHtmlElementInfo info = browser.FindElementThatContainsOffset(offset);
				GeckoNode textNode = browser.Document.CreateTextNode(text);
				// At the start of an element, a new text node goes in front of it, inside the
				// element that contains the offset.
				info.Element.InsertBefore(textNode, start.Node);
			}
			else
			{
				throw new NotImplementedException("Only currently implemented for Text nodes, or offsets not at the start of Elements.");
			}

			browser.AdjustSelectionAfterTextInsertion(offset, text.Length, originalOffset, originalEndPointOffset);
		}

		public static void AdjustSelectionAfterTextInsertion(this GeckoWebBrowser browser,
			Int32 offsetTextInsertedAt, Int32 insertedTextLength, Int32 originalOffset, Int32 originalEndPointOffset)
		{
			// The branches check, in order: insert after the selection, inside a non-empty
			// selection, at the anchor, then before the anchor.
			Int32 originalSelectionLength = originalEndPointOffset - originalOffset;

			//Handle the insert occurring outside of the original selection.
			if (offsetTextInsertedAt > originalEndPointOffset)
			{
				browser.SetInsertionPoint(originalOffset);
				if (originalSelectionLength != 0)
				{
					browser.MoveSelectionEndPoint(originalSelectionLength);
				}

			}
			//Handle the insert occurring inside of a non-point selection
			else if (offsetTextInsertedAt > originalOffset && originalSelectionLength != 0)
			{
				browser.SetInsertionPoint(originalOffset);
				// An insert inside the selection makes the selection longer by the inserted
				// length.
				browser.MoveSelectionEndPoint(originalSelectionLength + insertedTextLength);
			}
			//Handle the insert occuring at the anchor point.
			else if (offsetTextInsertedAt == originalOffset)
			{
				if (insertedTextLength < 0)//Has to be handled separately from the below case because of the origialOffset being incorrect..
					browser.SetInsertionPoint(originalEndPointOffset + insertedTextLength);
				else
					browser.SetInsertionPoint(originalOffset + insertedTextLength);
			}
			//Handle the insert occuring in a selection surrounding the insertion point.
			//offsetTextInsertedAt < originalOffset
			else if (offsetTextInsertedAt < originalOffset)
			{
				// An insert before the anchor moves the whole selection right by the inserted
				// length.
				browser.SetInsertionPoint(originalOffset + insertedTextLength);
				if (originalSelectionLength != 0)
					browser.MoveSelectionEndPoint(originalSelectionLength);
			}
		}

		/// <summary>
		/// As this is targetting Firefox this may affect the offset as appends buffers for '<br>'
		/// So to make things fair you may need to add GetAnchorOffset/browser.GetAnchorOffset() and/or GetEndPointOffset/browser.GetEndPointOffset() around this method..
		/// </summary>
		/// <param name="text"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static void InsertText(this GeckoWebBrowser browser, String text, GeckoNode node, int nodeOffset)
		{
			// Text cannot go inside a br, so an insert at a br goes at the end of its previous
			// sibling, or into a new text node before it when there is none.
			if (nodeOffset == 0 && node is GeckoHtmlElement)
			{
				var element = node as GeckoHtmlElement;
				if (element.IsBr())
				{
					if (element.PreviousSibling != null)
					{
						node = element.PreviousSibling;
						nodeOffset = node.TextContent.Length;
					}
					// Is this break different from a new line, because then we would not have one.
					else
					{
						element.Parent.InsertBefore(browser.Document.CreateTextNode(text), element);
						return;
					}
				}
			}
			// Setting TextContent on an element replaces all of its children with one text node.
			node.TextContent = node.TextContent.Insert(nodeOffset, text);
		}


		public static void DeleteText(this GeckoWebBrowser browser, Int32 startOffset, Int32 endOffset)
		{
			if (startOffset < 0)
				throw new ArgumentException("startOffset");
			if (endOffset < 0)
				throw new ArgumentException("endOffset");
			// An empty or reversed range is refused, so an empty delete has to be skipped by the
			// caller.
			if (startOffset >= endOffset)
				throw new ArgumentException("startOffset");

			GeckoRange range = browser.CreateRange(startOffset, endOffset - startOffset);
			range.DeleteContents();
		}

		//NOTE: so strange that arguments have to be split up! But couldn't work out how to read html via the GeInner etc?!?
		public static int InsertHtmlAdjustingSelection(this GeckoWebBrowser browser, string html, int offset)
		{
			//NOTE: CAUTION: this, ie browser.GetAnchorOffset & browser.GetEndPointOffset & browser.GetEndPointOffset, may affect the offset(s) as FireFox'
			//instance appends to '<br>' (can not remember the exact details)
			Int32 originalOffset;
			Int32 originalEndPointOffset;
			// The offsets are read before InsertHtml, because the insert changes the DOM that they
			// are measured against.
			browser.GetAnchorAndEndPointOffsets(out originalOffset, out originalEndPointOffset);
			int previousSelectionLength = originalEndPointOffset - originalOffset;

			int length = browser.InsertHtml(html, offset);

			//Deal with selection after the insert, if there is a selection we may have to extend it to cover text that it wouldn't
			// otherwise have covered by the previous strategy.

			//Handle the insert occuring after the selection.
			if (offset > originalEndPointOffset)
			{
				browser.SetInsertionPoint(originalOffset);
				browser.MoveSelectionEndPoint(previousSelectionLength);
				return length;
			}
			//Handle the insert occuring at the anchor point.
			else if (offset == originalOffset && previousSelectionLength == 0)
			{
				browser.SetInsertionPoint(originalOffset + length);
				return length;
			}
			//Handle the insert occuring BEFORE the anchor point.
			else if (offset < originalOffset)
			{
				browser.SetInsertionPoint(originalOffset + length);
				browser.MoveSelectionEndPoint(previousSelectionLength);
				return length;
			}
			//Handle the insert occuring within the ranage of the selction.
			// this case is the very bad one! because only other browsers have this inbuilt ie MSIE, Opera, Safari, etc.
			else if (offset >= originalOffset)
			{
				browser.SetInsertionPoint(originalOffset);
				browser.MoveSelectionEndPoint(previousSelectionLength + length);
				return length;
			}
			else
			{
				throw new NotImplementedException(
					String.Format("InsertHtmlAdjustingSelection html = {0} offset = {1} originalAnchorOffset = {2} originalEndOffset = {3}",
					html, offset, originalOffset, originalEndPointOffset));
			}
		}

		public static int InsertHtml(this GeckoWebBrowser browser, string html, int offset)
		{
			GeckoHtmlElementInfo elementInfo = browser.FindElementThatContainsOffset(offset);
			GeckoNodeInfo nodeInfo = browser.FindNodeThatContainsOffset(offset, elementInfo);
			int startOffset = nodeInfo.StartOffset;
			string nodeText = nodeInfo.Node.TextContent;

			int length;
			GeckoHtmlElement temp = browser.CreateTemporaryGeckoHtmlElement();

			// At a br, offset 0 inserts before it and offset 1 inserts after it. In the general
			// case the node is split and its two halves are escaped around the html.
			if (nodeInfo.Node.IsBr() && offset - startOffset == 0)
			{
				temp.InnerHtml = html;
				length = temp.GetElementLength();
				elementInfo.Element.InsertBefore(temp, nodeInfo.Node);
			}
			else if (nodeInfo.Node.IsBr() && offset - startOffset == 1)
			{
				temp.InnerHtml = html;
				length = temp.GetElementLength();

				if (nodeInfo.Node.NextSibling == null)
				{
					elementInfo.Element.AppendChild(temp);
				}
				else
				{
					elementInfo.Element.InsertBefore(temp, nodeInfo.Node.NextSibling);
				}
			}
			else
			{
				temp.InnerHtml = System.Security.SecurityElement.Escape(nodeText.Substring(0, offset - startOffset)) +
											 html +
											 System.Security.SecurityElement.Escape(nodeText.Substring(offset - startOffset));

				// Only the added characters are counted, so the node's original text length is
				// taken off.
				length = temp.GetElementLength() - nodeText.Length;
				elementInfo.Element.ReplaceChild(temp, nodeInfo.Node);
			}

			// The wrapper tags are stripped from the parent's HTML text, which re-parses the
			// parent and makes new child nodes.
			RemoveTemporaryGeckoHtmlElementTags(elementInfo.Element);

			return length;
		}

		public static int InsertHtmlBefore(this GeckoWebBrowser browser, string html, GeckoNode before)
		{
			//Assume that text nodes cannot be body elements.
			GeckoHtmlElement parent = before.ParentElement;

			GeckoHtmlElement temp = browser.CreateTemporaryGeckoHtmlElement();
			temp.InnerHtml = html;
			int length = temp.GetElementLength();

			parent.InsertBefore(temp, before);

			RemoveTemporaryGeckoHtmlElementTags(parent);

			return length;
		}

		public static int InsertHtmlAfter(this GeckoWebBrowser browser, string html, GeckoNode after)
		{
			GeckoHtmlElement parent = after.ParentElement;
			if (parent == null)
				return 0;

			GeckoHtmlElement temp = browser.CreateTemporaryGeckoHtmlElement();

			GeckoNode next = after.NextSibling;

			temp.InnerHtml = html;
			int length = temp.GetElementLength();

			if (next != null)
				parent.InsertBefore(temp, next);
			else
				parent.AppendChild(temp);

			RemoveTemporaryGeckoHtmlElementTags(parent);

			return length;
		}

		public static int AppendHtmlAfterLastChildOfElement(this GeckoWebBrowser browser, string html, GeckoHtmlElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			GeckoHtmlElement temp = browser.CreateTemporaryGeckoHtmlElement();

			temp.InnerHtml = html;
			int length = temp.GetElementLength();

			element.AppendChild(temp);

			RemoveTemporaryGeckoHtmlElementTags(element);

			return length;
		}

		public static int InsertHtmlBeforeFirstChildOfElement(this GeckoWebBrowser browser, string html, GeckoHtmlElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			GeckoHtmlElement temp = browser.CreateTemporaryGeckoHtmlElement();

			temp.InnerHtml = html;
			int length = temp.GetElementLength();

			GeckoNode first = element.FirstChild;
			if (first == null)
				element.AppendChild(temp);
			else
				element.InsertBefore(temp, first);

			RemoveTemporaryGeckoHtmlElementTags(element);

			return length;
		}

		//Used for extracting out nodes from the DOM tree, searchable so that nodes can be removed easily
		//when they or their children are no longer necessary.
		//NOTE: this here, as GeckoHtmlElementInfo is in a DLL
		internal static GeckoHtmlElement CreateTemporaryGeckoHtmlElement(this GeckoWebBrowser browser)
		{
			// NOTE: be someting REALLY random like a GUID!
			return (GeckoHtmlElement)browser.Document.CreateElement("tempdeletemeffab9590b1ef11e0a00b0800200c9a66");
		}

		internal static void RemoveTemporaryGeckoHtmlElementTags(GeckoHtmlElement parentOfTemporaryElement)
		{
			StringBuilder builder = new StringBuilder(parentOfTemporaryElement.InnerHtml);
			builder = builder.Replace("<tempdeletemeffab9590b1ef11e0a00b0800200c9a66>", string.Empty);
			builder = builder.Replace("</tempdeletemeffab9590b1ef11e0a00b0800200c9a66>", string.Empty);

			parentOfTemporaryElement.InnerHtml = builder.ToString();
		}

		public static Boolean IsDocumentReadonly(this GeckoWebBrowser browser)
		{
			if (browser == null)
				return false;
			if (browser.Document == null)
				return false;
			if (browser.Document.Body == null)
				return false;
			if (((GeckoNode)browser.Document.Body).DomObject == null)
				return false;

			// The contentEditable attribute is read. Any value other than "true" or "false", like
			// "inherit", counts as read-only.
			using (var tmp = new nsAString())
			{
				((nsIDOMHTMLElement) ((GeckoNode) browser.Document.Body).DomObject).GetContentEditableAttribute(tmp);
				var textResult = tmp.ToString();
				Boolean result;
				if (Boolean.TryParse(textResult, out result))
					return !result;
				
				return true;
			}
		}
	}
}
