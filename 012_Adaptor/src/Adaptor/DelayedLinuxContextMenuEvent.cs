/*
 * Stores an editor adaptor, a mouse event argument and a callback, so that Run can later invoke
 * the callback with those stored values.
 */
using Gecko;

namespace Adaptor
{
	internal class DelayedLinuxContextMenuEvent
	{
		public delegate void DoEvent(AdaptorHTMLEventObj adaptor, GeckoDomEventArgs arg);

		private AdaptorHTMLEventObj _adaptor;
		private GeckoDomMouseEventArgs _arg;
		private DoEvent _method;
		public DelayedLinuxContextMenuEvent(AdaptorHTMLEventObj adaptor, GeckoDomMouseEventArgs arg, DoEvent method)
		{
			_adaptor = adaptor;
			_arg = arg;
			_method = method;
		}

		public void Run()
		{
			_method(_adaptor, _arg);
		}
	}
}
