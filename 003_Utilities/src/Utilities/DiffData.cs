/*
 * Holds one integer sequence for diffing, with a modified flag per position.
 */
namespace Utilities
{
	internal class DiffData
	{
	    internal DiffData(int[] initData)
	    {
	        data = initData;
	        Length = initData.Length;
	        // Has two slots beyond Length.
	        modified = new bool[Length + 2];
	    }

	    internal int     Length;
	    internal int[]   data;
	    internal bool[]  modified;
	};
}
