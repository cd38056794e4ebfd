using System;

namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Event handler for goto events within ScriptureSelector.
	/// </summary>
	public class ScriptureSelectionGotoEventArgs : EventArgs
	{
		/// <summary>
		/// The selected Biblical Text to goto.
		/// </summary>
		public readonly ScriptureSelection ScriptureSelection;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="scriptureSelection"></param>
		public ScriptureSelectionGotoEventArgs(ScriptureSelection scriptureSelection)
		{
			// The selection is stored as given, with no null check.
			ScriptureSelection = scriptureSelection;
		}
	}
}
