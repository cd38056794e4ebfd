namespace Synozo.ScriptureEditor
{
    /// <summary>
    /// Enumeration of the possible editable states for editing Scripture.
    /// </summary>
    public enum EditableState {

        /// <summary>
        /// Scripture is editable.
        /// </summary>
        Editable,

        /// <summary>
        /// Scripture is not editable because it is in "view scripture" mode.
        /// </summary>
        ViewNotEditable,

        /// <summary>
        /// Scripture is not editable because the ScrText being edited is not editable.
        /// </summary>
        ProjectNotEditable,

        /// <summary>
        /// Scripture is not editable because the current user does not have permission
        /// to edit the ScrText being edited.
        /// </summary>
        UserCantEdit,
    }

}
