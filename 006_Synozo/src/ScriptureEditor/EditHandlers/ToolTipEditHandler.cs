using System;
using System.Drawing;
using System.Windows.Forms;
using Adaptor;
using Synozo.FormattedEditor;
using quavitra;
using Utilities;


namespace Synozo.ScriptureEditor.EditHandlers
{
	/// <summary>
	/// Base for edit handlers that show a tooltip while the mouse is over a matching element;
	/// subclasses choose the elements with IsMatch and the text with GetTipText.
	/// </summary>
	public abstract class ToolTipEditHandler : BasicEditHandler
	{
		#region Member variables
		protected readonly Font tooltipFont;
		protected readonly bool isRightToLeft;
		readonly ToolTip toolTip;
		IHTMLElement curElem;
		/// <summary>
		/// Set once the top-level form's Deactivate handler is attached, so it is attached at most
		/// once per handler.
		/// </summary>
		bool listeningForDeactivation;
		private string toolTipText;
		protected bool _useHtmlToolTips;
		/// <summary>
		/// Holds HideHtmlToolTip while an HTML tooltip is showing and is null otherwise; it is also
		/// the delegate hooked to BeforeSaveToSource, so the same instance must be used to unhook
		/// it.
		/// </summary>
		protected EventHandler _hideToolTip;
		#endregion

		protected ToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft) : base(editor)
		{
			this.tooltipFont = tooltipFont;
			this.isRightToLeft = isRightToLeft;
			toolTip = new ToolTip();
			// Owner drawing is needed so Popup can set the size and Draw can render with the
			// tooltip font and right-to-left flags.
			toolTip.OwnerDraw = true;
			toolTip.Popup += toolTip_Popup;
			toolTip.Draw += toolTip_Draw;
			// Linux and the Firefox-based editor get HTML tooltips, which follow a different
			// placement and hide path from the Windows ToolTip.
			_useHtmlToolTips = Platform.IsLinux || utils.IsFirefox(htmlEditor);
		}

		/// <summary>
		/// Always returns 1, whether or not a tooltip was shown or hidden.
		/// </summary>
		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (e.EventType.Equals("mousemove"))
			{
				// Look for a matching element in the ancestor chain of the source element.
				var elem = e.SrcElement != null ? FindMatchingAncestor(e.SrcElement) : null;

				// Show the tool tip if its not already showing.
				if (elem != null && elem != curElem)
				{
					// The deactivation listener is attached lazily, the first time a tooltip is
					// about to show.
					if (!listeningForDeactivation)
					{
						if (editorControl.TopLevelControl is Form)
							((Form)editorControl.TopLevelControl).Deactivate += ToolTipEditHandler_Deactivate;
						listeningForDeactivation = true;
					}

					// The text range is collapsed to the element's start and moved one character
					// in, so the metrics measure the first character of the element rather than
					// the whole element.
					var tempElem = (IHTMLBodyElement)htmlEditor.HtmlDocument2.GetBody();
					var range = tempElem.createTextRange();
					range.moveToElementText(elem);
					range.collapse(true);
					range.move("character", 1);

					var metrics = (IHTMLTextRangeMetrics)range;

					// For HTML tool tips these variables are the bottom right and top right offsets for the element.
					// For Windows tool tips these variables are the top left and bottom left offsets of the element.
					Point point1 = new Point(metrics.offsetLeft + metrics.boundingWidth, metrics.offsetTop + metrics.boundingHeight);
					// point2 is the top of the same character box; it is used when the tip must
					// flip above or to the left.
					Point point2 = new Point(metrics.offsetLeft + metrics.boundingWidth, metrics.offsetTop);

					// If the tool tip is on a notecallee find the associated footnote.
					toolTipText = GetTipText(elem);

					// If the tool tip is empty return without showing it
					if (string.IsNullOrEmpty(toolTipText))
						return HRESULT.S_FALSE;

					// The size depends on toolTipText, so it must be measured after GetTipText has
					// set it.
					var size = GetToolTipSize();

					// Determine the top left position of out ToolTip in control's client area coordinates
					var ctrlLoc = new Point(point1.X + 10, point1.Y + 5);
					// Convert it to screen coordinates
					var screenLoc = htmlEditor.Control.PointToScreen(ctrlLoc);
					// Example: a tip 80 high at screen Y 1000 gives a bottom of 1080, which on a
					// working area ending at 1040 flips the tip above the verse.
					int lowPt = screenLoc.Y + size.Height;
					var wrkArea = Screen.FromControl(htmlEditor.Control).WorkingArea;
					// If the bottom point is outside the bounds of the working area display the tool tip on the top of the verse.
					if (lowPt > wrkArea.Bottom)
						ctrlLoc = new Point(point2.X + 10, point2.Y - size.Height - 5); // Display at the top of the verse.
					// Handle the extra case where the ToolTip Popup extends past the bottom of the text box causing scroll bars to appear.
					// The same problem occurs for HTML tool tips but is handled elsewhere and this code breaks the situation where the tooltip is above the top of the text box.
					else if (_useHtmlToolTips && ctrlLoc.Y + size.Height > htmlEditor.Control.Height)
						ctrlLoc = new Point(point2.X + 10, Math.Max(point2.Y - size.Height - 5, 0)); // Display at top of the verse but not above the top of the Editor

					// Now check left/top bounds extending beyond the working area of the screen (extends off screen) and adjust as needed.
					var loc = htmlEditor.Control.PointToScreen(ctrlLoc);
					// The right edge is checked after the vertical choice, because flipping above
					// changes the on-screen location.
					int rgt = loc.X + size.Width;
					var wrkArea2 = Screen.FromControl(htmlEditor.Control).WorkingArea;

					// If the right point is outside the bounds of the working area display the tool tip to the left of the verse.
					if (rgt > wrkArea2.Right)
						ctrlLoc = new Point(point2.X - size.Width - 5, ctrlLoc.Y); // Display to the left of the verse.
					else if (_useHtmlToolTips && ctrlLoc.X + size.Width > htmlEditor.Control.Width)
						ctrlLoc = new Point(Math.Max(point2.X - size.Width - 5, 0), ctrlLoc.Y); //  Display to the left of the verse but not off the left side of the editor.

					// Any HTML tooltip already showing is hidden first, which also unhooks its
					// BeforeSaveToSource handler before a new one is added.
					if (_useHtmlToolTips)
					{
						if (_hideToolTip != null)
							_hideToolTip(this, null);
						_hideToolTip = HideHtmlToolTip;
						// Listen for event to hide tooltip
						editorControl.BeforeSaveToSource += _hideToolTip;
						HtmlToolTip.Show(htmlEditor, toolTipText, tooltipFont, isRightToLeft, ctrlLoc);
					}
					else if (!string.IsNullOrEmpty(toolTipText))
					{
						toolTip.Show(toolTipText, htmlEditor.Control, ctrlLoc);
					}
					// Remembering the element stops the tip from being rebuilt on every mousemove
					// over the same element.
					curElem = elem;
				}
				else if (elem == null)
				{
					if (curElem != null)
					{
						if (_useHtmlToolTips)
						{
							if (_hideToolTip != null)
								_hideToolTip(this, null);
						}
						else
						{
							toolTip.Hide(htmlEditor.Control);
						}
						curElem = null;
					}
				}
			}

			// Hide the Tip on a mouse down.
			if (e.EventType.Equals("mousedown") && curElem != null)
			{
				// toolTip.Active is checked even on the HTML path, where _hideToolTip may already
				// have been cleared.
				if (toolTip.Active)
				{
					if (_useHtmlToolTips)
					{
						if (_hideToolTip != null)
							_hideToolTip(this, null);
					}
					else
						toolTip.Hide(htmlEditor.Control);
					curElem = null;
				}
			}

			return HRESULT.S_FALSE;
		}

		/// <summary>
		/// Ancestors(true) includes the element itself, so a match on the element under the mouse
		/// is returned first.
		/// </summary>
		private IHTMLElement FindMatchingAncestor(IHTMLElement elem)
		{
			foreach (var parent in elem.Ancestors(true))
			{
				if (IsMatch(parent))
					return parent;
			}

			return null;
		}

		protected abstract bool IsMatch(IHTMLElement elem);
		protected abstract string GetTipText(IHTMLElement elem);

		void toolTip_Popup(object sender, PopupEventArgs e)
		{
			e.ToolTipSize = GetToolTipSize();
		}

		/// <summary>
		/// Text wraps within a 300-pixel width; the measured height may exceed the 100 given in the
		/// proposed size.
		/// </summary>
		Size GetToolTipSize()
		{
			var format = TextFormatFlags.WordBreak;
			if (isRightToLeft)
				format |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
			return TextRenderer.MeasureText(toolTipText, tooltipFont, new Size(300, 100), format);
		}

		void toolTip_Draw(object sender, DrawToolTipEventArgs e)
		{
			e.DrawBackground();
			e.DrawBorder();
			TextFormatFlags format = TextFormatFlags.WordBreak;
			if (isRightToLeft)
				format |= (TextFormatFlags.Right | TextFormatFlags.RightToLeft);
			TextRenderer.DrawText(e.Graphics, toolTipText, tooltipFont, e.Bounds, Color.Black, format);
		}

		/// <summary>
		/// When the editor is already disposed, only the listener is removed; the tooltip is not
		/// touched.
		/// </summary>
		private void ToolTipEditHandler_Deactivate(object sender, EventArgs e)
		{
			// Must remove listener, so we don't call this future calls if you move focus elders with the tooltip up.
			if (editorControl.IsDisposed)
			{
				((Form)sender).Deactivate -= ToolTipEditHandler_Deactivate;
				return;
			}
			toolTip.Hide(editorControl);
			curElem = null;
		}

		/// <summary>
		/// While the HtmlToolTip is logically a member variable we'll create it only when we need it and dispose of it as soon as it isn't needed.
		/// </summary>
		private void HideHtmlToolTip(object sender, EventArgs eventArg)
		{
			// This once generated a crash but is important or else it will just be hanging around after the window is closed.
			// So it does indicate that we should consider this.  But we should see if we can figure out why the crash was occurring.
			HtmlToolTip.Hide(htmlEditor);
			// The field is unhooked before it is cleared, since removing a null delegate would
			// leave this handler attached.
			editorControl.BeforeSaveToSource -= _hideToolTip;
			_hideToolTip = null;
		}
	}

	/// <summary>
	/// Shows the content of a footnote when the mouse is over its callee marker.
	/// </summary>
	internal class NoteCalleeToolTipEditHandler : ToolTipEditHandler
	{
		public NoteCalleeToolTipEditHandler(FormattedEditorControl editor, Font tooltipFont, bool isRightToLeft) : base(editor, tooltipFont, isRightToLeft)
		{
		}

		protected override bool IsMatch(IHTMLElement elem)
		{
			// Both class names must be present; a matching substring anywhere in className is
			// enough.
			return elem.className != null && elem.className.Contains("showtooltip") && elem.className.Contains("notecallee");
		}

		protected override string GetTipText(IHTMLElement elem)
		{
			// The note is taken to be the grandparent of the callee element.
			var note = elem.parentElement.parentElement;
			string text = UsfmHtmlUtilities.GetUsfmAfter(note.GetStartPointer(), note.GetEndPointer());
			// Close the note with the end form of its opening marker.
			int firstSpace = text.IndexOf(' ');
			// Example: "\f + \ft text" becomes "\f + \ft text\f*". With no space, or a space at
			// index 0, nothing is appended.
			if (firstSpace > 0)
				text = text + text.Substring(0, firstSpace) + "*";

			// Need to replace spaces between RTL runs but not within RTL runs.
			// This occurs because the notecallee is in a <span>...</span> but
			// the note itself is not marked up.  Changing the later to be a <span> would
			// allow us to use <span class="showToolTip" lang="xx">tooltip</span> and solve this.
			if (isRightToLeft)
				text = text.Replace(" ", "\u200F ");

			return text;
		}
	}
}
