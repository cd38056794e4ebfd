/*
 * Wraps the Gecko selection of a FirefoxHtmlEditor as an IHTMLSelectionObject, taking the anchor
 * and end-point offsets once at construction. createRange turns those offsets and the first Gecko
 * range into an HtmlRangeObjectAdaptor, caches it and hands out clones. ClearCachedRange drops the
 * cache, so the next createRange builds the range again. SelectionType and the read-only check
 * look at the anchor and focus nodes of the selection held here.
 */
using System;
using Gecko;
using Gecko.DOM;
using quavitra;
using Adaptor.GeckoExtenstions;

namespace Adaptor
{
	public class HTMLSelectionObjectAdaptor: IHTMLSelectionObject
	{
		readonly FirefoxHtmlEditor m_geckoWebBrowser;

		readonly int m_anchorOffset;
		readonly int m_endPointOffset;

		readonly GeckoSelection m_selection;

		HtmlRangeObjectAdaptor m_cachedRange;

		public HTMLSelectionObjectAdaptor(FirefoxHtmlEditor browser)
		{
			m_geckoWebBrowser = browser;

			// The offsets are fixed here, so createRange and SelectionType compare them as they
			// stood when this adaptor was built.
			m_geckoWebBrowser.GetAnchorAndEndPointOffsets(out m_anchorOffset, out m_endPointOffset);

			m_selection = browser.Window.Selection;
		}
		/// <summary>
		/// this method checks whether the current selection is inside a block that is not content editable
		/// </summary>
		bool IsSelectionInReadonlyBlock()
		{
			if (m_selection.AnchorNode == null)
				return m_geckoWebBrowser.IsDocumentReadonly();
			GeckoHtmlElement anchorNode;
			// A text anchor is replaced by its parent element. The nearest ancestor whose
			// contentEditable is "true" or "false" decides. Any other value keeps climbing, and
			// reaching body or the root falls back to the whole-document setting.
			if (m_selection.AnchorNode.NodeType == NodeType.Element)
				anchorNode = (GeckoHtmlElement)m_selection.AnchorNode;
			else
				anchorNode = m_selection.AnchorNode.ParentElement as GeckoHtmlElement;
			
			while (anchorNode != null)
			{
				if (anchorNode.TagName.ToLowerInvariant() == "body")
					return m_geckoWebBrowser.IsDocumentReadonly();
				if (anchorNode.HasAttribute("contentEditable") && anchorNode.GetAttribute("contentEditable").ToLowerInvariant() == "true")
					return false;
				if (anchorNode.HasAttribute("contentEditable") && anchorNode.GetAttribute("contentEditable").ToLowerInvariant() == "false")
					return true;
				anchorNode = anchorNode.ParentElement;
			}
			return m_geckoWebBrowser.IsDocumentReadonly();
		}


		internal void ClearCachedRange()
		{
			m_cachedRange = null;
		}

		public object createRange()
		{
			if (m_cachedRange != null)
				return m_cachedRange.Clone();
			HtmlRangeObjectAdaptor range =
				new HtmlRangeObjectAdaptor(m_geckoWebBrowser, false, this);

			int start = m_anchorOffset;
			int length = m_endPointOffset - m_anchorOffset;
			// Equal offsets, e.g. anchor 5 and end 5, give length 0. In a read-only block this
			// returns a range at offset 0 with length 0, and that range is not cached.
			if (length == 0 && IsSelectionInReadonlyBlock())
			{
				range.SetOffsetAndLength(0, 0);
				return range;
			}
			if (m_selection.RangeCount == 0)
				return null;

			range.SetRange(m_selection.GetRangeAt(0).CloneRange(), start, length);

			m_cachedRange = range;
			// always return a clone, because clients are allowed to modify a range.
			return m_cachedRange.Clone();
		}

		public void Empty()
		{
			throw new NotImplementedException();
		}

		public void Clear()
		{
			throw new NotImplementedException();
		}

		public string SelectionType
		{
			get
			{
				// test at first for images because they aren't counted as selections
				GeckoNode focusNode = m_selection.FocusNode;
				if (focusNode is GeckoImageElement)
					return "Control";
				// An element whose first child is an image, with focus offset 0 or 1, also counts
				// as an image selection.
				if (focusNode is GeckoHtmlElement && m_selection.FocusOffset <= 1
					&& focusNode.FirstChild is GeckoImageElement)
					return "Control";

				if (m_endPointOffset != m_anchorOffset)
					return "Text";
				return "None";
			}
		}
	}
}
