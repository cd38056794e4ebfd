/*
 * When enabled, this handler takes over the browser's contextmenu event. It disposes the previous
 * menu, builds a new ContextMenuStrip, and lets CreateContextMenu subscribers fill it through
 * CreateContextMenuEventArgs. It then trims stray separators, attaches the menu to the editor
 * control and shows it at the mouse position. Returning S_OK suppresses the browser's own menu,
 * and any other event gets S_FALSE.
 */
namespace Synozo.FormattedEditor
{
	#region Using

	using System;
	using System.Windows.Forms;
	using Adaptor;
	using quavitra;

	#endregion

	public class ContextMenuEditHandler : BasicEditHandler, IDisposable
	{
		public ContextMenuEditHandler(FormattedEditorControl editorControl, bool enabled)
			: base(editorControl)
		{
			this.enabled = enabled;
		}

		/// <summary>Disposes the menu of the last right click; the editor calls it as it is disposed.</summary>
		public void Dispose()
		{
			if (menu != null)
				menu.Dispose();
		}

		/// <summary>Allows the insertion of new items at the top of the context menu
		/// or other customization of the menu.</summary>
		public event EventHandler<CreateContextMenuEventArgs> CreateContextMenu;

		ContextMenuStrip menu;
		private bool enabled = true;

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public override int PreHandleEvent(int inEvtDispId, IHTMLEventObj e)
		{
			if (!enabled)
				return HRESULT.S_FALSE;

			if (e.EventType == "contextmenu")
			{
				// The old menu is freed only on the next right click or on Dispose, so it stays
				// alive while it is shown.
				if (menu != null)
					menu.Dispose();
				menu = new ContextMenuStrip();
				var args = new CreateContextMenuEventArgs(menu, e, editorControl);

				if (CreateContextMenu != null)
					CreateContextMenu(this, args);

				// Clean up multiple separators should they exist
				if (menu.Items.Count == 0)
					return HRESULT.S_OK;
				// If a single separator was the only item, removing it leaves Count at 0, which
				// the Count check on the next line handles.
				if (menu.Items [0] is ToolStripSeparator)
					menu.Items.RemoveAt(0);
				if (menu.Items.Count > 0 && menu.Items [menu.Items.Count - 1] is ToolStripSeparator)
					menu.Items.RemoveAt(menu.Items.Count - 1);
				// Removing the first separator of each adjacent pair and stepping i back rechecks
				// the same index, so runs collapse fully: [A,-,-,-,B] becomes [A,-,B].
				for (int i = 0; i < menu.Items.Count - 1; i++)
				{
					if (menu.Items[i] is ToolStripSeparator && menu.Items[i + 1] is ToolStripSeparator)
					{
						menu.Items.RemoveAt(i);
						i--;
					}
				}

				((Control)htmlEditor).ContextMenuStrip = menu;
				menu.Show(Control.MousePosition);
				return HRESULT.S_OK;
			}

			return HRESULT.S_FALSE;
		}
	}

	public class CreateContextMenuEventArgs : EventArgs
	{
		public readonly ContextMenuStrip ContextMenuStrip;
		public readonly IHTMLEventObj HtmlEvent;
		public readonly FormattedEditorControl EditorControl;

		public CreateContextMenuEventArgs(ContextMenuStrip contextMenuStrip, IHTMLEventObj htmlEvent,
			FormattedEditorControl editorControl)
		{
			ContextMenuStrip = contextMenuStrip;
			HtmlEvent = htmlEvent;
			EditorControl = editorControl;
		}
	}
}
