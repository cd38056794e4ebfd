namespace Utilities
{
	/// <summary>
	/// A block of characters with the script tag, writing direction and language TTFScriptNameFinder
	/// reports for text falling in it.
	/// </summary>
	public class TTFScriptRange
	{
		public string ScriptName { get; private set; }
		public string ScriptDir { get; private set; }
		public string LangID { get; private set; }
		public char StartChar { get; private set; }
		public char EndChar { get; private set; }

		public TTFScriptRange(string scriptName, string scriptDir, string langID, char startChar, char endChar)
		{
			ScriptName = scriptName;
			ScriptDir = scriptDir;
			LangID = langID;
			StartChar = startChar;
			EndChar = endChar;
		}
	}
}
