using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using quavitra;

namespace Synozo
{
	public partial class HtmlVirtualListControl : UserControl, IHTMLEditDesigner
	{
		public event EventHandler SelectedIndexChanged; // chosen to be compatible with HtmlListControl
		public event EventHandler ItemChosen;

		SelectionMode selectionMode = SelectionMode.One;
        int selectedIndex = -1;
 		/// <summary>
 		/// Holds every highlighted row. selectedIndex is the most recent one, and after a single
 		/// selection it is the only entry.
 		/// </summary>
 		readonly List<int> selectedIndices = new List<int>(); // as compatible with HtmlListControl as possible
        int lastUnshiftedSelectedIndex = -1; // used for Shift key multi-select

 		// first line of visible item is inside itemTop
		// number of extra pixels scrolled over is topExtra (>= 0) 
		// First and last completely visible item can be calculated from this.
 		protected int preludeStart;
		protected int partialTopPixels;
  		protected int pageStart; // internal version allows negative index for partial display at start of list
		protected int pageStop = -1; // might not be displayed completely
		protected int partialBottomPixels;
  		protected int postludeStop = -1;
		protected int usefullHeight;
  		protected int maxPageItems = 1;
		private int minItemHeight = 12; // 1 pixel for HR and 9 points for Arial + 1 for 96dpi display
		int firstPageStop;
		string css = "";

		private int itemCount;
		protected bool documentReady;
		bool loaded = false;

		// This is used to keep track of the selected index if it is set before the document is loaded.
		private int selectWhenDocumentReady = dontSelectWhenDocumentReady;
		/// <summary>
		/// -2 so that it differs from -1, which clears the selection.
		/// </summary>
		private const int dontSelectWhenDocumentReady = -2;

		string headerHtml = "";

		/// <summary>
		/// The colour placeholders are replaced with system colours so rows follow the Windows
		/// highlight colours. Body overflow is hidden because vScrollBar1 does the scrolling.
		/// </summary>
		readonly string baseCss = @"
body {
	margin: 0px; 
	padding: 0px;
	overflow: hidden;
	height: 100%;
}

.content {
	overflow: hidden;
	position: absolute;
    width: 100%;
}

.headerrow {
	position:relative;
	background-color: White;
}

table {
	border-collapse: collapse; 
}

tr.unselected {
	color: [UNSEL_FOREGROUND];
	background: [UNSEL_BACKGROUND];
}

tr.selected {
	color: [SEL_FOREGROUND];
	background: [SEL_BACKGROUND];
}
td { 
	border: none; 
}

"
			.Replace("[SEL_FOREGROUND]", ColorTranslator.ToHtml(SystemColors.HighlightText))
			.Replace("[SEL_BACKGROUND]", ColorTranslator.ToHtml(SystemColors.Highlight))
			.Replace("[UNSEL_FOREGROUND]", ColorTranslator.ToHtml(SystemColors.WindowText))
			.Replace("[UNSEL_BACKGROUND]", ColorTranslator.ToHtml(SystemColors.Window)) // alternate SystemColors.AlternateRowColor
		;
		
		public string HeaderHtml
		{
			get
			{
				return headerHtml;
			}
			set
			{
				headerHtml = value;
			}
		}
        public Boolean RightToLeft { get; set; }

        public HtmlVirtualListControl()
		{
			InitializeComponent();
			ForceArrowCursor = true;
			// In the designer the HTML editor is hidden and a white background is shown.
			if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
				uiHtmlEditor.Visible = false;
                BackColor = Color.White;
            }
		}

		/// <summary>
		/// This event is raised when an item render is requested from the surrounding application.
		/// The application must call RedrawItems whenever it adds or removes items from the list or changes
		/// their render.
		/// </summary>
		public event EventHandler<HtmlVirtualListItemRenderEventArgs> RenderItem;

		public SelectionMode SelectionMode
		{
			get
			{
				return selectionMode;
			}
			set
			{
				selectionMode = value;
			}
		}

		public int ItemCount
		{
			get
			{
				return itemCount;
			}
			set
			{
				// The clamps keep the page start and selection within the new count; a count of
				// zero clears the selection. RedrawItems runs even when the count is unchanged.
				if (itemCount != value)
				{
					itemCount = value;
					if (pageStart >= itemCount) {
						pageStart = Math.Max(0, itemCount - 1);
						partialTopPixels = 0;
					}
					if (selectedIndex >= itemCount)
						selectedIndex = itemCount - 1;
					ResetMultiSelection();
				}
				RedrawItems();
			}
		}

		public int MinItemHeight
		{
			get
			{
				return minItemHeight;
			}
			set
			{
				minItemHeight = value;
				CalculateMaximumPageItems();
				RedrawItems();
			}
		}

		private void ResetMultiSelection()
		{
            lastUnshiftedSelectedIndex = -1;
			selectedIndices.Clear();
			if (selectedIndex != -1)
				selectedIndices.Add(SelectedIndex);
		}

		private void CalculateMaximumPageItems()
		{
			// One more than the rows that fit at minimum height, to allow for a partly shown row:
			// 319 pixels at 12 gives 26 + 1 = 27. MinItemHeight must stay above zero.
			maxPageItems = Height / minItemHeight + 1;
		}

		public string Css
		{
			get
			{
				return css;
			}
			set
			{
				css = value;
				Reload();
			}
		}

		/// <summary>
		/// Loads the page with the base CSS and Css (once the control has loaded). When the page
		/// is ready the control becomes its edit designer, the selection set meanwhile is applied
		/// and the items are drawn.
		/// </summary>
		private void Reload()
		{
			if (!loaded)
				return;
			documentReady = false;
			uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
			uiHtmlEditor.ReadyStateChanged += uiHtmlEditor_ReadyStateChanged;
			uiHtmlEditor.LoadDocument("<html><head><style type=\"text/css\">" + baseCss + css +
				"</style></head><body></body></html>");
		}

		private void uiHtmlEditor_ReadyStateChanged(object sender, ReadyStateChangedEventArgs e)
		{
			if (e.ReadyState != "complete")
				return;
			uiHtmlEditor.ReadyStateChanged -= uiHtmlEditor_ReadyStateChanged;
			uiHtmlEditor.SetEditDesigner(this);
			documentReady = true;
			if (selectWhenDocumentReady != dontSelectWhenDocumentReady)
			{
				// ItemCount keeps selectedIndex within the items, so the stored index is selected.
				selectWhenDocumentReady = dontSelectWhenDocumentReady;
				SetSelectedIndex(selectedIndex, false, false);
			}
			RedrawItems();
		}

		private void HtmlListControl_Load(object sender, EventArgs e)
		{
			loaded = true;
			CalculateMaximumPageItems();
			Reload();
		}

		[System.ComponentModel.DefaultValue(true)]
		public bool ForceArrowCursor
		{
			get;
			set;
		}

		public Adaptor.IHtmlEditorAdaptor HtmlEditor
		{
			get
			{
				return uiHtmlEditor;
			}
		}

		/// <summary>
		/// Control the selected index. Be careful setting it in response to a SelectedIndexChanged event.
		/// Due to timing, this will have no effect unless the document has already been rendered for this control,
		/// so the SelectedIndexChanged event might not be raised.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.ReadOnly(true)]
		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				if (selectionMode == SelectionMode.None)
					return;
				// Before the document is ready the value is only stored, and the change is
				// reported at once.
				if (!documentReady)
				{
					selectedIndex = value;
					ResetMultiSelection();
					// This will be selected when the document has finished loading.
					selectWhenDocumentReady = value;
					if (SelectedIndexChanged != null)
						SelectedIndexChanged(this, EventArgs.Empty);
					return;
				}
				SetSelectedIndex(value, false, false);
				// Margin 1 keeps one neighbouring row visible beside the selection.
				ScrollSelectedIntoView(1);
			}
		}

		[System.ComponentModel.ReadOnly(true)]
		[System.ComponentModel.Browsable(false)]
		public List<int> SelectedIndices
		{
			get
			{
				return selectedIndices;
			}
		}

		void UpdateScrollBar()
		{
			// Maintain the memory of the first possible intermediate pageStop.
			if (pageStart == 0)
				firstPageStop = pageStop;
			else if (pageStop < firstPageStop)
				firstPageStop = pageStop - 1;

			int whole;
			int remainder;
			ItemAbovePixels(vScrollBar1.Height, out whole, out remainder);

			// Hidden only when the list starts at the top and every item fits in the scrollbar's
			// height.
			if (pageStart == 0 && whole == itemCount - 1)
			{
				vScrollBar1.Visible = false;
				return;
			}

			vScrollBar1.Visible = true;
			vScrollBar1.Minimum = firstPageStop;
			// The highest Value a scrollbar can reach is Maximum - LargeChange + 1, so Value can
			// reach itemCount - 1, the last item as pageStop. With 100 items and LargeChange 10,
			// Maximum is 108 and the top value is 99.
			vScrollBar1.Maximum = itemCount - 2 + vScrollBar1.LargeChange;
			// The thumb tracks the bottom row, which is why dragging calls ScrollBottomTo.
			vScrollBar1.Value = pageStop;
		}

 		protected void ScrollTopTo(int topCompleteIndex, int topPartialPixels)
		{
			if (itemCount <= 0)
			{
				preludeStart = 0;
				pageStart = 0;
				partialTopPixels = 0;
				partialBottomPixels = 0;
				pageStop = -1;
				postludeStop = -1;
				return;
			}

			// Sanitise the parameters
			if (topCompleteIndex >= itemCount)
			{
				topCompleteIndex = itemCount - 1;
				topPartialPixels = 0;
			}
			if (topCompleteIndex < 0)
			{
				topCompleteIndex = 0;
				topPartialPixels = 0;
			}
 
			// Drill down into the abyss to find the pixels above the top of the first complete item to be
			// displayed minus the extra amount of the partial first item that we want to hide. This is the
			// minimum unrounded offset that we need to start displaying the selected screen but we might possibly
			// need to show more at the top or the bottom to make a page.
			int itemTop = PixelsAboveItem(topCompleteIndex) - topPartialPixels;

			// Do we already have enough data showing outside the target page?
			if ((preludeStart == 0 || itemTop >= usefullHeight) &&
				((postludeStop == itemCount - 1 || itemTop + 2 * usefullHeight <= PixelsAboveItem(postludeStop + 1))))
			{
				// If so, we only need to scroll it to get the top of the screen in place.
				if (topCompleteIndex >= preludeStart && topCompleteIndex <= postludeStop)
				{
					// Reached only when the rendered rows cover a page above the target (or start
					// at the list top) and two pages below it (or reach the last item), and the
					// target is among them. Moving the content is then enough.
					IHTMLElement contentElement = this.uiHtmlEditor.DocumentHTML.GetElementByID("content");
					IHTMLElement headerElement = this.uiHtmlEditor.DocumentHTML.GetElementByID("headerrow");
					if (contentElement != null)
						contentElement.style.SetPosTop((float)-itemTop);
					if (headerElement != null)
						headerElement.style.SetPosTop((float)itemTop);
					pageStart = Math.Max(topCompleteIndex, 0);
					partialTopPixels = topPartialPixels;
					// Also calculate how many pixels are needed to get to the bottom and remember how the corresponding partial item
					ItemAbovePixels(itemTop + usefullHeight, out pageStop, out partialBottomPixels);
					UpdateScrollBar();
					return;
				}
			}

			// If there is a problem getting the right set of items to show on the page, just recalculate it from first principles.

			// No we just display the requested page, we don't make sure there's more above and below.
			pageStart = topCompleteIndex;
			// RedrawItems renders a new range around pageStart and calls back into this method
			// with these values.
			partialTopPixels = topPartialPixels;
			RedrawItems();
		}

		void RedrawThenScrollBottomTo(int bottomCompleteIndex, int bottomPartialPixels)
		{
			// We don't copy the top positioning stuff from ScrollTopTo because this is a fall back method
			// and will be supplanted by ScrollBottomTo if it isn't entirely successful at getting the right stuff at the bottom.)
			pageStart = Math.Max(0, bottomCompleteIndex - maxPageItems);
			partialTopPixels = 0;
			RedrawItems();

			ScrollBottomTo(bottomCompleteIndex, bottomPartialPixels);
		}

 		protected void ScrollBottomTo(int bottomCompleteIndex, int bottomPartialPixels)
		{
			if (bottomCompleteIndex >= itemCount)
			{
				bottomCompleteIndex = itemCount - 1;
				bottomPartialPixels = 0;
			}
			if (bottomCompleteIndex < 0)
				if (pageStart == 0)
					return;
				else
				{
					bottomCompleteIndex = 0;
					bottomPartialPixels = 0;
				}

			if (bottomCompleteIndex >= preludeStart && bottomCompleteIndex <= postludeStop)
			{
				int bottomItemPixels = PixelsAboveItem(bottomCompleteIndex + 1) + bottomPartialPixels;
				int topTarget = bottomItemPixels - usefullHeight;
				if (topTarget > usefullHeight || preludeStart == 0) // We have enough data already so just do the scroll to display this line at the bottom.
				{
					int topItem;
					int topExtra;
					CalculateTopItemFromPixels(topTarget, out topItem, out topExtra);

					ScrollTopTo(topItem, topExtra);
					return;
				}
			}

			RedrawThenScrollBottomTo(bottomCompleteIndex, bottomPartialPixels);
		}

		/// <summary>
		/// There are two competing objective here. First we want to see the item we've just selected to be
		/// on screen. Second we would like to position the selected item where the user's eye is
		/// already looking. Instead of just showing the item that has been selected, we show the item
		/// following it as well. So if the user was using the cursor keys to choose, the display will
		/// show the items coming up too.
		/// </summary>
		/// <param name="margin"></param>
		private void ScrollSelectedIntoView(int margin)
		{
			if (pageStart + margin > selectedIndex)
			{
				ScrollTopTo(selectedIndex - margin, 0);

				// If the page is too short for the margin row and the selection together, put the
				// selected row itself at the top.
				if (pageStop - margin >= selectedIndex || margin <= 0)
					return;

				ScrollTopTo(selectedIndex, margin - 1);
				return;
			}
			if (pageStop - margin < selectedIndex)
			{
				ScrollBottomTo(selectedIndex + margin, 0);

				// Likewise, fall back to putting the selected row itself at the bottom.
				if (pageStart + margin <= selectedIndex || margin <= 0)
					return;
					
				ScrollBottomTo(selectedIndex, margin - 1);
				return;
			}
		}

		/// <summary>
		/// The items have changed so we must reconstruct them from the RenderItem events.
		/// ScrollTopTo will calculate which items should be displayed, handle event RenderItem for them
		/// and display them. This method just erases everything and starts from scratch.
		/// </summary>
		public void RedrawItems()
		{
			if (!uiHtmlEditor.IsDocumentLoaded || !documentReady)
				return;

			StringBuilder bodyHtml = new StringBuilder();
			bodyHtml.AppendLine(@"<div class=""content"" id=""content"" style="""">");
			bodyHtml.AppendLine(@"<table width=""100%"" id=""table"">");
			bodyHtml.AppendFormat(@"<tr class=""headerrow"" id=""headerrow"" style="""">{0}</tr>", headerHtml);

			// Render a page above and two pages below pageStart so that small scrolls only move
			// content. With pageStart 100 and maxPageItems 27, rows 73 to 154 are built.
			preludeStart = Math.Max(pageStart - maxPageItems, 0);
			postludeStop = Math.Min(itemCount - 1, pageStart + 2 * maxPageItems);
			// When the top row is partly shown, render one more row above.
			if (preludeStart > 0 && partialTopPixels > 0)
				preludeStart--;

			for (int i = preludeStart; i <= postludeStop; i++)
			{
				// Row ids must be "row" followed by the index: GetRow looks them up and
				// PostHandleEvent parses the number after those three characters.
				bodyHtml.AppendFormat(@"<tr id=""row{0}"" class=""{1}"">", i, selectedIndices.Contains(i) ? "selected" : "unselected");
				string itemHtml = "<td></td>";
				if (RenderItem != null)
				{
					HtmlVirtualListItemRenderEventArgs render = new HtmlVirtualListItemRenderEventArgs(i);
					RenderItem(this, render);
					// The rendered HTML goes straight inside the tr, so it must supply its own
					// cells. Null leaves one empty cell.
					if (render.Html != null)
						itemHtml = render.Html;
				}
				bodyHtml.Append(itemHtml);
				bodyHtml.AppendLine("</tr>");
			}

			bodyHtml.AppendLine("</table>");
			bodyHtml.AppendLine("</div>");
			uiHtmlEditor.HtmlDocument2.GetBody().innerHTML = bodyHtml.ToString();

			IHTMLElement headerSample = uiHtmlEditor.DocumentHTML.GetElementByID("headerrow");
			int headerHeight = headerSample != null ? headerSample.offsetHeight : 0;
			// Pages are measured without the header, since it stays over the rows.
			usefullHeight = Height - headerHeight;

			ScrollTopTo(pageStart, partialTopPixels);
		}

		protected void SetSelectedIndex(int index, bool isShift, bool isCtrl)
		{
			// -1 is accepted and clears the selection; indices past the end throw.
			if (index >= itemCount)
				throw new ArgumentException("Index in list out of range");

			bool forceRedraw = false;
			// Plain clicks and keys, Shift or Ctrl outside MultiExtended, and clearing with -1 all
			// replace the selection with one row.
			if (selectionMode != SelectionMode.MultiExtended || (!isShift && !isCtrl) || index == -1) // not one of the Shift situations
			{
				// Several rows are highlighted, so the whole list is rebuilt instead of restyling
				// two rows.
				if (selectedIndices.Count > 1)
					forceRedraw = true;

				if (selectedIndex >= 0 && !forceRedraw && selectedIndex != index)
				{
					IHTMLElement row = GetRow(selectedIndex);
					if (row != null)
						row.className = "unselected";
				}

				selectedIndex = index;
				ResetMultiSelection();

				if (index >= 0 && !forceRedraw)
				{
					IHTMLElement row3 = GetRow(index);
					if (row3 != null)
						row3.className = "selected";
				}

				// With nothing selected there is nothing to scroll to, but listeners are still
				// told.
				if (selectedIndex == -1 && !forceRedraw)
				{
					if (SelectedIndexChanged != null)
						SelectedIndexChanged(this, EventArgs.Empty);
					return;
				}
			}
			else
			{
				if (isShift && isCtrl)
				{
					// The anchor falls back to the current selection, or row 0, after a single
					// selection or Ctrl toggle cleared it. Shift+Ctrl adds the range from the
					// anchor to the existing selection.
					if (lastUnshiftedSelectedIndex == -1)
						lastUnshiftedSelectedIndex = Math.Max(selectedIndex, 0); // Make sure it is something
					for (int i = Math.Min(lastUnshiftedSelectedIndex, index); i <= Math.Max(lastUnshiftedSelectedIndex, index); i++)
						if (!selectedIndices.Contains(i))
						{
							selectedIndices.Add(i);
							forceRedraw = true;
						}
					selectedIndex = index;
				}
				else if (isShift)
				{
					if (lastUnshiftedSelectedIndex == -1)
						lastUnshiftedSelectedIndex = Math.Max(selectedIndex, 0); // Make sure it is something
					// Shift alone replaces the selection with the range from the anchor.
					selectedIndices.Clear();
					for (int i = Math.Min(lastUnshiftedSelectedIndex, index); i <= Math.Max(lastUnshiftedSelectedIndex, index); i++)
						selectedIndices.Add(i);
					forceRedraw = true;
					selectedIndex = index;
				}
				else
				{
					// Ctrl toggles one row, and the next Shift anchors on it.
					lastUnshiftedSelectedIndex = -1;
					if (selectedIndices.Contains(index))
					{
						selectedIndices.Remove(index);
						IHTMLElement row = GetRow(index);
						if (row != null)
							row.className = "unselected";
					}
					else
					{
						selectedIndices.Add(index);
						IHTMLElement row = GetRow(index);
						if (row != null)
							row.className = "selected";
					}
					selectedIndex = index;
				}
			}


			// Redraw before scrolling, since the scroll arithmetic reads the heights of rendered
			// rows.
			if (forceRedraw)
				RedrawItems();
			ScrollSelectedIntoView(0);

			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, EventArgs.Empty);
		}

		IHTMLElement GetRow(int index)
		{
			if (uiHtmlEditor.DocumentHTML == null)
				return null;
			return uiHtmlEditor.DocumentHTML.GetElementByID("row" + index);
		}

  		protected void ExecuteDownKey(bool isShift)
		{
			ChangeSelectedIndex(1, isShift);
		}

 		protected void ExecuteUpKey(bool isShift)
		{
			ChangeSelectedIndex(-1, isShift);
		}

 		protected void ExecutePageDownKey(bool isShift)
		{
			if (selectedIndex < Math.Min(pageStart, pageStop) || selectedIndex > Math.Max(pageStop, pageStart))
				ScrollSelectedIntoView(0); // to avoid paging back instead of down

			// Never go on to select the nonexistent item after the bottom of the list
			if (selectedIndex < itemCount - 1)
				// Don't page down 1 short if the selected index is already at the bottom of the page
				SetSelectedIndex(pageStop == SelectedIndex ? CalculatePageDown() : pageStop, isShift, false);
		}

 		protected void ExecutePageUpKey(bool isShift)
		{
			if (selectedIndex < Math.Min(pageStart, pageStop) || selectedIndex > Math.Max(pageStop, pageStart))
				ScrollSelectedIntoView(0); // to avoid paging down instead of up
			// Never go on to select the nonexistent item above the top of the list
			// If we're already at the top of the page, page up
			if (selectedIndex > 0)
				SetSelectedIndex(pageStart == SelectedIndex ? CalculatePageUp() : pageStart, isShift, false);
		}

		private int CalculatePageDown()
		{
			// One page below the top of the row after the current bottom one.
			int target = PixelsAboveItem(pageStop + 1) + usefullHeight;
			int index;
			int remainder;
			ItemAbovePixels(target, out index, out remainder);
			// A row taller than the page would give pageStop again, so step one row to make
			// progress.
			if (index == pageStop)
				index++;
			return index;
		}

 		protected void ExecutePageDownScroll()
		{
			ScrollBottomTo(CalculatePageDown(), 0);
		}

		private int CalculatePageUp()
		{
			int targetPixels = PixelsAboveItem(pageStart) - usefullHeight;
			int index;
			int remainder;
			CalculateTopItemFromPixels(targetPixels, out index, out remainder);
			// Likewise, step one row when a tall row would give pageStart again.
			if (index == pageStart)
				index--;
			return index;
		}

 		protected void ExecutePageUpScroll()
		{
			ScrollTopTo(CalculatePageUp(),0);
		}

 		private void DontScrollTooFar()
		{
			// Fix the display if it has scrolled too far
			if (pageStop == itemCount - 1 && partialBottomPixels > 0)
				ScrollBottomTo(pageStop,0);
		}

  		protected void ExecuteMouseScroll(int delta)
		{
			int topPixelsTarget = PixelsAboveItem(pageStart) - partialTopPixels + delta;
			int topItem;
			int topExtra;
			CalculateTopItemFromPixels(topPixelsTarget, out topItem, out topExtra);

			// Handle the scrolling here because the system doesn't seem to do the right thing
			ScrollTopTo(topItem, topExtra);

			DontScrollTooFar();
		}

		/// <summary>
		/// Handles navigation keys, the context menu and the mouse wheel before the rendering system sees them.
		///
		/// Returns S_OK to swallow the event, S_FALSE if the rendering system needs to process it.
		/// </summary>
		public virtual int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{

			if (e.EventType == "keydown" && selectionMode != SelectionMode.None)
			{
				if (e.keyCode == 40)
				{
					ExecuteDownKey(e.ShiftKey);
					return S_OK; // to swallow
				}

				if (e.keyCode == 38)
				{
					ExecuteUpKey(e.ShiftKey);
					return S_OK; // to swallow
				}

				if (e.keyCode == 34)
				{
					ExecutePageDownKey(e.ShiftKey);
					return S_OK; // to swallow
				}

				if (e.keyCode == 33)
				{
					ExecutePageUpKey(e.ShiftKey);
					return S_OK; // to swallow
				}

				// Unlike in a dropdown list, we don't do incremental search of list items from key presses. There isn't any standard place to show the search string.
				// They may include space or page navigation.

				if (e.keyCode == 13)
				{
					if (ItemChosen != null)
						ItemChosen(this, EventArgs.Empty);
					return S_OK; // to swallow
				}
			}

			if (e.EventType == "contextmenu")
			{
				if  (ContextMenu != null)
				{
 					ContextMenu.Show(this, PointToClient(MousePosition));
					ResetMultiSelection(); // This line is downstream from setting the selection, so... really highlight we clobber a single selection and only get multi select working if he ctrl? click the same item?
				}
				return S_OK; // to swallow
			}

			if (e.EventType == "mousewheel")
				ExecuteMouseScroll(-((IHTMLEventObj4)e).wheelDelta);

			if (ForceArrowCursor)
				uiHtmlEditor.Cursor = Cursors.Arrow;

			return S_FALSE; // let the rendering system process the event
		}

   		/// <summary>
   		/// Offsets are measured from the top of preludeStart, not from the list start, so they
   		/// change whenever RedrawItems picks a new rendered range. Rows outside that range add
   		/// nothing, and the header row is not counted.
   		/// </summary>
   		protected int PixelsAboveItem(int item)
		{
			// This needs to be fast (but not top priority since it's in tables) because it's called repeatedly by VScroll handler
			int pixels = 0;
			for (int index = preludeStart; index < item; index++)
			{
				IHTMLElement row = GetRow(index);
				if (row != null)
					pixels += row.offsetHeight;
			}
			return pixels;
		}

		/// <summary>
		/// Finds the last row that fits completely within pixels, counted from preludeStart, and
		/// leaves the leftover in remainder. With 20-pixel rows from row 10, 50 pixels gives item
		/// 11 and remainder 10. Zero or negative pixels give preludeStart - 1. Rows with no element
		/// use no pixels, and the walk stops at the last item even with pixels left over.
		/// </summary>
		protected void ItemAbovePixels(int pixels, out int item, out int remainder)
		{
			item = preludeStart - 1;
			while (pixels > 0 && item < itemCount - 1)
			{
				IHTMLElement row = GetRow(item + 1);
				if (row != null)
				{
					if (pixels < row.offsetHeight)
						break;
					pixels -= row.offsetHeight;
				}

				item++;
			}
			remainder = pixels;
		}


		/// <summary>
		/// Turns a pixel offset from the first rendered row into the first complete row and the
		/// visible part of the row above it. With 20-pixel rows from row 10, a target of 50 lands
		/// 10 pixels into row 12, giving topItem 13 and topExtra 10; ScrollTopTo then gets back 60
		/// - 10 = 50.
		/// </summary>
		void CalculateTopItemFromPixels(int topTarget, out int topItem, out int topExtra)
		{
			if (topTarget < 0 && preludeStart <= 0)
			{
				topItem = 0;
				topExtra = 0;
				return;
			}
			
			ItemAbovePixels(topTarget, out topItem, out topExtra);

			if (topExtra == 0) // We just want to scroll up to the item above the last place
				topItem++;
			else
			{
				// Skip the partly covered row; topExtra becomes its visible lower part rather than
				// its hidden upper part.
				topItem += 2;
				IHTMLElement row = GetRow(topItem - 1);
				if (row != null)
					topExtra = row.offsetHeight - topExtra;
				else
					topExtra = 0;
			}

		}

		protected void ChangeSelectedIndex(int delta, bool isShift)
		{
			if (selectionMode == SelectionMode.None)
				return;
			if (selectedIndex < 0 && delta < 0)
				return;
			int newIndex = selectedIndex + delta;
			if (newIndex < 0)
				newIndex = 0;
			if (newIndex >= itemCount)
				newIndex = itemCount - 1;
			SetSelectedIndex(newIndex, isShift, false);
		}

		const int S_OK = 0; // Return from PostHandleEvent when you have processed an event
		const int S_FALSE = 1; // Return when the rendering system should process the event

		public virtual int PostHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (selectionMode != SelectionMode.None && e.EventType == "mousedown")
			{
				IHTMLElement element = e.SrcElement;
				while (element != null && element.tagName != "TR")
					element = element.parentElement;
				if (element != null && element.id != null && element.id.StartsWith("row"))
				{
					// The header row's id is "headerrow", which doesn't start with "row", so
					// clicks on it select nothing.
					SetSelectedIndex(int.Parse(element.id.Substring(3)), e.ShiftKey, e.CtrlKey);
					return S_OK; // to swallow
				}
			}
			return S_FALSE; // let the rendering system process the event
		}

		public virtual int TranslateAccelerator(int inEvtDispId, IHTMLEventObj e)
		{
			return S_FALSE; // normal for TranslateAccelerator
		}

		public virtual int PostEditorEventNotify(int inEvtDispId, IHTMLEventObj e)
		{
			// At the moment the editing system doesn't ask us to do anything
			// after putting event on the message queue.
			return S_FALSE; // normal for post editor event notify
		}

		private void uiHtmlEditor_DoubleClick(object sender, EventArgs e)
		{
			if (ItemChosen != null)
				ItemChosen(this, EventArgs.Empty);
		}

		private void HtmlVirtualListControl_Resize(object sender, EventArgs e)
		{
			CalculateMaximumPageItems();
			RedrawItems();
		}

		private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			switch (e.Type)
			{
				case ScrollEventType.LargeDecrement:
					ExecutePageUpScroll();
					break;

				case ScrollEventType.LargeIncrement:
					ExecutePageDownScroll();
					break;

				case ScrollEventType.EndScroll:
					break;

				default:
					ScrollBottomTo(e.NewValue, 0);
					break;
			}
			// Snap the thumb to where the list actually settled, which can differ from the dragged
			// value.
			e.NewValue = vScrollBar1.Value;
 		}

	}

	/// <summary>
	/// Filled in by RenderItem handlers; Index is the row being rendered.
	/// </summary>
	public class HtmlVirtualListItemRenderEventArgs : EventArgs
	{
		public readonly int Index;
        public string Html;

        internal HtmlVirtualListItemRenderEventArgs(int index)
		{
			Index = index;
		}

		public string EscapeHtml(string html)
		{
			return Utilities.StringUtils.EscapeHtml(html);
		}
	}
}
