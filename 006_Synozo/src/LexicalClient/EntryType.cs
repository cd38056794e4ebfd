namespace Synozo.LexicalClient
{
	/// <summary>
	/// Types of lexical entries.
	/// </summary>
	public enum EntryType
	{
		/// <summary>
		/// Only member, value 0, which is also the default.
		/// </summary>
		Word = 0,
	}
}
