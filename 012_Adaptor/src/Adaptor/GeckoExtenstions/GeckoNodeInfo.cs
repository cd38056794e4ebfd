/*
 * Holds a node with a character offset, where -1 means no offset was given. Set replaces both
 * values together.
 */
using Gecko;

namespace Adaptor.GeckoExtenstions
{
	public class GeckoNodeInfo
	{
		public GeckoNodeInfo(GeckoNode node)
		{
			this.Node = node;
			this.StartOffset = -1;
		}
		
		public GeckoNodeInfo(GeckoNode node, int startOffset)
		{
			this.Node = node;
			this.StartOffset = startOffset;
		}

		public GeckoNode Node { get; private set; }
		public int StartOffset { get; private set; }

		public void Set(GeckoNode node, int startOffset)
		{
			this.Node = node;
			this.StartOffset = startOffset;
		}
	}
}
