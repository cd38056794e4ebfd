/*
 * Holds named lists of text names; each list displays as its Name wherever it is listed.
 */
namespace Synozo
{
	public class SavedScrTextLists : System.Collections.Generic.List<SavedScrTextList>
	{
	}

	public class SavedScrTextList
	{
		public string Name = "";
		public System.Collections.Generic.List<string> ScrTextNames = new System.Collections.Generic.List<string>();

		public override string ToString()
		{
			return Name;
		}
	}
}
