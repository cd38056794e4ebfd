using Gecko;

namespace Adaptor.GeckoExtenstions
{
	/// <summary>
	/// Pairs an element with its character offset and converts implicitly to GeckoNodeInfo with the
	/// same offset.
	/// </summary>
	public class GeckoHtmlElementInfo
	{
		public GeckoHtmlElementInfo(GeckoHtmlElement element, int startOffset)
		{
			this.Element = element;
			this.StartOffset = startOffset;
		}
		
		public GeckoHtmlElement Element { get; private set; }
		public int StartOffset { get; private set; }

		public static implicit operator GeckoNodeInfo(GeckoHtmlElementInfo f)
		{
			return new GeckoNodeInfo(f.Element, f.StartOffset);
		}
	}
}
