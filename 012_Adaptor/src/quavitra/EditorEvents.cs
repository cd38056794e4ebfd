using System;
using System.Drawing;
using System.Windows.Forms;

namespace quavitra
{
	// The events an HTML editor raises, with their arguments.

	public delegate void HtmlNavigateEventHandler(object sender, EventArgs e);
	public delegate void ReadyStateChangedHandler(object sender, ReadyStateChangedEventArgs e);
	public delegate void HtmlKeyPressHandler(object sender, HtmlKeyPressEventArgs e);
	public delegate void HtmlEventHandler(object sender, HtmlEventArgs e);
	public delegate void BeforeNavigateEventHandler(object sender, BeforeNavigateEventArgs e);
	public delegate void BeforeShortcutEventHandler(object sender, HtmlKeyPressEventArgs e);
	public delegate void BeforePasteHandler(object sender, BeforePasteArgs e);
	public delegate DragDropEffects DragEnteredHandler(DataObject dataObject, Point screenPoint);
	public delegate DragDropEffects GetDropTypeHandler(DataObject dataObject, Point screenPoint);
	public delegate bool DragDropStartedHandler();
	public delegate void DragLeavedHandler();

	/// <summary>The document's new ready state: "loading", "interactive" or "complete".</summary>
	public class ReadyStateChangedEventArgs : EventArgs
	{
		public ReadyStateChangedEventArgs(string readyState)
		{
			ReadyState = readyState;
		}

		public string ReadyState { get; private set; }
	}

	/// <summary>An event of the document, as an IE-style event object.</summary>
	public class HtmlEventArgs : EventArgs
	{
		public HtmlEventArgs(IHTMLEventObj eventObj)
		{
			Event = eventObj;
		}

		public IHTMLEventObj Event { get; private set; }
	}

	/// <summary>A key pressed in the document.</summary>
	public class HtmlKeyPressEventArgs : EventArgs
	{
		public HtmlKeyPressEventArgs(IHTMLEventObj eventObj)
		{
			HtmlEventObject = eventObj;
		}

		public IHTMLEventObj HtmlEventObject { get; private set; }
	}

	/// <summary>A navigation about to happen; setting Cancel stops it.</summary>
	public class BeforeNavigateEventArgs : EventArgs
	{
		public BeforeNavigateEventArgs(string target)
		{
			Target = target;
		}

		public string Target { get; private set; }
		public bool Cancel { get; set; }
	}

	/// <summary>A paste about to happen; setting Cancel stops it.</summary>
	public class BeforePasteArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}

	/// <summary>The element the user interface should now reflect.</summary>
	public class HtmlUpdateUIEventArgs : EventArgs
	{
		public HtmlUpdateUIEventArgs(IHTMLElement element)
		{
			Element = element;
		}

		public IHTMLElement Element { get; private set; }
	}
}
