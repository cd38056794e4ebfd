/*
 * Holds the data of one browser-style HTML event behind the IHTMLEventObj interface, with no logic
 * of its own. Code in this assembly fills in the source element and event type, and subclasses
 * fill in the position and transition fields.
 */
using System;
using quavitra;

namespace Adaptor
{
	public class AdaptorHTMLEventObj :
		IHTMLEventObj
	{
		/// <summary>
		/// Only code in this assembly can set this, so consumers outside it can read the source
		/// element but cannot replace it.
		/// </summary>
		public IHTMLElement SrcElement { get; internal set; }

		public Boolean AltKey { get; set; }

		public Boolean CtrlKey { get; set; }

		public Boolean ShiftKey { get; set; }

		public object ReturnValue { get; set; }

		public Boolean CancelBubble { get; set; }

		/// <summary>
		/// This class never assigns FromElement or ToElement, so they stay null unless a subclass
		/// sets them.
		/// </summary>
		public IHTMLElement FromElement { get; protected set; }

		public IHTMLElement ToElement { get; protected set; }

		public Int32 keyCode { get; set; }

		public Int32 Button { get; set; }

		///
		/// click,dblclick,keydown,keypress,keyup,mousedown,mousemove,mouseout,mouseover,mouseup
		/// & no specific like:,readystatechange,onscroll,onresize,scroll etc.. just means we didn't bother to validate it! LOL
		///
		public String EventType { get; internal set; }

		public String Qualifier { get; protected set; }

		public Int32 Reason { get; protected set; }

		/// <summary>
		/// X, Y, OffsetX and OffsetY have protected setters and are never assigned here, so they
		/// read 0 unless a subclass sets them.
		/// </summary>
		public Int32 X { get; protected set; }

		public Int32 Y { get; protected set; }

		public Int32 ClientX { get; set; }

		public Int32 ClientY { get; set; }

		public Int32 OffsetX { get; protected set; }

		public Int32 OffsetY { get; protected set; }

		public Int32 ScreenX { get; set; }

		public Int32 ScreenY { get; set; }

		public object SrcFilter { get; protected set; }
	}
}
