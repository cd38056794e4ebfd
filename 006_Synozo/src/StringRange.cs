namespace Synozo
{
	/// <summary>
	/// A run of characters in a string: where it starts and how many characters it takes.
	/// </summary>
	public struct StringRange
	{
		/// <summary></summary>
		public StringRange(int start, int length)
		{
			Start = start;
			Length = length;
		}

		/// <summary>Index of the first character.</summary>
		public readonly int Start;

		/// <summary>Number of characters.</summary>
		public readonly int Length;
	}
}
