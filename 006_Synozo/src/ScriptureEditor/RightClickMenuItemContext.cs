namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// Provides context about the right click event to the IScriptureEditorRightClickMenuItem.
	/// </summary>
	public interface RightClickMenuItemContext
	{
		/// <summary>
		/// Gets the ScrText of the Scripture Editor the user right-clicked on.
		/// </summary>
		ScrText ScriptureText
		{ get; }

		/// <summary>
		/// Gets the VerseRef at the point of the mouse when the user right-clicked.
		/// </summary>
		VerseRef Reference
		{ get; }

		/// <summary>
		/// Gets the ScriptureSelection at the point of the mouse when the user right-clicked.
		/// </summary>
		ScriptureSelection Selection
		{ get; }
	}

}
