namespace Utilities
{
	/// <summary>
	/// One row of StringUtils' Greek/Hebrew sort table: the code point, whether it is an upper-case
	/// or marked form, and the sort key values it contributes.
	/// </summary>
	public class GrkHebSortElement
	{
		public int CP;
		public bool UC;
		public int[] Key;
	}
}
