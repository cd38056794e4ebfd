/*
 * Bridges editor change notifications to an HTML editor adaptor: the constructor registers the
 * instance with the editor, each EditAction raises the adaptor's content-changed notification, and
 * Dispose unregisters it.
 */
using System;
using System.Windows.Forms;
using Gecko;

namespace Adaptor
{
	public class FirefoxChangeMonitor : nsIEditorObserver, IDisposable
	{
		readonly private IHtmlEditorAdaptor m_htmlEditor;
		readonly private nsIEditor m_editor;

		public FirefoxChangeMonitor(IHtmlEditorAdaptor adaptor, nsIEditor editor)
		{
			if (editor == null)
			{
				throw new ArgumentNullException("editor");
			}
			m_htmlEditor = adaptor;
			m_editor = editor;
			m_editor.AddEditorObserver(this);
		}


		/// <summary>
		/// Handles nsIEditorObserver.EditAction to allow a snagger to observer editing.
		/// </summary>
		public void EditAction()
		{
			m_htmlEditor.InvokeContentChanged();
		}

		/// <summary>
		/// Handles IDisposable
		/// </summary>
		[System.Diagnostics.DebuggerNonUserCode]
		public void Dispose()
		{
			try
			{
				m_editor.RemoveEditorObserver(this);
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				// A removal that fails with this code is swallowed so Dispose still completes; any
				// other COM error is rethrown.
				if (e.ErrorCode != unchecked((int)0x80004005))	// Unspecified error
				{
					throw;
				}
			}
		}
	}


}
