namespace Synozo
{
	/// <summary>
	/// Defines the different sections that SynozoForm has
	/// </summary>
	public enum FocusTypes
	{
		/// <summary>
		/// Numbering starts at 1, so a default value of 0 matches no member. Later members take the
		/// next integers in order, so inserting one shifts all that follow.
		/// </summary>
		ScriptureReferenceFocus = 1, ///< Focus is on the scripture reference edit box
		ScriptureReferenceListFocus, ///< Focus is on the scripture reference list
		TopicFocus, ///< Focus is on the list of topics combo box
		WordFocus, ///< Focus is on the combo box of words in the current Analysis window context
		DesktopFocus, ///< Focus is on the blank desktop, possibly MDI children active but nothing focused
		CreateNoteFocus, ///< Focus is on the Comments create note window
		DebugFocus, ///< Focus is on the Debug window
		ShowAnalusisFocus, ///< Focus is on the ShowAnalysis window
		ShowVocabulaFocus, ///< Focus is on the ShowVocabula window
		ShowListFileFocus, ///< Focus is on a ShowListFile window
		CombinedRefListAndRefFocus,  ///< Focus is on a ShowListFile Combined Window.
	}
}
