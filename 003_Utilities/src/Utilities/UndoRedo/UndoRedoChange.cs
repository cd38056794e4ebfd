namespace Utilities.UndoRedo
{
    /// <summary>
    /// A command must implement this interface to be used with the UndoRedoManager
    /// </summary>
    public interface UndoRedoChange
    {
        /// <summary>
        /// Performs an Undo for the change
        /// </summary>
        void Undo();

        /// <summary>
        /// Performs an Redo for the change
        /// </summary>
		void Redo();

        /// <summary>
        /// Returns a description of the change that will be displayed in the
        /// Undo/Redo buttons tooltip
        /// </summary>
        string Description { get; }
    }
}
