/*
 * Answers IE-style document queries from the Gecko editor's current document, and wraps each
 * result in an element or collection adaptor that carries the same editor reference.
 */
using quavitra;
using Adaptor.GeckoExtenstions;
namespace Adaptor
{
	/// <summary>
	/// Implements the IDocHTML interface on top of the Gecko editor.
	/// </summary>
	internal class DocHTMLAdaptor : IDocHTML
	{
		private readonly FirefoxHtmlEditor m_geckoWebBrowser;

		public DocHTMLAdaptor(FirefoxHtmlEditor adaptor)
		{
			m_geckoWebBrowser = adaptor;
		}

		public IHTMLElement GetElementByID(string idval)
		{
			// Both a missing document and a COMException produce null, so callers get the same
			// result as for an id that matches no element.
			try
			{
				var document = m_geckoWebBrowser.Document;
				if (document == null)
					return null;
				var gechodom = document.GetHtmlElementById(idval);
				return HTMLElementAdaptor.CreateElementAdaptor(m_geckoWebBrowser, gechodom);
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				System.Console.WriteLine("Warning: COMExecption ignored in GetElementByID for id {0}", idval);
				return null; // this happens when initializing so mimic GetElementByID when element isn't there.
			}
		}

		public IHTMLElementCollection GetElementsByTagName(string tagname)
		{
			var desiredcollection = m_geckoWebBrowser.Document.GetElementsByTagName(tagname);
			return new HTMLElementCollectionAdaptor(m_geckoWebBrowser, desiredcollection);
		}

		public bool ExecCommand(string cmdID)
		{
			// Command ids are matched case-insensitively, so "Unselect" also moves the caret to
			// offset 0. Any other id throws, and a null id fails at ToLowerInvariant.
			switch (cmdID.ToLowerInvariant())
			{
				case "unselect":
					m_geckoWebBrowser.SetInsertionPoint(0);
					return true;
			}

			throw new System.NotImplementedException(string.Format("ExecCommand {0} is not implemented",cmdID));

		}
	}
}
