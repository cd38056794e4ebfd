/*
 * A start and length span with value equality on both fields.
 */
namespace Synozo
{
	public class MatchRange
	{
		public int Start;
		public int Length;

		public MatchRange(int start, int length)
		{
			Start = start;
			Length = length;
		}

		public override bool Equals(object obj)
		{
			if (obj is MatchRange && ((MatchRange)obj).Start == Start)
				return ((MatchRange)obj).Length == Length;
			return false;
		}

		public override int GetHashCode()
		{
			// Equal ranges share a sum, though (3,2) and (2,3) also collide at 5.
			return Start + Length;
		}
	}
}
