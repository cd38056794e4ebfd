/*
 * Represents a mouse-wheel event whose type is fixed to "mousewheel" and whose wheel delta is set
 * by the constructor.
 */
using quavitra;

namespace Adaptor
{
    public class AdaptorHtmlEventObj4 : AdaptorHTMLEventObj,IHTMLEventObj4
    {
        public AdaptorHtmlEventObj4(int wheelDelta)
        {
            EventType = "mousewheel";
            this.wheelDelta = wheelDelta;
        }

        public int wheelDelta
        {
            get;
            protected set;
        }
    }
}
