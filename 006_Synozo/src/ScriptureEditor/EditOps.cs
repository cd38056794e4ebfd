namespace Synozo.ScriptureEditor
{
	/// <summary>
	/// A sharable interface for undo/redo and cut/copy/paste operations.
	/// </summary>
	public interface EditOps
	{
		bool CanUndo { get; } ///< Returns <code>true</code> if you can <code>undo()</code>

		bool CanRedo { get; } ///< Returns <code>true</code> if you can <code>redo()</code>

		bool CanCut { get; } ///< Returns <code>true</code> if you can <code>cut()</code>

		bool CanCopy { get; } ///< Returns <code>true</code> if you can <code>copy()</code>

		bool CanPaste { get; } ///< Returns <code>true</code> if you can <code>paste()</code>

		/// <summary>
		/// Check the matching Can property before calling each of these operations.
		/// </summary>
		void Undo(); ///< Performs an undo yo
		
		void Redo(); ///< Performs a redo yo

		void Cut(); ///< Performs a cut yo

		void Copy(); ///< Performs a copy yo

		void Paste(); ///< Performs a paste yo

		/// <summary>
		/// Unlike the other operations, this has no Can property to check first.
		/// </summary>
		void ToggleHexValue();
	}
}
