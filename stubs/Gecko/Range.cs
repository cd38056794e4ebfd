// Stands in for the Gecko browser engine (Geckofx): DOM ranges and the window's selection, over AngleSharp
// ranges (start and end container with an offset in each).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AngleSharp.Dom;

namespace Gecko
{
	/// <summary>A DOM range. When it is one of a selection's ranges, changing it changes the selection.</summary>
	public class GeckoRange
	{
		readonly GeckoDocument m_document;
		readonly IRange m_range;

		/// <summary>The live ranges made over each page (see InsertText).</summary>
		static readonly ConditionalWeakTable<IDocument, List<WeakReference<IRange>>> s_liveRanges =
			new ConditionalWeakTable<IDocument, List<WeakReference<IRange>>>();

		internal GeckoRange(GeckoDocument document, IRange range)
		{
			m_document = document;
			m_range = range;
			List<WeakReference<IRange>> ranges = s_liveRanges.GetOrCreateValue(document.Document);
			ranges.RemoveAll(r => { IRange alive; return !r.TryGetTarget(out alive); });
			ranges.Add(new WeakReference<IRange>(range));
		}

		/// <summary>
		/// Puts text into a text node at offset, the live ranges that start after that place keeping
		/// their places in the text, as in Gecko. (AngleSharp moves such a range's start past the text
		/// and then its end once more, beyond the end of a collapsed one.)
		/// </summary>
		internal static void InsertText(IDocument document, IText textNode, int offset, string text)
		{
			var moved = new List<KeyValuePair<IRange, int>>();
			foreach (WeakReference<IRange> reference in s_liveRanges.GetOrCreateValue(document))
			{
				IRange range;
				if (reference.TryGetTarget(out range) && range.Head == textNode && range.Start > offset)
					moved.Add(new KeyValuePair<IRange, int>(range, range.Start));
			}
			foreach (var pair in moved)
				pair.Key.StartWith(textNode, offset);
			textNode.Insert(offset, text);
			foreach (var pair in moved)
				pair.Key.StartWith(textNode, pair.Value + text.Length);
		}

		/// <summary>The AngleSharp range behind this one.</summary>
		public IRange AngleSharpRange
		{
			get { return m_range; }
		}

		/// <summary>The selection this range belongs to, if any.</summary>
		internal GeckoSelection Selection { get; set; }

		internal GeckoDocument Document
		{
			get { return m_document; }
		}

		void Changed()
		{
			if (Selection != null)
				Selection.Notify(GeckoSelection.NoReason);
		}

		public GeckoNode StartContainer
		{
			get { return GeckoNode.Create(m_range.Head); }
		}

		public int StartOffset
		{
			get { return m_range.Start; }
		}

		public GeckoNode EndContainer
		{
			get { return GeckoNode.Create(m_range.Tail); }
		}

		public int EndOffset
		{
			get { return m_range.End; }
		}

		public bool Collapsed
		{
			get { return m_range.IsCollapsed; }
		}

		public GeckoNode CommonAncestorContainer
		{
			get { return GeckoNode.Create(m_range.CommonAncestor); }
		}

		public void SetStart(GeckoNode node, int offset)
		{
			DomCall.Run(() => m_range.StartWith(node.AngleSharpNode, offset));
			Changed();
		}

		public void SetEnd(GeckoNode node, int offset)
		{
			DomCall.Run(() => m_range.EndWith(node.AngleSharpNode, offset));
			Changed();
		}

		public void SetStartBefore(GeckoNode node)
		{
			DomCall.Run(() => m_range.StartBefore(node.AngleSharpNode));
			Changed();
		}

		public void SetStartAfter(GeckoNode node)
		{
			DomCall.Run(() => m_range.StartAfter(node.AngleSharpNode));
			Changed();
		}

		public void SetEndBefore(GeckoNode node)
		{
			DomCall.Run(() => m_range.EndBefore(node.AngleSharpNode));
			Changed();
		}

		public void SetEndAfter(GeckoNode node)
		{
			DomCall.Run(() => m_range.EndAfter(node.AngleSharpNode));
			Changed();
		}

		public void SelectNode(GeckoNode node)
		{
			DomCall.Run(() => m_range.Select(node.AngleSharpNode));
			Changed();
		}

		public void SelectNodeContents(GeckoNode node)
		{
			DomCall.Run(() => m_range.SelectContent(node.AngleSharpNode));
			Changed();
		}

		/// <summary>Collapses the range to its start (true) or its end (false).</summary>
		public void Collapse(bool toStart)
		{
			DomCall.Run(() => m_range.Collapse(toStart));
			Changed();
		}

		/// <summary>A new range with the same boundaries, belonging to no selection.</summary>
		public GeckoRange CloneRange()
		{
			return new GeckoRange(m_document, m_range.Clone());
		}

		/// <summary>A copy of the range's content, as a document fragment.</summary>
		public GeckoNode CloneContents()
		{
			return GeckoNode.Create(m_range.CopyContent());
		}

		/// <summary>Takes the range's content out of the document and returns it as a document fragment.</summary>
		public GeckoNode ExtractContents()
		{
			GeckoNode fragment = GeckoNode.Create(DomCall.Run(() => m_range.ExtractContent()));
			Changed();
			return fragment;
		}

		/// <summary>Removes the range's content from the document; the range collapses where it was.</summary>
		public void DeleteContents()
		{
			DomCall.Run(() => m_range.ClearContent());
			Changed();
		}

		/// <summary>Puts node at the start of the range.</summary>
		public void InsertNode(GeckoNode node)
		{
			DomCall.Run(() => m_range.Insert(node.AngleSharpNode));
			Changed();
		}

		/// <summary>Moves the range's content into newParent and puts newParent where the content was.</summary>
		public void SurroundContents(GeckoNode newParent)
		{
			DomCall.Run(() => m_range.Surround(newParent.AngleSharpNode));
			Changed();
		}

		/// <summary>A constant rectangle one line high at the top left: the stand-in lays nothing out.</summary>
		public Rectangle BoundingClientRect
		{
			get { return new Rectangle(0, 0, 0, GeckoHtmlElement.LineHeight); }
		}

		/// <summary>One constant rectangle, as BoundingClientRect.</summary>
		public Rectangle[] ClientRects
		{
			get { return new[] { BoundingClientRect }; }
		}

		/// <summary>The text of the range.</summary>
		public override string ToString()
		{
			return m_range.CopyContent().TextContent;
		}
	}

	/// <summary>
	/// The selection of a window: a list of ranges. The anchor is the start and the focus the end of the
	/// last range. Listeners hear of each change with the reason the DOM gives (mouse down, key press, ...);
	/// changes made by calls from the code have no reason (0).
	/// </summary>
	public class GeckoSelection : nsISelection, nsISelectionPrivate
	{
		internal const short NoReason = 0;
		internal const short MouseDownReason = 2;
		internal const short MouseUpReason = 4;
		internal const short KeyPressReason = 8;
		internal const short SelectAllReason = 16;

		readonly GeckoWindow m_window;
		readonly List<GeckoRange> m_ranges = new List<GeckoRange>();
		readonly List<nsISelectionListener> m_listeners = new List<nsISelectionListener>();
		int m_batchDepth;
		bool m_changedInBatch;
		short m_batchReason;

		internal GeckoSelection(GeckoWindow window)
		{
			m_window = window;
		}

		static COMException DomError(string message)
		{
			// NS_ERROR_DOM_INDEX_SIZE_ERR
			return new COMException(message, unchecked((int)0x80530001));
		}

		/// <summary>The XPCOM face of the selection (this object, which is also an nsISelectionPrivate).</summary>
		public nsISelection DomSelection
		{
			get { return this; }
		}

		public int RangeCount
		{
			get { return m_ranges.Count; }
		}

		GeckoRange Last
		{
			get { return m_ranges.Count == 0 ? null : m_ranges[m_ranges.Count - 1]; }
		}

		public GeckoNode AnchorNode
		{
			get { return Last == null ? null : Last.StartContainer; }
		}

		public int AnchorOffset
		{
			get { return Last == null ? 0 : Last.StartOffset; }
		}

		public GeckoNode FocusNode
		{
			get { return Last == null ? null : Last.EndContainer; }
		}

		public int FocusOffset
		{
			get { return Last == null ? 0 : Last.EndOffset; }
		}

		public bool IsCollapsed
		{
			get { return m_ranges.TrueForAll(r => r.Collapsed); }
		}

		/// <summary>The range itself (not a copy): changing it changes the selection.</summary>
		public GeckoRange GetRangeAt(int index)
		{
			if (index < 0 || index >= m_ranges.Count)
				throw DomError("GetRangeAt: no range " + index);
			return m_ranges[index];
		}

		public void AddRange(GeckoRange range)
		{
			if (range.Selection != null && range.Selection != this)
				range.Selection.m_ranges.Remove(range);
			range.Selection = this;
			if (!m_ranges.Contains(range))
				m_ranges.Add(range);
			Notify(NoReason);
		}

		public void RemoveRange(GeckoRange range)
		{
			if (m_ranges.Remove(range))
				range.Selection = null;
			Notify(NoReason);
		}

		public void RemoveAllRanges()
		{
			foreach (GeckoRange range in m_ranges)
				range.Selection = null;
			m_ranges.Clear();
			Notify(NoReason);
		}

		/// <summary>Makes the selection one collapsed range at (node, offset).</summary>
		public void Collapse(GeckoNode node, int offset)
		{
			Collapse(node, offset, NoReason);
		}

		internal void Collapse(GeckoNode node, int offset, short reason)
		{
			GeckoRange range = node.OwnerDocument.CreateRange();
			range.SetStart(node, offset);
			range.Collapse(true);
			Replace(range, reason);
		}

		/// <summary>Makes range the only range of the selection.</summary>
		internal void Replace(GeckoRange range, short reason)
		{
			StartBatchChanges();
			RemoveAllRanges();
			AddRange(range);
			Notify(reason);
			EndBatchChanges();
		}

		public void CollapseToStart()
		{
			if (Last == null)
				throw DomError("CollapseToStart: no range");
			Collapse(Last.StartContainer, Last.StartOffset);
		}

		public void CollapseToEnd()
		{
			if (Last == null)
				throw DomError("CollapseToEnd: no range");
			Collapse(Last.EndContainer, Last.EndOffset);
		}

		/// <summary>Selects all the children of node.</summary>
		public void SelectAllChildren(GeckoNode node)
		{
			GeckoRange range = node.OwnerDocument.CreateRange();
			range.SelectNodeContents(node);
			Replace(range, NoReason);
		}

		/// <summary>Holds change notices back until the matching EndBatchChanges, then gives one.</summary>
		public void StartBatchChanges()
		{
			m_batchDepth++;
		}

		public void EndBatchChanges()
		{
			if (m_batchDepth == 0)
				return;
			m_batchDepth--;
			if (m_batchDepth == 0 && m_changedInBatch)
			{
				m_changedInBatch = false;
				short reason = m_batchReason;
				m_batchReason = NoReason;
				Notify(reason);
			}
		}

		internal void Notify(short reason)
		{
			if (m_batchDepth > 0)
			{
				m_changedInBatch = true;
				m_batchReason |= reason;
				return;
			}
			GeckoDocument document = m_window.Browser.Document;
			foreach (nsISelectionListener listener in m_listeners.ToArray())
				listener.NotifySelectionChanged(document, this, reason);
		}

		/// <summary>The text of the selection.</summary>
		public override string ToString()
		{
			return string.Concat(m_ranges.ConvertAll(r => r.ToString()).ToArray());
		}

		void nsISelectionPrivate.AddSelectionListener(nsISelectionListener listener)
		{
			if (listener != null && !m_listeners.Contains(listener))
				m_listeners.Add(listener);
		}

		void nsISelectionPrivate.RemoveSelectionListener(nsISelectionListener listener)
		{
			m_listeners.Remove(listener);
		}

		/// <summary>Nothing to scroll: the stand-in lays nothing out.</summary>
		void nsISelectionPrivate.ScrollIntoView(short region, bool isSynchronous, short vPercent, short hPercent)
		{
		}
	}
}
