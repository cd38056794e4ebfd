using System;
using System.Windows.Forms;
using Adaptor;
using quavitra;

namespace Synozo.FormattedEditor
{
	/// <summary>
	/// Remembers the Html document scroll position when created,
	/// and will restore the scroll position when Restore is called.
	/// A typical use case is to restore the scroll position after
	/// replacing the document HTML markup.
	/// </summary>
	public sealed class ScrollPositionRestorer
	{
		/// <summary>
		/// Record the current scroll position of the Html editor.
		/// </summary>
		/// <param name="editor"></param>
		public ScrollPositionRestorer(IHtmlEditorAdaptor editor)
		{
			this.editor = editor;
			scrollPos = 0;
			// A missing editor, document or body leaves the saved position at 0.
			if (editor != null && editor.HtmlDocument2 != null && editor.HtmlDocument2.GetBody() != null)
			{
				scrollPos = ((IHTMLElement2)editor.HtmlDocument2.GetBody()).GetScrollTop();

				// if not found, try the alternate scroll container if it's an IHTMLDocument3.
				if (scrollPos == 0)
				{
					var doc3 = (editor.HtmlDocument2 as IHTMLDocument3);
					if (doc3 != null)
					{
						scrollPos = ((IHTMLElement2)doc3.documentElement()).GetScrollTop();
						useAlternateScrollPos = true;
					}
				}
			}
		}

		/// <summary>
		/// Restore the scroll position to what it was when this object was constructed.
		/// </summary>
		public void Restore()
		{
			if (editor == null)
				return;
			// The restore is run later on the UI thread, so it happens after the new content has
			// been loaded and laid out.
			Utilities.Progress.ProgressUtils.InvokeLaterOnUIThread(() =>
			{
				// Pending messages are processed first, because the scroll position is not yet
				// stable until they have been handled.
				Application.DoEvents(); // for underline updates & general unstable scrollposition
				if (editor.HtmlDocument2 != null)
				{
					// The position is written back to the same element it was read from.
					if (useAlternateScrollPos)
					{
						var docElement = (IHTMLElement2)(((IHTMLDocument3)editor.HtmlDocument2).documentElement());
						if (docElement != null)
							docElement.SetScrollTop(scrollPos);
					}
					else if (editor.HtmlDocument2.GetBody() != null)
					{
						((IHTMLElement2)editor.HtmlDocument2.GetBody()).SetScrollTop(scrollPos);
					}
				}
			});
		}

		private readonly IHtmlEditorAdaptor editor;
		private readonly int scrollPos;
		private readonly bool useAlternateScrollPos;
	}
}
