using System.Globalization;

namespace Utilities.Text
{
	/// <summary>
	/// Character-category extensions that give the same answer whatever the framework's own
	/// char.GetUnicodeCategory does with Latin-1 characters.
	/// </summary>
	public static class CharCategoryExtensions
	{
		/// <summary>
		/// The Unicode general category of the character, read from the Unicode character data
		/// (CharUnicodeInfo) rather than from char.GetUnicodeCategory.
		/// </summary>
		public static UnicodeCategory GetNonFrameworkDependentUnicodeCategory(this char ch)
		{
			return CharUnicodeInfo.GetUnicodeCategory(ch);
		}
	}
}
