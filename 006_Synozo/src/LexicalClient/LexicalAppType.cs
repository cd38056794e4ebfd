namespace Synozo.LexicalClient
{
	/// <summary>
	/// Types of lexical applications.
	/// </summary>
	public enum LexicalAppType
	{
		/// <summary>
		/// Invalid is 0, so a default value reads as Invalid.
		/// </summary>
		Invalid = 0,
		FieldWorks = 1,
		Synozo = 2,
		WeSay = 3,
	}
}
