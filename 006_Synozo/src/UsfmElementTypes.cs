namespace Synozo
{
	/// <summary>
	/// Types of USFM elements.
	/// </summary>
	public enum UsfmElementTypes
	{
		/// <summary>
		/// Book is 0, the value an uninitialized field takes.
		/// </summary>
		Book = 0,
		Para = 1,
		Char = 2,
		Table = 3,
		Row = 4,
		Cell = 5,
		Note = 6,
		Sidebar = 7,
	}
}
