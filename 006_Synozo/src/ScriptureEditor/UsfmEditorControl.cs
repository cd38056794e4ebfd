using System.Diagnostics;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Debugging help for the USFM editors: what UsfmSinglePaneControl.CheckRoundtripIntegrity
	/// reports when text loaded into a pane does not come back the same.
	/// </summary>
	public class UsfmEditorControl
	{
		/// <summary>
		/// Traces both texts and where they first differ.
		/// </summary>
		public static void PrintRoundtripDebugInfo(string before, string after)
		{
			int i = 0;
			while (i < before.Length && i < after.Length && before[i] == after[i])
				i++;
			Trace.TraceWarning("USFM changed in the editor's round trip at offset {0}:\r\nbefore: {1}\r\nafter:  {2}",
				i, before.Substring(i), after.Substring(i));
		}
	}
}
