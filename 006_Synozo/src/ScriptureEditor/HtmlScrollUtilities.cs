using quavitra;
using Adaptor;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Scrolls a selection into view with a number of text lines shown above it.
	/// </summary>
	public class HtmlScrollUtilities
	{
		/// <summary>
		/// Used as a guess of how tall the smallest text is.
		/// </summary>
		private const int MinLineHeightPixels = 18;

		/// <summary>
		/// Moves the range back two characters at a time. Each rise in offsetTop of more than
		/// MinLineHeightPixels counts as one line. Returns the offsetTop of the last line counted.
		/// </summary>
		internal static int MoveRangeUpByLines(IHTMLTxtRange txtRange, int contextLines)
		{
			IHTMLTextRangeMetrics metrics = (IHTMLTextRangeMetrics)txtRange;
			int lastOffset = metrics.offsetTop;
			while (contextLines > 0)
			{
				if (txtRange.move("character", -2) == 0)
				{
					// We need a -2 when we're moving by character and we're moving up.
					break;
				}
				if (metrics.offsetTop != lastOffset)
				{
					// Shifts of 18 px or less are not counted as a new line.
					if (lastOffset - metrics.offsetTop > MinLineHeightPixels)
					{
						contextLines--;
						lastOffset = metrics.offsetTop;
					}
				}
			}
			return lastOffset;
		}

		/// <summary>
		/// Used for MarkupRanges.
		/// </summary>
		internal static int ExtendRangeUpByLines(IHTMLTxtRange txtRange, int contextLines)
		{
			IHTMLTextRangeMetrics metrics = (IHTMLTextRangeMetrics)txtRange;
			txtRange.moveEnd("character", 1);
			int lastHeight = metrics.boundingHeight;
			while(contextLines > 0)
			{
				if(txtRange.moveStart("character", -2) == 0)
				{
					break;
				}
				if(metrics.boundingHeight != lastHeight)
				{
					if(metrics.boundingHeight - lastHeight > MinLineHeightPixels)
					{
						contextLines--;
						lastHeight = metrics.boundingHeight;
					}
				}
			}
			return metrics.offsetTop;
		}

		public static void ScrollIntoViewWithContext(IHTMLTxtRange range, int contextLines)
		{
			IHTMLDocument2 doc = (IHTMLDocument2)range.parentElement().document;
			IHTMLWindow2 window = doc.GetParentWindow();
			IHTMLTxtRange tempRange = range.duplicate();

			// HtmlRangeObjectAdaptor ranges are measured by their bounding height, other ranges by
			// moving them.
			int offsetTop = (!(tempRange is HtmlRangeObjectAdaptor)) ? 
				MoveRangeUpByLines(tempRange, contextLines) : 
				ExtendRangeUpByLines(tempRange, contextLines);

			// offsetTop is measured from the window top, so scrolling by it brings the context
			// line to the top.
			window.scrollBy(0, offsetTop);
			int scrollTop = ((IHTMLElement2)doc.GetBody()).GetScrollTop();
			// If the page ends up within 30 px of the top, it snaps fully to the top.
			if (scrollTop > 0 && scrollTop < 30)
			{
				// aggressively pull back text that Mozilla tries to get us to hide
				window.scroll(0, 0);
			}
		}
	}
}
